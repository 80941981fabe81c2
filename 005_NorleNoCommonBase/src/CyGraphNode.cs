using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A node of a CyGraph with its incoming and outgoing edges. In an undirected graph both are
    /// one list, so every edge of the node can be followed from it.
    /// </summary>
    public sealed class CyGraphNode<N, E> : CyGraphComponent<N>
    {
        private readonly List<CyGraphEdge<N, E>> m_inEdges;
        private readonly List<CyGraphEdge<N, E>> m_outEdges;

        public CyGraphNode(N nodeData, int id, bool isDirected)
            : base(nodeData, id)
        {
            m_outEdges = new List<CyGraphEdge<N, E>>();
            m_inEdges = isDirected ? new List<CyGraphEdge<N, E>>() : m_outEdges;
        }

        public List<CyGraphEdge<N, E>> InEdges
        {
            get { return m_inEdges; }
        }

        public List<CyGraphEdge<N, E>> OutEdges
        {
            get { return m_outEdges; }
        }
    }
}
