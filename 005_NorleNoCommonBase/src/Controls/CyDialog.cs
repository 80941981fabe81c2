/*
 * Base dialog form that other dialogs derive from. At design time it enforces 120 DPI and a
 * 640x480 size cap. When shown without an owner it adopts the application's main form as owner. It
 * routes F1 and the title-bar help button through a help provider by building a WM_HELP message by
 * hand, and it lets Escape close the dialog without triggering validation. A static helper retries
 * ShowDialog when it throws InvalidOperationException.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;

namespace NorleNo.Common.Base.Controls
{
    public class CyDialog : Form
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// DisableValidationDuringCancel starts as true, so every derived dialog skips validation
        /// on Escape unless it turns this off.
        /// </summary>
        protected CyDialog()
        {
            InitializeComponent();
            DisableValidationDuringCancel = true;
        }
        public bool ShowF1HelpWhenHelpButtonClicked
        {
            get
            {
                return m_showF1HelpWhenHelpButtonClicked;
            }
            set
            {
                m_showF1HelpWhenHelpButtonClicked = value;
            }
        }
        /// <summary>
        /// This cap is applied only in design mode, in OnLoad; derived dialogs can override it to
        /// allow a larger design surface.
        /// </summary>
        protected virtual Size MaxDesignSize
        {
            get
            {
                return m_maxDesignSize;
            }
        }
        /// <summary>
        /// When true and the dialog has no owner at show time, OnShown sets the application's main
        /// form as owner.
        /// </summary>
        protected bool SetNullOwnerOnShow = true;

        private bool m_showF1HelpWhenHelpButtonClicked = true;
        private static readonly Size m_maxDesignSize = new Size(640, 480);

        protected const string NAME_CTRL_PROP_ENABLED = "Enabled";
        protected const string NAME_CTRL_PROP_CHECKED = "Checked";


        /// <summary>
        /// Help works only after this is called: HandleHelpRequest returns false while HelpProvider
        /// is null, and Dispose releases the provider created here.
        /// </summary>
        protected void AddHelp(string helpTopic)
        {
            HelpProvider = CyApp.CreateHelpProvider(this, helpTopic, HelpRequested_handler);
        }

        public CyApp.CyHelpProvider HelpProvider { get; private set; }

        protected override void OnLoad(EventArgs e)
        {
            if (DesignMode)
            {
                using (var g = CreateGraphics())
                {
                    // Both axes must be 120 to match the AutoScaleDimensions set in
                    // InitializeComponent; any other DPI stops the designer with an exception.
                    if (g.DpiX != 120 || g.DpiY != 120)
                    {
                        throw new Exception("GUI components must be developed in 120 dpi. Please undo checkout on this file and switch to 120 dpi to continue development");
                    }
                }
            }

            // At run time MaximumSize becomes Size.Empty, which removes the 640x480 limit that
            // InitializeComponent sets.
            MaximumSize = DesignMode ? MaxDesignSize : Size.Empty;

            base.OnLoad(e);
        }

        protected override void OnShown(EventArgs e)
        {
            if (SetNullOwnerOnShow && Owner == null)
            {
                CyApp app = CyApp.GetCurrentApp();
                // The main form must exist, be undisposed and belong to the current thread,
                // because Owner cannot be set across threads; otherwise the dialog stays unowned.
                if (app != null &&
                    app.AppForm != null &&
                    !app.AppForm.IsDisposed &&
                    !app.AppForm.InvokeRequired)
                {
                    Owner = app.AppForm;
                }
            }

            base.OnShown(e);
        }

        /// <summary>
        /// <para>This method is used to show dialog that contains DataGridView.</para>
        /// <para>An InvalidOperationException occasionally occurs due to the bug in DataGridView control.</para>
        /// <para>Look <a href="http://support.microsoft.com/default.aspx/kb/827254">this article</a>.</para>
        /// </summary>
        /// <returns>Dialog's result when DataGridView control doesn't break dialog's displaying.</returns>
        /// <exception cref="Exception">Thrown when the InvalidOperationException occurs 10 times.</exception>
        public static DialogResult ShowDataGridViewDialog(CyDialog dialog)
        {
            // The loop makes up to ten attempts. On i = 0 to 8 an InvalidOperationException is
            // swallowed and ShowDialog is retried. On i = 9 it is wrapped and rethrown. Any other
            // exception type propagates on the first attempt.
            for (int i = 0; i < 10; ++i)
            {
                try
                {
                    return dialog.ShowDialog();
                }
                catch (InvalidOperationException ex)
                {
                    if (i >= 9)
                        throw new Exception("Bug in DataGridView control prevents us from displaying the dialog.", ex);
                }
            }
            return DialogResult.OK;
        }

        private void HelpRequested_handler(Object sender, HelpEventArgs hevent)
        {
            bool handled = false;
            // The provider is consulted only when no earlier handler has marked the event handled.
            if (!hevent.Handled && HelpProvider != null)
            {
                handled = HandleHelpRequest();
            }
            hevent.Handled = handled;
        }

        protected bool HandleHelpRequest()
        {
            return HelpProvider == null ? false : HelpProvider.ShowHelp();
        }

        protected override void OnHelpButtonClicked(System.ComponentModel.CancelEventArgs e)
        {
            // With the flag set, the help button behaves like F1 and the default help-button
            // processing is cancelled.
            if (ShowF1HelpWhenHelpButtonClicked)
            {
                // Just press the F1 goodbuddy.
                ShowF1Help();

                // Cancel because the below gams up if windows loads help content as HTML. For some reason
                // it loses alll properties of this dialog inculding the help topic (F1) in this context (HELP_CONTENTS).
                // Cancelling also stops the 2.0 framework from showing the help content.
                e.Cancel = true;
            }
            else
                base.OnHelpButtonClicked(e);
        }

        protected void ShowF1Help()
        {
            // Builds a HELPINFO that names this form's window as the context and records the
            // current screen mouse position. It is copied into unmanaged memory and passed as the
            // lParam of a WM_HELP message.
            HELPINFO lParameter = new HELPINFO();
            // cbSize must hold the marshalled size of the struct, which is derived here rather
            // than hard-coded.
            lParameter.cbSize = (uint)Marshal.SizeOf(typeof(HELPINFO));
            lParameter.iContextType = 1; //#define    HELPINFO_WINDOW   1

            lParameter.iCtrlId = this.Handle.ToInt32();
            lParameter.hItemHandle = this.Handle;
            lParameter.dwContextId = 0; //A pointer to the (DWORD) context of the window - don't know what it is.
            lParameter.MousePos.x = MousePosition.X;
            lParameter.MousePos.y = MousePosition.Y;

            int size = Marshal.SizeOf(lParameter);

            IntPtr intptrLparam = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(lParameter, intptrLparam, true);

            Message helpRequestMessage = Message.Create(Handle, WM_HELP, IntPtr.Zero, intptrLparam);

            // WndProc handles the message synchronously, raising HelpRequested, so the unmanaged
            // buffer is still valid until it is freed on the next step.
            this.WndProc(ref helpRequestMessage);

            Marshal.FreeHGlobal(intptrLparam);
        }

        /// <summary>
        /// Field order and types follow the Win32 HELPINFO layout, since the struct is marshalled
        /// byte for byte into lParam.
        /// </summary>
        private struct HELPINFO
        {
            public uint cbSize;
            public int iContextType;
            public int iCtrlId;
            public IntPtr hItemHandle;
            public uint dwContextId;
            public POINT MousePos;
        }
        private struct POINT
        {
            public int x;
            public int y;
        }

        private const int WM_HELP = 0x0053;
        private const int HELPINFO_WINDOW = 0x0001;
        private const int HELPINFO_MENUITEM = 0x0002;

        /// <summary>
        /// Clears the size cap and adopts the size of a newly constructed CyDialog, which is the
        /// default from InitializeComponent: client area 622x435 plus the window frame.
        /// </summary>
        public virtual void SizeToMaxDefault()
        {
            this.MaximumSize = Size.Empty;

            using (CyDialog d = new CyDialog())
            {
                Size = d.Size;
            }
        }

        /// <summary>
        /// Set to true in the constructor if you want to add code to disable validation and make
        /// the dialog unvalidated on the press of the Cancel button. Validation is enabled/re-enabled.
        /// </summary>
        public bool DisableValidationDuringCancel { get; set; }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            bool handled;

            // Only Escape pressed without Control or Alt matches; Shift is not masked out.
            // AutoValidate is disabled only while the base class processes the key, so Cancel can
            // close without validating the focused control. The previous setting is restored
            // afterwards.
            if (DisableValidationDuringCancel && (keyData & (Keys.Control | Keys.Alt)) == 0 && (keyData & Keys.KeyCode) == Keys.Escape)
            {
                AutoValidate old_validation = this.AutoValidate;
                this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
                handled = base.ProcessDialogKey(keyData);
                this.AutoValidate = old_validation;
            }
            else
            {
                handled = base.ProcessDialogKey(keyData);
            }

            return handled;
        }

        /// <summary>
        /// Both the designer components and the help provider from AddHelp are released, and only
        /// on an explicit dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing && HelpProvider != null)
            {
                HelpProvider.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup: DPI scaling from a 120 DPI baseline, a help button with no minimize or
        /// maximize box, hidden from the taskbar, and centred on the parent.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // CyDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(622, 435);
            this.DoubleBuffered = true;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(640, 480);
            this.MinimizeBox = false;
            this.Name = "CyDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "cydialog";
            this.ResumeLayout(false);

        }
    }
}
