/*
 * Event data for a cancellable tree action: the node, the action and a Cancel flag that starts at
 * the given value and that handlers may set.
 */
using System.ComponentModel;

namespace NorleNo.Common.Base.Controls
{
    public class CyTreeViewCancelEventArgs : CancelEventArgs
    {
        public CyTreeNode Node { get; private set; }
        public CyTreeViewAction Action { get; private set; }

        public CyTreeViewCancelEventArgs(CyTreeNode node, bool cancel, CyTreeViewAction action)
            : base(cancel)
        {
            Node = node;
            Action = action;
        }
    }
}
