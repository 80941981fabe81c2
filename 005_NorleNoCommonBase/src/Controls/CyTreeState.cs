using System.Collections.Generic;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// A tree's state as plain ids: the selected node and the expanded and visible nodes.
    /// </summary>
    public class CyTreeState
    {
        public string SelectedNodeId { get; set; }
        public IEnumerable<string> ExpandedNodes { get; set; }
        public IEnumerable<string> VisibleNodes { get; set; }
    }
}
