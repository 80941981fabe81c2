/*
 * Wraps one row of the tree's table: the node owns a row and the single cell with its label, and
 * its child collection is built over that row's child rows. Most properties pass straight through
 * to the row or the cell. Parent, TreeView, editing, visibility and check-box display go through
 * the owning CyTreeView or the row's table, so they only have an effect once the node is placed in
 * a tree. Label editing runs BeginEdit and then EndEdit, and the tree raises BeforeLabelEdit
 * before the editor opens.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// A node of a CyTreeView. Each node is one table row whose single cell holds the label.
    /// </summary>
    [DebuggerDisplay("Text={Text}")]
    public class CyTreeNode
    {
        private readonly CyTreeNodeRow m_row;
        private readonly CyTreeNodeCell m_cell;
        /// <summary>
        /// Children; built over m_row.Rows, so a child's row sits under this node's row.
        /// </summary>
        private readonly CyTreeNodeCollection m_nodes;
        /// <summary>
        /// The node's own wish for a check box; whether one is shown also depends on the tree's
        /// CheckBoxes mode.
        /// </summary>
        private bool m_showCheckBox;

        public CyTreeNode()
            : this(string.Empty)
        {
        }

        public CyTreeNode(string text)
        {
            m_row = new CyTreeNodeRow(this);
            m_cell = new CyTreeNodeCell(this, text);
            m_row.Cells.Add(m_cell);
            // A new node starts collapsed.
            m_row.Expanded = false;
            m_nodes = new CyTreeNodeCollection(m_row.Rows);
        }

        internal CyTableViewRow Row
        {
            get { return m_row; }
        }

        public CyTreeNodeCollection Nodes
        {
            get { return m_nodes; }
        }

        public CyTreeView TreeView
        {
            get { return m_nodes.Tree; }
        }

        public CyTreeNode Parent
        {
            // The parent row is mapped back to its node; a node without a parent row gives null.
            get { return m_row.ParentRow != null ? CyTreeView.GetNodeFrom(m_row.ParentRow) : null; }
        }

        public string Text
        {
            get { return m_cell.Text; }
            set { m_cell.Text = value; }
        }

        public string Name { get; set; }
        public object Tag { get; set; }

        /// <summary>
        /// Whether the user may edit the label.
        /// </summary>
        public bool LabelEdit { get; set; }

        public int ImageIndex
        {
            get { return m_row.ImageIndex; }
            set { m_row.ImageIndex = value; }
        }

        public bool Checked
        {
            get { return m_row.Checked; }
            set { m_row.Checked = value; }
        }

        /// <summary>
        /// Shows a check box when the tree's CheckBoxes is NODE_SETTABLE.
        /// </summary>
        public bool ShowCheckBox
        {
            get { return m_showCheckBox; }
            set
            {
                m_showCheckBox = value;
                UpdateCheckBoxDisplay();
            }
        }

        public bool IsExpanded
        {
            get { return m_row.Expanded; }
        }

        /// <summary>
        /// Whether the node is shown: none of its ancestors is collapsed.
        /// </summary>
        public bool IsVisible
        {
            // A node whose row is in no table is never visible.
            get { return m_row.OwningTable != null && m_row.Displayed; }
        }

        public int Level
        {
            get { return m_row.Level; }
        }

        /// <summary>
        /// The labels from the root to this node, joined by the tree's PathSeperator.
        /// </summary>
        public string FullPath
        {
            get
            {
                // Without a tree, a backslash is used. With separator "/", the path of C under B
                // under A is built upward through Parent as "A/B/C".
                string separator = TreeView != null ? TreeView.PathSeperator : "\\";
                return Parent != null ? Parent.FullPath + separator + Text : Text;
            }
        }

        public void Expand()
        {
            // Expanded is set only when it changes, so an already expanded node is left as it is.
            if (!m_row.Expanded)
            {
                m_row.Expanded = true;
            }
        }

        public void Collapse()
        {
            if (m_row.Expanded)
            {
                m_row.Expanded = false;
            }
        }

        public void ExpandAll()
        {
            Expand();
            // Recurses through the whole subtree, so every descendant ends up expanded.
            foreach (CyTreeNode node in Nodes)
            {
                node.ExpandAll();
            }
        }

        public void Remove()
        {
            // A node that is not in a collection is left alone.
            if (m_row.OwningCollection != null)
            {
                m_row.OwningCollection.Remove(m_row);
            }
        }

        public int GetNodeCount(bool includeSubTrees)
        {
            // Example: a node with 2 children, one of which has 3 children, gives 2 without
            // subtrees and 5 with them.
            int count = Nodes.Count;
            if (includeSubTrees)
            {
                foreach (CyTreeNode node in Nodes)
                {
                    count += node.GetNodeCount(true);
                }
            }
            return count;
        }

        /// <summary>
        /// Starts editing the label when LabelEdit allows it and no BeforeLabelEdit handler
        /// cancels.
        /// </summary>
        public void BeginEdit()
        {
            CyTreeView tree = TreeView;
            // Nothing happens when the node is in no tree or LabelEdit is false.
            if (tree != null && LabelEdit)
            {
                CyNodeLabelEditEventArgs e = new CyNodeLabelEditEventArgs(this, Text);
                tree.RaiseBeforeLabelEdit(e);
                // A BeforeLabelEdit handler stops the edit by setting LabelEditResult to Cancel.
                if (e.LabelEditResult != CyNodeLabelEditResult.Cancel)
                {
                    tree.EditCell(m_cell);
                }
            }
        }

        public void EndEdit(bool cancel)
        {
            CyTreeView tree = TreeView;
            if (tree != null)
            {
                // cancel picks CancelCellEdit over EndCellEdit; without a tree the call does
                // nothing.
                if (cancel)
                {
                    tree.CancelCellEdit(m_cell);
                }
                else
                {
                    tree.EndCellEdit(m_cell);
                }
            }
        }

        public void EnsureVisible()
        {
            // Expands every ancestor first, so the row is displayed before the tree is asked to
            // bring it into view.
            for (CyTreeNode parent = Parent; parent != null; parent = parent.Parent)
            {
                parent.Expand();
            }
            if (TreeView != null)
            {
                TreeView.EnsureVisible(m_cell);
            }
        }

        internal void UpdateCheckBoxDisplay()
        {
            CyTreeView tree = TreeView;
            // SHOW_ALL shows every box, NODE_SETTABLE shows only nodes with ShowCheckBox set, and
            // any other mode, or no tree, hides it.
            bool show = tree != null && (tree.CheckBoxes == CyTreeView.CheckBoxDisplay.SHOW_ALL
                || (tree.CheckBoxes == CyTreeView.CheckBoxDisplay.NODE_SETTABLE && m_showCheckBox));
            // The row is written only when the value changes.
            if (m_row.ShowCheckBox != show)
            {
                m_row.ShowCheckBox = show;
            }
        }

        /// <summary>
        /// The label as it stands in the editor while the node is being edited.
        /// </summary>
        internal string _getEditedValue()
        {
            // While the editor is open, its formatted value is returned, so the result can differ
            // from Text until the edit ends; a null formatted value gives null.
            if (m_cell.IsInEditMode && m_cell.OwningTable.EditingControl != null)
            {
                object value = m_cell.OwningTable.EditingControl.EditingControlFormattedValue;
                return value != null ? value.ToString() : null;
            }
            return Text;
        }

        public override string ToString()
        {
            return "CyTreeNode: " + Text;
        }
    }
}
