/*
 * Stores an undirected graph of vertices and finds a path between two of them by depth-first
 * search. Both maps key vertices with a horizontal CyVertexComparer, so vertices that this
 * comparer treats as equal share a single entry.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    public class CyObstacleAvoidanceGraph
    {
        private readonly SortedDictionary<CyVertex, bool> m_vertexSet;
        
        private readonly SortedDictionary<CyVertex, List<CyVertex>> m_adjList;        
       
        public CyObstacleAvoidanceGraph()
        {
            m_vertexSet = new SortedDictionary<CyVertex, bool>(new CyVertexComparer(CyManhattanOrientation.HORIZONTAL));
            
            m_adjList = new SortedDictionary<CyVertex, List<CyVertex>>(new CyVertexComparer(CyManhattanOrientation.HORIZONTAL));
        }

        /// <summary>
        /// Each edge is recorded in both directions, which makes the graph undirected for
        /// ExtractPath.
        /// </summary>
        public void AddEdge(CyEdge e)
        {
            m_vertexSet[e.From] = true;
           
            m_vertexSet[e.To] = true;

            m_adjList.AddToList(e.From, e.To);

            m_adjList.AddToList(e.To, e.From);
        }

        //
        // Post: If there is no path between start and end, null is returned.
        // Otherwise, the path starts with start and ends with end.
        //
        public List<CyVertex> ExtractPath(CyVertex start, CyVertex end, ICollection<CyVertex> visited)
        {
                        
            // Returns the first path found in adjacency order, which is not necessarily the
            // shortest; a vertex with no edges yields null unless it is the end.
            if (start.Equals(end))
            {
                return new List<CyVertex>() { start };
            }
            else
            {
                List<CyVertex> pointsFromLastPointsSet;

                if (visited.Contains(start) || 
                    !m_adjList.TryGetValue(start, out pointsFromLastPointsSet))
                {
                    return null;
                }
                else
                {
                    // Marking on entry stops the search from looping back along the reverse edges;
                    // visited belongs to the caller and is changed, so each search needs a fresh
                    // collection.
                    visited.Add(start);

                    List<CyVertex> paths;

                    foreach (CyVertex v in pointsFromLastPointsSet)
                    {
                        paths = ExtractPath(v, end, visited);

                        if (paths != null)
                        {
                            // The path is built from end to start, with each level putting its
                            // vertex at the front.
                            paths.Insert(0, start);
                            
                            return paths;
                        }
                    }

                    return null;
                }
            }
        }        
    }
}
