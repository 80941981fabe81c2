/*
 * Starts the framework in the same order as the program's Main and drives it through commands,
 * simulated input and saved settings, checking menus, toolbars, tool windows, options, tabs, the
 * output window and the recently used list. Start and TempFolder are also used by the other test
 * classes. The class implements ICyCommandTarget so that it can register itself as a command
 * handler target: Execute runs the handler at once and IsValid accepts every command. The static
 * constructor sends settings files to a temporary folder before any of them are read.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.Dock;
using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.Framework.Properties;
using Xunit;

namespace NorleNo.Framework.Tests
{
    /// <summary>
    /// The framework started as the program's Main starts it, with its window shown.
    /// </summary>
    public class FrameworkTests : ICyCommandTarget
    {
        /// <summary>
        /// Counts how often the Test/Run handler runs; xUnit builds a new instance for each test,
        /// so it starts at zero.
        /// </summary>
        private int m_clicks;

        static FrameworkTests()
        {
            // The settings files go to a folder of the tests, not the user's.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "NorleNo.Framework.Tests"));
        }

        /// <summary>
        /// Starts the framework and its plug-ins as the program does, with the main window shown.
        /// </summary>
        internal static NorleNoFramework Start(params string[] args)
        {
            // CyApp is created first with the command-line arguments, so the framework built next
            // can use them, as the automation data file check in CommandsRunTheirHandlers shows.
            CyApp app = new CyApp(args) { IsGraphical = true };
            NorleNoFramework fwk = new NorleNoFramework();
            app.AppForm = fwk.Form;
            // The static MainFramework is overwritten by every call, so the framework started last
            // is the one it holds.
            NorleNoFramework.MainFramework = fwk;
            fwk.LoadPlugins();
            fwk.StartNewPerspective(NorleNoFramework.DefaultPerspectiveName);
            fwk.Form.Show();
            // Processes pending window messages so that the newly shown form has handled them
            // before the test goes on.
            Application.DoEvents();
            return fwk;
        }

        /// <summary>
        /// A new folder of the tests under the temporary folder.
        /// </summary>
        internal static string TempFolder()
        {
            // A GUID in "N" form gives a name made of 32 hex digits without hyphens, so every call
            // gets a new, empty folder; the folders are never deleted.
            return System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "NorleNo.Framework.Tests", Guid.NewGuid().ToString("N"))).FullName;
        }

        public void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e)
        {
            // The handler runs synchronously, so its effects are visible by the time RaiseCommand
            // returns.
            handler(sender, e);
        }

        public bool IsValid(CyCommandID commandId)
        {
            return true;
        }

        [Fact]
        public void MainWindowShowsMenusToolbarsAndStatusBarAndKeepsItsBounds()
        {
            using (NorleNoFramework fwk = Start())
            {
                MenuStrip menu = fwk.Form.MainMenuStrip;
                // The top-level menus are compared in order and by caption, access-key ampersands
                // included.
                Assert.Equal(new[] { "&File", "&Edit", "&View", "&Tools", "&Window", "&Help" }, menu.Items.Cast<ToolStripItem>().Select(i => i.Text));
                Assert.NotNull(fwk.StandardToolbar);
                Assert.True(fwk.StandardToolbar.Active);
                Assert.Contains(fwk.Form.Controls.Cast<Control>(), c => c is CyStatusBar);

                // The bounds are set before Close so that closing records them, and
                // SaveAllSettings then writes them to the test settings folder.
                fwk.Form.Bounds = new System.Drawing.Rectangle(30, 40, 700, 500);
                fwk.Form.Close();
                CyApp.SaveAllSettings();
            }
            // A new settings object reads back what was saved, so the size checks a round trip
            // through the file.
            NorleNoFormSettings saved = new NorleNoFormSettings();
            Assert.Equal(new System.Drawing.Size(700, 500), saved.Bounds.Size);
            Assert.False(saved.FreshStart);
        }

        [Fact]
        public void CommandsRunTheirHandlers()
        {
            using (NorleNoFramework fwk = Start("-.automator", "auto.xml"))
            {
                CyCommandID id = CyCommandID.ObtainID("Test", "Run");
                // The button command is created before the handler is registered, and RaiseCommand
                // then returns true because the handler ran.
                CyButtonCommand.Obtain(fwk, id, "Run");
                fwk.RegisterCommandHandler(id, this, (s, e) => m_clicks++);
                Assert.True(fwk.RaiseCommand(id));
                Assert.Equal(1, m_clicks);
                Assert.Equal("auto.xml", fwk.AutomationHost.AutomationDataFile);

                // The framework's own window commands: Reset Layout and Auto Hide All.
                Assert.True(fwk.RaiseCommand(NorleNoFramework.ResetLayoutId));
                // A new GUID gives each run a distinct window id.
                CyToolWindow window = new CyToolWindow(fwk, new CyUniqueID("Test", Guid.NewGuid(), "Window"), "Window");
                window.Activate(false);
                fwk.RaiseCommand(CyCommandIDs.WindowAutoHideAll);
                // Auto Hide All moves even a window that was just shown into the auto-hide state.
                Assert.Equal(ToolWindowState.AutoHide, window.State);

                fwk.RaiseCommand(CyCommandIDs.FileExit);
                // File Exit hides the main form; the using block still disposes the framework.
                Assert.False(fwk.Form.Visible);
            }
        }

        [Fact]
        public void OptionsDialogShowsItsPagesAndSavesAChange()
        {
            using (NorleNoFramework fwk = Start())
            {
                string[] pages = null;
                EventHandler onIdle = null;
                // The Options dialog is modal, so RaiseCommand blocks until it closes. This Idle
                // handler runs inside the dialog's message loop and unsubscribes itself first so
                // that it acts only once. It reads the top-level page names, selects the first
                // child of the last top-level node, flips one checkbox, and closes the dialog with
                // OK.
                onIdle = delegate
                {
                    CyOptionsDialog dialog = Application.OpenForms.OfType<CyOptionsDialog>().FirstOrDefault();
                    if (dialog != null)
                    {
                        Application.Idle -= onIdle;
                        pages = dialog.Tree.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
                        CyOptionsTreeNode general = (CyOptionsTreeNode)dialog.Tree.Nodes.Cast<TreeNode>().Last().Nodes[0];
                        dialog.Tree.SelectedNode = general;
                        CyDocumentOptions page = (CyDocumentOptions)general.OptionsControl;
                        page.RightClickSelectPage.Checked = !page.RightClickSelectPage.Checked;
                        dialog.DialogResult = DialogResult.OK;
                    }
                };
                // The value is read before the dialog opens so that the change can be shown
                // afterwards.
                bool before = CyApp.AquireSettings<CyDocumentManagerSettings>().RightClickSelectPage;
                Application.Idle += onIdle;
                fwk.RaiseCommand(CyCommandIDs.ToolsOptions);
                Assert.Equal(new[] { "Find and Replace", "Source Control", "Environment" }, pages);
                // A new settings instance reads the stored value, so a difference shows that OK
                // saved the flipped checkbox.
                Assert.NotEqual(before, new CyDocumentManagerSettings().RightClickSelectPage);
            }
        }

        [Fact]
        public void DroppedFilesOpenInTabsThatSplitIntoGroupsAndClose()
        {
            using (NorleNoFramework fwk = Start())
            {
                string dir = TempFolder();
                string a = System.IO.Path.Combine(dir, "a.txt"), c = System.IO.Path.Combine(dir, "c.txt");
                System.IO.File.WriteAllText(a, "a");
                System.IO.File.WriteAllText(c, "c");
                // Three paths are dropped, but b.cyprj is never written to disk and does not
                // appear among the open files.
                DataObject data = new DataObject(DataFormats.FileDrop, new[] { a, System.IO.Path.Combine(dir, "b.cyprj"), c });
                typeof(Control).GetMethod("OnDragDrop", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(fwk.Form, new object[] { new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) });
                Assert.Equal(new[] { a, c }, fwk.GetOpenFileNames());
                // The last file dropped becomes the selected document.
                Assert.Equal(c, fwk.GetSelectedFileName());

                // The selected file is split into a new vertical tab group and then moved back to
                // the previous group.
                Assert.True(fwk.RaiseCommand(CyCommandIDs.WindowNewVerticalTabGroup));
                Assert.True(fwk.RaiseCommand(CyCommandIDs.WindowMoveToPreviousTabGroup));
                // Close All But This is on the tab's context menu.
                Assert.NotNull(((CyDocumentWindow)fwk.SelectedDocument).TabContextMenu);
                Assert.True(fwk.RaiseCommand(CyCommandIDs.WindowCloseAllButThis));
                // Close All But This leaves only the selected file, c.txt.
                Assert.Equal(new[] { c }, fwk.GetOpenFileNames());
                Assert.True(fwk.RaiseCommand(CyCommandIDs.FileClose));
                // File Close on the last document leaves no files open.
                Assert.Empty(fwk.GetOpenFileNames());
            }
        }

        [Fact]
        public void OutputWindowShowsColoursClearsAndGoesToLocations()
        {
            using (NorleNoFramework fwk = Start())
            {
                string main = System.IO.Path.Combine(TempFolder(), "main.c");
                System.IO.File.WriteAllText(main, "a\nb\nc\n");
                CyOutputToolWindow output = CyOutputPlugin.GetAppPlugin().OutputWindow;
                // The pane is named after the string form of the Debug display value and then
                // registered under that same value.
                CyOutputWindowPane pane = new CyOutputWindowPane(NorleNo.JalneMex.CyAutoFwkOutputDisplay.CyAutoFwkOutputDisplay_Debug.ToString());
                output.AddOutputLog(NorleNo.JalneMex.CyAutoFwkOutputDisplay.CyAutoFwkOutputDisplay_Debug, pane, true);
                // From here on, lines written through the message manager are routed into this
                // pane.
                CyApp.CurrentMsgMgr.AddUnattenedDisplay(new CyStsMsgDispOutputLog(pane));

                CyApp.CurrentMsgMgr.WriteLine("Build started");
                pane.WriteMethod("main.c:3: error: oops", new[] { new CyDocLoc(main, "3", "line 3") });
                // Empty lines are filtered out, so only the two written lines are compared.
                Assert.Equal(new[] { "Build started", "main.c:3: error: oops" }, pane.Pane.Lines.Where(l => l.Length > 0));
                // An error line is styled red, and a plain line has no style at all, so
                // GetLineStyle returns null for it.
                Assert.Equal(System.Drawing.Color.Red, output.Language.GetLineStyle(pane.Pane.Lines[1]).ForeColor);
                Assert.Null(output.Language.GetLineStyle(pane.Pane.Lines[0]));
                pane.Pane.Select(pane.Pane.GetFirstCharIndexFromLine(1), 1);
                // The red also appears in the pane's actual text colour, not just in the
                // language's style rule.
                Assert.Equal(System.Drawing.Color.Red.ToArgb(), pane.Pane.SelectionColor.ToArgb());

                // The caret is placed near the end of the text, on the error line that carries the
                // location.
                pane.Pane.Caret.Offset = pane.Pane.Document.Length - 2;
                typeof(Control).GetMethod("OnMouseDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(pane.Pane, new object[] { new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0) });
                Assert.Equal(main, fwk.GetSelectedFileName());
                // The double-click opens main.c at the line given by the location.
                Assert.Equal(3, ((CyTextDocument)fwk.SelectedDocument).CurrentLine);

                // Clear All empties the pane completely, leaving zero characters.
                Assert.True(fwk.RaiseCommand(CyCommandID.ObtainID("Output", "ClearAll")));
                Assert.Equal(0, pane.Pane.Document.Length);
            }
        }

        [Fact]
        public void RecentlyUsedListKeepsTenThroughItsStringForm()
        {
            // Twelve entries, f0 to f11, are added. The newest comes first and only ten are kept,
            // so f11 to f2 remain after the round trip through the string form.
            CyRecentlyUsedList list = new CyRecentlyUsedList();
            for (int i = 0; i < 12; i++)
            {
                list.Add("f" + i);
            }
            CyRecentlyUsedListTypeConverter converter = new CyRecentlyUsedListTypeConverter();
            CyRecentlyUsedList back = (CyRecentlyUsedList)converter.ConvertFrom(converter.ConvertTo(list, typeof(string)));
            Assert.Equal(10, back.Count);
            Assert.Equal("f11", back[0]);
            Assert.Equal("f2", back[9]);
        }
    }
}
