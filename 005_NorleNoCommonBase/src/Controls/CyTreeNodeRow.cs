/*
 * A table row that keeps a reference to the tree node it was created for, set by its constructor.
 */
namespace NorleNo.Common.Base.Controls
{
    internal class CyTreeNodeRow : CyTableViewRow
    {
        CyTreeNode m_node;

        CyTreeNode Node
        {
            get { return m_node; }
            set { m_node = value; }
        }

        public CyTreeNodeRow(CyTreeNode node)
            : base()
        {
            Node = node;
        }
    }
}
