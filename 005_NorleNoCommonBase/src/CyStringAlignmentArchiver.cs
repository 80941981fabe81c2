using System.Drawing;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Binds the generic enum archiver to StringAlignment, adding only a parameterless constructor.
    /// </summary>
    [CyEnumTypeArchiver]
    [CyTypeMapperAttribute]
    public class CyStringAlignmentArchiver : CyEnumArchiver<StringAlignment>
    {
        public CyStringAlignmentArchiver() :base() { }
    }
}
