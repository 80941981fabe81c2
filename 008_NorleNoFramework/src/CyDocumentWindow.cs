/*
 * A document tab window tied to the framework's dock manager and created with no image. Its tab
 * context menu is built on first use and kept for the window's life. StatusPanels is empty unless
 * a derived window supplies panels.
 */
using System.Collections.Generic;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.Dock;

namespace NorleNo.Framework
{
    /// <summary>
    /// A document tab of the framework, with the framework's tab context menu.
    /// </summary>
    public class CyDocumentWindow : DocumentWindow
    {
        private readonly NorleNoFramework m_framework;
        private CyPopupMenu m_tabContextMenu;

        public CyDocumentWindow(NorleNoFramework framework, string key, string text)
            : base(framework.pvt_GetDockManager(), key, text, -1)
        {
            m_framework = framework;
        }

        public virtual IEnumerable<StatusBarPanel> StatusPanels
        {
            get { return new StatusBarPanel[0]; }
        }

        /// <summary>
        /// Close, Close All But This and the tab group commands.
        /// </summary>
        public CyPopupMenu TabContextMenu
        {
            get
            {
                if (m_tabContextMenu == null)
                {
                    m_tabContextMenu = new CyPopupMenu(m_framework);
                    // texts and ids are parallel arrays: entry i of each makes one menu link, so
                    // both must keep the same length and order.
                    string[] texts = { "&Close", "Close All &But This", "New Hori&zontal Tab Group", "New &Vertical Tab Group", "Move to Ne&xt Tab Group", "Move to &Previous Tab Group" };
                    CyCommandID[] ids = { CyCommandIDs.FileClose, CyCommandIDs.WindowCloseAllButThis, CyCommandIDs.WindowNewHorizontalTabGroup,
                        CyCommandIDs.WindowNewVerticalTabGroup, CyCommandIDs.WindowMoveToNextTabGroup, CyCommandIDs.WindowMoveToPreviousTabGroup };
                    for (int i = 0; i < ids.Length; i++)
                    {
                        // i == 2 starts a group before New Horizontal Tab Group, separating Close
                        // and Close All But This from the tab group commands.
                        m_tabContextMenu.CommandLinks.Add(CyButtonCommand.Obtain(m_framework, ids[i], texts[i]).CreateCommandLink(i == 2));
                    }
                }
                return m_tabContextMenu;
            }
        }
    }
}
