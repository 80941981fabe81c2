using System.Drawing;
using System.Drawing.Drawing2D;

namespace NorleNo.Common.Base.Controls
{
    public static class CyMath
    {
        /// <summary>
        /// A matrix that rotates by <paramref name="angle"/> degrees about <paramref name="center"/>.
        /// </summary>
        public static Matrix GetMatrixRotateAt(float angle, PointF center)
        {
            Matrix m = new Matrix();
            m.RotateAt(angle, center);
            return m;
        }
    }
}
