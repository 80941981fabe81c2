/*
 * Shows a dialog that creates or edits a variable watchpoint from a variable name and an access
 * type. The one-argument constructor builds the controls, fills the access-type list and sets the
 * icon; the two-argument one also loads an existing watchpoint. On OK, the input is packed into a
 * watch info object, and AddWatchpt replaces any existing watchpoint in the backend. The dialog
 * closes only when that succeeds.
 */
using System;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.Debugger
{
    public class CyBreakpointWatchForm : CyDialog
    {
        #region Fields
        private readonly CyBackendWrapper m_backendWrapper;
        /// <summary>
        /// The watchpoint being edited; it stays null when the dialog creates a new one, which
        /// changes how OK builds the watch info.
        /// </summary>
        private readonly CyWatchpoint m_bpt;
        #endregion

        #region Constructor
        public CyBreakpointWatchForm(CyBackendWrapper backendWrapper)
        {
            m_backendWrapper = backendWrapper;
            InitializeComponent();
            ExternalizeStrings();
            PopulateList();
            AddHelp("Debugger/Variable_Watchpoints.htm");
            m_txtVariable.KeyPress += Address_KeyPress;
            // Load Icon from embedded resource
            ImageList imgList = new ImageList();
            imgList.Images.AddStrip(GarneZaImage.BreakpointWatch.ImageList);
            imgList.Images.AddStrip(cydebugmsg.breakpoints);
            System.Drawing.Icon icon = System.Drawing.Icon.FromHandle(
                ((System.Drawing.Bitmap)imgList.Images[GarneZaImage.BreakpointWatch.Index]).GetHicon());
            Icon = icon;
            CyPInvoke.DestroyIcon(icon.Handle);
        }

        public CyBreakpointWatchForm(CyWatchpoint bpt, CyBackendWrapper backendWrapper)
            : this(backendWrapper)
        {
            m_bpt = bpt;
            m_txtVariable.Text = bpt.Variable;
            // The existing access type is selected only if the list holds it; otherwise the first
            // entry chosen by PopulateList stays selected.
            if (m_cboBreakOn.Items.Contains(bpt.AccessType))
                m_cboBreakOn.SelectedItem = bpt.AccessType;
        }
        #endregion

        private void PopulateList()
        {
            GarneZaPlugin plugin = GarneZaPlugin.GetAppPlugin();
            // The order here makes write-watch the default, because index 0 is selected below.
            m_cboBreakOn.Items.Add(JalneMex.CyAutoDbgWatchType.CY_AUTO_DBG_WATCH_TYPE_WRITE);
            m_cboBreakOn.Items.Add(JalneMex.CyAutoDbgWatchType.CY_AUTO_DBG_WATCH_TYPE_READ);
            m_cboBreakOn.Items.Add(JalneMex.CyAutoDbgWatchType.CY_AUTO_DBG_WATCH_TYPE_ACCESS);
            if (m_cboBreakOn.Items.Count > 0)
                m_cboBreakOn.SelectedIndex = 0;
        }
        private void ExternalizeStrings()
        {
            Text = cydebugmsg.breakpoint_watch_title;
            m_lblDesc.Text = cydebugmsg.breakpoint_watch_desc;
            m_lblVar.Text = cydebugmsg.breakpoint_watch_var;
            m_lblBreakOn.Text = cydebugmsg.breakpoint_watch_break_on;
            m_cancel_button.Text = cydebugviewmsg.generic_menu_cancel;
            m_ok_button.Text = cydebugviewmsg.generic_menu_ok;
        }

        #region Event Handers
        /// <summary>
        /// Deletion and undo/cut keys pass straight through. Ctrl+C (code 3) is ignored, Ctrl+V
        /// (code 22) is handled by hand, and Enter triggers OK.
        /// </summary>
        private void Address_KeyPress(object sender, KeyPressEventArgs args)
        {
            string text = m_txtVariable.Text;
            const char backspace = (char)8;
            const char delete = (char)127;
            const char ctrl_z = (char)26;
            const char ctrl_x = (char)24;
            if (
                    (args.KeyChar != delete)
                &&  (args.KeyChar != backspace)
                &&  (args.KeyChar != ctrl_z)
                &&  (args.KeyChar != ctrl_x))
            {
                if (args.KeyChar == (char)3)
                    return;
                if (args.KeyChar == (char)22)
                {
                    string clipboard = m_txtVariable.Text;
                    string tmpText = CyInterfaceMgr.ClipboardGetText();
                    // Each pasted character is replayed through this handler and inserted at the
                    // caret. For example, with "ab", the caret at 1 and the clipboard "xy", the
                    // text becomes "axb" and then "axyb", with the caret ending at 3. If a
                    // replayed character comes back handled, the text from before the paste is
                    // restored and pasting stops.
                    for (int i = 0; i < tmpText.Length; i++)
                    {
                        char newChar = tmpText[i];
                        KeyPressEventArgs newArgs = new KeyPressEventArgs(newChar);
                        Address_KeyPress(sender, newArgs);
                        if (newArgs.Handled)
                        {
                            m_txtVariable.Text = clipboard;
                            break;
                        }
                        string newtext = m_txtVariable.Text.Substring(0, m_txtVariable.SelectionStart) + newChar;
                        m_txtVariable.Text = newtext + m_txtVariable.Text.Substring(m_txtVariable.SelectionStart + m_txtVariable.SelectionLength);
                        m_txtVariable.SelectionStart = newtext.Length;
                    }
                    // Marked handled so the text box does not also process the paste key itself.
                    args.Handled = true;
                    return;
                }
                if (
                        (args.KeyChar == '\r')
                    ||  (args.KeyChar == '\n'))
                    m_ok_button_Click(this, EventArgs.Empty);
            }

        }
        private void m_ok_button_Click(object sender, EventArgs e)
        {
            JalneMex.CyAutoDbgWatchType accessType = (JalneMex.CyAutoDbgWatchType) m_cboBreakOn.SelectedItem;
            JalneMex.CyAutoDbgWatchPtInfo info = null;
            // When editing, the watchpoint's hardware, temporary, hit count, condition and enabled
            // settings are carried over into the new info. A new watchpoint gets only the name and
            // access type.
            if (m_bpt != null)
            {
                info = new JalneMex.CyAutoDbgWatchPtInfo(m_txtVariable.Text, accessType, m_bpt.Hardware, m_bpt.Temporary,
                                                             m_bpt.HitCount, m_bpt.Condition, m_bpt.Enabled);
            }
            else
                info = new JalneMex.CyAutoDbgWatchPtInfo(m_txtVariable.Text, accessType);

            CyWatchpoint newWatchPt;
            CyErr err = AddWatchpt(info, m_bpt, m_backendWrapper, out newWatchPt);
            // On failure the error is reported and the dialog stays open with DialogResult unset,
            // so the user can correct the input.
            if (err.IsNotOK)
            {
                dbg.BreakpointCreationError(GarneZaPlugin.GetAppPlugin().DebugMessageMgr, err.Message);
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }
        #region Static helper methods

        /// <summary>
        /// An empty variable name is rejected before the backend is touched. A watchpoint being
        /// replaced is removed first, and a failed removal returns that error without adding
        /// anything. The flag passed to AddBreakpoint is true only when nothing is being replaced.
        /// </summary>
        internal static CyErr AddWatchpt(JalneMex.CyAutoDbgWatchPtInfo info, CyBreakpoint removeWatch,
            CyBackendWrapper backendWrapper, out CyWatchpoint watchPt)
        {
            watchPt = null;
            if (string.IsNullOrEmpty(info.VariableName))
                return new CyErr(cydebugmsg.breakpoint_watch_invalid_value);
            CyErr err = CyErr.OK;
            if (removeWatch != null)
            {
                err = backendWrapper.RemoveBreakpoint(removeWatch);
                if (err.IsNotOK)
                    return err;
            }
            watchPt = new CyWatchpoint(info);
            return backendWrapper.AddBreakpoint(watchPt, (null == removeWatch));
        }
        #endregion
        #endregion

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unhooks the OK handler attached in InitializeComponent.
                m_ok_button.Click -= m_ok_button_Click;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion Dispose

        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components;
        private CyCancelButton m_cancel_button;
        private CyButton m_ok_button;
        private TextBox m_txtVariable;
        private Label m_lblVar;
        private Label m_lblDesc;
        private Label m_lblBreakOn;
        private ComboBox m_cboBreakOn;

        /// <summary>
        /// Cancel closes the dialog through its DialogResult and CancelButton. OK has no
        /// DialogResult of its own, so the dialog closes only once m_ok_button_Click succeeds.
        /// </summary>
        private void InitializeComponent()
        {
            m_cancel_button = new CyCancelButton();
            m_ok_button = new CyButton();
            m_txtVariable = new TextBox();
            m_lblVar = new Label();
            m_lblDesc = new Label();
            m_lblBreakOn = new Label();
            m_cboBreakOn = new ComboBox();
            SuspendLayout();
            // 
            // m_cancel_button
            // 
            m_cancel_button.AutoSize = true;
            m_cancel_button.CausesValidation = false;
            m_cancel_button.DialogResult = DialogResult.Cancel;
            m_cancel_button.FlatStyle = FlatStyle.System;
            m_cancel_button.Location = new System.Drawing.Point(352, 118);
            m_cancel_button.Margin = new Padding(4);
            m_cancel_button.Name = "m_cancel_button";
            m_cancel_button.Size = new System.Drawing.Size(100, 28);
            m_cancel_button.TabIndex = 20;
            m_cancel_button.Text = "Cancel";
            m_cancel_button.UseVisualStyleBackColor = true;
            // 
            // m_ok_button
            // 
            m_ok_button.AutoSize = true;
            m_ok_button.FlatStyle = FlatStyle.System;
            m_ok_button.Location = new System.Drawing.Point(244, 118);
            m_ok_button.Margin = new Padding(4);
            m_ok_button.Name = "m_ok_button";
            m_ok_button.Size = new System.Drawing.Size(100, 28);
            m_ok_button.TabIndex = 15;
            m_ok_button.Text = "[OK]";
            m_ok_button.UseVisualStyleBackColor = true;
            m_ok_button.Click += m_ok_button_Click;
            // 
            // m_txtVariable
            // 
            m_txtVariable.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                                                    | AnchorStyles.Right)));
            m_txtVariable.Location = new System.Drawing.Point(90, 58);
            m_txtVariable.Margin = new Padding(3, 2, 3, 2);
            m_txtVariable.Name = "m_txtVariable";
            m_txtVariable.Size = new System.Drawing.Size(362, 22);
            m_txtVariable.TabIndex = 5;
            // 
            // m_lblVar
            // 
            m_lblVar.AutoSize = true;
            m_lblVar.Location = new System.Drawing.Point(12, 61);
            m_lblVar.Name = "m_lblVar";
            m_lblVar.Size = new System.Drawing.Size(72, 17);
            m_lblVar.TabIndex = 4;
            m_lblVar.Text = "[Variable:]";
            // 
            // m_lblDesc
            // 
            m_lblDesc.Location = new System.Drawing.Point(3, 9);
            m_lblDesc.Name = "m_lblDesc";
            m_lblDesc.Size = new System.Drawing.Size(468, 43);
            m_lblDesc.TabIndex = 9;
            m_lblDesc.Text = "[Break execution when the provided variable is read, written or accessed." +
                             "  Note: Watchpoints only last as long as the variable is in scope.]";
            // 
            // m_lblBreakOn
            // 
            m_lblBreakOn.AutoSize = true;
            m_lblBreakOn.Location = new System.Drawing.Point(12, 95);
            m_lblBreakOn.Name = "m_lblBreakOn";
            m_lblBreakOn.Size = new System.Drawing.Size(77, 17);
            m_lblBreakOn.TabIndex = 16;
            m_lblBreakOn.Text = "[Break on:]";
            m_lblBreakOn.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_cboBreakOn
            // 
            m_cboBreakOn.DropDownStyle = ComboBoxStyle.DropDownList;
            m_cboBreakOn.FormattingEnabled = true;
            m_cboBreakOn.Location = new System.Drawing.Point(90, 92);
            m_cboBreakOn.Name = "m_cboBreakOn";
            m_cboBreakOn.Size = new System.Drawing.Size(113, 24);
            m_cboBreakOn.TabIndex = 10;
            // 
            // CyBreakpointWatchForm
            // 
            AcceptButton = m_ok_button;
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = m_cancel_button;
            ClientSize = new System.Drawing.Size(472, 152);
            Controls.Add(m_cboBreakOn);
            Controls.Add(m_lblBreakOn);
            Controls.Add(m_lblDesc);
            Controls.Add(m_cancel_button);
            Controls.Add(m_ok_button);
            Controls.Add(m_txtVariable);
            Controls.Add(m_lblVar);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Margin = new Padding(3, 2, 3, 2);
            MinimumSize = new System.Drawing.Size(478, 150);
            Name = "CyBreakpointWatchForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "[Variable Watchpoint]";
            ResumeLayout(false);
            PerformLayout();

        }

        #endregion
    }
}
