using System.Drawing.Drawing2D;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Archives LineJoin values through the generic enum archiver.
    /// </summary>
    [CyTypeMapper]
    [CyEnumTypeArchiver]
    public class CyLineJoinArchiver : CyEnumArchiver<LineJoin>
    {
    }
}
