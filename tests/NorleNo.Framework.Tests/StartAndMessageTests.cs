/*
 * Tests the parts that run without a full start: the splash screen's message, a yes/no question
 * asked through the message manager and answered by clicking Yes, and Cancel in the Options dialog
 * with a page that applies its edits at once. Modal windows are answered from Application.Idle
 * handlers, which run inside the modal loop and remove themselves on first use. CyLivePage counts
 * how its page is closed, so the test can tell that Cancel was reported and OK was not.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.Framework.SCCMgr;
using Xunit;

namespace NorleNo.Framework.Tests
{
    /// <summary>
    /// The splash's message, questions asked through the message manager, and Cancel in the
    /// options dialog.
    /// </summary>
    public class StartAndMessageTests
    {
        /// <summary>
        /// The same folder as in FrameworkTests, so both classes read and write the same test
        /// settings.
        /// </summary>
        static StartAndMessageTests()
        {
            // The settings files go to a folder of the tests, not the user's.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "NorleNo.Framework.Tests"));
        }

        [Fact]
        public void SplashShowsTheMessageSetRightAfterItStarts()
        {
            CySplashScreen.ShowSplashScreen();
            try
            {
                CySplashScreen.SetMessage("Loading...");
                CySplashScreenForm form = Application.OpenForms.OfType<CySplashScreenForm>().Single();
                // The message may not show at once, so the test polls up to 40 times at 50 ms
                // each, that is, for up to two seconds.
                for (int i = 0; i < 40 && form.MessageText != "Loading..."; i++)
                {
                    Thread.Sleep(50);
                }
                Assert.Equal("Loading...", form.MessageText);
            }
            finally
            {
                // The splash is closed even when an assertion fails, so no splash form stays open
                // for later tests.
                CySplashScreen.CloseSplashScreen();
            }
            Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is CySplashScreenForm);
        }

        [Fact]
        public void AQuestionIsAskedInAMessageBoxWithItsButtonsAndAnswered()
        {
            // The CyApp object is created with IsGraphical set but is not used again in this test.
            new CyApp(new string[0]) { IsGraphical = true };
            CyStsMsgMgr mgr = new CyStsMsgMgr();
            // The message manager gets both an unattended output display and an attended message
            // box, which is owned by the form below.
            mgr.AddUnattenedDisplay(new CyStsMsgDispOutputLog(new CyOutputWindowPane("Test")));
            using (Form owner = new Form())
            {
                owner.Show();
                mgr.AddAttendedDisplay(new CyStsMsgDispMessageBox(owner));
                string[] buttons = null;
                EventHandler onIdle = null;
                onIdle = delegate
                {
                    // The message box is found as the modal form other than the owner that has
                    // buttons.
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != owner && f.Modal && f.Controls.OfType<Button>().Any());
                    if (box != null)
                    {
                        Application.Idle -= onIdle;
                        Button[] all = box.Controls.OfType<Button>().ToArray();
                        // Sorting the captions makes the check independent of the order of the
                        // buttons on the box.
                        buttons = all.Select(b => b.Text).OrderBy(t => t).ToArray();
                        all.Single(b => b.Text == "Yes").PerformClick();
                    }
                };
                Application.Idle += onIdle;
                // The call blocks until the box is answered, so the Idle handler must click Yes
                // before it returns.
                CyStsMsgDisp.CyDialogResult answer = scc.SCCActionPermission(mgr, "Check out", "main.c", "NorleNo");
                Assert.Equal(new[] { "No", "Yes" }, buttons);
                // Assert.Same checks that the very YES instance comes back, not just an equal
                // value.
                Assert.Same(CyStsMsgDisp.CyDialogResult.YES, answer);
            }
        }

        [Fact]
        public void CancelUndoesTheEditsALivePageApplied()
        {
            // No plug-ins are loaded and no perspective is started, so the dialog holds only the
            // page registered here.
            CyApp app = new CyApp(new string[0]) { IsGraphical = true };
            using (NorleNoFramework fwk = new NorleNoFramework())
            {
                app.AppForm = fwk.Form;
                NorleNoFramework.MainFramework = fwk;
                CyLivePage page = new CyLivePage();
                fwk.RegisterOptionsPage(f => new CyOptionsTreeNode("Live", page, "topic"));
                fwk.Form.Show();
                EventHandler onIdle = null;
                onIdle = delegate
                {
                    CyOptionsDialog dialog = Application.OpenForms.OfType<CyOptionsDialog>().FirstOrDefault();
                    if (dialog != null)
                    {
                        Application.Idle -= onIdle;
                        // The edit is applied while the dialog is open; the dialog is then
                        // cancelled.
                        page.Edit();
                        dialog.DialogResult = DialogResult.Cancel;
                    }
                };
                Application.Idle += onIdle;
                fwk.RaiseCommand(CyCommandIDs.ToolsOptions);
                // Cancel reports to the page once through OnApplyCancel and never through
                // OnApplyOk.
                Assert.Equal(1, page.Cancels);
                Assert.Equal(0, page.Oks);
            }
        }
    }

    /// <summary>
    /// An options page that applies its edits at once and counts how it is closed.
    /// </summary>
    internal class CyLivePage : ICyLiveOptionsControl
    {
        /// <summary>
        /// The empty panel is the control that the dialog shows for this page.
        /// </summary>
        private readonly Panel m_panel = new Panel();
        public int Oks;
        public int Cancels;

        public event EventHandler Dirty;
        public Control Control { get { return m_panel; } }
        public void OnApplyOk() { Oks++; }
        public void OnApplyCancel() { Cancels++; }
        public void ResetToDefaults() { }
        /// <summary>
        /// Raises Dirty directly, so Edit must be called only after the dialog has subscribed to
        /// that event.
        /// </summary>
        public void Edit() { Dirty(this, EventArgs.Empty); }
    }
}
