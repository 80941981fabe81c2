/*
 * Checks the status message manager, its text form of notices and the CyHarness test runner. A
 * recording display captures the lines and messages the manager forwards, so the tests can check
 * formatting, the wording of internal errors, removal of a display, and a warning's round trip
 * through CyStsMsgNoticeSerializer and CyStsMsgNoticeDeserializer. The classes marked
 * CyTestFixture are inputs for CyHarness: one passes through an expected exception and a
 * dependency, and the others fail for a missing exception, a non-static test, an unknown
 * dependency, or a failure in the first repetition. The xUnit tests at the end run them and check
 * the results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;
using Xunit;

namespace NorleNo.Common.Base.Tests
{
    public class FoundationStsMsgTests
    {
        // A display that keeps what reaches it, answering messages with YES.
        private class RecordingDisp : CyStsMsgDisp
        {
            /// <summary>
            /// Lines keeps the text of each Write call and Shown each message passed to DisplayMsg.
            /// </summary>
            public readonly List<string> Lines = new List<string>();
            public readonly List<CyStsMsg> Shown = new List<CyStsMsg>();
            /// <summary>
            /// This display has no displays of its own below it.
            /// </summary>
            public override IEnumerable<ICyStsMsgDisp> Displays { get { return new ICyStsMsgDisp[0]; } }
            public override CyDialogResult DisplayMsg(CyStsMsgMgr msgMgr, string module, CyStsMsg msg, string msgSummary, string msgDesc)
            {
                Shown.Add(msg);
                return CyDialogResult.YES;
            }
            public override void UpdateNotices(IEnumerable<CyStsMsg> add, IEnumerable<CyStsMsg> remove) { }
            public override void Write(string msg, CyStsMsgLevel level, IEnumerable<CyDocLoc> locs) { Lines.Add(msg); }
        }

        [Fact]
        public void StatusMessagesReachTheDisplay()
        {
            CyStsMsgMgr mgr = new CyStsMsgMgr();
            RecordingDisp disp = new RecordingDisp();
            mgr.AddUnattenedDisplay(disp);
            // Adding the display sets its Owner to the manager.
            Assert.Same(mgr, disp.Owner);

            mgr.WriteLine("Build {0} done", 3);
            // WriteLine fills the format arguments and appends "\n", whatever Environment.NewLine
            // is on the platform.
            Assert.Equal("Build 3 done\n", Assert.Single(disp.Lines));

            // InternalError shows an ERROR message and hands back the display's answer, YES here.
            Assert.Same(CyStsMsgDisp.CyDialogResult.YES, bse.InternalError(mgr, "norleno", "boom"));
            CyStsMsg shown = Assert.Single(disp.Shown);
            Assert.Equal(CyStsMsgType.ERROR, shown.MsgType);
            // The shown text starts with its source, bse.InternalError, then names the module and
            // the detail.
            Assert.Equal("bse.InternalError: An internal error occurred in norleno: boom", shown.MsgDisp);

            mgr.RemoveUnattendedDisplay(disp);
            mgr.WriteLine("gone");
            // The line written after removal never reached the display, so it still holds one.
            Assert.Single(disp.Lines);
        }

        [Fact]
        public void NoticesSurviveTheTextForm()
        {
            // A serializer display turns a shown message into a notice line on a second manager;
            // the deserializer reads it back into a notice set.
            CyStsMsgMgr mgr = new CyStsMsgMgr(), log = new CyStsMsgMgr();
            RecordingDisp logDisp = new RecordingDisp();
            log.AddUnattenedDisplay(logDisp);
            mgr.AddUnattenedDisplay(new CyStsMsgNoticeSerializer(log));
            // Path.Combine gives the path the platform's separator; the parsed notice reports only
            // main.c as its file name.
            CyDocLoc loc = new CyDocLoc(Path.Combine("dir", "main.c"), "12,4", "line 12");
            // The summary holds a semicolon and a closing bracket, so the round trip shows the
            // notice text keeps them intact.
            mgr.ShowMsg("bse", "X1", "full", "summary; with ]", "desc", null, CyStsMsgLevel.LEVEL_1,
                        CyStsMsgType.WARNING, CyStsMsgResult.OK, loc);

            CyStsMsgNoticeDeserializer reader = new CyStsMsgNoticeDeserializer(mgr);
            CyStsMsg notice;
            // TrimEnd drops the line ending Write added; Parse returns whether the text was a
            // notice and gives the notice back through its out argument.
            Assert.True(reader.Parse(Assert.Single(logDisp.Lines).TrimEnd(), null, out notice));
            Assert.Equal("summary; with ]", notice.MsgSummary);
            Assert.Equal(CyStsMsgType.WARNING, notice.MsgType);
            Assert.Equal(loc, Assert.Single(notice.Locs));
            Assert.Equal("main.c", notice.FileNames);
            Assert.Contains(notice, reader.NoticeSet.Notices);
            // A bracketed line with too few fields is not taken as a notice.
            Assert.False(CyStsMsgNoticeDeserializer.IsNotice("[Notice;broken]"));
        }
    }

    [CyTestFixture]
    public class FoundationHarnessFixture
    {
        /// <summary>
        /// Static, so the two tests share it; the xUnit test resets it before each run.
        /// </summary>
        public static int Runs;

        [CyTest]
        [CyTestExpectException(typeof(InvalidOperationException))]
        public static void ThrowsAsExpected(ICyTestHarness h)
        {
            // The run is counted before the throw; the expected-exception attribute turns the
            // throw into a pass.
            Runs++;
            h.AreEqual(2, 1 + 1);
            throw new InvalidOperationException("expected");
        }

        /// <summary>
        /// The argument names the test that runs first, so this one sees Runs equal to 1 and raises
        /// it to 2.
        /// </summary>
        [CyTest("ThrowsAsExpected")]
        public static void RunsAfterItsDependency(ICyTestHarness h)
        {
            h.AreEqual(1, Runs);
            h.AreEqual((string)null, null);
            Runs++;
        }
    }

    [CyTestFixture]
    public class FoundationFlakyFixture
    {
        public static int Runs;

        [CyTest]
        public static void FailsOnlyTheFirstTime(ICyTestHarness h)
        {
            // Runs starts at 0, so the first call checks 0 > 0 and fails, and any later call
            // passes.
            h.Check(Runs++ > 0);
        }
    }

    [CyTestFixture]
    public class FoundationFailingFixture
    {
        /// <summary>
        /// Expecting an exception from an empty body makes this test fail.
        /// </summary>
        [CyTest]
        [CyTestExpectException(typeof(InvalidOperationException))]
        public static void DoesNotThrow(ICyTestHarness h)
        {
        }
    }

    [CyTestFixture]
    public class FoundationUnrunnableFixture
    {
        /// <summary>
        /// An instance method, which the harness reports as a failure.
        /// </summary>
        [CyTest]
        public void NotStatic(ICyTestHarness h)
        {
        }
    }

    [CyTestFixture]
    public class FoundationMissingDependencyFixture
    {
        /// <summary>
        /// The dependency names no test of the fixture, so the harness reports a failure.
        /// </summary>
        [CyTest("NoSuchTest")]
        public static void NeverRuns(ICyTestHarness h)
        {
        }
    }

    public class FoundationHarnessTests
    {
        [Fact]
        public void HarnessRunsFixtureWithExpectedException()
        {
            FoundationHarnessFixture.Runs = 0;
            // RunFixture returns true only when its tests pass; both ran, leaving Runs at 2.
            Assert.True(CyHarness.RunFixture(typeof(FoundationHarnessFixture), new string[0]));
            Assert.Equal(2, FoundationHarnessFixture.Runs);
            Assert.False(CyHarness.RunFixture(typeof(FoundationFailingFixture), new string[0]));
        }

        [Fact]
        public void HarnessFailsTestsItCannotRun()
        {
            Assert.False(CyHarness.RunFixture(typeof(FoundationUnrunnableFixture), new string[0]));
            Assert.False(CyHarness.RunFixture(typeof(FoundationMissingDependencyFixture), new string[0]));
        }

        [Fact]
        public void SuiteFailsWhenAnEarlierRepetitionFailed()
        {
            FoundationFlakyFixture.Runs = 0;
            // The repetitions flag with 2 runs the selected tests twice and -Test picks this
            // fixture's tests by pattern; the first repetition fails, so the suite fails although
            // the second passes, and Runs ends at 2.
            Assert.False(CyHarness.RunSuite(typeof(FoundationFlakyFixture).Assembly, "flaky",
                new[] { CyHarness.REPETITIONS_FLAG, "2", "-Test", "FoundationFlakyFixture.*" }));
            Assert.Equal(2, FoundationFlakyFixture.Runs);
        }
    }
}
