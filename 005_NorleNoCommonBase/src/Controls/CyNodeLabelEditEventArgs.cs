using System;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Label edit of a node. Label is null when the edit ended without a new label; handlers
    /// set LabelEditResult to cancel, commit or keep editing.
    /// </summary>
    public class CyNodeLabelEditEventArgs : EventArgs
    {
        public CyTreeNode Node { get; private set; }
        public string Label { get; private set; }
        public CyNodeLabelEditResult LabelEditResult { get; set; }

        public CyNodeLabelEditEventArgs(CyTreeNode node, string label)
        {
            Node = node;
            Label = label;
            LabelEditResult = CyNodeLabelEditResult.Commit;
        }
    }
}
