using System.Windows.Forms;

namespace NorleNo.Common.Debugger.Controls
{
    /// <summary>
    /// The frames of the halted target; a double-click shows the frame's source line.
    /// </summary>
    public class CyCallStackView : UserControl
    {
        private readonly CyBackendWrapper m_backendWrapper;

        public CyCallStackView(CyBackendWrapper backendWrapper)
        {
            m_backendWrapper = backendWrapper;
        }
    }
}
