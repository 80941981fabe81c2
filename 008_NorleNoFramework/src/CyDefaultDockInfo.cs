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

        public void Apply(ToolWindow window)
        {
            window.DockTo(m_target, m_operation);
        }
    }
}
