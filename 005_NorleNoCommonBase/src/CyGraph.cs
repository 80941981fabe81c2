/*
 * Adjacency-list graph whose nodes and edges carry user data of types N and E. Each edge links a
 * source node to a sink node. It is added to the source's OutEdges and to the sink's InEdges, and
 * both nodes store the directed flag passed to the graph. Removing a node or an edge nulls its
 * slot in Nodes or Edges instead of shrinking the list, so ids stay valid as list indices. Cycle
 * detection runs a depth-first traversal from a start node and stops at the first back edge.
 */
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    // Support directed and undirected graph representation
    public class CyGraph<N,E>
    {
        /// <summary>
        /// The counters start at 0 and grow by one for each add. Since removals never shrink the
        /// lists, each id equals the index of its node or edge in m_nodes or m_edges.
        /// </summary>
        private int m_nodeAllocId;
        private int m_edgeAllocId;
        private bool m_isDirected;
        private List<CyGraphNode<N,E>> m_nodes = new List<CyGraphNode<N, E>>();
        private List<CyGraphEdge<N, E>> m_edges = new List<CyGraphEdge<N, E>>();

        public bool IsDirected
        {
            get { return m_isDirected; }
        }

        /// <summary>
        /// After removals this list contains null entries, so callers that walk it must skip nulls.
        /// </summary>
        public List<CyGraphNode<N, E>> Nodes
        {
            get { return m_nodes; }
        }

        public List<CyGraphEdge<N, E>> Edges
        {
            get { return m_edges; }
        }

        public CyGraph()
            : this(true)
        {
        }

        public CyGraph(bool isDirected)
        {
            m_isDirected = isDirected;
        }

        public CyGraphNode<N,E> AddNode(N nodeData)
        {
            CyGraphNode<N,E> node = new CyGraphNode<N,E>(nodeData, m_nodeAllocId++, m_isDirected);
            m_nodes.Add(node);
            return node;
        }

        public CyGraphEdge<N, E> AddEdge(CyGraphNode<N, E> u, CyGraphNode<N, E> v)
        {
            // The edge data defaults to default(E), for example null for a reference type or 0 for
            // int.
            return AddEdge(default(E), u, v);
        }

        /// <summary>
        /// The same edge object is registered in three places: the edge list, u.OutEdges and
        /// v.InEdges. RemoveEdgeById later has to undo all three. Calling it with u equal to v puts
        /// a self-loop in both of that node's lists.
        /// </summary>
        public CyGraphEdge<N, E> AddEdge(E edgeData, CyGraphNode<N, E> u, CyGraphNode<N, E> v)
        {
            CyGraphEdge<N, E> edge = new CyGraphEdge<N, E>(edgeData, m_edgeAllocId++, m_isDirected);
            m_edges.Add(edge);
            edge.Source = u;
            edge.Sink = v;
            u.OutEdges.Add(edge);
            v.InEdges.Add(edge);

            return edge;
        }

        public CyGraphNode<N,E> GetNodeById(int nodeId)
        {
            // Lookup is by index. A removed id returns null, and an id that was never allocated
            // throws from the List indexer.
            return m_nodes[nodeId];
        }

        public CyGraphEdge<N, E> GetEdgeById(int edgeId)
        {
            return m_edges[edgeId];
        }

        public void RemoveEdgeById(int edgeId)
        {
            CyGraphEdge<N, E> edge = m_edges[edgeId];
            // A null slot means the edge was already removed. A second removal of the same id is
            // therefore ignored.
            if (edge != null)
            {
                edge.Source.OutEdges.Remove(edge);
                edge.Sink.InEdges.Remove(edge);

                // Null out the edge in the edge list. This will ensure
                // consistency in the long-run.
                m_edges[edgeId] = null;
            }
        }

        // Mark a node like an edge as removed. Null out its value
        // so that it won't be included in the graph, and eliminate all
        // its edges as well, also marking those as removed.
        public void RemoveNodeById(int nodeId)
        {
            CyGraphNode<N, E> node = m_nodes[nodeId];
            if (node != null)
            {
                // Ids are gathered before any removal because RemoveEdgeById removes edges from
                // these same InEdges and OutEdges collections. A self-loop's id is gathered twice,
                // and its second removal finds a null slot and does nothing.
                List<int> edgeIds = new List<int>();
                foreach (CyGraphEdge<N,E> inEdge in node.InEdges)
                {
                    edgeIds.Add(inEdge.Id);
                }
                foreach (CyGraphEdge<N,E> outEdge in node.OutEdges)
                {
                    edgeIds.Add(outEdge.Id);
                }
                foreach (int edgeId in edgeIds)
                {
                    RemoveEdgeById(edgeId);
                }
                m_nodes[nodeId] = null;
            }
        }

        public bool HasCycle(CyGraphNode<N,E> start)
        {
            CyGraphEdge<N, E> detectEdge = null;

            return HasCycle(start, ref detectEdge);
        }

        /// <summary>
        /// Only nodes reachable from start are explored, so a cycle elsewhere in the graph is not
        /// found. On a hit the handler aborts the traversal, and the back edge that closes the
        /// cycle is returned through cycleDetectEdge. Otherwise cycleDetectEdge is set to null.
        /// </summary>
        public bool HasCycle(CyGraphNode<N, E> start, ref CyGraphEdge<N, E> cycleDetectEdge)
        {
            CyGraphDfsTraversal<N, E> dfs = new CyGraphDfsTraversal<N, E>(this);
            CyGraphEdge<N, E> detectEdge = null;
            bool hasCycle = false;

            dfs.OnVisitEdge += delegate(object sender, CyGraphEdge<N, E> visitedEdge, CyGraphDfsTraversal<N, E>.EdgeType edgeType)
                                    {
                                        if (edgeType == CyGraphDfsTraversal<N, E>.EdgeType.BACK)
                                        {
                                            dfs.AbortTraversal();
                                            hasCycle = true;
                                            detectEdge = visitedEdge;
                                        }
                                    };

            dfs.Traverse(start);

            cycleDetectEdge = detectEdge;
            return hasCycle;
        }
    }
}
