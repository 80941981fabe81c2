/*
 * Starts the framework with the -.automator argument and a data file, then raises the idle event
 * so the program runs the plug-in that the file names. CyEditingAutoPlugin, defined here, is that
 * plug-in. It edits the file at m_sourceFile through the automation interfaces and records what it
 * saw in the static fields m_replaced and m_selected, which the first test checks along with the
 * saved file. The second test names no plug-in and catches the failure message with a display that
 * only records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.JalneMex;
using Xunit;

namespace NorleNo.Framework.Tests
{
    /// <summary>
    /// Automation plug-ins run through -.automator as the program runs them.
    /// </summary>
    public class AutomationTests
    {
        /// <summary>
        /// Set by CyEditingAutoPlugin.Execute; static because the test never holds the plug-in
        /// instance.
        /// </summary>
        internal static List<string> m_replaced;
        internal static string m_selected;
        internal static readonly string m_sourceFile = Path.Combine(Path.GetTempPath(), "NorleNo.Framework.Tests", "auto.c");

        /// <summary>
        /// Writes an automation data file beside the test assembly and returns its path.
        /// </summary>
        private static string WriteDataFile(string name, string text)
        {
            // The data file goes beside the test assembly, which also holds CyEditingAutoPlugin.
            string file = Path.Combine(Path.GetDirectoryName(typeof(AutomationTests).Assembly.Location), name);
            File.WriteAllText(file, text);
            return file;
        }

        [Fact]
        public void APluginNamedByTheDataFileOpensEditsAndSavesADocument()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(m_sourceFile));
            File.WriteAllText(m_sourceFile, "int main(void)\n{\n}\n");
            // The second line names the test assembly file, where the program finds
            // CyEditingAutoPlugin; the first line is left empty.
            string data = WriteDataFile("auto.txt", "\n" + Path.GetFileName(typeof(AutomationTests).Assembly.Location) + "\n");
            using (NorleNoFramework fwk = FrameworkTests.Start("-.automator", data))
            {
                // The program runs the plug-in once its message loop is idle.
                Application.RaiseIdle(EventArgs.Empty);
                // The plug-in's steps in order: the inserted first line, main renamed to start,
                // and lines two and three each prefixed with //.
                Assert.Equal("// edited\n//int start(void)\n//{\n}\n", File.ReadAllText(m_sourceFile));
                Assert.Equal(new[] { m_sourceFile + "(2,5): int main(void)" }, m_replaced);
                Assert.Equal("int start(void)\n{\n", m_selected);
                // The plug-in's file stays open in the framework afterward, and it is the only
                // one.
                Assert.Equal(new[] { m_sourceFile }, fwk.GetOpenFileNames());
            }
        }

        [Fact]
        public void ADataFileNamingNoPluginIsReported()
        {
            // Both lines are empty, so no plug-in is named.
            string data = WriteDataFile("none.txt", "\n\n");
            using (NorleNoFramework fwk = FrameworkTests.Start("-.automator", data))
            {
                RecordingDisp disp = new RecordingDisp();
                // Added after the start and before the idle event, so the failure raised while
                // idle reaches it.
                CyApp.CurrentMsgMgr.AddUnattenedDisplay(disp);
                Application.RaiseIdle(EventArgs.Empty);
                // Exactly one message reaches the display.
                Assert.Equal(new[] { "AutomationFailed" }, disp.Shown.Select(m => m.MsgId));
            }
        }

        /// <summary>
        /// A message display that records each message instead of showing it and returns OK, so
        /// nothing waits on a user.
        /// </summary>
        private class RecordingDisp : CyStsMsgDisp
        {
            public readonly List<CyStsMsg> Shown = new List<CyStsMsg>();
            /// <summary>
            /// Lists no further displays.
            /// </summary>
            public override IEnumerable<ICyStsMsgDisp> Displays { get { return new ICyStsMsgDisp[0]; } }
            public override CyDialogResult DisplayMsg(CyStsMsgMgr msgMgr, string module, CyStsMsg msg, string msgSummary, string msgDesc)
            {
                Shown.Add(msg);
                return CyDialogResult.OK;
            }
            public override void UpdateNotices(IEnumerable<CyStsMsg> add, IEnumerable<CyStsMsg> remove) { }
            public override void Write(string msg, CyStsMsgLevel level, IEnumerable<CyDocLoc> locs) { }
        }
    }

    /// <summary>
    /// The automation plug-in of the tests: puts a comment line at the top of a source file,
    /// renames main with Replace All, selects two whole lines from the caret on the third and comments them.
    /// </summary>
    public class CyEditingAutoPlugin : ICyAutoPlugin
    {
        public void Initialize(ICyAutoAppInit init)
        {
        }

        public void Execute(ICyAutoApp app)
        {
            ICyAutoFwkDoc doc;
            app.DocumentManager.Open(AutomationTests.m_sourceFile, out doc);
            // Line and column count from 0, so (0, 0) is the very start of the file.
            doc.AsTextDocument.SetCursorPosition(0, 0);
            doc.AsTextDocument.InsertTextAtCursor("// edited\n");
            ICyAutoFwkFindEngine engine;
            List<string> replaced;
            app.DocumentManager.FindReplace(CyAutoFwkFindLookIn.CurrentDocument,
                new CyAutoFwkFindInfo { FindWhat = "main", ReplaceWith = "start", MatchWholeWord = true }, out engine);
            engine.ReplaceAll(out replaced);
            AutomationTests.m_replaced = replaced;
            doc.AsTextDocument.SetCursorPosition(3, 1);
            doc.AsTextDocument.SelectText(1, 0, 3, 0);
            AutomationTests.m_selected = doc.AsTextDocument.SelectedText;
            // Puts // at the start of each selected line and leaves "}" untouched.
            doc.AsTextDocument.CommentSelectedText();
            // Writes the edits to m_sourceFile, which the test reads back.
            doc.Save();
        }

        public void Cleanup()
        {
        }
    }
}
