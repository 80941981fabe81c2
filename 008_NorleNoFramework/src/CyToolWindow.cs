using System;
using System.Collections.Generic;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.Dock;
using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    /// <summary>
    /// A tool window of the framework, keyed by a unique id; it is a command target for the
    /// commands it registers.
    /// </summary>
    public class CyToolWindow : ToolWindow, ICyCommandTarget
    {
        private readonly NorleNoFramework m_framework;
        private CyApp.CyHelpProvider m_helpProvider;

        public CyToolWindow(NorleNoFramework framework, CyUniqueID id, string title)
            : base(framework.pvt_CanCreateToolWindow(id), id.Id, title, -1)
        {
            m_framework = framework;
        }

        /// <summary>
        /// Where the window docks when the layout is reset.
        /// </summary>
        public CyDefaultDockInfo GlobalDefaultDockInfo { get; set; }

        /// <summary>
        /// True once the user has shown the window himself; such a window stays open on mode
        /// changes.
        /// </summary>
        public bool UserActivated { get; set; }

        /// <summary>
        /// Shows the window as the user asked for it, so it stays open on mode changes.
        /// </summary>
        public void UserActivate(bool focus)
        {
            UserActivated = true;
            Activate(focus);
        }

        public virtual IEnumerable<StatusBarPanel> StatusPanels
        {
            get { return new StatusBarPanel[0]; }
        }

        protected void AddHelp(string helpTopic)
        {
            m_helpProvider = CyApp.CreateHelpProvider(this, helpTopic, null);
        }

        /// <summary>
        /// The tab's context menu: Close and Auto Hide All.
        /// </summary>
        public virtual CyPopupMenu CreateContextMenu()
        {
            CyPopupMenu menu = new CyPopupMenu(m_framework);
            menu.CommandLinks.Add(m_framework.GetCommand(CyCommandIDs.FileClose).CreateCommandLink());
            menu.CommandLinks.Add(m_framework.GetCommand(CyCommandIDs.WindowAutoHideAll).CreateCommandLink());
            return menu;
        }

        /// <summary>
        /// Moves the windows back to their default dock places.
        /// </summary>
        public static void ResetDock(IEnumerable<CyToolWindow> windows, string perspectiveName)
        {
            foreach (CyToolWindow window in windows)
            {
                if (window.GlobalDefaultDockInfo != null)
                {
                    window.GlobalDefaultDockInfo.Apply(window);
                }
            }
        }

        public virtual bool IsValid(CyCommandID commandId)
        {
            return false;
        }

        public void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e)
        {
            handler(sender, e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_helpProvider != null)
            {
                m_helpProvider.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
