using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.Controls
{
    /// <summary>
    /// Expressions the user types, evaluated in the halted target.
    /// </summary>
    public class CyWatchView : UserControl
    {
        private readonly CyBackendWrapper m_backendWrapper;
        private readonly CyStsMsgMgr m_msgMgr;
        private readonly int m_index;

        public CyWatchView(CyBackendWrapper backendWrapper, CyStsMsgMgr msgMgr, int index)
        {
            m_backendWrapper = backendWrapper;
            m_msgMgr = msgMgr;
            m_index = index;
        }

        public void AddWatch(string watch)
        {
        }
    }
}
