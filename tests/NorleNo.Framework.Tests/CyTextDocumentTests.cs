/*
 * Drives the text editor inside a fully started framework. Files are opened directly, through the
 * File Open dialog, by drag-and-drop and by going to a document location. They are then edited,
 * saved, closed and reopened through the framework's commands. A modal dialog blocks the command
 * that shows it, so WhenDialogShows is set up before the command is raised and answers the dialog
 * from the idle event of the dialog's own message loop. AllControls finds the controls to fill in
 * or click, Drop calls the form's protected drag-and-drop handler through reflection, and
 * CyTestIndicator gives margin marks a known colour and precedence to check by pixel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Framework;
using Xunit;

namespace NorleNo.Framework.Tests
{
    /// <summary>
    /// The source editor that the framework opens files with, in the framework started as the
    /// program starts it.
    /// </summary>
    public class CyTextDocumentTests
    {
        static CyTextDocumentTests()
        {
            // Mono's file dialog starts in the desktop folder when the folder it last showed is gone,
            // and stops on a message box when that does not exist either.
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", Path.GetTempPath());
        }

        /// <summary>
        /// Writes text to a file of the given name in the framework tests' temporary folder and
        /// returns its path.
        /// </summary>
        private static string WriteFile(string name, string text)
        {
            string path = Path.Combine(FrameworkTests.TempFolder(), name);
            File.WriteAllText(path, text);
            return path;
        }

        private static void Drop(NorleNoFramework fwk, params string[] files)
        {
            // The drop carries the paths in the file-drop format.
            DataObject data = new DataObject(DataFormats.FileDrop, files);
            // OnDragDrop is protected, so it is invoked through reflection to run the form's drop
            // handling without a real drag; the effects given are Copy.
            typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(fwk.Form, new object[] { new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) });
        }

        /// <summary>
        /// Runs <paramref name="onDialog"/> on the first modal form other than the main window once
        /// it shows.
        /// </summary>
        private static void WhenDialogShows(NorleNoFramework fwk, Action<Form> onDialog)
        {
            // Set to null first so the delegate below can refer to itself to unsubscribe.
            EventHandler onIdle = null;
            // Checks on every idle pass, since the dialog appears only after the command starts
            // and idle keeps firing inside its modal loop.
            onIdle = delegate
            {
                // The main window is excluded and only a visible modal form counts, so any other
                // form is passed over.
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != fwk.Form && f.Visible && f.Modal);
                if (dialog != null)
                {
                    // Unsubscribes before acting, so onDialog runs once even if it lets more idle
                    // events fire.
                    Application.Idle -= onIdle;
                    onDialog(dialog);
                }
            };
            Application.Idle += onIdle;
        }

        /// <summary>
        /// Depth-first and parent-first: each control comes before its children, and one control's
        /// children come before its next sibling.
        /// </summary>
        private static IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in AllControls(c))
                {
                    yield return child;
                }
            }
        }

        [Fact]
        public void FilesOpenedShowInTheirOwnTabs()
        {
            string openedDirectly = WriteFile("hello.c", "int main(void)\n{\n    return 0;\n}\n");
            string opened = WriteFile("start.s", "loop:\n    b loop\n");
            using (NorleNoFramework fwk = FrameworkTests.Start())
            {
                CyErr err;
                fwk.DocumentManager.OpenFile(openedDirectly, out err);
                WhenDialogShows(fwk, dialog =>
                {
                    // The file name box is the first combo box whose style accepts typed text;
                    // typing the full path and clicking Open opens that file.
                    AllControls(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = opened;
                    AllControls(dialog).OfType<Button>().First(b => b.Text == "Open").PerformClick();
                });
                // The handler set above answers the Open dialog while this call is still running.
                Assert.True(fwk.RaiseCommand(CyCommandIDs.FileOpen));

                // Files are listed in the order they were opened.
                Assert.Equal(new[] { openedDirectly, opened }, fwk.GetOpenFileNames());
                CyTextDocument[] docs = fwk.DocumentManager.GetOpenDocuments().Cast<CyTextDocument>().ToArray();
                Assert.Equal(new[] { "hello.c", "start.s" }, docs.Select(d => d.TabText));
                Assert.Equal("int main(void)\n{\n    return 0;\n}\n", docs[0].Editor.Document.Text);
                // The file opened last is the selected document.
                Assert.Same(docs[1], fwk.SelectedDocument);
                // Different parents mean each document sits in its own tab.
                Assert.NotSame(docs[0].Parent, docs[1].Parent);
            }
        }

        [Fact]
        public void AnEditIsSavedAndShowsAfterClosingAndReopening()
        {
            // The file has \r\n line ends, so the save below can show they are kept.
            string path = WriteFile("main.c", "int x;\r\n");
            using (NorleNoFramework fwk = FrameworkTests.Start())
            {
                CyErr err;
                CyTextDocument doc = (CyTextDocument)fwk.DocumentManager.OpenFile(path, out err);
                Assert.False(doc.IsModified);
                // Puts the caret at the end of the text with an empty selection, so setting
                // SelectedText appends.
                doc.Editor.Select(doc.Editor.TextLength, 0);
                doc.Editor.SelectedText = "int y;\n";
                Assert.True(doc.IsModified);
                // An unsaved change shows as * after the file name in the tab.
                Assert.Equal("main.c*", doc.TabText);

                Assert.True(fwk.RaiseCommand(CyCommandIDs.FileSave));
                Assert.False(doc.IsModified);
                Assert.Equal("main.c", doc.TabText);
                // The file keeps its own line ends.
                Assert.Equal("int x;\r\nint y;\r\n", File.ReadAllText(path));

                // Closing the only, just-saved document asks nothing and leaves no files open.
                Assert.True(fwk.RaiseCommand(CyCommandIDs.FileClose));
                Assert.Empty(fwk.GetOpenFileNames());
                doc = (CyTextDocument)fwk.DocumentManager.OpenFile(path, out err);
                // The editor holds \n line ends whatever the file uses; the \r\n return only when
                // saving.
                Assert.Equal("int x;\nint y;\n", doc.Editor.Document.Text);
            }
        }

        [Fact]
        public void ExitAsksAboutAModifiedDocumentAndCancelKeepsTheWindowAndTheEdit()
        {
            string path = WriteFile("exit.c", "int x;\n");
            using (NorleNoFramework fwk = FrameworkTests.Start())
            {
                CyErr err;
                CyTextDocument doc = (CyTextDocument)fwk.DocumentManager.OpenFile(path, out err);
                // The caret is still at the start of the just-opened file, so the text goes before
                // "int x;".
                doc.Editor.SelectedText = "// ";
                // Registered before FileExit, whose prompt about the unsaved change would
                // otherwise wait on a user.
                WhenDialogShows(fwk, dialog => AllControls(dialog).OfType<Button>().Single(b => b.Text == "Cancel").PerformClick());
                // RaiseCommand still returns true when the exit is cancelled.
                Assert.True(fwk.RaiseCommand(CyCommandIDs.FileExit));

                Assert.True(fwk.Form.Visible);
                Assert.Same(doc, fwk.SelectedDocument);
                Assert.Equal("// int x;\n", doc.Editor.Document.Text);
                // Cancel saved nothing, so the file on disk keeps its old text.
                Assert.Equal("int x;\n", File.ReadAllText(path));
            }
        }

        [Fact]
        public void FileThatCannotBeWrittenIsReportedAndStaysModified()
        {
            string path = WriteFile("gone.c", "int x;\n");
            using (NorleNoFramework fwk = FrameworkTests.Start())
            {
                // An output pane for the framework's debug output, added as an unattended display,
                // gathers the messages so the test can search its text instead of waiting on a
                // dialog.
                CyOutputWindowPane pane = new CyOutputWindowPane(NorleNo.JalneMex.CyAutoFwkOutputDisplay.CyAutoFwkOutputDisplay_Debug.ToString());
                CyApp.CurrentMsgMgr.AddUnattenedDisplay(new CyStsMsgDispOutputLog(pane));
                CyErr err;
                CyTextDocument doc = (CyTextDocument)fwk.DocumentManager.OpenFile(path, out err);
                doc.Editor.SelectedText = "// ";
                // Deleting the whole folder makes the later writes to this path fail.
                Directory.Delete(Path.GetDirectoryName(path), true);

                // Save reports the failure in the pane rather than returning it, and the document
                // stays modified.
                doc.Save();
                Assert.True(doc.IsModified);
                Assert.Contains("could not be saved", pane.Pane.Text);
                // SaveAs to the same, now missing, path returns the failure.
                Assert.False(doc.SaveAs(doc.GetSaveAsInfo(path)).IsOk);

                // Yes on the close prompt saves nothing, so the document stays open.
                WhenDialogShows(fwk, dialog => AllControls(dialog).OfType<Button>().Single(b => b.Text == "Yes").PerformClick());
                // The command returns true though the document stays open, as the failed save
                // leaves it modified.
                Assert.True(fwk.RaiseCommand(CyCommandIDs.FileClose));
                Assert.Same(doc, fwk.SelectedDocument);
                Assert.True(doc.IsModified);
            }
        }

        [Fact]
        public void EditAndWindowItemsAreEnabledWithADocument()
        {
            string path = WriteFile("edit.c", "abc\n");
            // Items that need only an open document, with or without a selection or an edit.
            CyCommandID[] ids = { CyCommandIDs.EditPaste, CyCommandIDs.EditSelectAll, CyCommandIDs.FileSaveAs,
                CyCommandIDs.FileClose, CyCommandIDs.WindowCloseAllDocuments };
            using (NorleNoFramework fwk = FrameworkTests.Start())
            {
                // Command states change only when asked to, so each check follows
                // UpdateCommandValidity.
                fwk.UpdateCommandValidity();
                // With no document open, all five are disabled.
                Assert.All(ids, id => Assert.False(fwk.GetCommand(id).Enabled));

                CyErr err;
                CyTextDocument doc = (CyTextDocument)fwk.DocumentManager.OpenFile(path, out err);
                fwk.UpdateCommandValidity();
                Assert.All(ids, id => Assert.True(fwk.GetCommand(id).Enabled));
                // Copy, Cut and Delete wait for a selection, Undo for an edit.
                Assert.False(fwk.GetCommand(CyCommandIDs.EditDelete).Enabled);
                Assert.False(fwk.GetCommand(CyCommandIDs.EditUndo).Enabled);

                Assert.True(fwk.RaiseCommand(CyCommandIDs.EditSelectAll));
                fwk.UpdateCommandValidity();
                // Once there is a selection, Delete is enabled.
                Assert.True(fwk.GetCommand(CyCommandIDs.EditDelete).Enabled);
                // Deleting the whole selection empties the document.
                Assert.True(fwk.RaiseCommand(CyCommandIDs.EditDelete));
                Assert.Equal(string.Empty, doc.Editor.Document.Text);
            }
        }

        [Fact]
        public void FileNewMakesAnUntitledFileThatSaveAsNames()
        {
            // WriteFile is called only to find the temporary folder; first.c is created there by
            // the save below.
            string path = Path.Combine(Path.GetDirectoryName(WriteFile("x.txt", "")), "first.c");
            using (NorleNoFramework fwk = FrameworkTests.Start())
            {
                string[] kinds = null;
                // The new-file dialog lists the kinds of file; the first, C File, is chosen and
                // the dialog is closed with OK.
                WhenDialogShows(fwk, dialog =>
                {
                    ListView list = AllControls(dialog).OfType<ListView>().Single();
                    kinds = list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
                    list.Items[0].Selected = true;
                    // Setting DialogResult on a modal form closes it.
                    dialog.DialogResult = DialogResult.OK;
                });
                Assert.True(fwk.RaiseCommand(CyCommandIDs.FileNew));
                Assert.Equal(new[] { "C File", "Header File", "Assembly File", "Text File" }, kinds);

                CyTextDocument doc = (CyTextDocument)fwk.SelectedDocument;
                // A new file has no canonical name until it is saved, and its tab shows the
                // default name main.c with the unsaved mark.
                Assert.Null(doc.CanonicalName);
                Assert.Equal("main.c*", doc.TabText);
                doc.Editor.SelectedText = "int z;\n";

                // SaveAs takes the save information built for path, names the document after it
                // and clears the unsaved mark.
                Assert.True(doc.SaveAs(doc.GetSaveAsInfo(path)).IsOk);
                Assert.Equal(path, doc.CanonicalName);
                Assert.Equal("first.c", doc.TabText);
                // A new file has no line ends of its own, so \n is written as the platform's
                // newline.
                Assert.Equal("int z;" + Environment.NewLine, File.ReadAllText(path));
            }
        }

        [Fact]
        public void AFileNoEditorHandlesGivesTheFrameworksMessage()
        {
            string path = WriteFile("notes.xyz", "text");
            using (NorleNoFramework fwk = FrameworkTests.Start())
            {
                CyOutputWindowPane pane = new CyOutputWindowPane(NorleNo.JalneMex.CyAutoFwkOutputDisplay.CyAutoFwkOutputDisplay_Debug.ToString());
                CyApp.CurrentMsgMgr.AddUnattenedDisplay(new CyStsMsgDispOutputLog(pane));
                // No editor is registered for .xyz, so the dropped file is reported in the pane
                // and nothing opens.
                Drop(fwk, path);
                Assert.Empty(fwk.GetOpenFileNames());
                Assert.Contains("could not be opened: No editor is registered", pane.Pane.Text);
            }
        }

        [Fact]
        public void IndicatorsShowInTheMarginByPrecedenceAndAMarginClickNamesTheLine()
        {
            string path = WriteFile("marks.c", "a\nb\nc\nd\ne\n");
            using (NorleNoFramework fwk = FrameworkTests.Start())
            {
                CyErr err;
                CyTextDocument doc = (CyTextDocument)fwk.DocumentManager.OpenFile(path, out err);
                // Lets pending window messages run, so the editor is laid out before positions are
                // read from it.
                Application.DoEvents();
                CyTestIndicator low = new CyTestIndicator(3, 1, Color.Red);
                CyTestIndicator high = new CyTestIndicator(3, 2, Color.Blue);
                doc.AddIndicator(high);
                doc.AddIndicator(low);
                // Adding an indicator sets its Document to the document it was added to.
                Assert.Same(doc, low.Document);
                Assert.Equal(new[] { high, low }, doc.GetIndicatorsAt<CyTestIndicator>(3));
                Assert.Empty(doc.GetIndicatorsAt<CyTestIndicator>(2));

                // The margin is the document's only child docked to the left.
                Control margin = doc.Controls.Cast<Control>().Single(c => c.Dock == DockStyle.Left);
                int lineY = doc.Editor.GetPositionFromCharIndex(doc.Editor.GetFirstCharIndexFromLine(2)).Y + doc.Editor.Font.Height / 2;
                // Draws the margin into a bitmap and samples the pixel at its horizontal middle on
                // that line, where the indicator image shows.
                Func<Color> marginColourAtLine = () =>
                {
                    using (Bitmap bitmap = new Bitmap(margin.Width, margin.Height))
                    {
                        margin.DrawToBitmap(bitmap, new Rectangle(Point.Empty, margin.Size));
                        return bitmap.GetPixel(margin.Width / 2, lineY);
                    }
                };
                // With both indicators on the line, the higher-precedence blue one is drawn.
                Assert.Equal(Color.Blue.ToArgb(), marginColourAtLine().ToArgb());
                doc.RemoveIndicator(high);
                // Removing clears Document, and the red one then shows in its place.
                Assert.Null(high.Document);
                Assert.Equal(Color.Red.ToArgb(), marginColourAtLine().ToArgb());

                List<CyMarginClickedEventArgs> clicks = new List<CyMarginClickedEventArgs>();
                doc.MarginClicked += (s, e) => clicks.Add(e);
                typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(margin, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, lineY, 0) });
                Assert.Equal(3, clicks.Single().LineClicked);
                Assert.Same(doc, clicks.Single().Document);
            }
        }

        [Fact]
        public void GoingToALocationPutsTheCaretThere()
        {
            string path = WriteFile("locs.c", "one\ntwo\nthree\n");
            using (NorleNoFramework fwk = FrameworkTests.Start())
            {
                fwk.DocLocMgr.HandleDocLocs(new List<CyDocLoc> { new CyDocLoc(path, "3,2", "line 3") }, true, true, (d, locs) => d.GoToLocs(locs));
                CyTextDocument doc = (CyTextDocument)fwk.SelectedDocument;
                Assert.Equal(path, doc.CanonicalName);
                Assert.Equal(3, doc.CurrentLine);
                Assert.Equal("one\ntwo\nt".Length, doc.Editor.Caret.Offset);
            }
        }
    }

    /// <summary>
    /// A margin indicator drawn as a square of one colour.
    /// </summary>
    internal class CyTestIndicator : CyMarginIndicator
    {
        /// <summary>
        /// Returned as Precedence; when indicators share a line, the higher value is the one drawn
        /// in the margin.
        /// </summary>
        private readonly int m_precedence;
        private readonly Color m_colour;

        public CyTestIndicator(int line, int precedence, Color colour) : base(line)
        {
            m_precedence = precedence;
            m_colour = colour;
        }

        public override int Precedence
        {
            get { return m_precedence; }
        }

        /// <summary>
        /// Returns a new 16 by 16 bitmap filled with the indicator's colour; it is not disposed
        /// here, so the caller owns it.
        /// </summary>
        public override Image GetDisplayImage()
        {
            Bitmap image = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(image))
            {
                g.Clear(m_colour);
            }
            return image;
        }
    }
}
