using System.Drawing.Drawing2D;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Property-grid entry for the start or end cap of a pen.
    /// </summary>
    public class CyLineCapPropertyDescriptor : CyPropDescriptor
    {
        public CyLineCapPropertyDescriptor(LineCap defValue, string name, bool isStartCap, string category)
            : base(name, defValue, string.Empty, category, null, null, name)
        {
            IsStartCap = isStartCap;
        }

        public bool IsStartCap { get; private set; }
    }
}
