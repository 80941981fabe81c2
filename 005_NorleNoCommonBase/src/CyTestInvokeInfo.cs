using System;
using System.Reflection;
using System.Threading;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// One run of a test method on its own thread: the harness waits for the finished signal and
    /// aborts the thread when the wait runs out.
    /// </summary>
    internal class CyTestInvokeInfo : IDisposable
    {
        public readonly MethodInfo m_mi;
        private readonly ICyTestListener m_listener;
        private readonly ManualResetEvent m_finished = new ManualResetEvent(false);

        public CyTestInvokeInfo(MethodInfo mi, ICyTestListener listener)
        {
            m_mi = mi;
            m_listener = listener;
        }

        /// <summary>
        /// Waits for the test to finish, at most timeoutSec seconds (no limit when negative).
        /// True when the wait ran out.
        /// </summary>
        public bool WaitForTest(Thread t, int timeoutSec)
        {
            bool finished = m_finished.WaitOne(timeoutSec < 0 ? Timeout.Infinite : timeoutSec * 1000);
            if (finished)
            {
                t.Join();
            }
            return !finished;
        }

        /// <summary>
        /// Aborts the test thread; true when the test had still not finished.
        /// </summary>
        public bool Abort(Thread t)
        {
            if (m_finished.WaitOne(0))
            {
                return false;
            }
            t.Abort();
            t.Join();
            return true;
        }

        /// <summary>
        /// Called on the test thread when the test method has returned or thrown.
        /// </summary>
        public void TestReportFinished()
        {
            m_finished.Set();
        }

        public void Dispose()
        {
            m_finished.Close();
        }
    }
}
