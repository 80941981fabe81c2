using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Orders vertices along lines of the given orientation: HORIZONTAL by Y then X (row by row),
    /// VERTICAL by X then Y (column by column).
    /// </summary>
    public class CyVertexComparer : IComparer<CyVertex>
    {
        private readonly CyManhattanOrientation m_orientation;

        public CyVertexComparer(CyManhattanOrientation orientation)
        {
            m_orientation = orientation;
        }

        public int Compare(CyVertex v0, CyVertex v1)
        {
            bool vertical = m_orientation == CyManhattanOrientation.VERTICAL;
            int result = vertical ? v0.X.CompareTo(v1.X) : v0.Y.CompareTo(v1.Y);
            if (result == 0)
            {
                result = vertical ? v0.Y.CompareTo(v1.Y) : v0.X.CompareTo(v1.X);
            }
            return result;
        }
    }
}
