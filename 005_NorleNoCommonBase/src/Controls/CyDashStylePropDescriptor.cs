using System.Drawing.Drawing2D;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Property-grid entry for the dash style of a pen.
    /// </summary>
    public class CyDashStylePropDescriptor : CyPropDescriptor
    {
        public CyDashStylePropDescriptor(DashStyle defValue, string name, string category)
            : base(name, defValue, string.Empty, category, null, null, name)
        {
        }
    }
}
