/*
 * Closes the generic enum archiver over PenAlignment, adding no members.
 */
using System.Drawing.Drawing2D;

namespace NorleNo.Common.Base
{
    [CyEnumTypeArchiver]
    [CyTypeMapper]
    public class CyPenAlignmentArchiver : CyEnumArchiver<PenAlignment>
    {
    }
}
