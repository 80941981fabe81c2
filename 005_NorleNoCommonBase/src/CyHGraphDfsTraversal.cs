/*
 * Runs a depth-first walk over a hypergraph from one node or a set of start nodes, raising
 * OnVisitNode once for each node reached. A linked list serves as the stack: the next node is
 * taken from the front, and neighbours are pushed onto the front. A bit set sized by the graph's
 * node count marks visited nodes by Id.
 */
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    public class CyHGraphDfsTraversal<N, E>
    {
        public delegate void VisitNodeEventHandler(CyHGraphDfsTraversal<N, E> sender, CyHGraphNode<N, E> visitedNode);
        public event VisitNodeEventHandler OnVisitNode;

        private CyHyperGraph<N, E> m_graph;

        public CyHGraphDfsTraversal(CyHyperGraph<N, E> hgraph)
        {
            m_graph = hgraph;
        }
        public void Traverse(CyHGraphNode<N, E> start)
        {
            CyLinkedList<CyHGraphNode<N,E>> nodeStack = new CyLinkedList<CyHGraphNode<N, E>>();
            nodeStack.AddLast(start);
            Traverse(nodeStack);
        }
        public void Traverse(IEnumerable<CyHGraphNode<N, E>> startSet)
        {
            CyLinkedList<CyHGraphNode<N, E>> nodeStack = new CyLinkedList<CyHGraphNode<N, E>>();
            foreach (CyHGraphNode<N,E> node in startSet)
            {
                nodeStack.AddLast(node);
            }
            Traverse(nodeStack);
        }
        /// <summary>
        /// Start nodes are popped in the order given, so the first start node is explored first. A
        /// node pushed more than once is still popped each time, but it fires the event only once.
        /// </summary>
        private void Traverse(CyLinkedList<CyHGraphNode<N, E>> nodeStack)
        {
            CyBitSet vvs = new CyBitSet(m_graph.Nodes.Count);
            while (nodeStack.Count > 0)
            {
                CyHGraphNode<N, E> currNode = nodeStack.First.Value;
                nodeStack.RemoveFirst();

                if (!vvs[currNode.Id])
                {
                    OnVisitNode(this, currNode);
                    vvs[currNode.Id] = true;
                }
                // Edges are expanded even when the popped node was already visited. Only unvisited
                // neighbours are pushed, and the node itself is skipped when it appears in its own
                // edge.
                foreach (CyHGraphEdge<N, E> edge in currNode.Edges)
                {
                    foreach (CyHGraphNode<N, E> linkedNode in edge.Nodes)
                    {
                        if (linkedNode != currNode && !vvs[linkedNode.Id])
                        {
                            nodeStack.AddFirst(linkedNode);
                        }
                    }
                }
            }
        }
    }
}
