/*
 * Shows a modal, top-most "Assertion Failed" window holding read-only message text, with Abort,
 * Debug and Ignore buttons and a copy-to-clipboard button. The static ShowDialog builds the
 * dialog, sets the message and shows it. It maps a Cancel result to Ignore, then disposes the
 * dialog. The constructor attaches the copy handler, and Dispose detaches it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.Base.Dialogs
{
    /// <summary>
    /// A dialog used by the CyAssert class to display errors.
    /// </summary>
    public class CyAssertDialog : CyDialog
    {
        private System.ComponentModel.IContainer components;

        private CyButton m_ignoreButton;
        private CyButton m_retryButton;
        private CyButton m_abortButton;
        private TextBox m_textBox;
        private CyButton m_copyButton;

        #region Properties

        private String AssertMessage
        {
            get { return m_textBox.Text; }
            set
            {
                m_textBox.Text = value;
                // Putting the caret at the start with no selection stops the new text from showing
                // highlighted.
                m_textBox.Select(0,0);
            }
        }

        #endregion Properties

        #region Construction

        /// <summary>
        /// Initializes a new instance of the CyAssertDialog class.
        /// </summary>
        protected CyAssertDialog()
        {
            InitializeComponent();

            Icon = MiroVikResources.ErrorIcon;
            // A monospaced font keeps the message's columns aligned, and the size stays as the
            // designer set it.
            m_textBox.Font = new Font(FontFamily.GenericMonospace, m_textBox.Font.Size);
            TopMost = true;

            m_copyButton.Click += new EventHandler(m_copyButton_Click);
        }
        private void PerformDispose()
        {
            // This removes the handler that the constructor added, and it runs only from
            // Dispose(true).
            m_copyButton.Click -= new EventHandler(m_copyButton_Click);
        }

        #endregion Construction

        private void m_copyButton_Click(object sender, EventArgs e)
        {
            // Copy takes only the selected text, so the whole message is selected first.
            m_textBox.SelectAll();
            m_textBox.Copy();
        }

        #region Show Dialog

        /// <summary>
        /// Show the dialog with the error message.
        /// </summary>
        /// <param name="detailedMessage">The error message to display.</param>
        /// <returns>The user response.  After this dialog is closed the
        /// DialogResult of this method will be one of: Ignore - if Ignore
        /// button was pushed, Retry means a debugger is attached and
        /// debugging should continue, Abort means the current operation is
        /// aborted.</returns>
        public static DialogResult ShowDialog(string detailedMessage)
        {
            using (CyAssertDialog dlg = new CyAssertDialog())
            {
                dlg.AssertMessage = detailedMessage;
                DialogResult result = dlg.ShowDialog();
                // Escape presses the Ignore button, but closing the window by its frame gives
                // Cancel. This mapping makes closing count as Ignore too.
                if (result == DialogResult.Cancel)
                {
                    result = DialogResult.Ignore;
                }
                return result;
            }
        }

        #endregion Show Dialog

        #region Dispose Support

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                PerformDispose();
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Dispose Support

        #region Windows Form Designer generated code

        /// <summary>
        /// The Retry button is labelled Debug and is the AcceptButton, so Enter returns Retry.
        /// Ignore is the CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_ignoreButton = new NorleNo.Common.Base.Controls.CyButton();
            this.m_retryButton = new NorleNo.Common.Base.Controls.CyButton();
            this.m_abortButton = new NorleNo.Common.Base.Controls.CyButton();
            this.m_textBox = new System.Windows.Forms.TextBox();
            this.m_copyButton = new NorleNo.Common.Base.Controls.CyButton();
            this.SuspendLayout();
            // 
            // m_ignoreButton
            // 
            this.m_ignoreButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_ignoreButton.AutoSize = true;
            this.m_ignoreButton.DialogResult = System.Windows.Forms.DialogResult.Ignore;
            this.m_ignoreButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_ignoreButton.Location = new System.Drawing.Point(510, 395);
            this.m_ignoreButton.Name = "m_ignoreButton";
            this.m_ignoreButton.Size = new System.Drawing.Size(100, 28);
            this.m_ignoreButton.TabIndex = 4;
            this.m_ignoreButton.Text = "&Ignore";
            this.m_ignoreButton.UseVisualStyleBackColor = true;
            // 
            // m_retryButton
            // 
            this.m_retryButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_retryButton.AutoSize = true;
            this.m_retryButton.DialogResult = System.Windows.Forms.DialogResult.Retry;
            this.m_retryButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_retryButton.Location = new System.Drawing.Point(404, 395);
            this.m_retryButton.Name = "m_retryButton";
            this.m_retryButton.Size = new System.Drawing.Size(100, 28);
            this.m_retryButton.TabIndex = 3;
            this.m_retryButton.Text = "&Debug";
            this.m_retryButton.UseVisualStyleBackColor = true;
            // 
            // m_abortButton
            // 
            this.m_abortButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_abortButton.AutoSize = true;
            this.m_abortButton.DialogResult = System.Windows.Forms.DialogResult.Abort;
            this.m_abortButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_abortButton.Location = new System.Drawing.Point(298, 395);
            this.m_abortButton.Name = "m_abortButton";
            this.m_abortButton.Size = new System.Drawing.Size(100, 28);
            this.m_abortButton.TabIndex = 2;
            this.m_abortButton.Text = "&Abort";
            this.m_abortButton.UseVisualStyleBackColor = true;
            // 
            // m_textBox
            // 
            this.m_textBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_textBox.BackColor = System.Drawing.SystemColors.Control;
            this.m_textBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_textBox.Location = new System.Drawing.Point(12, 12);
            this.m_textBox.Multiline = true;
            this.m_textBox.Name = "m_textBox";
            this.m_textBox.ReadOnly = true;
            this.m_textBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.m_textBox.Size = new System.Drawing.Size(598, 377);
            this.m_textBox.TabIndex = 0;
            this.m_textBox.WordWrap = false;
            // 
            // m_copyButton
            // 
            this.m_copyButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_copyButton.AutoSize = true;
            this.m_copyButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_copyButton.Location = new System.Drawing.Point(12, 395);
            this.m_copyButton.Name = "m_copyButton";
            this.m_copyButton.Size = new System.Drawing.Size(132, 28);
            this.m_copyButton.TabIndex = 1;
            this.m_copyButton.Text = "&Copy to clipboard";
            this.m_copyButton.UseVisualStyleBackColor = true;
            // 
            // CyAssertDialog
            // 
            this.AcceptButton = this.m_retryButton;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.CancelButton = this.m_ignoreButton;
            this.ClientSize = new System.Drawing.Size(622, 435);
            this.Controls.Add(this.m_abortButton);
            this.Controls.Add(this.m_retryButton);
            this.Controls.Add(this.m_ignoreButton);
            this.Controls.Add(this.m_copyButton);
            this.Controls.Add(this.m_textBox);
            this.HelpButton = false;
            this.MinimumSize = new System.Drawing.Size(492, 174);
            this.Name = "CyAssertDialog";
            this.ShowIcon = true;
            this.ShowInTaskbar = true;
            this.Text = "Assertion Failed";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Windows Form Designer generated code
    }
}
