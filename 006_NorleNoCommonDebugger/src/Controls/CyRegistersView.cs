/*
 * Lists the name and value of each core register while the target is halted. The base class calls
 * RefreshView, and each call clears the list first. Rows are added only when halted is true and
 * CoreRegisterProvider.GetRegisters succeeds with a non-null list, one row per register, with the
 * value formatted as "unsigned int". While the target runs, or when the read fails, the list stays
 * empty.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.Controls
{
    /// <summary>
    /// The core registers of the halted target.
    /// </summary>
    public class CyRegistersView : CyDebugView
    {
        private readonly CoreRegisterProvider m_provider;
        private readonly CyStsMsgMgr m_msgMgr;
        private readonly ListView m_list;

        public CyRegistersView(CyBackendWrapper backendWrapper, CoreRegisterProvider provider, CyStsMsgMgr msgMgr)
            : base(backendWrapper)
        {
            m_provider = provider;
            m_msgMgr = msgMgr;
            m_list = CyLocalsView.CreateList(this, "Register", "Value");
        }

        /// <summary>
        /// The rows shown: name and value of each register.
        /// </summary>
        internal ListView List
        {
            get { return m_list; }
        }

        protected override void RefreshView(bool halted)
        {
            m_list.Items.Clear();
            IList<CyVariableValue> registers;
            if (halted && m_provider.GetRegisters(out registers).IsOk && registers != null)
            {
                foreach (CyVariableValue register in registers)
                {
                    m_list.Items.Add(new ListViewItem(new string[] { register.Name, Format(register.Value, "unsigned int") }));
                }
            }
        }
    }
}
