using System.Drawing;
using System.Windows.Forms;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger.Controls
{
    /// <summary>
    /// A framework tool window that holds one debugger view, filling it.
    /// </summary>
    public class CyDebugToolWindow<T> : CyToolWindow
        where T : UserControl
    {
        private readonly T m_view;

        public CyDebugToolWindow(T view, NorleNoFramework framework, CyUniqueID id, string title, CyDefaultDockInfo dock, string helpTopic)
            : base(framework, id, title)
        {
            m_view = view;
            m_view.Dock = DockStyle.Fill;
            Controls.Add(m_view);
            GlobalDefaultDockInfo = dock;
            AddHelp(helpTopic);
        }

        /// <summary>
        /// The view the window holds.
        /// </summary>
        public T CoreControl
        {
            get { return m_view; }
        }

        /// <summary>
        /// The image of the window's tab.
        /// </summary>
        public Image Image { get; set; }

        /// <summary>
        /// Shows the window as the user asked for it, so it stays open on mode changes.
        /// </summary>
        public void UserActivate(bool focus)
        {
            UserActivated = true;
            Activate(focus);
        }

        /// <summary>
        /// Docks the window at its default place.
        /// </summary>
        public void InitializeDefaultGlobalDock()
        {
            if (GlobalDefaultDockInfo != null)
            {
                GlobalDefaultDockInfo.Apply(this);
            }
        }
    }
}
