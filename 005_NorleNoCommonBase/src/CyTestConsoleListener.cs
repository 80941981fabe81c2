/*
 * Writes the progress of suites, fixtures and tests to the console and times each level with its
 * own Stopwatch. It takes a memory snapshot through CyBasic when a suite starts, and when a
 * fixture starts if that fixture asks for one, then reports it at the matching finish. Each
 * Started call must come before its Finished call: each level keeps a single stopwatch and
 * snapshot, so a second start at the same level overwrites the first. Every test's duration is
 * added to a list that lasts for the listener's lifetime, and SuiteFinished can append that list
 * to a CSV file. TestFinished and Report return whether the caller should break on the test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Default implementation of ICyTestListener which dumps output of tests to the console
    /// output stream.
    /// </summary>
    public class CyTestConsoleListener : ICyTestListener
    {
        /// <summary>
        /// Does not break into the debugger on failures.
        /// </summary>
        public CyTestConsoleListener() : this(false)
        {            
        }

        /// <summary>
        /// When brkOnFailure is true, Report and TestFinished return true for any test that did not
        /// pass. Report also calls Debugger.Break when a debugger is attached, but a failed check
        /// handled in TestFinished does not.
        /// </summary>
        public CyTestConsoleListener(bool brkOnFailure)
        { 
            m_brkOnFailure = brkOnFailure;
        }

        #region ICyTestListener Members

        public void SuiteStarted(ICySuiteInfo info) 
        {
            WriteLine("===========================================================================");
            WriteLine(String.Format("= Started Suite: {0} at {1}", info.SuiteName, DateTime.Now));
            WriteLine("");

            // The snapshot is taken before the stopwatch starts, so gathering it is not counted in
            // the suite time.
            m_memoryAtSuiteStart = CyBasic.MemoryStats(out m_numOfGCsAtSuiteStart);

            // Reset comes first because the same Stopwatch serves every suite, and Start alone
            // would add to the previous elapsed time.
            m_suiteTime.Reset();
            m_suiteTime.Start();
        }

        public void SuiteFinished(ICySuiteInfo info) 
        {
            m_suiteTime.Stop();
            TimeSpan ts = m_suiteTime.Elapsed;

            // The suite's start snapshot goes to CyBasic.MemoryStatsReport under the label
            // "Suite". Its long result is not used here.
            ReportSuiteMemoryStats(
                info.SuiteName, m_memoryAtSuiteStart, m_numOfGCsAtSuiteStart);

            WriteLine("");
            WriteLine(
                String.Format(
                    "= Finished Suite: {0} ({1} pass, {2} fail) at {3} in {4} ms",
                    info.SuiteName,
                    info.TestsPassed,
                    info.TestsFailed,
                    DateTime.Now,
                    String.Format("{0:n0}", ts.TotalMilliseconds)));
            WriteLine("===========================================================================");

            // Times are written only when this environment variable is set. The list is not
            // cleared afterwards, so a later suite appends the earlier rows again unless
            // ClearTestTimes is called in between.
            string csvFileName = Environment.GetEnvironmentVariable("CYHARNESS_TIME_LOG");
            if (csvFileName != null)
                DumpTestTimeCsv(csvFileName);
        }

        public void FixtureStarted(ICyFixtureInfo info)
        {
            WriteLine("    ======================================");
            WriteLine(String.Format(
                "    = Started Fixture: {0}.{1} at {2}", 
                info.SuiteName,
                info.FixtureName, 
                DateTime.Now));
            WriteLine("");


            // FixtureFinished checks the same flag. When it is false, the fixture snapshot fields
            // keep old values and are not reported.
            if (info.GatherMemoryUsage)
            {
                m_memoryAtFixtureStart = CyBasic.MemoryStats(out m_numOfGCsAtFixtureStart);
            }

            m_fixtureTime.Reset();
            m_fixtureTime.Start();
        }

        public void FixtureFinished(ICyFixtureInfo info)
        {
            m_fixtureTime.Stop();
            TimeSpan ts = m_fixtureTime.Elapsed;

            if (info.GatherMemoryUsage)
            {
                ReportFixtureMemoryStats(
                    info.SuiteName,
                    info.FixtureName,
                    m_memoryAtFixtureStart,
                    m_numOfGCsAtFixtureStart);
            }

            WriteLine("");
            WriteLine(String.Format(
                "    = Finished Fixture: {0}.{1} at {2} in {3} ms",
                info.SuiteName,
                info.FixtureName,
                DateTime.Now,
                String.Format("{0:n0}", ts.TotalMilliseconds)));
            WriteLine("    ======================================");
        }

        public void TestStarted(ICyTestInfo info)
        {
            // Only the short time is printed here, while suite and fixture lines print the full
            // DateTime.
            WriteLine(String.Format("    START : {0}.{1}.{2} at {3}", 
                                    info.SuiteName, 
                                    info.FixtureName, 
                                    info.TestName,
                                    DateTime.Now.ToShortTimeString()));
            m_testTime.Reset();
            m_testTime.Start();
        }

        /// <summary>
        /// DebuggerHidden keeps the debugger from stopping inside this method, so the
        /// Debugger.Break below surfaces in the calling frame.
        /// </summary>
        [DebuggerHidden]
        public bool Report(ICyTestInfo info)
        {
            // brk starts true and is cleared only for PASS or when m_brkOnFailure is off. The
            // result is therefore true exactly when breaking on failure is enabled and the test
            // did not pass.
            bool brk = true;
            bool isReportFailures = false;

            // The name is written without a line end so the status text below finishes the same
            // line, for example "S.F.T failed with timeout".
            if(info.Status != CyTestStatus.PASS)
            {
                Write("{0}.{1}.{2}", info.SuiteName, 
                                     info.FixtureName, 
                                     info.TestName);
            }

            switch(info.Status)
            {
                case CyTestStatus.PASS:
                {
                    brk = false;
                } break;
                case CyTestStatus.FAIL_CHECK:
                {
                    brk = true;

                    if (String.IsNullOrEmpty(info.FailureMessage))
                    {
                        WriteLine(" failed check");
                    }
                    else
                    {
                        WriteLine(" failed check: " + info.FailureMessage);
                    }

                    WriteLine(info.FailureStackTrace);

                    isReportFailures = true;
                } break;
                case CyTestStatus.FAIL_EXCEPTION:
                {
                    WriteLine(" failed with exception");
                    // Prints the exception and then each InnerException in turn, outermost first.
                    DumpException(info);

                    isReportFailures = true;
                } break;
                case CyTestStatus.FAIL_TIMEOUT:
                {
                    WriteLine(" failed with timeout");
                    WriteLine(String.Format("        TIMEOUT (sec) : {0}", info.Timeout));
                    WriteLine(info.FailureStackTrace);

                    isReportFailures = true;                    
                } break;
                case CyTestStatus.FAIL_NO_EXCEPTION:
                {
                    WriteLine(" failed, expected an exception");

                    isReportFailures = true;
                } break;
                case CyTestStatus.FAIL_NO_TIMEOUT:
                {
                    WriteLine(" failed, expected to timeout");

                    isReportFailures = true;
                } break;
                case CyTestStatus.FAIL_WRONG_EXCEPTION:
                {
                    WriteLine(" failed, threw wrong exception");

                    isReportFailures = true;
                } break;
            }
            
            // Each failure case above sets this flag, so every reported failure ends with its
            // recorded file and line.
            if(isReportFailures)
            {
                WriteLine("        at file={0}", info.FailureFileName);
                WriteLine("           line={0}", info.FailureLineNumber);
            }
            
            // Debugger.Break runs only when a debugger is attached, but brk stays true either way,
            // so the caller still receives a break request without a debugger.
            if(m_brkOnFailure && info.Status != CyTestStatus.PASS)
            {
                bool isAttached = Debugger.IsAttached;
                // Use if statement because we often want to write a 
                // conditional breakpoint in MSVS debugger after this.
                if(isAttached)
                    Debugger.Break ();
                else 
                { }
            }
            else
            {
                brk = false;
            }
            
            return brk;
        }

        public bool TestFinished(ICyTestInfo info)
        {
            m_testTime.Stop();
            TimeSpan ts = m_testTime.Elapsed;

            // The key is "suite,fixture,test", so DumpTestTimeCsv can write it directly as the
            // first three CSV columns.
            m_testTimes.Add(
                new KeyValuePair<string, TimeSpan>(
                    String.Format("{0},{1},{2}", info.SuiteName, info.FixtureName, info.TestName), 
                    ts)
                );

            // No line end is written here. A pass appends " pass N ms", and Report continues other
            // failures on the same line after writing the name again.
            DoWrite(String.Format("    FINISH: {0}.{1}.{2}", info.SuiteName, info.FixtureName, info.TestName));
            if (info.Status == CyTestStatus.PASS)
            {
                WriteLine(" pass {0} ms", String.Format("{0:n0}", ts.TotalMilliseconds));                
            }
            // A failed check is handled here and never reaches Report, so only its location prints
            // and Debugger.Break is not called. A pass falls through to Report, which writes
            // nothing for it and returns false.
            if (info.Status == CyTestStatus.FAIL_CHECK)
            {
                WriteLine(" failed check");
                WriteLine("        at file={0}", info.FailureFileName);
                WriteLine("           line={0}", info.FailureLineNumber);

                return m_brkOnFailure;
            }
            else
            {
                return Report(info);
            }
        }

        #endregion
        public void Write(string fmt, params object[] args)
        {
            DoWrite (string.Format (fmt, args));
        }

        /// <summary>
        /// Appends one line per recorded test, "suite,fixture,test,ms", for example "S,F,T,12.5".
        /// Any exception from opening or writing the file is caught and returned as a CyErr;
        /// otherwise CyErr.Ok is returned.
        /// </summary>
        public CyErr DumpTestTimeCsv(string fileName)
        {
            CyErr err = CyErr.Ok;
            try
            {
                using (StreamWriter sw = new StreamWriter(fileName, true))
                {
                    foreach (KeyValuePair<string, TimeSpan> p in m_testTimes)
                    {
                        sw.Write(p.Key);
                        sw.Write(",");
                        sw.WriteLine(p.Value.TotalMilliseconds);
                    }
                }
            }
            catch (Exception e)
            {
                err = new CyErr(e);
            }

            return err;
        }

        /// <summary>
        /// Empties the recorded times so the next CSV dump holds only later tests; always returns
        /// CyErr.Ok.
        /// </summary>
        public CyErr ClearTestTimes()
        {
            m_testTimes.Clear();

            return CyErr.Ok;
        }

        private static long ReportSuiteMemoryStats(
            string suiteName, long memoryAtStart, int numOfGCsAtStart)
        {
            return CyBasic.MemoryStatsReport(
                "Suite", suiteName, memoryAtStart, numOfGCsAtStart);
        }

        private long ReportFixtureMemoryStats(
            string suiteName, string fixtureName, long memoryAtStart, int numOfGCsAtStart)
        {
            // A fixture is labelled "Fixture" and named "suite.fixture" in the memory report.
            return CyBasic.MemoryStatsReport(
                "Fixture", 
                String.Format("{0}.{1}", suiteName, fixtureName), 
                memoryAtStart, 
                numOfGCsAtStart);
        }

        private void DumpException(ICyTestInfo info)
        {
            Exception e = info.Exception;
            while (e != null)
            {
                WriteLine(String.Format("        EXCEPTION TYPE: {0}", e.GetType()));
                WriteLine(String.Format("        EXCEPTION MSG : {0}", e.Message));
                WriteLine("        EXCEPTION TRC :");
                WriteLine(e.StackTrace);
                
                e = e.InnerException;
            }
        }
  
        /// <summary>
        /// There is one stopwatch per level. Nesting at the same level would reset the outer
        /// timing.
        /// </summary>
        private readonly Stopwatch m_testTime = new Stopwatch();
        private readonly Stopwatch m_fixtureTime = new Stopwatch();
        private readonly Stopwatch m_suiteTime = new Stopwatch();

        /// <summary>
        /// This list only grows until ClearTestTimes is called.
        /// </summary>
        private List<KeyValuePair<string, TimeSpan>> m_testTimes = new List<KeyValuePair<string, TimeSpan>>();

        private readonly bool m_brkOnFailure;        
        private long m_memoryAtSuiteStart;
        private long m_memoryAtFixtureStart;
        private int  m_numOfGCsAtSuiteStart;
        private int  m_numOfGCsAtFixtureStart;

        /// <summary>
        /// All output goes through DoWrite, so changing this one method redirects every line this
        /// listener writes.
        /// </summary>
        private static void DoWrite(string msg)
        {
            Console.Write(msg);
        }

        private void WriteLine()
        {
            DoWrite(Environment.NewLine);
        }
        private static void WriteLine(string msg)
        {
            DoWrite(msg);
            DoWrite(Environment.NewLine);
        }

        private static void WriteLine(string fmt, params object[] args)
        {
            DoWrite(String.Format(fmt, args));
            DoWrite(Environment.NewLine);
        }
    }
}
