using System.Drawing;
using System.Drawing.Drawing2D;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Property-grid entry for the brush a pen draws with; the brush converter lets the user
    /// switch between solid and hatch brushes and edit their settings.
    /// </summary>
    public class CyPenTypePropertyDescriptor : CyPropDescriptor
    {
        public CyPenTypePropertyDescriptor(PenType penType, Brush brush, string name, string category, string inseName)
            : base(typeof(Brush), name, brush, string.Empty, category, null, new CyBrushTypeTypeConverter(), null, false,
                   null, CySerializationMode.STANDARD, inseName)
        {
            PenType = penType;
        }

        public PenType PenType { get; private set; }
    }
}
