/*
 * Pairs the node found by a tree hit test with the part of it that was hit; both are fixed at
 * construction.
 */
namespace NorleNo.Common.Base.Controls
{
    public class CyTreeViewHitTestInfo
    {
        public CyTreeNode Node { get; private set; }
        public CyTreeViewHitTestLocation Location { get; private set; }

        public CyTreeViewHitTestInfo(CyTreeNode node, CyTreeViewHitTestLocation location)
        {
            Node = node;
            Location = location;
        }
    }
}
