/*
 * A user control shows a checkable two-column list of files (file name and full path) with Select
 * All and Unselect All buttons above it. Assigning FilePaths rebuilds the list, storing each full
 * path in the Tag of the item's second sub-item, and the FilePaths and CheckedFilePaths getters
 * read paths back from that Tag. The constructor attaches the button handlers after
 * InitializeComponent creates the buttons, and Dispose detaches them through PerformDispose before
 * disposing the rest.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    // User control for selecting different types of files
    //
    public partial class CyFileSelector : UserControl
    {
        // Returns the count of file paths
        //
        // @return - the count of file paths
        //
        public int FilePathsCount
        {
            get { return m_listView.Items.Count; }
        }

        // Gets/sets the complete set of file paths in the selector
        //
        public IEnumerable<string> FilePaths
        {
            get
            {
                foreach (ListViewItem item in m_listView.Items)
                {
                    // Sub-item 0 is the item's own text, the file name, so index 1 is the path
                    // sub-item added by the setter, and its Tag holds the full path.
                    yield return item.SubItems[1].Tag.ToString();
                }
            }

            set
            {
                // Setting replaces the whole list rather than appending, so assigning an empty
                // sequence leaves the selector empty.
                m_listView.Items.Clear();
                foreach (string path in value)
                {
                    ListViewItem newItem = new ListViewItem();
                    // Only the last path segment is shown in the Name column, e.g. "dir/sub/a.txt"
                    // shows "a.txt", while the full string goes to the Path column.
                    newItem.Text = Path.GetFileName(path);

                    ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem();
                    subItem.Text = path;
                    subItem.Tag = path;
                    newItem.SubItems.Add(subItem);
                    m_listView.Items.Add(newItem);
                }

                // Fits both columns to their new contents, replacing the widths of 120 and 379 set
                // in InitializeComponent.
                m_listView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
            }
        }

        // Returns the count of checked file paths
        //
        // @return - the count of checked file paths
        //
        public int CheckedFilePathsCount
        {
            get { return m_listView.CheckedItems.Count; }
        }

        // Returns the checked file paths
        //
        public IEnumerable<string> CheckedFilePaths
        {
            get
            {
                // CheckedItems holds only ticked items, which exist because InitializeComponent
                // turns CheckBoxes on.
                foreach (ListViewItem item in m_listView.CheckedItems)
                {
                    yield return item.SubItems[1].Tag.ToString();
                }
            }
        }

        // Default Constructor
        //
        public CyFileSelector()
        {
            // The buttons are created here, so handlers can only be attached after this call.
            InitializeComponent();

            m_selectAllButton.Click += m_selectAllButton_Click;
            m_unselectAllButton.Click += m_unselectAllButton_Click;
        }

        // Performs object clean up of any added handlers
        //
        private void PerformDispose()
        {
            // Removes exactly the two handlers the constructor added, so each Click keeps no
            // reference back to this control.
            m_selectAllButton.Click -= m_selectAllButton_Click;
            m_unselectAllButton.Click -= m_unselectAllButton_Click;
        }

        // Event handler that occurs when the unselect all button is
        // pressed
        //
        // @param sender - the source of the event
        // @param e - the event arguments
        //
        private void m_unselectAllButton_Click(object sender, System.EventArgs e)
        {
            UnCheckAll();
        }

        // Event handler that occurs when the select all button is
        // pressed
        // 
        // @param sender - the source of the event
        // @param e - the event arguments
        //
        private void m_selectAllButton_Click(object sender, System.EventArgs e)
        {
            CheckAll();
        }

        public void CheckAll()
        {
            foreach (ListViewItem item in m_listView.Items)
            {
                // Ticking every item changes what CheckedFilePaths and CheckedFilePathsCount
                // return.
                item.Checked = true;
            }
        }

        public void UnCheckAll()
        {
            foreach (ListViewItem item in m_listView.Items)
            {
                item.Checked = false;
            }
        }

        // Dispose the control and all of its children
        //
        // @param disposing - indicator that says the object should be disposed
        //
        protected override void Dispose(bool disposing)
        {
            // Handlers are detached only on an explicit dispose, not on a finalizer-driven call
            // with disposing false.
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


        // initializes all UI elements of the control
        //
        private void InitializeComponent()
        {
            this.m_listView = new System.Windows.Forms.ListView();
            this.m_fileNameColumn = new System.Windows.Forms.ColumnHeader();
            this.m_canonicalNameColumn = new System.Windows.Forms.ColumnHeader();
            this.m_selectAllButton = new NorleNo.Common.Base.Controls.CyButton();
            this.m_unselectAllButton = new NorleNo.Common.Base.Controls.CyButton();
            this.SuspendLayout();
            // 
            // m_listView
            // 
            this.m_listView.Alignment = System.Windows.Forms.ListViewAlignment.Default;
            this.m_listView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_listView.CheckBoxes = true;
            this.m_listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_fileNameColumn,
            this.m_canonicalNameColumn});
            this.m_listView.Location = new System.Drawing.Point(0, 34);
            this.m_listView.Name = "m_listView";
            this.m_listView.Size = new System.Drawing.Size(239, 164);
            this.m_listView.TabIndex = 2;
            this.m_listView.UseCompatibleStateImageBehavior = false;
            this.m_listView.View = System.Windows.Forms.View.Details;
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
            // m_selectAllButton
            // 
            this.m_selectAllButton.AutoSize = true;
            this.m_selectAllButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_selectAllButton.Location = new System.Drawing.Point(0, 0);
            this.m_selectAllButton.Name = "m_selectAllButton";
            this.m_selectAllButton.Size = new System.Drawing.Size(100, 28);
            this.m_selectAllButton.TabIndex = 0;
            this.m_selectAllButton.Text = "Select All";
            this.m_selectAllButton.UseVisualStyleBackColor = true;
            // 
            // m_unselectAllButton
            // 
            this.m_unselectAllButton.AutoSize = true;
            this.m_unselectAllButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_unselectAllButton.Location = new System.Drawing.Point(106, 0);
            this.m_unselectAllButton.Name = "m_unselectAllButton";
            this.m_unselectAllButton.Size = new System.Drawing.Size(100, 28);
            this.m_unselectAllButton.TabIndex = 1;
            this.m_unselectAllButton.Text = "Unselect All";
            this.m_unselectAllButton.UseVisualStyleBackColor = true;
            // 
            // CyFileSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_unselectAllButton);
            this.Controls.Add(this.m_selectAllButton);
            this.Controls.Add(this.m_listView);
            this.Name = "CyFileSelector";
            this.Size = new System.Drawing.Size(239, 198);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private Controls.CyButton m_selectAllButton;
        private Controls.CyButton m_unselectAllButton;
        private ListView m_listView;
        private ColumnHeader m_fileNameColumn;
        private ColumnHeader m_canonicalNameColumn;
        private IContainer components;
    }
}
