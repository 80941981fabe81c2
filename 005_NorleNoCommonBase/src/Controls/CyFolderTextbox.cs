/*
 * Pairs a text box with an ellipsis folder-browse button and keeps the two in step. Typed text
 * reaches the button's SelectedPath once the text box validates. A folder picked with the button
 * is written back through Text, which updates both controls. The handlers are attached in the
 * constructor and removed when the control is disposed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    public class CyFolderTextbox : UserControl
    {        
        private System.ComponentModel.IContainer components;
        private TextBox m_locationTextBox;
        private CyEllipsisFolderBrowseButton m_browseButton;

        /// <summary>
        /// Setting Text also updates the button's SelectedPath, so the browse dialog starts at the
        /// shown folder.
        /// </summary>
        public override string Text
        {
            get
            {
                return m_locationTextBox.Text;
            }
            set
            {
                m_locationTextBox.Text = value;
                m_browseButton.SelectedPath = value;                
            }
        }

        /// <summary>
        /// Passes through to the folder-browse button.
        /// </summary>
        public string Description
        {
            get
            {
                return m_browseButton.Description;
            }
            set
            {
                m_browseButton.Description = value;
            }
        }

        public CyFolderTextbox()
        {
            this.InitializeComponent();

            // Autocomplete suggests only directories, not files.
            m_locationTextBox.AutoCompleteMode = AutoCompleteMode.Suggest;
            m_locationTextBox.AutoCompleteSource = AutoCompleteSource.FileSystemDirectories;

            m_locationTextBox.Validated += new EventHandler(m_locationTextBox_Validated);
            m_browseButton.Selected += new EventHandler<CySelectedEventArgs>(m_browseButton_Selected);
        }

        /// <summary>
        /// Each new delegate compares equal to the one attached earlier, because both have the same
        /// target and method, so the original handlers are removed.
        /// </summary>
        private void PerformDispose()
        {
            m_locationTextBox.Validated -= new EventHandler(m_locationTextBox_Validated);
            m_browseButton.Selected -= new EventHandler<CySelectedEventArgs>(m_browseButton_Selected);
        }

        /// <summary>
        /// Runs after validation, so the button sees the text the user finally entered rather than
        /// every keystroke.
        /// </summary>
        private void m_locationTextBox_Validated(object sender, EventArgs e)
        {
            m_browseButton.SelectedPath = this.Text;
        }

        private void m_browseButton_Selected(object sender, CySelectedEventArgs e)
        {
            this.Text = e.Selected;
        }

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

        private void InitializeComponent()
        {
            this.m_locationTextBox = new System.Windows.Forms.TextBox();
            this.m_browseButton = new CyEllipsisFolderBrowseButton();
            this.SuspendLayout();
            // 
            // m_locationTextBox
            // 
            this.m_locationTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_locationTextBox.Location = new System.Drawing.Point(0, 3);
            this.m_locationTextBox.Name = "m_locationTextBox";
            this.m_locationTextBox.Size = new System.Drawing.Size(166, 22);
            this.m_locationTextBox.TabIndex = 0;
            // 
            // m_browseButton
            // 
            this.m_browseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_browseButton.AutoSize = true;
            this.m_browseButton.DefaultPath = null;
            this.m_browseButton.Description = string.Empty;
            this.m_browseButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_browseButton.Location = new System.Drawing.Point(172, 0);
            this.m_browseButton.Name = "m_browseButton";
            this.m_browseButton.SelectedPath = string.Empty;
            this.m_browseButton.Size = new System.Drawing.Size(34, 28);
            this.m_browseButton.TabIndex = 1;
            this.m_browseButton.Text = "...";
            this.m_browseButton.UseVisualStyleBackColor = true;
            // 
            // CyFolderTextbox
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.Controls.Add(this.m_browseButton);
            this.Controls.Add(this.m_locationTextBox);
            this.Name = "CyFolderTextbox";
            this.Size = new System.Drawing.Size(206, 28);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
