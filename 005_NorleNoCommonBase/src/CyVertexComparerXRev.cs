using System.Collections.Generic;
using System;

namespace NorleNo.Common.Base
{
    // Use this class to get a sorted list of vertices such that the vertex that is
    // furthest away from the left side of the screen (outermost right vertex) appears
    // at the front of the list, followed by the vertices to its left
    public class CyVertexComparerXRev : IComparer<CyVertex>
    {
        /// <summary>
        /// Larger X sorts first, and equal X is ordered by ascending Y. For example (5,2), (3,1),
        /// (3,4).
        /// </summary>
        public int Compare(CyVertex v0, CyVertex v1)
        {
            int ret = -1 * v0.X.CompareTo(v1.X);
            if (0 == ret)
            {
                ret = v0.Y.CompareTo(v1.Y);
            }

            return ret;
        }
    }
}
