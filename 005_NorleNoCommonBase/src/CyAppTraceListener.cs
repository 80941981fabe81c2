/*
 * Reports assertion failures from the System.Diagnostics trace system on standard error and then
 * decides how to react. The constructor reads the CYCM_DEBUG_ERRORBOX environment variable once to
 * choose between an interactive response and an immediate CyDebug.Abort. When a failure arrives,
 * the two override Fail methods forward to a three-argument Fail. That method captures a stack
 * trace, formats a report with GetMessage, and writes it through Write. It then breaks into a
 * debugger, shows CyAssertDialog, or aborts.
 */
using System;
using System.Diagnostics;
using NorleNo.Common.Base.Dialogs;
using System.Text;
using System.Windows.Forms;

namespace NorleNo.Common.Base
{
    class CyAppTraceListener : TraceListener
    {
        /// <summary>
        /// Starts true, and only the constructor clears it.
        /// </summary>
        bool m_displayFailGUI = true;

        public CyAppTraceListener()
        {
            string cycNofail = System.Environment.GetEnvironmentVariable("CYCM_DEBUG_ERRORBOX");
            // "0" turns the GUI off, while "1" or an unset variable keeps it on. Any other value
            // prints a warning and also keeps it on.
            if (cycNofail == "0")
            {
                m_displayFailGUI = false;
            }
            else if (cycNofail != "1")
            {
                if (cycNofail != null)
                {
                    System.Console.Error.WriteLine( "CYCM_DEBUG_ERRORBOX environment variable has unexpected value -- ignoring");
                }
            }
        }

        [DebuggerHidden]
        public override void Fail(string message)
        {
            // Both overloads pass the same skip count of 4, so the trace leaves out its top four
            // frames.
            Fail(message, null, 4);
        }

        [DebuggerHidden]
        public override void Fail(string message, string detailMessage)
        {
            Fail(message, detailMessage, 4);
        }

        string GetMessage(string message, string detailMessage, string stackTrace)
        {
            StringBuilder sb = new StringBuilder();

            // A null message or detail drops its whole section, but the stack trace section is
            // always added.
            if (message != null)
            {
                sb.AppendLine("Standard Message:").AppendLine(message).AppendLine().AppendLine();
            }

            if (detailMessage != null)
            {
                sb.AppendLine("Detailed Message:").AppendLine(detailMessage).AppendLine().AppendLine();
            }

            sb.AppendLine().AppendLine("Stack Trace:").AppendLine(stackTrace);

            return sb.ToString();
        }
        

        [DebuggerHidden]
        public void Fail(string message, string detailMessage, int stackCountToSkip)
        {
            string stackTrace;

            try
            {
                // Passing true asks for file and line information. If capture throws, the
                // exception text takes the trace's place so the report is still produced.
                System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace(stackCountToSkip, true);
                stackTrace = trace.ToString();
            }
            catch (Exception e)
            {
                stackTrace = "Unable to get stack trace: " + e.Message;
            }

            string text = GetMessage(message, detailMessage, stackTrace);

            // The report reaches standard error before any break, dialog or abort.
            Write(text);

            if (m_displayFailGUI)
            {
                // With a debugger attached it breaks instead of showing the dialog, and Fail then
                // returns normally.
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
                else
                {
                    DialogResult res = CyAssertDialog.ShowDialog(text);
                    switch (res)
                    {
                        case DialogResult.Abort:
                            CyDebug.Abort("Assertion failed. Terminating the process at the users request.", CyExitCode.ASSERT);
                            break;
                        case DialogResult.Retry:
                            // For Retry, it breaks if a debugger is now attached and otherwise
                            // asks to launch one.
                            if (Debugger.IsAttached)
                            {
                                Debugger.Break();
                            }
                            else
                            {
                                Debugger.Launch();
                            }
                            break;
                        case DialogResult.Ignore:
                            break;
                        // Any dialog result other than Abort, Retry or Ignore also leads to
                        // CyDebug.Abort.
                        default:
                            CyDebug.Abort("Assertion failed. Unexpected response from assertion handler!", CyExitCode.ASSERT);
                            break;
                    }
                }
            }
            else
            {
                CyDebug.Abort("Assertion Failed. Assert GUI disabled -- terminating the process.", CyExitCode.ASSERT);
            }
        }

        public override void Write(string message)
        {
            // Standard error is flushed after each write so the output is not held back if an
            // abort follows.
            if( NeedIndent ) 
            {
                WriteIndent();
            }
            Console.Error.Write(message);
            Console.Error.Flush();
        }

        public override void WriteLine(string message)
        {
            if( NeedIndent )
            {
                WriteIndent();
            }

            Console.Error.WriteLine(message);
            Console.Error.Flush();
        }
    }
}
