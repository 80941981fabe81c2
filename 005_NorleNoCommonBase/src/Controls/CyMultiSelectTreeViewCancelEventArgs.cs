/*
 * Cancelable event data for an action on several tree nodes. It carries the nodes, a count passed
 * alongside them, the action, and the initial Cancel value chosen by the caller.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace NorleNo.Common.Base.Controls
{
    public class CyMultiSelectTreeViewCancelEventArgs : CancelEventArgs
    {
        public IEnumerable<CyTreeNode> Nodes { get; private set; }
        public int Count { get; private set; }
        public CyTreeViewAction Action { get; private set; }

        public CyMultiSelectTreeViewCancelEventArgs(IEnumerable<CyTreeNode> nodes, int count, bool cancel, CyTreeViewAction action)
            : base(cancel)
        {
            Nodes = nodes;
            Count = count;
            Action = action;
        }
    }
}
