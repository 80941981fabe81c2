using System.Collections.Generic;

namespace NorleNo.Common.Base {

	/// <summary>
	/// A template class for graph topological sorting
	/// </summary>
	public class CyGraphTopologicalSort<N, E> {

		/// <summary>
		/// Creates an instance of topological sort.
		/// </summary>
		/// <param name="g">The graph for sorting</param>
		public CyGraphTopologicalSort(CyGraph<N, E> g) {
			m_graph = g;
		}

		/// <summary>
		/// Sorts the graph topologically
		/// </summary>
		/// <returns>The graph nodes sorted topologically</returns>
		public LinkedList<CyGraphNode<N, E>> TopologicalSort() {

			List<List<CyGraphNode<N, E>>> cycles;
			return TopologicalSort(false, out cycles);
		}

		/// <summary>
		/// Sorts the graph topologically reporting graph cycles
		/// </summary>
		/// <param name="cycles">The list of cycles detected in the graph</param>
		/// <returns>The graph nodes sorted topologically</returns>
		public LinkedList<CyGraphNode<N, E>> TopologicalSort(out List<List<CyGraphNode<N, E>>> cycles) {

			return TopologicalSort(true, out cycles);
		}

		/// <summary>
		/// Reverse DFS finish order gives the topological order: each node is prepended when it
		/// finishes, after all its successors.
		/// </summary>
		private LinkedList<CyGraphNode<N, E>> TopologicalSort(bool reportCycles,
			out List<List<CyGraphNode<N, E>>> cycles) {

			CyGraphDfsTraversal<N, E> trav = new CyGraphDfsTraversal<N, E>(m_graph);
			LinkedList<CyGraphNode<N, E>> ret = new LinkedList<CyGraphNode<N, E>>();
			// Holds the current DFS stack so a back edge can be traced back to the node it closes
			// on.
			LinkedList<CyGraphNode<N, E>> path = new LinkedList<CyGraphNode<N, E>>();
			List<List<CyGraphNode<N, E>>> tmpCycles;
			if (reportCycles) {
				tmpCycles = new List<List<CyGraphNode<N, E>>>();
			}
			else {
				tmpCycles = null;
			}

			trav.OnVisitNode += delegate(object sender, CyGraphNode<N, E> node) {
				path.AddLast(node);
			};

			trav.OnVisitEdge += delegate(object sender,
				CyGraphEdge<N, E> visitedEdge, CyGraphDfsTraversal<N, E>.EdgeType edgeType) {
					// A back edge means a cycle. With reporting on, sorting continues and the
					// result is not a valid order for the cyclic part.
					if (edgeType == CyGraphDfsTraversal<N, E>.EdgeType.BACK) {
						if (reportCycles) {
							CyGraphNode<N, E> p = visitedEdge.Sink;
							LinkedListNode<CyGraphNode<N, E>> o = path.Last;
							List<CyGraphNode<N, E>> cycle = new List<CyGraphNode<N, E>>();
							// Walks from the deepest node back to the edge's sink; for path A,B,C
							// and back edge C->A, the cycle is C,B,A.
							while (o.Value != p) {
								cycle.Add(o.Value);
								o = o.Previous;
							}
							cycle.Add(p);
							tmpCycles.Add(cycle);
						}
						else {
							// Without reporting, a cycle aborts traversal and an empty list is
							// returned.
							trav.AbortTraversal();
							ret.Clear();
						}
					}
			};

			trav.OnFinishNode += delegate(object sender, CyGraphNode<N, E> finishedNode) {
				ret.AddFirst(finishedNode);
				path.RemoveLast();
			};

			trav.Traverse();
			// Null when cycles were not requested.
			cycles = tmpCycles;
			return ret;
		}

		private CyGraph<N, E> m_graph;
	}
}
