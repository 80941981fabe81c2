using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    // ============================================================
    // CLASS: CyVertexComparerQuadDistance
    //
    // DESCRIPTION:
    //		This comparer class compares two vertices based on the quad-distance
    //		of the two.  The quad-distance being the magnitude of the point squared.
    //  
    // RESPONSIBILITIES:
    //		Compare two vertices using Quad-Distance
    //
	// REFERENCES:
	//		[1] Horowitz, Sahni, "Fundamentals of Data Structures in
	//		    Pascal", Second Edition, pp 70, 409, 597.
    // ============================================================
    public class CyVertexComparerQuadDistance : IComparer<CyVertex>
    {
        public int Compare(CyVertex v0, CyVertex v1)
        {          
            // Compares squared distances from the origin, which orders the same as true distances
            // without a square root. For (3,4) the result is 25. Large coordinates can overflow
            // int.
            int result = Distance(v0).CompareTo(Distance(v1));

            // Equal distances are ordered by the horizontal vertex comparer
            if (result == 0)
            {
                // Breaks ties so that distinct points at the same distance do not compare equal,
                // which sorted or keyed collections would treat as duplicates.
                CyVertexComparer comparer = new CyVertexComparer(CyManhattanOrientation.HORIZONTAL);
                result = comparer.Compare(v0, v1);
            }

            return result;
        }

        public int Distance(CyVertex p)
        {
            return (p.X * p.X) + (p.Y * p.Y);
        }
    }
}
