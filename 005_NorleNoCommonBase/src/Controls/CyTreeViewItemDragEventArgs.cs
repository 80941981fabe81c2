/*
 * Event data carrying a mouse button and a tree node; both are set once in the constructor and
 * read-only outside it, since the setters are private.
 */
using System;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    public class CyTreeViewItemDragEventArgs : EventArgs
    {
        private MouseButtons m_button;
        private CyTreeNode m_node;

        public MouseButtons Button
        {
            get { return m_button; }
            private set { m_button = value; }
        }

        public CyTreeNode Node
        {
            get { return m_node; }
            private set { m_node = value; }
        }

        public CyTreeViewItemDragEventArgs(MouseButtons button, CyTreeNode node)
        {
            Button = button;
            Node = node;
        }
    }
}
