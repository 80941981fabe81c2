/*
 * Orders edges by From.X, then by From.Y; edges that Equals matches give 0, and every other case,
 * including equal From points, returns -1.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    #region Vertical Edge Comparer

    /// <summary>
    /// Edges sorted first on x, then  on y
    /// </summary>
    public class CyEdgeComparerVertical : IComparer<CyEdge>
    {
        public int Compare(CyEdge e1, CyEdge e2)
        {
            if (e1.Equals(e2))
                return 0;
            else if (e1.From.X > e2.From.X)
                return 1;
            else if ((e1.From.X == e2.From.X) && (e1.From.Y > e2.From.Y))
                return 1;
            return -1;
        }
    }
    #endregion
}
