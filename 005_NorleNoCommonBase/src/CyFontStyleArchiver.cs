/*
 * Archives System.Drawing.FontStyle enum values by inheriting CyEnumArchiver unchanged.
 */
using System.Drawing;

namespace NorleNo.Common.Base
{
    [CyTypeMapper]
    [CyEnumTypeArchiver]
    public class CyFontStyleArchiver : CyEnumArchiver<FontStyle>
    {
    }
}
