/*
 * Property-grid descriptor for a SolidBrush value, built with STANDARD serialization and a fixed
 * set of base arguments.
 */
using System.Drawing;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Property-grid entry for a solid brush.
    /// </summary>
    public class CySolidBrushPropertyDescriptor : CyPropDescriptor
    {
        public CySolidBrushPropertyDescriptor(SolidBrush brush, string name, string category, string inseName)
            : base(typeof(SolidBrush), name, brush, string.Empty, category, null, null, null, true, null,
                   CySerializationMode.STANDARD, inseName)
        {
        }

        public override object GetValue(object component)
        {
            // Returns the stored brush, whatever component is passed in.
            return m_value;
        }
    }
}
