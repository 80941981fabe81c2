using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.Controls
{
    /// <summary>
    /// The locals of the selected stack frame: name, value and type.
    /// </summary>
    public class CyLocalsView : UserControl
    {
        private readonly CyBackendWrapper m_backendWrapper;
        private readonly CyStsMsgMgr m_msgMgr;

        public CyLocalsView(CyBackendWrapper backendWrapper, CyStsMsgMgr msgMgr)
        {
            m_backendWrapper = backendWrapper;
            m_msgMgr = msgMgr;
        }
    }
}
