using System.Drawing;
using ActiproSoftware.UIStudio.Dock;

namespace NorleNo.Framework
{
    /// <summary>
    /// Where a tool window docks by default: at a side of the host or beside another tool window.
    /// </summary>
    public class CyDefaultDockInfo
    {
        private readonly IDockObject m_target;
        private readonly DockOperationType m_operation;

        public CyDefaultDockInfo(IDockObject target, DockOperationType operation)
        {
            m_target = target;
            m_operation = operation;
        }

        /// <summary>
        /// A window docked where the dock manager puts it by default.
        /// </summary>
        public CyDefaultDockInfo(ToolWindowState state)
        {
        }

        /// <summary>
        /// The size the window takes when docked; empty for its own size.
        /// </summary>
        public Size DockedSize { get; set; }

        public void Apply(ToolWindow window)
        {
            if (!DockedSize.IsEmpty)
            {
                window.Size = DockedSize;
            }
            if (m_target != null)
            {
                window.DockTo(m_target, m_operation);
            }
        }
    }
}
