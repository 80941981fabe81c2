using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Class that can compare two horizontal edges
    /// </summary>
    public class CyEdgeComparerHorizontal : IComparer<CyEdge>
    {
        /// <summary>
        /// Compare two horizontal edges.
        /// If the from points are equal, return 0
        /// Assuming four corners are (0,0) --> (67, 0)
        ///                           (0, 30) --> (67, 30) 
        ///                           
        /// First compare the y value: (0,0) < (0, 30). 
        /// If y values are the same, then compare x : (0, 0) < (67, 0) 
        /// </summary>
        /// <param name="e1"></param>
        /// <param name="e2"></param>
        /// <returns></returns>
        public int Compare(CyEdge e1, CyEdge e2)
        {

            //If two horizontal edges are the same, then return 0
            if (e1.Equals(e2))
            {
                // Equal edges return 0 right away, before any coordinate test is made.
                return 0;
            }

            //If not return edge base according location
            if (e1.From.Y > e2.From.Y)
            {
                // Ordered by From.Y first, then From.X; the To points are never compared.
                return 1;
            }
            else if (e1.From.Y == e2.From.Y && e1.From.X > e2.From.X)
            {// return greater if the y value is the same 
                return 1;
            }
            // Also reached when the From points are equal but the edges are not, so two such edges
            // each compare as smaller than the other and the ordering is inconsistent for sorting.
            return -1;
        }

    }
}
