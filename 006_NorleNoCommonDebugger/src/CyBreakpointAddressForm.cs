using System;
using System.Drawing;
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
            Text = "Address Breakpoint";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(300, 80);
            Controls.Add(new Label { Text = "Address:", Location = new Point(10, 13), AutoSize = true });
            m_txtAddress.SetBounds(90, 10, 200, 20);
            Button ok = new Button { Text = cydebugviewmsg.generic_menu_ok, Location = new Point(134, 45) };
            ok.Click += Ok_Click;
            Button cancel = new Button { Text = cydebugviewmsg.generic_menu_cancel, Location = new Point(215, 45), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { m_txtAddress, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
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
            CyErr err = CyBreakpointFunctionForm.ReplaceBreakpoint(m_backendWrapper, m_bpt, bpt);
            if (err.IsNotOK)
            {
                dbg.BreakpointCreationError(GarneZaPlugin.GetAppPlugin().DebugMessageMgr, err.Message);
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
