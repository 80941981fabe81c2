/*
 * Types for a unit test framework: the outcome of a test, the kinds of test as flags, and
 * information about a suite, fixture and test in three layered interfaces. There is also a
 * listener called as suites, fixtures and tests start and finish, and the assertion methods a test
 * harness offers.
 */
using System;
using System.Windows.Forms;



namespace NorleNo.Common.Base
{
    // ------------------------------------------------------------------------
    public enum CyTestStatus
    {
        PASS,
        FAIL_CHECK,
        FAIL_EXCEPTION,
        FAIL_TIMEOUT,
        FAIL_NO_EXCEPTION,
        FAIL_NO_TIMEOUT,
        FAIL_WRONG_EXCEPTION,
    }


    // ------------------------------------------------------------------------
    [FlagsAttribute]
    public enum CyTestType : UInt64
    {
        /// <summary>
        /// ShortTests is 0 and so sets no bit; it is the value left when no other flag is set, and
        /// HasFlag(ShortTests) is true for every value.
        /// </summary>
        ShortTests = 0,
        LongTests = 1,
        HarnessNegativeTests = 2,
        DebuggerLongTests = 4,
        DataToolManualTests = 8,
        GraphicalTests = 16,
    }


    // ------------------------------------------------------------------------
    public interface ICySuiteInfo
    {
        string SuiteName { get; }
        int TestsPassed { get; }
        int TestsFailed { get; }
        int TestsRan { get; }
    }


    // ------------------------------------------------------------------------
    public interface ICyFixtureInfo : ICySuiteInfo
    {
        /// <summary>
        /// ICyFixtureInfo extends ICySuiteInfo, and ICyTestInfo extends it in turn, so a test's
        /// info also carries its fixture and suite names and counts.
        /// </summary>
        string FixtureName { get; }
        bool GatherMemoryUsage { get; }
    }


    // ------------------------------------------------------------------------
    public interface ICyTestInfo : ICyFixtureInfo
    {
        string TestName { get; }
        CyTestStatus Status { get; }
        int FailureLineNumber { get; }
        string FailureFileName { get; }
        string FailureStackTrace { get; }
        string FailureMessage { get; }
        Exception Exception { get; }
        int Timeout { get; }
    }


    // ------------------------------------------------------------------------
    public interface ICyTestListener
    {
        void SuiteStarted(ICySuiteInfo info);
        void SuiteFinished(ICySuiteInfo info);
        void FixtureStarted(ICyFixtureInfo info);
        void FixtureFinished(ICyFixtureInfo info);
        void TestStarted(ICyTestInfo info);
        /// <summary>
        /// TestFinished and Report return bool, unlike the other listener callbacks.
        /// </summary>
        bool TestFinished(ICyTestInfo info);
        bool Report(ICyTestInfo info);
        void Write(string fmt, params object[] args);
    }


    // ------------------------------------------------------------------------
    public interface ICyTestHarness
    {
        CyUnitTestUtils Utils { get; }
        CyTestType TestType { get; }

        /// <summary>
        /// AreEqual has one overload per type, so arguments of mixed types bind by C# overload
        /// rules; for example, an int and a long pick the long overload.
        /// </summary>
        void AreEqual(int first, int second);
        void AreEqual(uint first, uint second);
        void AreEqual(long first, long second);
        void AreEqual(ulong first, ulong second);
        void AreEqual(float first, float second);
        void AreEqual(double first, double second);
        void AreEqual(bool first, bool second);
        void AreEqual(string first, string second);
        void AreEqual(DateTime first, DateTime second);
        void AreEqual(TimeSpan first, TimeSpan second);
        void Check(bool condition);
        void Check(bool condition, string msg);
        void Check(bool condition, string fmt, params object[] args);
        void Check(CyErr err);
        void IsTrue(bool condition);
        void IsFalse(bool condition);
        void IsNull(object obj);
        void IsNotNull(object obj);
        void Fail(string msg);
    }
}
