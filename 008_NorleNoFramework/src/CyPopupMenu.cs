using ActiproSoftware.UIStudio.Bar;

namespace NorleNo.Framework
{
    /// <summary>
    /// A context menu whose commands go through the framework.
    /// </summary>
    public class CyPopupMenu : PopupMenu
    {
        public CyPopupMenu(NorleNoFramework framework)
            : base(framework.pvt_GetBarManager())
        {
        }
    }
}
