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

        /// <summary>
        /// The id names the menu; the bar manager needs no more than the menu itself.
        /// </summary>
        public CyPopupMenu(NorleNoFramework framework, CyUniqueID id)
            : this(framework)
        {
        }
    }
}
