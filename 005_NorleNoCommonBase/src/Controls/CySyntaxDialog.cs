/*
 * Shows a resizable OK/Cancel dialog around a single-line syntax editor with a member list.
 * DocumentText, DocumentFont and MemberListData pass straight through to the editor. When
 * ShowIntellisenceOnEnter is set, the editor's IntelliPrompt opens each time the editor gains
 * focus.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;

namespace NorleNo.Common.Base.Controls
{
    public class CySyntaxDialog : CyDialog
    {
        /// <summary>
        /// Off by default, so focusing the editor does not open IntelliPrompt unless a caller opts
        /// in.
        /// </summary>
        private bool m_showIntellisenceOnEnter = false;

        public bool ShowIntellisenceOnEnter
        {
            get { return m_showIntellisenceOnEnter; }
            set { m_showIntellisenceOnEnter = value; }
        }
        private System.ComponentModel.IContainer components;
        private CySingleLineSyntaxEditorWithIntellisence m_textControl;
        private CyOkButton cyOkButton1;
        private CyCancelButton cyCancelButton1;
        private GroupBox groupBox1;

        public string DocumentText
        {
            get { return m_textControl.Text; }
            set { m_textControl.Text = value; }
        }
        public Font DocumentFont
        {
            get { return m_textControl.Font; }
            set { m_textControl.Font = value; }
        }

        /// <summary>
        /// Write-only: the list is handed to the editor and not stored in the dialog.
        /// </summary>
        public IntelliPromptMemberListItem[] MemberListData
        {
            set { m_textControl.MemberListData = value; }
        }

        public CySyntaxDialog()
        {
            InitializeComponent();
            // These editor settings come after InitializeComponent because the editor instance is
            // created there.
            m_textControl.WordWrap = WordWrapType.WordAndUnderscoreChars;
            m_textControl.SplitType = SyntaxEditorSplitType.NoSplit;
            // The Enter handler runs on every focus entry into the editor, not only the first one.
            m_textControl.Enter += new EventHandler(m_textControl_Enter);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Shrinks the editor by one pixel and then restores its width, so it goes through two
            // size changes at load and ends at its designed size.
            m_textControl.Size = new Size(m_textControl.Size.Width - 1, m_textControl.Size.Height);
            m_textControl.Size = new Size(m_textControl.Size.Width + 1, m_textControl.Size.Height);
        }

        void m_textControl_Enter(object sender, EventArgs e)
        {
            // When the flag is false, entering the editor has no extra effect.
            if (this.ShowIntellisenceOnEnter)
            {
                m_textControl.ShowIntelliPrompt();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The editor is disposed explicitly here, together with the designer container, before
            // the base disposal runs.
            if (disposing && (components != null))
            {
                components.Dispose();
                m_textControl.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Document document6 = new Document();
            VisualStudio2005SyntaxEditorRenderer visualStudio2005SyntaxEditorRenderer4 = new VisualStudio2005SyntaxEditorRenderer();
            this.m_textControl = new CySingleLineSyntaxEditorWithIntellisence();
            this.cyOkButton1 = new NorleNo.Common.Base.Controls.CyOkButton();
            this.cyCancelButton1 = new NorleNo.Common.Base.Controls.CyCancelButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.SuspendLayout();
            // 
            // m_textControl
            // 
            this.m_textControl.AcceptsTab = false;
            this.m_textControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_textControl.Document = document6;
            this.m_textControl.HideSelection = true;
            this.m_textControl.IndicatorMarginVisible = false;
            this.m_textControl.Location = new System.Drawing.Point(12, 12);
            this.m_textControl.MemberListData = new ActiproSoftware.SyntaxEditor.IntelliPromptMemberListItem[0];
            this.m_textControl.Name = "m_textControl";
            visualStudio2005SyntaxEditorRenderer4.ResetAllPropertiesOnSystemColorChange = false;
            this.m_textControl.Renderer = visualStudio2005SyntaxEditorRenderer4;
            this.m_textControl.SelectionMarginWidth = 6;
            this.m_textControl.Size = new System.Drawing.Size(598, 369);
            this.m_textControl.TabIndex = 0;
            // 
            // cyOkButton1
            // 
            this.cyOkButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cyOkButton1.AutoSize = true;
            this.cyOkButton1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.cyOkButton1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cyOkButton1.Location = new System.Drawing.Point(404, 395);
            this.cyOkButton1.Name = "cyOkButton1";
            this.cyOkButton1.Size = new System.Drawing.Size(100, 28);
            this.cyOkButton1.TabIndex = 1;
            this.cyOkButton1.Text = "OK";
            this.cyOkButton1.UseVisualStyleBackColor = true;
            // 
            // cyCancelButton1
            // 
            this.cyCancelButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cyCancelButton1.AutoSize = true;
            this.cyCancelButton1.CausesValidation = false;
            this.cyCancelButton1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cyCancelButton1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cyCancelButton1.Location = new System.Drawing.Point(510, 395);
            this.cyCancelButton1.Name = "cyCancelButton1";
            this.cyCancelButton1.Size = new System.Drawing.Size(100, 28);
            this.cyCancelButton1.TabIndex = 2;
            this.cyCancelButton1.Text = "Cancel";
            this.cyCancelButton1.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Location = new System.Drawing.Point(12, 387);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(598, 2);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            // 
            // CySyntaxDialog
            // 
            this.AcceptButton = this.cyOkButton1;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cyCancelButton1;
            this.ClientSize = new System.Drawing.Size(622, 435);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.cyCancelButton1);
            this.Controls.Add(this.cyOkButton1);
            this.Controls.Add(this.m_textControl);
            this.MinimumSize = new System.Drawing.Size(292, 182);
            this.Name = "CySyntaxDialog";
            this.Text = "Text Editor";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
