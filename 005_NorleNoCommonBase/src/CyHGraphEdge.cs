namespace NorleNo.Common.Base
{
    // ============================================================
    // CLASS: CyHGraphEdge
    //
    // DESCRIPTION:
    //      This class contains all data which defines the
    //      hyper graph edges. It also provides all necessary
    //      functions to navigate and traverse an hyper graph.
    //      Each hyper graph edge has some data associated with
    //      it. Weights can be assigned to the edges if the
    //      traversal function requires it.
    //
	// REFERENCES:
	//		[1] Horowitz, Sahni, "Fundamentals of Data Structures in
	//		    Pascal", Second Edition, pp 617.
    // ============================================================
    public sealed class CyHGraphEdge<N, E> : CyGraphComponent<E>
    {        
        private int m_weight;
        private CyVector<CyHGraphNode<N, E>> m_nodes;

        /// <summary>
        /// Returns the live list, so changes made by callers affect the edge directly.
        /// </summary>
        public CyVector<CyHGraphNode<N, E>> Nodes { get { return m_nodes; } }

        public int Weight
        {
            get { return m_weight; }
            set { m_weight = value; }
        }

        public CyHGraphEdge(E edgeData, int id)
            :base(edgeData, id)
        {
            m_nodes = new CyVector<CyHGraphNode<N, E>>();
        }

        // Add a source or sink node to the edge.
        //
        // @param nodeList - the node(s) to add to the edge
        //
        public void AddNodes(params CyHGraphNode<N, E>[] nodeList)
        {
            // Add a connected node to the Node list
            for (int i = 0; i < nodeList.Length; i++)
            {
                CyHGraphNode<N, E> node = nodeList[i];
                // Duplicates are not checked, so the same node can appear more than once.
                m_nodes.Add(node);
            }
        }
    }
}
