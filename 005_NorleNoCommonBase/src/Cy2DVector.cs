using System.Windows.Forms;
using ICSharpCode.SharpZipLib.GZip;
using System.Xml.Serialization;
using NorleNo.Common.Base;




namespace NorleNo.Common.Base
{
    public enum CyManhattanOrientation
    {
        /// <summary>
        /// Orientation of a Manhattan segment, which decides which way the start point moves.
        /// </summary>
        HORIZONTAL = 0,			/*   move start point vertically on move   */
        VERTICAL = 1,			/*   move start point horizontally on move */
        NONE = 2,			/*   no orientation specified              */
    }

    public enum CyProjectionDirection
    {
        /// <summary>
        /// NONE is 4, after the four directions, not zero.
        /// </summary>
        LEFT = 0,
        RIGHT = 1,
        UP = 2,
        DOWN = 3,
        NONE = 4,
    }
}
