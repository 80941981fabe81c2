/*
 * Specializes the generic enum archiver for HatchStyle, adding no members.
 */
namespace NorleNo.Common.Base
{
    using System.Drawing.Drawing2D;

    [CyEnumTypeArchiver]
    [CyTypeMapper]
    public class CyHatchStyleArchiver : CyEnumArchiver<HatchStyle>
    {
    }
}
