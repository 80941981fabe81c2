/*
 * Builds a memory watchpoint from an address, a size and the kind of access to break on. The
 * constructor lays out its own fields. Editing an existing watchpoint shows its address in hex,
 * its size as 2 to the power of IgnoreBits, and its access type. On OK, both numbers are parsed
 * through CyRadixConverter and the size is turned into ignore bits by GetMaskedIgnoreBits. The new
 * watchpoint is then handed, together with the old one, to CyBreakpointDialogs.Commit.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.JalneMex;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Dialog that creates a memory watchpoint over an address range, or replaces the one it is
    /// constructed with. The range size is rounded up to a power of two by the hardware mask.
    /// </summary>
    public class CyBreakpointWatchMemForm : CyDialog
    {
        private readonly CyBackendWrapper m_backendWrapper;
        private readonly CyMemoryWatchpoint m_bpt;
        private readonly TextBox m_txtAddress = new TextBox();
        private readonly TextBox m_txtSize = new TextBox();
        private readonly ComboBox m_cboBreakOn = new ComboBox();

        public CyBreakpointWatchMemForm(CyBackendWrapper backendWrapper)
        {
            m_backendWrapper = backendWrapper;
            Text = "Memory Watchpoint";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(300, 130);
            Controls.Add(new Label { Text = "Address:", Location = new Point(10, 13), AutoSize = true });
            Controls.Add(new Label { Text = "Size (bytes):", Location = new Point(10, 43), AutoSize = true });
            Controls.Add(new Label { Text = cydebugmsg.breakpoint_watch_break_on, Location = new Point(10, 73), AutoSize = true });
            m_txtAddress.SetBounds(90, 10, 200, 20);
            m_txtSize.SetBounds(90, 40, 200, 20);
            // The default size is 1 byte, the smallest size the OK check accepts.
            m_txtSize.Text = "1";
            m_cboBreakOn.SetBounds(90, 70, 200, 20);
            m_cboBreakOn.DropDownStyle = ComboBoxStyle.DropDownList;
            // The items are the enum values themselves, so SelectedItem casts straight back in
            // Ok_Click; Write is preselected.
            m_cboBreakOn.Items.AddRange(new object[] { CyAutoDbgWatchType.Write, CyAutoDbgWatchType.Read, CyAutoDbgWatchType.Access });
            m_cboBreakOn.SelectedIndex = 0;
            Button ok = new Button { Text = cydebugviewmsg.generic_menu_ok, Location = new Point(134, 100) };
            ok.Click += Ok_Click;
            // Cancel closes through its DialogResult; OK has none, so an input error keeps the
            // dialog open.
            Button cancel = new Button { Text = cydebugviewmsg.generic_menu_cancel, Location = new Point(215, 100), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { m_txtAddress, m_txtSize, m_cboBreakOn, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public CyBreakpointWatchMemForm(CyMemoryWatchpoint bpt, CyBackendWrapper backendWrapper)
            : this(backendWrapper)
        {
            m_bpt = bpt;
            m_txtAddress.Text = "0x" + bpt.HardwareAddress.ToString("X");
            // Shows the size the mask covers, for example IgnoreBits 3 shows 1 << 3 = 8.
            m_txtSize.Text = (1UL << bpt.IgnoreBits).ToString();
            m_cboBreakOn.SelectedItem = bpt.AccessType;
        }

        private void Ok_Click(object sender, EventArgs e)
        {
            ulong address;
            ulong size;
            if (!CyRadixConverter.TryParseUnsignedInt(m_txtAddress.Text, out address) ||
                !CyRadixConverter.TryParseUnsignedInt(m_txtSize.Text, out size) || size == 0)
            {
                dbg.BreakpointCreationError(GarneZaPlugin.GetAppPlugin().DebugMessageMgr, "The address and the size must be numbers, the size at least 1.");
                return;
            }
            CyAutoDbgWatchType access = (CyAutoDbgWatchType)m_cboBreakOn.SelectedItem;
            byte ignoreBits = CyMemoryWatchpoint.GetMaskedIgnoreBits(size);
            // A new watchpoint is not temporary and has hit count 0 and no condition; an edited
            // one keeps Temporary, HitCount, Condition and Enabled but takes the new address, size
            // and access.
            CyMemoryWatchpoint bpt = m_bpt == null ? new CyMemoryWatchpoint(address, ignoreBits, access, false, 0, string.Empty)
                : new CyMemoryWatchpoint(address, ignoreBits, access, m_bpt.Temporary, m_bpt.HitCount, m_bpt.Condition) { Enabled = m_bpt.Enabled };
            CyBreakpointDialogs.Commit(this, m_backendWrapper, m_bpt, bpt);
        }
    }
}
