/*
 * Runs reflected unit tests. The static RunSuite or RunFixture builds a harness, parses the
 * command line, then queues fixture classes (marked with CyTestFixtureAttribute) and their test
 * methods (marked with CyTestAttribute) in work lists whose RunUnits callbacks are RunFixture and
 * RunTest. Each test is invoked on its own thread and receives the harness itself as its
 * ICyTestHarness argument. Its Check and AreEqual calls write failure details into shared per-test
 * fields. After the thread ends or is aborted, CheckTestResults turns those fields and the
 * expectation attributes into a status, which goes to the listener and updates the suite counters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;


namespace NorleNo.Common.Base
{
    /// <summary>
    /// Gives the shape that RunFixture(Type, int) and RunTest(MethodInfo, int) share when handed to
    /// RunUnits. The second argument is the extra value given to AddUnit: 0 for fixtures and the
    /// attribute's timeout for tests.
    /// </summary>
    public delegate void CyHarnessWorkAction<T,P>(T wt, P par);

    /// <summary>
    /// A single instance carries a whole run. The per-test fields are overwritten by each RunTest,
    /// so values read through ICyTestInfo describe only the current test.
    /// </summary>
    public class CyHarness : ICyTestInfo, ICyFixtureInfo, ICySuiteInfo, ICyTestHarness
    {
        // 
        // command-line arguments
        //
        private const string RUN_FLAG = "-Run";
        /// <summary>
        /// Takes one following argument: a comma- or space-separated list of Fixture.Test entries,
        /// matched in GetSuiteWorkList and RunFixture.
        /// </summary>
        private const string TEST_LIST_FLAG = "-Test";
        /// <summary>
        /// Takes no value and is compared case-sensitively, unlike the other flags, which ignore
        /// case.
        /// </summary>
        private const string GATHER_MEMORY_USAGE = "-Memory";
        /// <summary>
        /// Takes one following integer, the number of full passes over the suite or fixture.
        /// </summary>
        public const string REPETITIONS_FLAG = "-Reps";

        /// <summary>
        /// A unit whose only dependency is one of these markers is treated as the initially or
        /// finally unit of its fixture; see RunFixture.
        /// </summary>
        public const string INITIALLY_DEPENDENCY = "__initially__";
        public const string FINALLY_DEPENDENCY = "__finally__";

        public const int TIMEOUT_SEC = 600;

        /// <summary>
        /// Returns true only for an array of exactly one element equal to the marker. A null array,
        /// an empty array, or {"__initially__", "Setup"} all give false.
        /// </summary>
        public static bool IsInitiallyDependency(string[] deps)
        {
            return deps != null && deps.Length == 1 && deps[0].Equals(CyHarness.INITIALLY_DEPENDENCY);
        }

        public static bool IsFinallyDependency(string[] deps)
        {
            return deps != null && deps.Length == 1 && deps[0].Equals(CyHarness.FINALLY_DEPENDENCY);
        }

        /// <summary>
        /// Handle to the test listener.
        /// </summary>
        private ICyTestListener m_listener;

        /// <summary>
        /// Break into the debugger when a check fails.
        /// </summary>
        private bool m_brkOnChkFail;

        //
        // test suite
        //
        private string m_suiteName;
        /// <summary>
        /// Reset only by InitSuite. RunTest increments them, and ReportUnsatisfied adds one failure
        /// for each non-null report.
        /// </summary>
        private int m_suiteNumTests;
        private int m_suitePass;
        private int m_suiteFail;

        //
        // fixture
        //
        private string m_fixtureName;

        public  string FixtureName { get { return m_fixtureName; } }
        public  string SuiteName { get { return m_suiteName; } }
        public  int    TestsPassed { get { return m_suitePass; } }
        public  int    TestsFailed { get { return m_suiteFail; } }
        public  int    TestsRan { get { return m_suiteNumTests; } }
        public static int WaitForMaxCount { get { return 30; } }
        public static int WaitForQuantum { get { return 100; } }
        

        //
        // test
        //
        private string       m_testName;
        private CyTestStatus m_testStatus;        // Test Status
        private bool         m_testDidFailChk;    // did CyTestHarness.Check() method fail?
        private bool         m_testDidTimeout;    // did the test time out?
        private string       m_testFailMsg;       // Failure message from the Check() method
        private int          m_testFailLineNum;   // Line number of failure
        private string       m_testFailFileName;  // File on which failure occurred
        private Exception    m_testFailException; // test threw an exception
        private int          m_testTimeout;       // test timeout in seconds
        private string       m_testFailStackTrace;// stack trace

        /// <summary>
        /// Filled from the test method's expectation attributes at the start of RunTest, and read
        /// by DoCheck and CheckTestResults.
        /// </summary>
        private bool           m_testExpectChkFail;   // Expect a Check() to fail
        private Type           m_testExpectException; // Expect an exception of this type
        private bool           m_testExpectTimeout;   // Expect a test to timeout

        private List<string> m_filteredTestList;   // null if no test list

        public  string       TestName          { get { return m_testName; } }
        public  CyTestStatus Status            { get { return m_testStatus; } }
        public  int          FailureLineNumber { get { return m_testFailLineNum; } }
        public  string       FailureFileName   { get { return m_testFailFileName; } }
        public  string       FailureStackTrace { get { return m_testFailStackTrace; } }
        public  string       FailureMessage    { get { return m_testFailMsg; } }
        public  Exception    Exception         { get { return m_testFailException; } }
        public  int          Timeout           { get { return m_testTimeout; } }

        /// <summary>
        /// TestType is a bit set built by ParseCmdLineArgs. Repetitions is 1 unless -Reps is given.
        /// </summary>
        public  CyTestType TestType { get; private set; }
        public  int      Repetitions { get; private set; }
        public  bool     FilterTests { get; private set; }
        public  bool     GatherMemoryUsage { get; private set; }

        //
        // ICyTestHarness interface -> observers can access Utils
        //
        public CyUnitTestUtils Utils { get; private set; }

        /// <summary>
        /// Runs all tests in a test suite.
        /// </summary>
        /// <param name="suite">A reflected assembly containing all tests in the test suite</param>
        /// <param name="suiteName">Name of the test suite</param>
        /// <param name="args">command-line arguments for the test harness</param>
        /// <returns>true indicates success (no test failures). false indicates failure</returns>
        public static bool RunSuite(Assembly suite, string suiteName, string[] args)
        {
            return CyHarness.RunSuite(suite, suiteName, args, new CyTestConsoleListener(), false);
        }

        public static bool RunSuite(Assembly suite,
                                    string suiteName,
                                    string[] args,
                                    ICyTestListener listener)
        {
            return CyHarness.RunSuite(suite, suiteName, args, listener, false);
        }

        /// <summary>
        /// Returns false without running anything when the arguments do not parse.
        /// </summary>
        public static bool RunSuite(Assembly suite,
                                    string suiteName,
                                    string[] args,
                                    ICyTestListener listener,
                                    bool brkOnFail)
        {
            CyHarness harness = new CyHarness(listener, brkOnFail);
            bool ret = harness.ParseCmdLineArgs(listener, args);
            if (!ret)
            {
                return false;
            }

            // The work list is rebuilt for every repetition, and RunSuiteInternal calls InitSuite
            // each time, so the failures of each repetition are added up here.
            int failed = 0;
            // A repetition count below 1 runs nothing, and the method then returns true.
            for (int i = 0; i < harness.Repetitions; ++i)
            {
                CyHarnessWorkList<Type, int> todo = harness.GetSuiteWorkList(suite);
                // A pass with no matching fixtures writes nothing and counts no failures.
                if (todo.Length > 0)
                {
                    listener.Write("Found the following arguments: \"" + String.Join(" ", args) + "\"" + Environment.NewLine);
                    
                    harness.RunSuiteInternal(todo, suiteName);
                    failed += harness.m_suiteFail;
                }
            }
            // Success means no repetition had a failure.
            return (failed == 0);
        }

        public static bool RunFixture(Type fixture, string[] args)
        {
            return CyHarness.RunFixture(fixture, args, new CyTestConsoleListener(), false);
        }

        public static bool RunFixture(Type fixture, string[] args, ICyTestListener listener)
        {
            return CyHarness.RunFixture(fixture, args, listener, false);
        }

        /// <summary>
        /// Runs a test fixture
        /// </summary>
        /// <param name="fixture">The fixture (type of a class) to run.  Example: typeof(QATest_DirtyDoc)</param>
        /// <param name="args">Command-line arguments</param>
        /// <returns>True on success, false otherwise</returns>
        public static bool RunFixture(Type fixture, string[] args, ICyTestListener listener, bool brkOnFail)
        {
            CyTestFixtureAttribute[] attrs = CyHarness.GetAttr<CyTestFixtureAttribute>(fixture);

            CyHarness harness = new CyHarness(listener, brkOnFail);
            bool ret = harness.ParseCmdLineArgs(listener, args);
            if (!ret)
            {
                return false;
            }

            // Example: with -Reps 3 the reported name becomes "no suite, running a fixture 3
            // times".
            string suiteName = "no suite, running a fixture";
            if (harness.Repetitions != 1)
            {
                suiteName += string.Format(" {0} times", harness.Repetitions);
            }
            // InitSuite runs once here, so the counters add up over all repetitions. Unlike
            // RunSuite, this path never calls the listener's SuiteStarted or SuiteFinished.
            harness.InitSuite(suiteName);
            for (int i=0; i < harness.Repetitions; ++i)
            {
                harness.RunFixture(fixture, 0);
            }
            return (harness.m_suiteFail == 0);
        }

        /// <summary>
        /// Defaults are one repetition, no test filter and no memory gathering; ParseCmdLineArgs
        /// may change all three.
        /// </summary>
        private CyHarness(ICyTestListener listener, bool brkOnChkFail)
        {
            m_listener = listener;
            m_brkOnChkFail = brkOnChkFail;
            this.Repetitions = 1;
            this.FilterTests = false;
            this.GatherMemoryUsage = false;
        }


        /// <summary>
        /// Return a set of custom attributes of type TAttr associated with an item
        /// </summary>
        /// <typeparam name="TAttr">Custom Attribute Type</typeparam>
        /// <param name="t">Any type that supports reflection attributes</param>
        /// <returns>An array of custom attributes found</returns>
        private static TAttr[] GetAttr<TAttr>(Type t)
        {
            // With inherit set to false, only attributes declared on the type itself count. The
            // as-cast depends on the returned array being typed as TAttr[]; otherwise it yields
            // null.
            return (t.GetCustomAttributes(typeof(TAttr), false)) as TAttr[];
        }

        /// <summary>
        /// Return a set of custom attributes of type TAttr associated with an item
        /// </summary>
        /// <typeparam name="TAttr">Custom Attribute Type</typeparam>
        /// <param name="mi">Any method that supports reflection attributes</param>
        /// <returns>An array of custom attributes found</returns>
        private static TAttr[] GetAttr<TAttr>(MethodInfo mi)
        {
            // Same lookup for a method; attributes on an overridden base method are not included.
            return (mi.GetCustomAttributes(typeof(TAttr), false)) as TAttr[];
        }

        /// <summary>
        /// Clear suite settings and store the suite name.
        /// Note that this method should be called prior to calling RunFixture() on
        /// any test fixtures.
        /// </summary>
        /// <param name="suiteName">Name of the test suite</param>
        private void InitSuite(string suiteName)
        {
            m_suiteName = suiteName;
            m_suiteNumTests = 0;
            m_suitePass = 0;
            m_suiteFail = 0;
        }

        /// <summary>
        /// Check that a test method has a valid signature
        /// </summary>
        /// <param name="mi">Refelcted MethodInfo of the test method</param>
        private void ValidTestSignature(MethodInfo mi)
        {
            // Reported here; the test itself then fails when Invoke throws.
            if (!mi.IsStatic)
            {
                m_listener.Write("{0}.{1} must be static{2}", mi.DeclaringType.Name, mi.Name, Environment.NewLine);
            }
            // A test must take exactly one parameter of type ICyTestHarness, because InvokeTest
            // passes the harness as the only argument.
            ParameterInfo[] parms = mi.GetParameters();
            if (parms.Length != 1 || parms[0].ParameterType != typeof(ICyTestHarness))
            {
                m_listener.Write("{0}.{1} must take a single ICyTestHarness parameter{2}", mi.DeclaringType.Name, mi.Name, Environment.NewLine);
            }
        }

        /// <summary>
        /// The checks run in order and a later match overwrites an earlier one. So timeout outcomes
        /// outrank exception outcomes, which outrank check outcomes. A FAIL_CHECK already set by
        /// pvt_Fail stays when nothing below matches. Example: an expected exception that never
        /// came, plus an unexpected timeout, ends as FAIL_TIMEOUT.
        /// </summary>
        private void CheckTestResults()
        {

            if (m_testDidFailChk && !m_testExpectChkFail)
            {
                m_testStatus = CyTestStatus.FAIL_CHECK;
            }

            // Under CyTestExpectCheckFailure, DoCheck inverts each check, so a set
            // m_testDidFailChk here means a check held when it was meant to fail. In both cases
            // the test counts as a check failure.
            if (m_testDidFailChk && m_testExpectChkFail)
            {
                m_testStatus = CyTestStatus.FAIL_CHECK;
            }

            // Only exceptions the test itself threw reach m_testFailException. A timeout abort
            // leaves it null, so an abort alone never produces FAIL_EXCEPTION.
            if (m_testFailException != null && m_testExpectException == null)
            {
                m_testStatus = CyTestStatus.FAIL_EXCEPTION;
            }
            if (m_testFailException == null && m_testExpectException != null)
            {
                m_testStatus = CyTestStatus.FAIL_NO_EXCEPTION;
            }
            if (m_testFailException != null && m_testExpectException != null &&
                IsExpectedExceptionType(m_testFailException.GetType(), m_testExpectException) == false)
            {
                m_testStatus = CyTestStatus.FAIL_WRONG_EXCEPTION;
            }

            if (m_testDidTimeout && !m_testExpectTimeout)
            {
                m_testStatus = CyTestStatus.FAIL_TIMEOUT;
            }

            // An expected timeout that did not happen fails. One that did happen leaves the status
            // unchanged.
            if (!m_testDidTimeout && m_testExpectTimeout)
            {
                m_testStatus = CyTestStatus.FAIL_NO_TIMEOUT;
            }
        }

        private bool IsExpectedExceptionType(Type actual, Type expected)
        {
            // The match accepts the expected type or any subclass. Example: ArgumentNullException
            // satisfies an expected ArgumentException, but not the reverse.
            return (actual == expected || actual.IsSubclassOf(expected));

        }

        /// <summary>
        /// Parse a sequence of command-line arguments
        /// </summary>
        /// <param name="args">Arguments from Main()</param>
        private bool ParseCmdLineArgs(ICyTestListener listener, string[] args)
        {
            // Each -Run value is ORed onto ShortTests, so "-Run A,B" selects ShortTests, A and B.
            // Arguments that match no flag are skipped without error.
            TestType = CyTestType.ShortTests;  // default: don't run LongTests

            if (args.Length > 0)
            {
                for (int i = 0; i < args.Length; ++i)
                {
                    if (String.Compare(args[i], CyHarness.RUN_FLAG, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (i + 1 >= args.Length)
                        {
                            listener.Write("{0} requires an argument{1}", args[i], Environment.NewLine);
                            return false;
                        }
                        // Enum.Parse is case-sensitive here and also accepts numeric strings. Any
                        // name it rejects ends parsing with false.
                        string[] tst = args[i + 1].Split(new char[] { ',' });
                        foreach (string s in tst)
                        {
                            try
                            {
                                TestType |= (CyTestType)Enum.Parse(typeof(CyTestType), s);
                            }
                            catch
                            {
                                listener.Write("Unrecognized test type: {0}{1}", s, Environment.NewLine);
                                return false;
                            }
                        }
                        ++i;
                    }
                    else if (String.Compare(args[i], CyHarness.TEST_LIST_FLAG, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (i + 1 >= args.Length)
                        {
                            listener.Write("{0} requires an argument{1}", args[i], Environment.NewLine);
                            return false;
                        }
                        // Splitting on comma and space turns "A.x,B.y" or "A.x B.y" into the two
                        // entries A.x and B.y.
                        string[] tsts = args[i + 1].Split( new char[] { ',', ' ' });
                        this.FilterTests = true;
                        m_filteredTestList = new List<string>(tsts);
                        ++i;
                    }
                    else if (args[i] == GATHER_MEMORY_USAGE)
                    {
                        this.GatherMemoryUsage = true;
                    }
                    else if (String.Compare(args[i], CyHarness.REPETITIONS_FLAG, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (i + 1 >= args.Length)
                        {
                            listener.Write("{0} requires an argument{1}", args[i], Environment.NewLine);
                            return false;
                        }
                        // Int32.Parse throws on a non-numeric value, so that exception leaves this
                        // method instead of a false result.
                        this.Repetitions = Int32.Parse(args[i + 1]);
                        ++i;
                    }
                }
            }
            return true;
        }

        private CyHarnessWorkList<Type, int> GetSuiteWorkList(Assembly suite)
        {
            CyHarnessWorkList<Type, int> todo = new CyHarnessWorkList<Type, int>();
            // Only public types are examined. A class without CyTestFixtureAttribute passes the
            // checks below but is never queued, because queuing needs attrs.Length > 0.
            Type[] types = suite.GetExportedTypes();
            foreach (Type t in types)
            {
                if (t.IsClass == false)
                {
                    continue;
                }
                CyTestFixtureAttribute[] attrs = CyHarness.GetAttr<CyTestFixtureAttribute>(t);

                // A fixture marked ShortTests always passes this gate. A fixture of any other type
                // must share at least one bit with the selected TestType.
                if (attrs.Length == 1 && attrs[0].TestType != CyTestType.ShortTests && (attrs[0].TestType & this.TestType) == 0)
                {
                    continue;
                }

                if (this.FilterTests == true)
                {
                    bool skipFixture = true;
                    foreach (string testName in m_filteredTestList)
                    {
                        // An entry keeps the fixture if it starts with "*." or with the fixture's
                        // short or full name followed by a dot. Example: both "MyFix.Test1" and
                        // "NS.MyFix.Test1" keep NS.MyFix.
                        if (testName.StartsWith("*.") || testName.StartsWith(String.Format("{0}.", t.Name)) ||
                            testName.StartsWith(String.Format("{0}.", t.FullName)))
                        {
                            skipFixture = false;
                            break;
                        }
                    }
                    if (skipFixture)
                    {
                        continue;
                    }
                }

                if (attrs.Length > 0)
                {
                    // The unit is keyed by the short type name. Its dependency names come from the
                    // fixture attribute.
                    todo.AddUnit(t.Name, t, attrs[0].Dependencies, 0);
                }
            }
            return todo;
        }

        private void RunSuiteInternal(CyHarnessWorkList<Type, int> todo, string suiteName)
        {
            this.InitSuite(suiteName);
            m_listener.SuiteStarted(this);
            ReportUnsatisfied(todo.RunUnits(RunFixture));
            m_listener.SuiteFinished(this);
        }

        /// <summary>
        /// Execute all tests within a test fixture
        /// </summary>
        /// <param name="fixture">Fixture object containing various tests</param>
        private void RunFixture(Type fixture, int na)
        {
            // The int argument is the placeholder that the fixture work list stores, 0.
            CyHarnessWorkList<MethodInfo, int> todo = new CyHarnessWorkList<MethodInfo, int>();

            List<string> testlist = null;   // runs all tests if null
            // located ends up true only when a filter is active and none of this fixture's entries
            // is "*". Only then are unnamed tests skipped.
            bool located = this.FilterTests;
            if (this.FilterTests == true)
            {
                testlist = new List<string>();
                foreach (string testName in m_filteredTestList)
                {
                    if (testName.StartsWith(String.Format("{0}.", fixture.Name)))
                    {
                        // Strips the "Fixture." prefix. Example: "MyFix.Test1" becomes "Test1" and
                        // "MyFix.*" becomes "*", which later runs every test.
                        testlist.Add(testName.Substring(fixture.Name.Length+1));
                    }
                    else if (testName.StartsWith(String.Format("{0}.", fixture.FullName)))
                    {
                        testlist.Add(testName.Substring(fixture.FullName.Length+1));
                    }
                }
                // A fixture skipped here raises no listener events and never sets the environment
                // variable below.
                if (testlist.Count == 0)
                {
                    // skipfixture
                    return;
                }
                located = located && !testlist.Contains("*");
            }

            m_fixtureName = fixture.Name;

            // The variable is set for the whole fixture run and cleared after FixtureFinished.
            Environment.SetEnvironmentVariable("CYDATATOOL_DISABLE", "1");

            m_listener.FixtureStarted(this);

            int finallyFinish = 0;
            int initiallyStart = -1;

            // GetMethods returns only public methods, including inherited ones, so a non-public
            // test method is never found.
            foreach (MethodInfo mi in fixture.GetMethods())
            {
                // all test methods have a CyTestAttribute object associated with them
                CyTestAttribute[] attrs = CyHarness.GetAttr<CyTestAttribute>(mi);
                // Tests use the same selection gate as fixtures: ShortTests always runs, and any
                // other type must overlap the selected TestType.
                if (attrs.Length > 0 && (attrs[0].TestType == CyTestType.ShortTests || (attrs[0].TestType & this.TestType) != 0))
                {
                    bool isSpecialDep = CyHarness.IsInitiallyDependency(attrs[0].Dependencies) || CyHarness.IsFinallyDependency(attrs[0].Dependencies);
                    // Initially and finally methods skip the filter, so they still run around the
                    // selected tests. Inside this block, isSpecialDep also serves as the "found in
                    // list" flag.
                    if (located && !isSpecialDep)
                    {   // run only tests in the filter list "located"
                        foreach (string s in testlist)
                        {
                            if (s == mi.Name)
                            {
                                isSpecialDep = true;
                                break;
                            }
                        }
                        if (!isSpecialDep)
                        {
                            continue;
                        }
                    }

                    ValidTestSignature(mi);

                    // The attribute's timeout travels with the unit and reaches RunTest as
                    // timeoutSec.
                    todo.AddUnit(mi.Name, mi, attrs[0].Dependencies, attrs[0].Timeout);

                    if (CyHarness.IsInitiallyDependency(attrs[0].Dependencies))
                    {
                        // If several methods are marked initially, the last one added is the one
                        // passed to MakeInitially.
                        initiallyStart = todo.Length - 1;
                    }
                    if (CyHarness.IsFinallyDependency(attrs[0].Dependencies))
                    {
                        // This stores a count, not an index, so 0 can mean "none". Example: a
                        // finally method added as the third unit stores 3, and MakeFinally then
                        // gets index 2.
                        finallyFinish = todo.Length;
                    }
                }
            }
            if (initiallyStart != -1)
            {
                todo.MakeInitially(initiallyStart);
            }
            if (finallyFinish > 0)
            {
                todo.MakeFinally(finallyFinish-1);
            }

            ReportUnsatisfied(todo.RunUnits(RunTest));

            m_listener.FixtureFinished(this);

            //Reset environment variable CYDATATOOL_DISABLE.
            Environment.SetEnvironmentVariable("CYDATATOOL_DISABLE", null);
        }

        /// <summary>
        /// Units left over because a dependency never ran count as one failure.
        /// </summary>
        private void ReportUnsatisfied(string report)
        {
            // A null report means every queued unit ran, and nothing is written or counted.
            if (report != null)
            {
                m_listener.Write("{0}", report);
                m_suiteFail++;
            }
        }

        /// <summary>
        /// Execute a single test
        /// </summary>
        /// <param name="mi">Reflected method info containing information about the test</param>
        private void RunTest(MethodInfo mi, int timeoutSec)
        {
            // Every test run counts here, whether it passes or fails.
            m_suiteNumTests++;

            CyTestExpectCheckFailureAttribute[] chkFail = CyHarness.GetAttr<CyTestExpectCheckFailureAttribute>(mi);
            CyTestExpectExceptionAttribute[] expectExcept = CyHarness.GetAttr<CyTestExpectExceptionAttribute>(mi);
            CyTestExpectTimeoutAttribute[] expectTimeout = CyHarness.GetAttr<CyTestExpectTimeoutAttribute>(mi);

            //
            // mark things up for the new test
            //
            m_testName = mi.Name;
            // Every per-test field is reset so that nothing carries over from the previous test;
            // pvt_Fail and InvokeTest refill them.
            m_testStatus = CyTestStatus.PASS;
            m_testDidFailChk = false;
            m_testDidTimeout = false;
            m_testFailFileName = null;
            m_testFailLineNum = 0;
            m_testFailException = null;
            m_testTimeout = timeoutSec;
            m_testFailStackTrace = null;
            m_testExpectChkFail = false;
            m_testExpectException = null;
            m_testExpectTimeout = false;
            m_testExpectTimeout = false;

            if (chkFail.Length > 0)
            {
                m_testExpectChkFail = true;
            }
            if (expectExcept.Length > 0)
            {
                m_testExpectException = expectExcept[0].ExceptionType;
            }
            if (expectTimeout.Length > 0)
            {
                m_testExpectTimeout = true;
            }

            m_listener.TestStarted(this);

            // Run each test on its own STA thread so a hung test can be timed out.
            CyTestInvokeInfo invoke = new CyTestInvokeInfo(mi, m_listener);
            Thread t = CyBasic.CreateThreadWithInvariantCulture(InvokeTest);
            t.Name = "UNITTEST: " + m_testName;  // Helps identify these threads for debugging purposes
            // SetApartmentState has to come before Start, which throws otherwise.
            t.SetApartmentState(ApartmentState.STA);
            t.Start(invoke);
            // A true result leads to an abort. With a debugger attached and no expected timeout,
            // the harness first breaks and waits with no limit (-1). Abort's return value then
            // becomes the timeout flag.
            if (invoke.WaitForTest(t, timeoutSec))
            {
                // If the debugger is attached, let's give it a chance to kick in
                if (Debugger.IsAttached && m_testExpectTimeout == false)
                {
                    Debugger.Break();
                    invoke.WaitForTest(t, -1);
                }
                m_testDidTimeout = invoke.Abort(t);
            }
            invoke.Dispose();

            // This has to run after the test thread is finished, because InvokeTest writes the
            // exception fields from that thread.
            CheckTestResults();
            // A true return from the listener kills the whole process, but only after a failed
            // test.
            bool killProcess = m_listener.TestFinished(this);

            if (m_testStatus != CyTestStatus.PASS)
            {
                m_suiteFail++;
                if (m_brkOnChkFail && Debugger.IsAttached)
                {
                    Debugger.Break();
                }
                if (killProcess)
                {
                    Process.GetCurrentProcess().Kill();
                }
            }
            else
            {
                m_suitePass++;
                string competionProof = CyUnitTestUtils.GetTestTempPath(m_suiteName, m_fixtureName, m_testName, null);
            }
        }

        private void InvokeTest(object o)
        {
            // Runs on the test thread started by RunTest. The object argument is the
            // CyTestInvokeInfo passed to Start.
            CyTestInvokeInfo invoke = o as CyTestInvokeInfo;
            // Test methods are static, so Invoke gets null as its target and the harness as the
            // single argument.
            object[] parms = { this };
            try
            {
                // A fresh Utils is created for each test and disposed when the method returns or
                // throws. The finally block then sets it to null between tests.
                this.Utils = new CyUnitTestUtils(this);
                using (this.Utils)
                {
                    invoke.m_mi.Invoke(null, parms);
                }
            }
            catch (ThreadAbortException abort)
            {
                // An abort from the timeout path is not treated as a test exception. Only its
                // stack trace is kept, and the timeout flag decides the status.
                m_testFailStackTrace = abort.StackTrace;
            }
            catch (TargetInvocationException tie)
            {
                // Reflection wraps the test's own exception, so the inner one is what
                // CheckTestResults compares with CyTestExpectException.
                m_testFailException = tie.InnerException;                
                m_testFailStackTrace = m_testFailException.StackTrace;
            }
            catch (Exception e)
            {
                // Invoke's own errors, such as a test of the wrong signature, fail the test.
                m_testFailException = e;
                m_testFailStackTrace = e.StackTrace;
            }
            finally
            {
                this.Utils = null;
                // Signals the waiting RunTest for every outcome, including aborts and failures.
                invoke.TestReportFinished();
                try
                {
                    // Ends any Windows Forms message loop the test started on this thread. Any
                    // error from the call is swallowed, so the finally block always completes.
                    Application.ExitThread();
                }
                catch { }
            }
        }

        //
        // ICyTestHarness methods, allow test to register pass or fail by using
        // these methods
        //
        /// <summary>
        ///  The Check() method test whether the predicate is true, false  and reports 
        ///  a test failure if it is false.  
        /// </summary>
        /// <param name="condition">true or false predicate to test, a value of false causes the current test to report a failure</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerHidden]
        private void DoCheck(bool condition, string msg, int skipFrames)
        {
            // skipFrames counts the frames above DoCheck. Example: a test calls AreEqual, which
            // passes 2, and pvt_Fail receives 3. Inside pvt_Fail the frames are pvt_Fail, DoCheck,
            // AreEqual and then the test, so skipping 3 leaves the test's line as frame 0.
            bool result = condition;
            if (m_testExpectChkFail)
            {
                result = !condition;
            }
            if (!result)
            {
                pvt_Fail(skipFrames + 1, msg);
                if (Debugger.IsAttached && m_brkOnChkFail)
                {
                    Debugger.Break();
                }
            }
        }

        #region ICyTestHarness Members

        /// <summary>
        /// NoInlining keeps this frame on the stack, so the skip count of 2 still lands on the test
        /// that called it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerHidden]
        public void AreEqual(System.Int32 first, System.Int32 second)
        {
            this.DoCheck(first == second, null, 2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerHidden]
        public void AreEqual(System.UInt32 first, System.UInt32 second)
        {
            this.DoCheck(first == second, null, 2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerHidden]
        public void AreEqual(System.Int64 first, System.Int64 second)
        {
            this.DoCheck(first == second, null, 2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerHidden]
        public void AreEqual(System.UInt64 first, System.UInt64 second)
        {
            this.DoCheck(first == second, null, 2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerHidden]
        public void AreEqual(System.Single first, System.Single second)
        {
            // Uses exact comparison, so NaN never equals NaN and values that differ in the last
            // bit fail.
            this.DoCheck(first == second, null, 2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerHidden]
        public void AreEqual(System.Double first, System.Double second)
        {
            this.DoCheck(first == second, null, 2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerHidden]
        public void AreEqual(System.Boolean first, System.Boolean second)
        {
            this.DoCheck(first == second, null, 2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerHidden]
        public void AreEqual(System.String first, System.String second)
        {
            // The static string.Equals compares ordinally: two nulls are equal, while null and ""
            // are not.
            this.DoCheck(string.Equals(first, second), null, 2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerHidden]
        public void AreEqual(System.DateTime first, System.DateTime second)
        {
            this.DoCheck(first.Equals(second), null, 2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerHidden]
        public void AreEqual(System.TimeSpan first, System.TimeSpan second)
        {
            this.DoCheck(first.Equals(second), null, 2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerHidden]
        public void Check(bool condition)
        {
            this.DoCheck(condition, null, 2);
        }

        [DebuggerHidden]
        public void Check(bool condition, string msg)
        {
            this.DoCheck(condition, msg, 2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerHidden]
        public void Check(bool condition, string fmt, params object[] args)
        {
            // String.Format runs before the condition is looked at, so a bad format string throws
            // even when the condition is true.
            this.DoCheck(condition, String.Format(fmt, args), 2);
        }

        [DebuggerHidden]
        public void Check(CyErr err)
        {
            // Passes when err.IsOk is true; otherwise the error's Message becomes the failure
            // text.
            this.DoCheck(err.IsOk, err.Message, 2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerHidden]
        public void IsTrue(System.Boolean condition)
        {
            this.DoCheck(condition == true, null, 2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerHidden]
        public void IsFalse(System.Boolean condition)
        {
            this.DoCheck(condition == false, null, 2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerHidden]
        public void IsNull(System.Object obj)
        {
            this.DoCheck(obj == null, null, 2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerHidden]
        public void IsNotNull(System.Object obj)
        {
            this.DoCheck(obj != null, null, 2);
        }

        /// <summary>
        /// Same as Check(false, msg).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerHidden]
        public void Fail(string msg)
        {
            // Under CyTestExpectCheckFailure, the inversion in DoCheck turns this into a passing
            // check, and nothing is recorded.
            this.DoCheck(false, msg, 2);
        }

        /// <summary>
        /// Mark the state of the test harness as failed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerHidden]
        internal void pvt_Fail(int skipFrames, string msg)
        {
            // After skipping, frame 0 is the test's call site. Without debug symbols, the line
            // number comes back as 0 and the file name as null.
            System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace(skipFrames, true);
            m_testFailLineNum = st.GetFrame(0).GetFileLineNumber();
            m_testFailFileName = st.GetFrame(0).GetFileName();
            m_testFailStackTrace = st.ToString();
            m_testDidFailChk = true;
            m_testFailMsg = msg;
            // The status is set at once, so the listener's Report already sees FAIL_CHECK;
            // CheckTestResults keeps it unless a later rule overrides it.
            m_testStatus = CyTestStatus.FAIL_CHECK;
            m_listener.Report(this);
        }

        #endregion
    }
}
