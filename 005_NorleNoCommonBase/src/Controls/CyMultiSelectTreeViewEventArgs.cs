/*
 * Event data for an action already done on several tree nodes. It carries the nodes, a count
 * passed with them and the action, all fixed at construction.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base.Controls
{
    public class CyMultiSelectTreeViewEventArgs : EventArgs
    {
        public IEnumerable<CyTreeNode> Nodes { get; private set; }
        public int Count { get; private set; }
        public CyTreeViewAction Action { get; private set; }

        public CyMultiSelectTreeViewEventArgs(IEnumerable<CyTreeNode> nodes, int count, CyTreeViewAction action)
        {
            Nodes = nodes;
            Count = count;
            Action = action;
        }
    }
}
