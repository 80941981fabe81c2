using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.Controls
{
    /// <summary>
    /// The core registers of the halted target.
    /// </summary>
    public class CyRegistersView : UserControl
    {
        private readonly CyBackendWrapper m_backendWrapper;
        private readonly MiveTroRegisterProvider m_provider;
        private readonly CyStsMsgMgr m_msgMgr;

        public CyRegistersView(CyBackendWrapper backendWrapper, MiveTroRegisterProvider provider, CyStsMsgMgr msgMgr)
        {
            m_backendWrapper = backendWrapper;
            m_provider = provider;
            m_msgMgr = msgMgr;
        }
    }
}
