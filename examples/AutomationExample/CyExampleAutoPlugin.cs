using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using NorleNo.Framework;
using NorleNo.JalneMex;

namespace AutomationExample
{
    /// <summary>
    /// An automation plug-in, run with "NorleNo.exe -.automator auto.txt": it rewrites the first
    /// line of its copy of prog/main.c (beside the plug-in in the output folder) and saves it,
    /// builds the project and prints the Build pane, then starts debugging on the stand-in chip and
    /// runs to the line in main's loop. It writes what it does to the console.
    /// </summary>
    public class CyExampleAutoPlugin : ICyAutoPlugin
    {
        private const int LoopLine = 13;
        private string m_dir;

        public void Initialize(ICyAutoAppInit init)
        {
            m_dir = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(CyExampleAutoPlugin).Assembly.Location), "prog"));
        }

        public void Execute(ICyAutoApp app)
        {
            ICyAutoFwkDoc doc;
            Check(app.DocumentManager.Open(Path.Combine(m_dir, "main.c"), out doc));
            ICyAutoFwkTextDoc text = doc.AsTextDocument;
            int length;
            Check(text.GetCharCount(0, out length));
            Check(text.SelectText(0, 0, 0, length));
            Check(text.DeleteText());
            Check(text.InsertTextAtCursor("/* Edited by the automation example at " + DateTime.Now.ToString("HH:mm:ss") + ". */"));
            Check(doc.Save());
            Console.WriteLine("Saved {0}", doc.FileName);

            ICyAutoFwkDoc project;
            Check(app.DocumentManager.Open(Path.Combine(m_dir, "prog.cyprj"), out project));
            NorleNoFramework.MainFramework.RaiseCommand(CyCommandID.ObtainID("Build", "Build"));
            app.OutputWindow.ActiveDisplay = CyAutoFwkOutputDisplay.CyAutoFwkOutputDisplay_Build;
            string build = WaitFor(() =>
            {
                string all;
                app.OutputWindow.GetAllText(out all);
                return all.Contains("Build succeeded.") || all.Contains("Build failed.") ? all : null;
            });
            Console.WriteLine("Build pane:{0}{1}", Environment.NewLine, build);

            NorleNoFramework.MainFramework.RaiseCommand(CyCommandID.ObtainID("Debug", "Start Debugging"));
            // Run to cursor is refused until the session halts at main.
            WaitFor(() =>
            {
                doc.Activate();
                ICyAutoDbgClient client = app.DebuggerClient;
                doc.AsTextDocument.SetCursorPosition(LoopLine, 0);
                CyAutoErr result = client.RunToCursor();
                return result.IsOk ? result : null;
            });
            Console.WriteLine("Ran to line {0} of main.c on {1}", LoopLine + 1, app.SelectedDebugTarget.PartName);
        }

        public void Cleanup()
        {
        }

        private static void Check(CyAutoErr err)
        {
            if (!err.IsOk)
            {
                throw new InvalidOperationException(err.Message);
            }
        }

        /// <summary>
        /// Keeps the window working until the step gives a result, for at most two minutes.
        /// </summary>
        private static T WaitFor<T>(Func<T> step) where T : class
        {
            DateTime end = DateTime.Now.AddMinutes(2);
            T result;
            while ((result = step()) == null)
            {
                if (DateTime.Now > end)
                {
                    throw new TimeoutException("The program did not get there in time.");
                }
                Application.DoEvents();
                Thread.Sleep(100);
            }
            return result;
        }
    }
}
