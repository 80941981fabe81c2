/*
 * Debug helpers: SetupErrorBox swaps the process's default trace listener for a
 * CyAppTraceListener, Abort breaks into an attached debugger and then ends the process with a
 * given exit code, and LeakGuard returns a disposable CyLeakGuard built with a memory limit in
 * megabytes.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;

namespace NorleNo.Common.Base
{
    //
    // Class encapsulating debug utilities.
    //
    public static class CyDebug
    {
        public const string CYCM_DEBUG_ERRORBOX = "CYCM_DEBUG_ERRORBOX";
        public const string CYCM_DEBUG_NOREPLACE = "CYCM_DEBUG_NOREPLACE";
        public static void SetupErrorBox()
        {
            // Setting the variable to exactly "1" leaves the trace listeners untouched; any other
            // value, or no value, lets the replacement run.
            if (Environment.GetEnvironmentVariable(CYCM_DEBUG_NOREPLACE) == "1")
            {
                return;
            }
            // The lock makes the scan and the changes below one step, so two concurrent calls of
            // this method cannot both add a CyAppTraceListener.
            lock (m_lock)
            {
                TraceListener defaultListener = null;
                TraceListener galdeniaErrorListener = null;

                TraceListenerCollection listeners = Trace.Listeners;
                // Matching listeners are only remembered here and changed after the loop, because
                // removing from the collection while enumerating it would break the enumeration.
                foreach (TraceListener listener in listeners)
                {
                    if (listener is DefaultTraceListener)
                    {
                        defaultListener = listener;
                    }
                    if (listener is CyAppTraceListener)
                    {
                        galdeniaErrorListener = listener;
                    }
                }

                // If assert failed, show graphical dialog box.
                if (defaultListener != null)
                {
                    listeners.Remove(defaultListener);
                }

                // Adding only when none is present keeps repeated calls from stacking several
                // CyAppTraceListener instances.
                if (galdeniaErrorListener == null)
                {
                    CyAppTraceListener v = new CyAppTraceListener();
                    listeners.Add(v);
                }
            }
        }

        public static void Abort(string msg, CyExitCode exitCode)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }

            // Any exception from Application.Exit is swallowed so that Environment.Exit below
            // always runs and ends the process with exitCode.
            try
            {
                Application.Exit();
            }
            catch
            {
            }
            Environment.Exit((int)exitCode);
        }

        [DebuggerHidden]
        [Obsolete("Forcing the debugger to attach. DO NOT merge to main.")]
        public static void AttachDebugger()
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }

		// Convenience. Used to enable you to comment out the code *using* the variable when you're done with it in debugging,
		// or if you have a really good reason for ignoring a param the routine takes.
        public static void SuppressUnusedForDebug(object item)
        {
        }

        public static void Assert(bool condition)
        {
            Debug.Assert(condition);
        }

        public static IDisposable LeakGuard()
        {
            // The default limit is 60 MB.
            return LeakGuard(60L);
        }

        public static IDisposable LeakGuard(long limitInMB)
        {
            return new CyLeakGuard(limitInMB);
        }


        private static object m_lock = new object();
    }
}
