using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.Controls
{
    /// <summary>
    /// Reads the core registers of the halted target through the back end.
    /// </summary>
    public class CoreRegisterProvider
    {
        private readonly CyBackendWrapper m_backendWrapper;

        public CoreRegisterProvider(CyBackendWrapper backendWrapper)
        {
            m_backendWrapper = backendWrapper;
        }

        /// <summary>
        /// The registers' names and values; an error while the target is not halted.
        /// </summary>
        public CyErr GetRegisters(out IList<CyVariableValue> registers)
        {
            IList<CyVariableValue> read = null;
            CyErr err = m_backendWrapper.ReadRegisters<object>(delegate(CyCompletedCommandStatus<IList<CyVariableValue>, object> st)
            {
                read = st.Data;
            }, null);
            registers = read;
            return err;
        }
    }
}
