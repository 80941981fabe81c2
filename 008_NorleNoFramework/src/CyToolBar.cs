using ActiproSoftware.UIStudio.Bar;

namespace NorleNo.Framework
{
    /// <summary>
    /// A toolbar placed inside a window, whose commands go through the framework.
    /// </summary>
    public class CyToolBar : ToolBar
    {
        public CyToolBar(NorleNoFramework framework)
            : base(framework.pvt_GetBarManager())
        {
        }
    }
}
