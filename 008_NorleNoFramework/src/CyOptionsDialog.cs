/*
 * Lays out the page tree, the page panel and the button row, and shows the selected node's options
 * control in the panel. Each node's Dirty event adds its control once to m_dirty, and closing the
 * form applies or cancels only those controls. AddNode must be called with a node's children
 * already attached, since dirty hooks are set only at that point.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace NorleNo.Framework
{
    /// <summary>
    /// The Tools > Options dialog: the page tree on the left, the selected page on the right.
    /// OK applies every page that was changed, any other close undoes the edits that live pages
    /// applied at once; Reset puts the shown page back to its defaults.
    /// </summary>
    public class CyOptionsDialog : Form
    {
        private readonly TreeView m_tree = new TreeView { Dock = DockStyle.Left, Width = 200, HideSelection = false };
        private readonly Panel m_page = new Panel { Dock = DockStyle.Fill };
        private readonly List<ICyOptionsControl> m_dirty = new List<ICyOptionsControl>();

        public CyOptionsDialog()
        {
            Text = "Options";
            Size = new Size(700, 450);
            StartPosition = FormStartPosition.CenterParent;
            // The right-to-left flow puts Cancel at the right edge, then OK, then Reset.
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 35 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button reset = new Button { Text = "Reset" };
            reset.Click += delegate
            {
                CyOptionsTreeNode node = m_tree.SelectedNode as CyOptionsTreeNode;
                if (node != null && node.OptionsControl != null)
                {
                    node.OptionsControl.ResetToDefaults();
                }
            };
            buttons.Controls.AddRange(new Control[] { cancel, ok, reset });
            AcceptButton = ok;
            CancelButton = cancel;
            // The fill panel is added first so it docks last in WinForms layout, taking only the
            // space left by the button row and the tree.
            Controls.Add(m_page);
            Controls.Add(m_tree);
            Controls.Add(buttons);
            m_tree.AfterSelect += delegate { ShowPage(m_tree.SelectedNode as CyOptionsTreeNode); };
        }

        public TreeView Tree { get { return m_tree; } }

        public void AddNode(CyOptionsTreeNode node)
        {
            m_tree.Nodes.Add(node);
            HookDirty(node);
            if (m_tree.SelectedNode == null)
            {
                // The first node added is selected. A grouping node with no control but with
                // children selects its first child instead.
                m_tree.SelectedNode = node.Nodes.Count > 0 && node.OptionsControl == null ? node.Nodes[0] : node;
            }
            node.ExpandAll();
        }

        private void HookDirty(CyOptionsTreeNode node)
        {
            if (node.OptionsControl != null)
            {
                ICyOptionsControl control = node.OptionsControl;
                control.Dirty += delegate
                {
                    // A page that raises Dirty many times is still applied only once.
                    if (!m_dirty.Contains(control))
                    {
                        m_dirty.Add(control);
                    }
                };
            }
            foreach (TreeNode child in node.Nodes)
            {
                HookDirty((CyOptionsTreeNode)child);
            }
        }

        private void ShowPage(CyOptionsTreeNode node)
        {
            // Only one page is in the panel at a time; a node without a control leaves it empty.
            m_page.Controls.Clear();
            if (node != null && node.OptionsControl != null)
            {
                node.OptionsControl.Control.Dock = DockStyle.Fill;
                m_page.Controls.Add(node.OptionsControl.Control);
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                m_dirty.ForEach(c => c.OnApplyOk());
            }
            else
            {
                // Only live pages, which applied their edits while shown, are undone; other dirty
                // pages get no call.
                m_dirty.OfType<ICyLiveOptionsControl>().ToList().ForEach(c => c.OnApplyCancel());
            }
            base.OnFormClosed(e);
        }
    }
}
