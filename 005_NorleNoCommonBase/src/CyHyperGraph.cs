/*
 * Stores a hypergraph whose edges can join two or more nodes, with each node and edge carrying a
 * payload of type N or E. Nodes and edges get ids from separate counters that start at zero, and
 * they are appended to vectors in that order, so while nothing reorders the vectors a node's id is
 * also its position. Removal writes null into the slot instead of shifting later entries. Each
 * edge lists its nodes and each node lists its edges, and the add and remove methods keep both
 * sides in step. Print and OrderNodesEdges then read or reorder the whole structure.
 */
using System;
using System.Collections.Generic;

using System.IO;

namespace NorleNo.Common.Base
{
    public class CyHyperGraph<N,E>
    {
        public CyVector<CyHGraphNode<N,E>> Nodes { get { return m_nodes; } }
        public CyVector<CyHGraphEdge<N,E>> Edges { get { return m_edges; } }

        /// <summary>
        /// Next ids to hand out; they only grow, so an id is not reused even after its node or edge
        /// is removed.
        /// </summary>
        private int m_nodeAllocId = 0;
        private int m_edgeAllocId = 0;

        private CyVector<CyHGraphNode<N,E>> m_nodes = new CyVector<CyHGraphNode<N,E>>();
        private CyVector<CyHGraphEdge<N,E>> m_edges = new CyVector<CyHGraphEdge<N,E>>();

        public CyHGraphNode<N,E> AddNode(N nodeData)
        {
            CyHGraphNode<N,E> n = new CyHGraphNode<N,E>(nodeData, m_nodeAllocId++);
            m_nodes.Add(n);
            return n;
        }

        /// <summary>
        /// The two fixed parameters plus params ensure at least two nodes. An edge over nodes 4, 7
        /// and 9 lists them in that order, and each of the three nodes gets the edge appended to
        /// its own list.
        /// </summary>
        public CyHGraphEdge<N,E> AddEdge(E edgeData, CyHGraphNode<N,E> n1, CyHGraphNode<N,E> n2, params CyHGraphNode<N,E>[] nodeList)
        {
            CyHGraphEdge<N,E> e = new CyHGraphEdge<N,E>(edgeData, m_edgeAllocId++);
            m_edges.Add(e);
            e.Nodes.Add(n1);
            e.Nodes.Add(n2);
            e.AddNodes(nodeList);
            n1.Edges.Add(e);
            n2.Edges.Add(e);
            for (int i = 0; i < nodeList.Length; i++)
            {
                CyHGraphNode<N,E> n = nodeList[i];
                n.Edges.Add(e);
            }
            return e;
        }

        public CyHGraphEdge<N, E> AddEdge(E edgeData, List<CyHGraphNode<N, E>> nodeList)
        {
            // Fewer than two nodes yields null and uses up no edge id; two or more nodes build the
            // edge the same way as the params overload.
            if (nodeList.Count > 1)
            {
                CyHGraphEdge<N, E> e = new CyHGraphEdge<N, E>(edgeData, m_edgeAllocId++);
                e.AddNodes(nodeList.ToArray());
                m_edges.Add(e);
                foreach (CyHGraphNode<N, E> n in nodeList)
                {
                    n.Edges.Add(e);
                }
                return e;
            }
            else
                return null;
        }

        /// <summary>
        /// Each id the bit set enumerates is looked up by position in the node vector. Unlike the
        /// list overload there is no minimum size, so an empty set still creates and stores an edge
        /// with no nodes.
        /// </summary>
        public CyHGraphEdge<N, E> AddEdge(E edgeData, CyBitSet nodeIds)
        {
            CyHGraphEdge<N, E> e = new CyHGraphEdge<N, E>(edgeData, m_edgeAllocId++);
            m_edges.Add(e);
            foreach (int nodeId in nodeIds)
            {
                CyHGraphNode<N, E> node = m_nodes[nodeId];
                e.Nodes.Add(node);
                node.Edges.Add(e);
            }
            return e;
        }

        /// <summary>
        /// Detaches the edge from every node it lists and nulls its slot, leaving the edge's own
        /// node list as it is; an id already removed finds null and does nothing.
        /// </summary>
        public void RemoveEdgeById(int edgeId)
        {
            CyHGraphEdge<N, E> e = m_edges[edgeId];
            if (e != null)
            {
                foreach (CyHGraphNode<N, E> n in e.Nodes.NonNull)
                {
                    n.Edges.Remove(e);
                }
                m_edges[edgeId] = null;
            }
        }
        
        public void RemoveNodeById(int nodeId)
        {
            CyHGraphNode<N,E> n = m_nodes[nodeId];
            if (n != null)
            {
                List<int> deadEdgeIds = new List<int>();
                foreach (CyHGraphEdge<N,E> e in n.Edges)
                {
                    // Dropping this node would leave an edge of two or fewer nodes below two, so
                    // such an edge is deleted outright; larger edges only lose this node on both
                    // sides.
                    if (e.Nodes.Count <= 2)
                    {
                        deadEdgeIds.Add(e.Id);
                    }
                    else
                    {
                        e.Nodes.Remove(n);
                        n.Edges.Remove(e);
                    }
                }
                // Deleting the collected edges waits until the loop over n.Edges ends, because
                // RemoveEdgeById also removes each edge from n.Edges.
                foreach (int deId in deadEdgeIds)
                {
                    RemoveEdgeById(deId);
                }
                // Nulling rather than removing keeps later nodes at their positions, so their id
                // lookups still match.
                m_nodes[nodeId] = null;
            }
        }

        /// <summary>
        /// The id is used directly as a vector index, and a removed id returns null.
        /// </summary>
        public CyHGraphNode<N,E> GetNodeById (int nodeId)
        {
            return m_nodes[nodeId];
        }

        public CyHGraphEdge<N,E> GetEdgeById (int edgeId)
        {
            return m_edges[edgeId];
        }

        /// <summary>
        /// Payload types that implement this write their own text inside the braces Print emits
        /// after each node or edge line.
        /// </summary>
        public interface PrintData
        {
            void Print(System.IO.TextWriter dst, object auxInfo);
        }

        public void Print (TextWriter dst, object auxInfo)
        {
            dst.WriteLine("=== Begin Hypergraph ===");
            dst.WriteLine();
            dst.WriteLine(" ## NB: To enable easy text search, we print (NodeId) and [EdgeId].");
            dst.WriteLine();
            dst.WriteLine("Nodes:");
            dst.WriteLine();
            // Removed entries are null slots and are skipped.
            foreach (CyHGraphNode<N,E> node in Nodes.NonNull)
            {
                // D3 pads ids to three digits, so node 7 prints as (007) and edge 12 as [012].
                dst.Write("NodeId=({0:D3}) has {1} edges: ", node.Id, node.Edges.Count);
                foreach (CyHGraphEdge<N,E> edge in node.Edges)
                {
                    dst.Write("[{0:D3}] ", edge.Id);
                }
                dst.WriteLine();
                // Payloads that do not implement PrintData get only the id line.
                if (node.Data is PrintData)
                {
                    dst.Write("   and data {");
                    (node.Data as PrintData).Print(dst, auxInfo);
                    dst.WriteLine("}");
                }
            }
            dst.WriteLine();
            dst.WriteLine("Edges:");
            dst.WriteLine();
            foreach (CyHGraphEdge<N,E> edge in Edges.NonNull)
            {
                dst.Write("EdgeId=[{0:D3}] has {1} nodes: ", edge.Id, edge.Nodes.Count);
                foreach (CyHGraphNode<N,E> node in edge.Nodes)
                {
                    dst.Write("({0:D3}) ", node.Id);
                }
                dst.WriteLine();
                if (edge.Data is PrintData)
                {
                    dst.Write("   and data {");
                    (edge.Data as PrintData).Print(dst,auxInfo);
                    dst.WriteLine("}");
                }
            }
            dst.WriteLine();
            dst.WriteLine("=== End Hypergraph ===");
        }

        /// <summary>
        /// Sorts every node's edge list and every edge's node list first, then the two top-level
        /// vectors. After this, vector positions follow the comparisons rather than the order in
        /// which ids were handed out, while GetNodeById and GetEdgeById index by position.
        /// </summary>
        public void OrderNodesEdges (Comparison<CyHGraphEdge<N,E>> edgeComparison,
            Comparison<CyHGraphNode<N,E>> nodeComparision)
        {
            foreach (CyHGraphNode<N,E> n in Nodes)
            {
                n.Edges.Sort(edgeComparison);
            }
            foreach (CyHGraphEdge<N,E> e in Edges)
            {
                e.Nodes.Sort(nodeComparision);
            }
            Nodes.Sort(nodeComparision);
            Edges.Sort(edgeComparison);
        }
    }
}
