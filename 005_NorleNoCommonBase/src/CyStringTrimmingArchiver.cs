/*
 * Registers the generic enum archiver for the StringTrimming enumeration.
 */
using System.Drawing;
namespace NorleNo.Common.Base
{
    [CyTypeMapper]
    [CyEnumTypeArchiver]
    public class CyStringTrimmingArchiver : CyEnumArchiver<StringTrimming>
    {
        public CyStringTrimmingArchiver()
        {
        }
    }
}
