/*
 * Combines an editable combo box with an ellipsis file-browse button and keeps the two in step.
 * Text typed into the box reaches the button's SelectedPath once the box validates. A file picked
 * with the button is written back through Text, which updates both controls. The handlers are
 * attached in the constructor and detached again when the control is disposed.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    public class CyFileTextbox : UserControl
    {
        private System.ComponentModel.IContainer components;
        private CyEllipsisFileBrowseButton m_fileButton;
        private ComboBox m_fileComboBox;

        /// <summary>
        /// The combo box holds the displayed value. Setting Text also sets the button's
        /// SelectedPath, so the browse dialog opens at that path.
        /// </summary>
        public override string Text
        {
            get
            {
                return m_fileComboBox.Text;
            }
            set
            {
                m_fileComboBox.Text = value;
                m_fileButton.SelectedPath = value;
               
            }
        }

        /// <summary>
        /// Items are returned as strings through ToString. Assigning a new sequence replaces every
        /// existing item rather than adding to the list.
        /// </summary>
        public IEnumerable<string> FileSelections
        {
            get
            {
                foreach (object obj in m_fileComboBox.Items)
                {
                    yield return obj.ToString();
                }
            }
            set
            {
                m_fileComboBox.Items.Clear();
                foreach (string selections in value)
                {
                    m_fileComboBox.Items.Add(selections);
                }
            }
        }
        public string FileFilter
        {
            get
            {
                return m_fileButton.Filter;
            }
            set
            {
                m_fileButton.Filter = value;
            }
        }
        public string DefaultFilePath
        {
            get
            {
                return m_fileButton.DefaultPath;
            }
            set
            {
                m_fileButton.DefaultPath = value;
            }
        }
        /// <summary>
        /// InitializeComponent must run first, because it creates both child controls and sets the
        /// combo box to Simple style.
        /// </summary>
        public CyFileTextbox()
        {
            this.InitializeComponent();

            // This overrides the Simple style set by the designer code, so the box gets a
            // drop-down list while staying editable. It also suggests file-system paths as the
            // user types.
            m_fileComboBox.DropDownStyle = ComboBoxStyle.DropDown;            
            m_fileComboBox.AutoCompleteMode = AutoCompleteMode.Suggest;
            m_fileComboBox.AutoCompleteSource = AutoCompleteSource.FileSystem;           
         
            m_fileComboBox.Validated += new System.EventHandler(m_fileComboBox_Validated);
            m_fileButton.Selected += new System.EventHandler<CySelectedEventArgs>(m_fileButton_Selected);
        }

        /// <summary>
        /// Each new delegate compares equal to the one attached in the constructor, because both
        /// have the same target and method, so these removals detach the original handlers.
        /// </summary>
        private void PerformDispose()
        {
            m_fileComboBox.Validated -= new System.EventHandler(m_fileComboBox_Validated);
            m_fileButton.Selected -= new System.EventHandler<CySelectedEventArgs>(m_fileButton_Selected);
        }

        private void m_fileComboBox_Validated(object sender, System.EventArgs e)
        {
            m_fileButton.SelectedPath = this.Text;
        }

        private void m_fileButton_Selected(object sender, CySelectedEventArgs e)
        {
            this.Text = e.Selected;
        }

        /// <summary>
        /// Clears any highlighted text and puts the caret at the start of the box.
        /// </summary>
        public void ResetSelection()
        {
            m_fileComboBox.SelectionLength = 0;
            m_fileComboBox.SelectionStart = 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Handlers are removed only on an explicit dispose, before the designer components
                // are released.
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
            this.m_fileButton = new CyEllipsisFileBrowseButton();
            this.m_fileComboBox = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // m_fileButton
            // 
            this.m_fileButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_fileButton.AutoSize = true;
            this.m_fileButton.DefaultPath = null;
            this.m_fileButton.Filter = "";
            this.m_fileButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_fileButton.Location = new System.Drawing.Point(155, 0);
            this.m_fileButton.Name = "m_fileButton";
            this.m_fileButton.SelectedPath = "";
            this.m_fileButton.Size = new System.Drawing.Size(34, 28);
            this.m_fileButton.TabIndex = 1;
            this.m_fileButton.Text = "...";
            this.m_fileButton.Title = "";
            this.m_fileButton.UseVisualStyleBackColor = true;
            // 
            // m_fileComboBox
            // 
            this.m_fileComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_fileComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.Simple;
            this.m_fileComboBox.FormattingEnabled = true;
            this.m_fileComboBox.Location = new System.Drawing.Point(0, 2);
            this.m_fileComboBox.Name = "m_fileComboBox";
            this.m_fileComboBox.Size = new System.Drawing.Size(149, 25);
            this.m_fileComboBox.TabIndex = 2;
            // 
            // CyFileTextbox
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.m_fileComboBox);
            this.Controls.Add(this.m_fileButton);
            this.Name = "CyFileTextbox";
            this.Size = new System.Drawing.Size(189, 28);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
