using System;
using System.IO;
using System.Windows.Forms;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt
{
    /// <summary>
    /// The Workspace Explorer: the current project and its files. A double-click on a file
    /// opens it in the editor.
    /// </summary>
    public class CyPrjMgmtExplorerWindow : CyToolWindow
    {
        private readonly TreeView m_tree;
        private readonly CyPrjMgr m_prjMgr;

        public CyPrjMgmtExplorerWindow(NorleNoFramework framework, CyUniqueID id, CyPrjMgr prjMgr)
            : base(framework, id, "Workspace Explorer")
        {
            m_prjMgr = prjMgr;
            GlobalDefaultDockInfo = new CyDefaultDockInfo(framework.DockManager, ActiproSoftware.UIStudio.Dock.DockOperationType.Left);
            m_tree = new TreeView();
            m_tree.Dock = DockStyle.Fill;
            m_tree.NodeMouseDoubleClick += TreeNodeMouseDoubleClick;
            Controls.Add(m_tree);
            m_prjMgr.CurrentProjectChanged += (s, e) => ShowProject(e.NewProject);
        }

        /// <summary>
        /// The tree: the project's node, with one node per file.
        /// </summary>
        public TreeView Tree
        {
            get { return m_tree; }
        }

        /// <summary>
        /// Shows the window as the user asked for it.
        /// </summary>
        public void UserActivate()
        {
            UserActivated = true;
            Activate(true);
        }

        private void ShowProject(CyPrjMgmtProject project)
        {
            m_tree.BeginUpdate();
            m_tree.Nodes.Clear();
            if (project != null)
            {
                TreeNode root = m_tree.Nodes.Add(project.VirtualName, Path.GetFileNameWithoutExtension(project.VirtualName));
                foreach (CyPrjMgmtItem item in project.Items)
                {
                    TreeNode node = root.Nodes.Add(item.VirtualName, Path.GetFileName(item.VirtualName));
                    node.Tag = item;
                }
                root.Expand();
            }
            m_tree.EndUpdate();
        }

        private void TreeNodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            CyPrjMgmtItem item = e.Node.Tag as CyPrjMgmtItem;
            if (item != null)
            {
                m_prjMgr.OpenItem(item.VirtualName);
            }
        }
    }
}
