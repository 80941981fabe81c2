using System.Collections.Generic;
using System;

namespace NorleNo.Common.Base
{
	/// <summary>
	/// This implementation on DFS is iterative, not recursive, its main purpose is to
	/// avoid stack overflows that might occur with some very large verification graphs
	/// </summary>
	/// <typeparam name="N"></typeparam>
	/// <typeparam name="E"></typeparam>
	public class CyGraphDfsTraversal<N, E>
	{
		// color of nodes during depth-first search (dfs)
		public enum Color { WHITE, GREY, BLACK };

		/// <summary>
		/// A target that is already BLACK is reported as FORWARD_CROSS, so forward and cross edges
		/// are not told apart.
		/// </summary>
		public enum EdgeType { TREE, BACK, FORWARD_CROSS };

		/// <summary>
		/// Handle to graph in which DFS is to take place.
		/// </summary>
		private CyGraph<N, E> m_graph;

		/// <summary>
		/// Used to stop the traversal in its tracks.
		/// </summary>
		private bool m_halted;

		// Delegates and events

		// Delegate to allow notification when a new node is visited.
		public delegate void VisitNodeEventHandler(object sender, CyGraphNode<N, E> visitedNode);
		// Event to allow notification when a new node is visited.
		public event VisitNodeEventHandler OnVisitNode;

		// Delegate to allow notification when an node has finished being visited.
		public delegate void FinishNodeEventHandler(object sender, CyGraphNode<N, E> visitedNode);
		// Event to allow notification when an node has finished being visited.
		public event FinishNodeEventHandler OnFinishNode;

		// Delegate to allow notification when a new edge is visited.
		public delegate void VisitedEdgeEventHandler(object sender, CyGraphEdge<N, E> visitedEdge, EdgeType edgeType);
		// Event to allow notification when a new edge is visited.
		public event VisitedEdgeEventHandler OnVisitEdge;

		/// <summary>
		/// Constructor.  Simply assign the graph for the traversal
		/// </summary>
		/// <param name="g"></param>
		public CyGraphDfsTraversal(CyGraph<N, E> g)
		{
			m_graph = g;
		}

		/// <summary>
		/// Used to stop the traversal in its tracks.  Traversal in progress will noted
		/// that it is to be halted, and DFS will cease
		/// </summary>
		public void AbortTraversal()
		{
			m_halted = true;
		}

		/// <summary>
		/// Starting from a given node, perform the DFS
		/// </summary>
		/// <param name="start"></param>
		public void Traverse( CyGraphNode<N, E> start )
		{
            // Clear any earlier abort so that it does not stop this new run.
            m_halted = false;

			// The list is used as a stack whose front is the top.
			LinkedList<CyGraphNode<N, E>> nodeStack = new LinkedList<CyGraphNode<N, E>>();

			// Push start node onto the front of the stack
			nodeStack.AddFirst(start);

			// Allocate space for color
			Color[] color = new Color[m_graph.Nodes.Count];

			//-----------------------------------------------------
			// traverse the graph
			// -----------------------------------------------------

			// Initialize color of each node
			for ( int i = 0; i < color.Length; ++i )
			{
				color[i] = Color.WHITE;
			}

			// DfsVisit indexes color by node.Id, so every Id must lie in 0..Nodes.Count-1.
			DfsVisit( nodeStack, color );
		}

		/// <summary>
		/// Perform DFS on entire graph, visiting all nodes
		/// </summary>
		public void Traverse()
		{
			m_halted = false;

			// Allocate space for color
			Color[] color = new Color[m_graph.Nodes.Count];

			// -----------------------------------------------------
			// traverse the graph
			// -----------------------------------------------------

			// Initialize color of each node
			for (int i = 0; i < color.Length; ++i)
			{
				color[i] = Color.WHITE;
			}

			// Colors are shared across all start nodes, so edges into trees finished earlier are
			// reported as FORWARD_CROSS.
			foreach (CyGraphNode<N, E> node in m_graph.Nodes)
			{
				// Only nodes not reached by an earlier tree start a new one.
				if (node != null && color[node.Id] == Color.WHITE)
				{
					LinkedList<CyGraphNode<N, E>> nodeStack = new LinkedList<CyGraphNode<N, E>>();
					// Push start node onto the front of the stack
					nodeStack.AddFirst(node);

					DfsVisit(nodeStack, color);
				}
			}
		}

		/// <summary>
		/// Depth-first search, but modified so it is not recursive
		/// </summary>
		/// <param name="nodeStack"></param>
		/// <param name="color"></param>
		private void DfsVisit( LinkedList<CyGraphNode<N, E>> nodeStack, Color[] color )
		{
			// The halt flag is checked only between pops, so an abort raised from a handler takes
			// effect after the current node's edges are scanned.
			while (!m_halted && nodeStack.Count > 0)
			{
				// Pop the node off the top of the stack
				CyGraphNode<N, E> node = nodeStack.First.Value;
				// A node can be pushed more than once by different parents. A stale copy popped
				// when BLACK matches no branch below and is dropped.
				nodeStack.RemoveFirst();

				// The node goes back on the stack as GREY under its children, so it pops again
				// only after they have all been handled, and that second pop finishes it.
				if (color[node.Id] == Color.WHITE) // Node was never visited?
				{
					// Send notification we are visiting this node
					if (null != OnVisitNode)
					{
						OnVisitNode(this, node);
					}

					// Mark node as grey (visited)
					color[node.Id] = Color.GREY;

					// Add node back in to the front of this list
					// (so we know when we might remove it from this list)
					nodeStack.AddFirst(node);

					// Consider all edges from this node
					foreach ( CyGraphEdge<N, E> edge in node.OutEdges )
					{
						// If the node which forms the given edge is not visited...
						CyGraphNode<N, E> edgeNode = edge.GetAdjacentNode(node);

						// Edges are classified when the node is first opened, not when the child
						// is later explored. A child pushed here as WHITE may be visited by
						// another path first.
						if (color[edgeNode.Id] == Color.WHITE) // Adjacent node not visited?
						{
							// Send notification we are visiting a new edge (tree edge)
							if (null != OnVisitEdge)
							{
								OnVisitEdge( this, edge, EdgeType.TREE );
							}

							// Push this node onto the stack (forward along the edge)
							nodeStack.AddFirst(edgeNode);
						}
						// Otherwise, if it has been visited in the current traversal....
						else if (color[edgeNode.Id] == Color.GREY) // Node visited in the current traversal?
						{
							// Send notification we are visiting a new edge (back-edge)
							if (null != OnVisitEdge)
							{
								OnVisitEdge( this, edge, EdgeType.BACK );
							}
						}
						// Otherwise, if it was visited in a previous traversal....
						else if (color[edgeNode.Id] == Color.BLACK) // Node was visited in a previous traversal?
						{
							// Send notification we are visiting a new edge (forward edge)
							if (null != OnVisitEdge)
							{
								OnVisitEdge( this, edge, EdgeType.FORWARD_CROSS );
							}
						}
					}
				}
                else if (color[node.Id] == Color.GREY) // Node visited in the current traversal?
                {
                    // Mark node as black (complete)
                    color[node.Id] = Color.BLACK;

                    // Send notification we are finished with node
                    if (null != OnFinishNode)
                    {
                        // Nodes finish in post-order: a node finishes only after every child
                        // pushed above it.
                        OnFinishNode(this, node);
                    }
                }
			}
		}
	}
}
