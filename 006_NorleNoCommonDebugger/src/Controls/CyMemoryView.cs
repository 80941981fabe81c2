/*
 * Shows 256 bytes of one address space of the halted target as a grid of 16 rows by 16 bytes.
 * Pressing Enter in the address box runs SetAddress, which maps the typed hardware address to an
 * address space and offset through the device hardware. Only SetAddress sets m_space and m_offset,
 * so the grid stays empty until an address is taken. RefreshView, run by the base view on state or
 * memory changes, clears each row and asks the back end for its bytes; ReadDone fills them later,
 * using the row passed as the tag. A finished cell edit goes to WriteByte.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Extensions.Debugger;

namespace NorleNo.Common.Debugger.Controls
{
    /// <summary>
    /// Memory of the halted target as hex rows from an address the user types; a byte the user
    /// edits is written back. An address outside every address space of the device is refused.
    /// </summary>
    public class CyMemoryView : CyDebugView
    {
        private const int ROWS = 16;
        private const int BYTES_PER_ROW = 16;

        private readonly TextBox m_address;
        private readonly Label m_message;
        private readonly DataGridView m_grid;
        /// <summary>
        /// Null until SetAddress takes an address; while null, RefreshView leaves every row empty
        /// and WriteByte does nothing.
        /// </summary>
        private CyAddressSpace m_space;
        private uint m_offset;

        public CyMemoryView(CyBackendWrapper backendWrapper)
            : base(backendWrapper)
        {
            m_grid = new DataGridView();
            m_grid.Dock = DockStyle.Fill;
            m_grid.RowHeadersVisible = false;
            m_grid.AllowUserToAddRows = false;
            m_grid.AllowUserToDeleteRows = false;
            m_grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            m_grid.Columns.Add("address", "Address");
            m_grid.Columns[0].ReadOnly = true;
            for (int i = 0; i < BYTES_PER_ROW; i++)
            {
                // Headers 00 to 0F: byte column i + 1 holds the byte i past the row's offset.
                m_grid.Columns.Add("b" + i, i.ToString("X2"));
            }
            // The rows are made once and reused by every refresh, so Rows[row] exists for each row
            // index below ROWS.
            m_grid.Rows.Add(ROWS);
            m_grid.CellEndEdit += delegate(object sender, DataGridViewCellEventArgs e)
            {
                WriteByte(e.RowIndex, e.ColumnIndex);
            };

            m_address = new TextBox();
            m_address.Dock = DockStyle.Fill;
            m_address.KeyDown += delegate(object sender, KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Enter)
                {
                    SetAddress(m_address.Text);
                }
            };
            Label label = new Label();
            label.Text = "Address:";
            label.AutoSize = true;
            label.Dock = DockStyle.Left;
            m_message = new Label();
            m_message.AutoSize = true;
            m_message.Dock = DockStyle.Bottom;
            Panel top = new Panel();
            top.Dock = DockStyle.Top;
            top.Height = m_address.PreferredHeight;
            // The text box is added before the label so the label takes the left edge and the box
            // fills the rest.
            top.Controls.Add(m_address);
            top.Controls.Add(label);

            // The grid is added first so it is docked last and fills what the top panel and the
            // message leave.
            Controls.Add(m_grid);
            Controls.Add(top);
            Controls.Add(m_message);
        }

        /// <summary>
        /// The hex rows: the row's address, then its bytes.
        /// </summary>
        internal DataGridView Grid
        {
            get { return m_grid; }
        }

        /// <summary>
        /// Why the last address or edit was refused; empty when it was taken.
        /// </summary>
        internal string Message
        {
            get { return m_message.Text; }
        }

        /// <summary>
        /// Shows the memory from the typed address (hex, with or without 0x). An address that is
        /// no number or lies in no address space of the device is refused and the view keeps
        /// its address.
        /// </summary>
        internal CyErr SetAddress(string text)
        {
            text = text.Trim();
            // The 0x prefix is stripped because AllowHexSpecifier does not accept it: "0x2000"
            // parses as 0x2000.
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                text = text.Substring(2);
            }
            ulong address;
            CyDebugAddress dbgAddr = null;
            CyErr err;
            if (!ulong.TryParse(text, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out address))
            {
                err = new CyErr("\"{0}\" is not a hexadecimal address.", text);
            }
            else if (m_backendWrapper.DeviceHardware == null)
            {
                err = new CyErr("No debug target is loaded.");
            }
            else if (address > UInt32.MaxValue)
            {
                err = new CyErr("Address 0x{0:X} is in no address space of the device.", address);
            }
            else
            {
                err = m_backendWrapper.DeviceHardware.CreateAddressFromHardware((uint)address, out dbgAddr);
            }
            m_message.Text = err.IsOk ? string.Empty : err.Message;
            if (err.IsOk)
            {
                m_space = dbgAddr.AddressSpace;
                m_offset = dbgAddr.Offset;
                // The box then shows the address in the device address's own form.
                m_address.Text = dbgAddr.ToString();
                UpdateView();
            }
            return err;
        }

        protected override void RefreshView(bool halted)
        {
            for (int row = 0; row < ROWS; row++)
            {
                // The offset is summed in ulong so it cannot overflow: the fourth row from offset
                // 0x100 is at 0x100 + 3 * 16 = 0x130.
                ulong offset = (ulong)m_offset + (ulong)(row * BYTES_PER_ROW);
                DataGridViewRow gridRow = m_grid.Rows[row];
                foreach (DataGridViewCell cell in gridRow.Cells)
                {
                    // Cells are emptied before the checks so rows that are not read keep no old
                    // bytes.
                    cell.Value = null;
                }
                if (!halted || m_space == null || offset > m_space.MaxAddress)
                {
                    continue;
                }
                // Shows the hardware address: a space at 0x1000 with offset 0x10 gives 0x00001010.
                gridRow.Cells[0].Value = String.Format("0x{0:X8}", m_space.HardwareAddress + offset);
                m_backendWrapper.ReadMemory<DataGridViewRow>(m_space, offset, BYTES_PER_ROW, ReadDone, gridRow);
            }
        }

        private void ReadDone(CyCompletedCommandStatus<CyCachedMemory, DataGridViewRow> st)
        {
            for (int i = 0; i < BYTES_PER_ROW; i++)
            {
                // A failed read, or bytes missing at the end of a short read, shows "??".
                st.Tag.Cells[i + 1].Value = st.Error.IsOk && i < st.Data.Data.Length ? st.Data.Data[i].ToString("X2") : "??";
            }
        }

        /// <summary>
        /// Writes the byte the user typed into the cell; a value that is no hex byte is refused.
        /// </summary>
        private void WriteByte(int row, int column)
        {
            if (column == 0 || m_space == null || !IsHalted)
            {
                return;
            }
            // Row 2, column 5 is byte 2 * 16 + 5 - 1 = 36 (0x24) past m_offset.
            ulong offset = (ulong)m_offset + (ulong)(row * BYTES_PER_ROW + column - 1);
            string text = Convert.ToString(m_grid.Rows[row].Cells[column].Value);
            byte value;
            // Text such as "100" does not fit a byte and is refused like any non-hex text.
            CyErr err = byte.TryParse(text.Trim(), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value)
                ? m_backendWrapper.WriteMemory<object>(m_space, offset, new byte[] { value }, delegate { }, null)
                : new CyErr("\"{0}\" is not a hexadecimal byte.", text);
            m_message.Text = err.IsOk ? string.Empty : err.Message;
            // A successful write refreshes the view through the memory change the back end raises.
            // A refused one refreshes it here, so the cell shows the memory again instead of the
            // text typed.
            if (err.IsNotOk)
            {
                UpdateView();
            }
        }
    }
}
