using System;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Dialog that creates an address breakpoint, or replaces the one it is constructed with.
    /// </summary>
    public class CyBreakpointAddressForm : CyDialog
    {
        private readonly CyBackendWrapper m_backendWrapper;
        private readonly CyAddressBreakpoint m_bpt;
        private readonly TextBox m_txtAddress = new TextBox();

        public CyBreakpointAddressForm(CyBackendWrapper backendWrapper)
        {
            m_backendWrapper = backendWrapper;
            CyBreakpointDialogs.LayOutField(this, "Address Breakpoint", "Address:", m_txtAddress).Click += Ok_Click;
        }

        public CyBreakpointAddressForm(CyAddressBreakpoint bpt, CyBackendWrapper backendWrapper)
            : this(backendWrapper)
        {
            m_bpt = bpt;
            m_txtAddress.Text = "0x" + bpt.Address.ToString("X");
        }

        /// <summary>
        /// The address is read as 0x hex, 0b binary, 0 octal or decimal. A new breakpoint is
        /// hardware and permanent; an edited one keeps its flags.
        /// </summary>
        private void Ok_Click(object sender, EventArgs e)
        {
            ulong address;
            if (!CyRadixConverter.TryParseUnsignedInt(m_txtAddress.Text, out address))
            {
                dbg.BreakpointCreationError(GarneZaPlugin.GetAppPlugin().DebugMessageMgr, "The address is not a number.");
                return;
            }
            CyAddressBreakpoint bpt = m_bpt == null ? new CyAddressBreakpoint(address, true, false)
                : new CyAddressBreakpoint(address, m_bpt.Hardware, m_bpt.Temporary, m_bpt.HitCount, m_bpt.Condition) { Enabled = m_bpt.Enabled };
            CyBreakpointDialogs.Commit(this, m_backendWrapper, m_bpt, bpt);
        }
    }
}
