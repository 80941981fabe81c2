namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// The label cell of a tree node; it can be edited only while the node's LabelEdit is set.
    /// </summary>
    public class CyTreeNodeCell : CyTableViewTextCell
    {
        public CyTreeNodeCell(CyTreeNode node, string text)
            : base(false, text)
        {
            Node = node;
        }

        public CyTreeNode Node { get; private set; }

        public override bool Readonly
        {
            get { return !Node.LabelEdit || base.Readonly; }
            set { base.Readonly = value; }
        }
    }
}
