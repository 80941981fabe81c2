using System.Windows.Forms;

namespace NorleNo.Common.Debugger.Controls
{
    /// <summary>
    /// Memory of the halted target as hex rows from an address the user types; edited bytes are
    /// written back.
    /// </summary>
    public class CyMemoryView : UserControl
    {
        private readonly CyBackendWrapper m_backendWrapper;

        public CyMemoryView(CyBackendWrapper backendWrapper)
        {
            m_backendWrapper = backendWrapper;
        }
    }
}
