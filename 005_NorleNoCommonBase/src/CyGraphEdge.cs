namespace NorleNo.Common.Base
{
    // ============================================================
    // CLASS: CyGraphEdge
    //
    // DESCRIPTION:
    //      This class contains all data which defines the
    //      graph edges.  This class encompasses both a directed and
    //      undirected edge.  The type of the graph edge as to whether or not
    //      it is directed is determined at the time the edge is created.
    //      The behavior of the edge will change depending upon the type of edge.
    //
    //      For navigation purposes the logical connectivity
    //      of the source and sink change depending on whether the edge is
    //      directed or undirected.  For directed edges the source is the vertex
    //      at which the directed edge begins.  For undirected edges, there is no
    //      inherent direction of the edge, so logically, the source can become
    //      the sink and vice-versa.
    //
    //      Each graph edge has some data associated with it.  Weights can be assigned
    //      to the edges if the traversal function requires it.
    //
	// REFERENCES:
	//		[1] Horowitz, Sahni, "Fundamentals of Data Structures in
	//		    Pascal", Second Edition, pp 617.
    // ============================================================
    public sealed class CyGraphEdge<N, E> : CyGraphComponent<E>
    {
        private CyGraphNode<N, E> m_source;
        private CyGraphNode<N, E> m_sink;
        private bool m_isDirectedEdge;

        /// <summary>
        /// U and Source share one field, as do V and Sink, so setting either name changes both.
        /// </summary>
        public CyGraphNode<N, E> U
        {
            get { return m_source; }
            set { m_source = value; }
        }

        public CyGraphNode<N, E> Source
        {
            get { return m_source; }
            set { m_source = value; }
        }

        public CyGraphNode<N, E> V
        {
            get { return m_sink; }
            set { m_sink = value; }
        }

        public CyGraphNode<N, E> Sink
        {
            get { return m_sink; }
            set { m_sink = value; }
        }

        public CyGraphEdge(E edgeData, int id, bool isDirectedEdge)
            :base(edgeData, id)
        {
            m_isDirectedEdge = isDirectedEdge;
        }

        // For traversal purposes, the edge adjacent to the node may be queried
        // For a directed edge, the source is the only valid node.
        //
        // @param fromNode - the node we originated from when performing the search
        // @return - the node on the other side of the edge, or null if there is none
        //
        public CyGraphNode<N, E> GetAdjacentNode(CyGraphNode<N, E> fromNode)
        {
            // For directed edges, only return the source as the valid side of the edge to
            // queue up when attempting to traverse an edge
            if (m_isDirectedEdge)
            {
                // A directed edge can only be followed from its source; starting from the sink
                // gives null.
                if (!(fromNode == m_source))
                {
                    return null;
                }

                // We have found a partner on the edge of interest, specify that it
                // is an active part of the the current node
                return m_sink;
            }


            // For undirected edges, the edge could be connected either way
            if (m_source == fromNode)
            {
                return m_sink;
            }

            // Return the only remaining connection, we have verified that we are connected to it already
            return m_source;
        }
    }
}
