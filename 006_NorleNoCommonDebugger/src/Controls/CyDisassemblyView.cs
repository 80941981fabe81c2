using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger.Controls
{
    /// <summary>
    /// The program's instructions around an address (the PC when the target halts), from the
    /// debug file's program data or, outside it, as the back end disassembles them. The PC's row
    /// is marked with an arrow and rows with a breakpoint with a dot; a double-click toggles an
    /// address breakpoint and a right-click opens the breakpoint menu.
    /// </summary>
    public class CyDisassemblyView : CyDebugView
    {
        private const int BEFORE = 16;
        private const int AFTER = 48;
        private const ulong BYTES_AFTER = 128;

        private readonly NorleNoFramework m_framework;
        private readonly CyBreakpointMenu m_breakpointMenu;
        private readonly ListView m_list;
        private ulong m_address;
        private bool m_hasAddress;

        public CyDisassemblyView(NorleNoFramework framework, CyBackendWrapper backendWrapper, CyBreakpointMenu breakpointMenu)
            : base(backendWrapper)
        {
            m_framework = framework;
            m_breakpointMenu = breakpointMenu;
            m_list = CyLocalsView.CreateList(this, "", "Address", "Instruction", "Source");
            m_list.Columns[0].Width = 24;
            m_list.MouseDoubleClick += delegate
            {
                if (m_list.SelectedItems.Count > 0)
                {
                    ToggleBreakpoint((CyDisassemblyAssembly)m_list.SelectedItems[0].Tag);
                }
            };
            m_list.MouseUp += delegate(object sender, MouseEventArgs e)
            {
                ListViewItem item = m_list.GetItemAt(e.X, e.Y);
                if (e.Button == MouseButtons.Right && item != null)
                {
                    CyBreakpoint[] bpts = BreakpointsAt(((CyDisassemblyAssembly)item.Tag).Address).ToArray();
                    if (bpts.Length > 0)
                    {
                        m_breakpointMenu.Selected = bpts;
                        m_breakpointMenu.Show(m_list.PointToScreen(e.Location));
                    }
                }
            };
            m_backendWrapper.OnBreakpointChanged += HandleBreakpointChanged;
        }

        /// <summary>
        /// The rows: marker, address, instruction and source line; the instruction in the Tag.
        /// </summary>
        internal ListView List
        {
            get { return m_list; }
        }

        /// <summary>
        /// Shows the instructions around the address and selects its row.
        /// </summary>
        public void GoToAddress(ulong address)
        {
            m_address = address;
            m_hasAddress = true;
            UpdateView();
        }

        protected override void RefreshView(bool halted)
        {
            m_list.Items.Clear();
            if (!halted)
            {
                m_hasAddress = false;
                return;
            }
            CyReturnedBreakPoint stop = m_backendWrapper.StoppedLocation;
            ulong pc = stop == null ? 0 : stop.Address;
            if (!m_hasAddress)
            {
                m_address = pc;
                m_hasAddress = true;
            }
            foreach (CyDisassemblyAssembly instr in GetInstructions(m_address))
            {
                string source = string.IsNullOrEmpty(instr.File) ? string.Empty
                    : String.Format("{0}:{1}", System.IO.Path.GetFileName(instr.File), instr.Line);
                string mark = instr.Address == pc ? ">" : (BreakpointsAt(instr.Address).Count > 0 ? "o" : string.Empty);
                ListViewItem item = new ListViewItem(new string[] { mark, String.Format("0x{0:X8}", instr.Address), instr.Instr, source });
                item.Tag = instr;
                m_list.Items.Add(item);
                if (instr.Address == m_address)
                {
                    item.Selected = true;
                    item.EnsureVisible();
                }
            }
        }

        /// <summary>
        /// The instructions around the address: from the debug file's program data when the
        /// address is in it, else from the back end.
        /// </summary>
        private IList<CyDisassemblyAssembly> GetInstructions(ulong address)
        {
            CyProgramCode code;
            string debugFile = m_backendWrapper.DebugFile;
            if (debugFile != null && m_backendWrapper.GetProgramData(debugFile, out code).IsOk && code.ContainsAddress(address))
            {
                IList<CyDisassemblyAssembly> all = code.Assembly;
                int index = 0;
                while (all[index].Address != address)
                {
                    index++;
                }
                int first = Math.Max(0, index - BEFORE);
                int last = Math.Min(all.Count, index + AFTER);
                List<CyDisassemblyAssembly> shown = new List<CyDisassemblyAssembly>();
                for (int i = first; i < last; i++)
                {
                    shown.Add(all[i]);
                }
                return shown;
            }
            IList<CyDisassemblyAssembly> instrs = new CyDisassemblyAssembly[0];
            m_backendWrapper.Disassemble<object>(address, address + BYTES_AFTER, delegate(CyCompletedCommandStatus<IList<CyDisassemblyAssembly>, object> st)
            {
                if (st.Error.IsOk)
                {
                    instrs = st.Data;
                }
            }, null);
            return instrs;
        }

        /// <summary>
        /// The breakpoints placed at the address.
        /// </summary>
        private List<CyBreakpoint> BreakpointsAt(ulong address)
        {
            List<CyBreakpoint> bpts = new List<CyBreakpoint>();
            foreach (CyBreakpoint bpt in m_backendWrapper.Breakpoints)
            {
                CyAddressBreakpoint addrBpt = bpt as CyAddressBreakpoint;
                if ((addrBpt != null && addrBpt.Address == address)
                    || (bpt.BackendData != null && bpt.BackendData != CyReturnedBreakPoint.DATA_ERROR && bpt.BackendData.Address == address))
                {
                    bpts.Add(bpt);
                }
            }
            return bpts;
        }

        /// <summary>
        /// Removes the address breakpoint at the instruction, or adds one where there is none.
        /// </summary>
        internal CyErr ToggleBreakpoint(CyDisassemblyAssembly instr)
        {
            foreach (CyBreakpoint bpt in BreakpointsAt(instr.Address))
            {
                if (bpt is CyAddressBreakpoint)
                {
                    return m_backendWrapper.RemoveBreakpoint(bpt);
                }
            }
            return m_backendWrapper.AddBreakpoint(new CyAddressBreakpoint(instr.Address, false, false), true);
        }

        private void HandleBreakpointChanged(object sender, CyBreakpointEventArgs e)
        {
            UpdateView();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_backendWrapper.OnBreakpointChanged -= HandleBreakpointChanged;
            }
            base.Dispose(disposing);
        }
    }
}
