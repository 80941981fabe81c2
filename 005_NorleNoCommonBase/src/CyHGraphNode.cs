using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A node of a CyHyperGraph with the hyper edges it belongs to.
    /// </summary>
    public sealed class CyHGraphNode<N, E> : CyGraphComponent<N>
    {
        private readonly List<CyHGraphEdge<N, E>> m_edges = new List<CyHGraphEdge<N, E>>();

        public CyHGraphNode(N nodeData, int id)
            : base(nodeData, id)
        {
        }

        public List<CyHGraphEdge<N, E>> Edges
        {
            get { return m_edges; }
        }
    }
}
