/*
 * Shows a list of file paths in a two-column list view (file name, full path), optionally with
 * checkboxes, and closes with Yes, No or Cancel through each button's DialogResult. Callers set
 * Message and FilePaths, directly or through the three-argument constructor, choose which buttons
 * show, and after closing read CheckedFilePaths or call IsChecked. Each row keeps its full path in
 * sub-item 1, and every read-back accessor depends on that layout. The toolbar's check and uncheck
 * buttons are wired in the constructor and unwired on dispose.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using NorleNo.Common.Base.Dialogs;

namespace NorleNo.Common.Base.Dialogs
{
    public class CyFileListDialog : NorleNo.Common.Base.Controls.CyDialog
    {
        #region Public Properties / Methods
        public bool ShowCancelButton
        {
            get
            {
                return m_cancelButton.Visible;
            }
            set
            {
                m_cancelButton.Visible = value;
            }
        }

        public bool ShowNoButton
        {
            get
            {
                return m_noButton.Visible;
            }
            set
            {
                m_noButton.Visible = value;
            }
        }


        public string YesButtonText
        {
            get
            {
                return m_yesButton.Text;
            }
            set
            {
                m_yesButton.Text = value;
            }
        }

        /// <summary>
        /// Toggles the checkboxes and the whole toolbar together, then moves the list panel's top
        /// edge and adjusts its height by the same amount so its bottom edge stays put.
        /// </summary>
        public bool ShowCheckboxes
        {
            get
            {
                return m_filesListView.CheckBoxes;
            }
            set
            {
                // Acting only on a real change keeps repeated sets from shifting the panel twice;
                // because the constructor already turns checkboxes on, setting true on a new
                // dialog does nothing and the designer layout stays.
                if (m_filesListView.CheckBoxes != value)
                {
                    m_filesListView.CheckBoxes = value;
                    m_toolStrip.Visible = m_checkAllToolStripButton.Visible = m_uncheckAllToolStripButton.Visible =
                        m_checkAllToolStripButton.Enabled = m_uncheckAllToolStripButton.Enabled = value;

                    int top;
                    if (value)
                    {
                        top = m_toolStrip.Bottom + 3;
                    }
                    else
                    {
                        top = tableLayoutPanel1.Location.X;
                    }
                    // delta is the old top minus the new top. For example, with the toolbar bottom
                    // at 25 the new top is 28; if the panel sat at 12, delta is -16 and the height
                    // shrinks by 16.
                    int delta = tableLayoutPanel1.Location.Y - top;
                    tableLayoutPanel1.Location = new System.Drawing.Point(tableLayoutPanel1.Location.X, top);
                    tableLayoutPanel1.Height += delta;
                }
            }
        }

        public string Message
        {
            get
            {
                return m_msgLabel.Text;
            }
            set
            {
                m_msgLabel.Text = value;
            }
        }

        public int FilePathsCount
        {
            get
            {
                return m_filesListView.Items.Count;
            }
        }

        /// <summary>
        /// The getter yields the path stored in sub-item 1 of each row, in display order.
        /// </summary>
        public IEnumerable<string> FilePaths
        {
            get
            {
                foreach (ListViewItem lvi in m_filesListView.Items)
                {
                    yield return lvi.SubItems[1].Text;
                }
            }
            set
            {
                // Assigning replaces every existing row rather than appending.
                m_filesListView.Items.Clear();
                foreach (var path in value)
                {
                    var lvi = new ListViewItem();
                    lvi.Text = Path.GetFileName(path);
                    var li = new ListViewItem.ListViewSubItem();
                    li.Text = path;
                    lvi.SubItems.Add(li);
                    m_filesListView.Items.Add(lvi);
                }
                // Sizes the columns to their content, which overrides the widths set in
                // InitializeComponent.
                m_filesListView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
            }
        }

        /// <summary>
        /// Counted by a full scan on each read; nothing is cached.
        /// </summary>
        public int CheckedFilePathsCount
        {
            get
            {
                int retVal = 0;
                foreach (ListViewItem lvi in m_filesListView.Items)
                {
                    if (lvi.Checked)
                    {
                        retVal++;
                    }
                }
                return retVal;
            }
        }

        public IEnumerable<string> CheckedFilePaths
        {
            get
            {
                foreach (ListViewItem lvi in m_filesListView.Items)
                {
                    if (lvi.Checked)
                    {
                        yield return lvi.SubItems[1].Text;
                    }
                }
            }
        }
        
        /// <summary>
        /// Gives subclasses direct access to the list view that holds the rows.
        /// </summary>
        protected ListView List
        {
            get 
            { 
                return m_filesListView;
            }
        }
        #endregion

        #region Constructors / Destructor

        public CyFileListDialog()
        {
            InitializeComponent();
            m_filesListView.CheckBoxes = true;
            m_checkAllToolStripButton.Click += new EventHandler(m_selectAllToolStripButton_Click);
            m_uncheckAllToolStripButton.Click += new EventHandler(m_deselectAllToolStripButton_Click);
        }

        /// <summary>
        /// Chains to the parameterless constructor first so the controls exist before Message and
        /// FilePaths touch them.
        /// </summary>
        public CyFileListDialog(string msg, IEnumerable<string> files, string helpTopic)
            : this()
        {
            Message = msg;
            FilePaths = files;
            AddHelp(helpTopic);
        }
        #endregion
        #region Private C Data / Methods

        /// <summary>
        /// A new EventHandler for the same instance and method compares equal to the one added in
        /// the constructor, so these removals detach the original handlers.
        /// </summary>
        private void PerformDispose()
        {
            // clean-up local objects before the window is disposed.
            m_checkAllToolStripButton.Click -= new EventHandler(m_selectAllToolStripButton_Click);
            m_uncheckAllToolStripButton.Click -= new EventHandler(m_deselectAllToolStripButton_Click);
        }
        #endregion

        #region Protected Overrides
        protected override void OnLoad(EventArgs e)
        {
            // Focuses the Yes button before the base class raises Load.
            m_yesButton.Select();

            // call the base
            base.OnLoad(e);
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

        #endregion

        #region Public Methods
        public void CheckAll()
        {
            foreach (ListViewItem lvi in m_filesListView.Items)
            {
                lvi.Checked = true;
            }
        }

        public void UnCheckAll()
        {
            foreach (ListViewItem lvi in m_filesListView.Items)
            {
                lvi.Checked = false;
            }
        }

        /// <summary>
        /// Matches with string equality, which is ordinal and case-sensitive; a path not in the
        /// list and a path whose row is unchecked both return false.
        /// </summary>
        public bool IsChecked(string path)
        {
            foreach (ListViewItem lvi in m_filesListView.Items)
            {
                if (lvi.Checked && lvi.SubItems[1].Text == path)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Event methods
        private void m_selectAllToolStripButton_Click(object sender, EventArgs e)
        {
            this.CheckAll();
        }

        private void m_deselectAllToolStripButton_Click(object sender, EventArgs e)
        {
            this.UnCheckAll();
        }
        
        #endregion

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;
        private NorleNo.Common.Base.Controls.CyCancelButton m_cancelButton;
        private NorleNo.Common.Base.Controls.CyNoButton m_noButton;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ToolStrip m_toolStrip;
        private System.Windows.Forms.ToolStripButton m_checkAllToolStripButton;
        private System.Windows.Forms.ToolStripButton m_uncheckAllToolStripButton;
        private System.Windows.Forms.ListView m_filesListView;
        private System.Windows.Forms.ColumnHeader m_fileNameColumn;
        private System.Windows.Forms.ColumnHeader m_canonicalNameColumn;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label m_msgLabel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private NorleNo.Common.Base.Controls.CyYesButton m_yesButton;

        /// <summary>
        /// Yes is the AcceptButton and Cancel is the CancelButton, so Enter and Escape close the
        /// dialog with those results; Cancel does not trigger validation.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CyFileListDialog));
            this.m_cancelButton = new NorleNo.Common.Base.Controls.CyCancelButton();
            this.m_noButton = new NorleNo.Common.Base.Controls.CyNoButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_toolStrip = new System.Windows.Forms.ToolStrip();
            this.m_checkAllToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.m_uncheckAllToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.m_filesListView = new System.Windows.Forms.ListView();
            this.m_fileNameColumn = new System.Windows.Forms.ColumnHeader();
            this.m_canonicalNameColumn = new System.Windows.Forms.ColumnHeader();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.m_msgLabel = new System.Windows.Forms.Label();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.m_yesButton = new NorleNo.Common.Base.Controls.CyYesButton();
            this.m_toolStrip.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_cancelButton
            // 
            this.m_cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cancelButton.AutoSize = true;
            this.m_cancelButton.CausesValidation = false;
            this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_cancelButton.Location = new System.Drawing.Point(411, 3);
            this.m_cancelButton.Margin = new System.Windows.Forms.Padding(6, 3, 0, 3);
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_cancelButton.Size = new System.Drawing.Size(100, 28);
            this.m_cancelButton.TabIndex = 3;
            this.m_cancelButton.Text = "Cancel";
            this.m_cancelButton.UseVisualStyleBackColor = true;
            // 
            // m_noButton
            // 
            this.m_noButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_noButton.AutoSize = true;
            this.m_noButton.DialogResult = System.Windows.Forms.DialogResult.No;
            this.m_noButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_noButton.Location = new System.Drawing.Point(305, 3);
            this.m_noButton.Margin = new System.Windows.Forms.Padding(6, 3, 0, 3);
            this.m_noButton.Name = "m_noButton";
            this.m_noButton.Size = new System.Drawing.Size(100, 28);
            this.m_noButton.TabIndex = 2;
            this.m_noButton.Text = "&No";
            this.m_noButton.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Location = new System.Drawing.Point(12, 305);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(511, 2);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            // 
            // m_toolStrip
            // 
            this.m_toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_checkAllToolStripButton,
            this.m_uncheckAllToolStripButton});
            this.m_toolStrip.Location = new System.Drawing.Point(0, 0);
            this.m_toolStrip.Name = "m_toolStrip";
            this.m_toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.m_toolStrip.Size = new System.Drawing.Size(535, 25);
            this.m_toolStrip.TabIndex = 6;
            this.m_toolStrip.Text = "toolStrip1";
            // 
            // m_checkAllToolStripButton
            // 
            this.m_checkAllToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_checkAllToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("m_checkAllToolStripButton.Image")));
            this.m_checkAllToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_checkAllToolStripButton.Name = "m_checkAllToolStripButton";
            this.m_checkAllToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.m_checkAllToolStripButton.Text = "Select All";
            this.m_checkAllToolStripButton.ToolTipText = "Check All";
            // 
            // m_uncheckAllToolStripButton
            // 
            this.m_uncheckAllToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_uncheckAllToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("m_uncheckAllToolStripButton.Image")));
            this.m_uncheckAllToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.m_uncheckAllToolStripButton.Name = "m_uncheckAllToolStripButton";
            this.m_uncheckAllToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.m_uncheckAllToolStripButton.Text = "Uncheck All";
            this.m_uncheckAllToolStripButton.ToolTipText = "Uncheck All";
            // 
            // m_filesListView
            // 
            this.m_filesListView.Alignment = System.Windows.Forms.ListViewAlignment.Default;
            this.m_filesListView.CheckBoxes = true;
            this.m_filesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_fileNameColumn,
            this.m_canonicalNameColumn});
            this.m_filesListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_filesListView.Location = new System.Drawing.Point(3, 3);
            this.m_filesListView.Name = "m_filesListView";
            this.m_filesListView.Size = new System.Drawing.Size(505, 248);
            this.m_filesListView.TabIndex = 4;
            this.m_filesListView.UseCompatibleStateImageBehavior = false;
            this.m_filesListView.View = System.Windows.Forms.View.Details;
            // 
            // m_fileNameColumn
            // 
            this.m_fileNameColumn.Text = "Name";
            this.m_fileNameColumn.Width = 120;
            // 
            // m_canonicalNameColumn
            // 
            this.m_canonicalNameColumn.Text = "Path";
            this.m_canonicalNameColumn.Width = 379;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.m_filesListView, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.m_msgLabel, 0, 1);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(12, 28);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(511, 271);
            this.tableLayoutPanel1.TabIndex = 7;
            // 
            // m_msgLabel
            // 
            this.m_msgLabel.AutoSize = true;
            this.m_msgLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_msgLabel.Location = new System.Drawing.Point(3, 254);
            this.m_msgLabel.Name = "m_msgLabel";
            this.m_msgLabel.Size = new System.Drawing.Size(505, 17);
            this.m_msgLabel.TabIndex = 2;
            this.m_msgLabel.Text = "[Your Message Here]";
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel2.ColumnCount = 4;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.m_cancelButton, 3, 0);
            this.tableLayoutPanel2.Controls.Add(this.m_noButton, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.m_yesButton, 1, 0);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(12, 313);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(511, 37);
            this.tableLayoutPanel2.TabIndex = 8;
            // 
            // m_yesButton
            // 
            this.m_yesButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_yesButton.AutoSize = true;
            this.m_yesButton.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.m_yesButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_yesButton.Location = new System.Drawing.Point(199, 3);
            this.m_yesButton.Margin = new System.Windows.Forms.Padding(6, 3, 0, 3);
            this.m_yesButton.Name = "m_yesButton";
            this.m_yesButton.Size = new System.Drawing.Size(100, 28);
            this.m_yesButton.TabIndex = 1;
            this.m_yesButton.Text = "&Yes";
            this.m_yesButton.UseVisualStyleBackColor = true;
            // 
            // CyFileListDialog
            // 
            this.AcceptButton = this.m_yesButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_cancelButton;
            this.ClientSize = new System.Drawing.Size(535, 353);
            this.Controls.Add(this.tableLayoutPanel2);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.m_toolStrip);
            this.Controls.Add(this.groupBox1);
            this.MinimumSize = new System.Drawing.Size(552, 210);
            this.Name = "CyFileListDialog";
            this.Text = "CyFileListDialog";
            this.m_toolStrip.ResumeLayout(false);
            this.m_toolStrip.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
