/*
 * Declares the archiver for the WrapMode enum, adding nothing to its base.
 */
using System.Drawing.Drawing2D;

namespace NorleNo.Common.Base
{
    [CyTypeMapper]
    [CyEnumTypeArchiver]
    public class CyWrapModeArchiver : CyEnumArchiver<WrapMode>
    { }
}
