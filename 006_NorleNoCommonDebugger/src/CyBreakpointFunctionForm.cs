using System;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Dialog that creates a function breakpoint, or replaces the one it is constructed with.
    /// </summary>
    public class CyBreakpointFunctionForm : CyDialog
    {
        private readonly CyBackendWrapper m_backendWrapper;
        private readonly CyFunctionBreakpoint m_bpt;
        private readonly TextBox m_txtFunction = new TextBox();

        public CyBreakpointFunctionForm(CyBackendWrapper backendWrapper)
        {
            m_backendWrapper = backendWrapper;
            Text = "Function Breakpoint";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(300, 80);
            Controls.Add(new Label { Text = "Function:", Location = new Point(10, 13), AutoSize = true });
            m_txtFunction.SetBounds(90, 10, 200, 20);
            Button ok = new Button { Text = cydebugviewmsg.generic_menu_ok, Location = new Point(134, 45) };
            ok.Click += Ok_Click;
            Button cancel = new Button { Text = cydebugviewmsg.generic_menu_cancel, Location = new Point(215, 45), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { m_txtFunction, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public CyBreakpointFunctionForm(CyFunctionBreakpoint bpt, CyBackendWrapper backendWrapper)
            : this(backendWrapper)
        {
            m_bpt = bpt;
            m_txtFunction.Text = bpt.Function;
        }

        private void Ok_Click(object sender, EventArgs e)
        {
            string function = m_txtFunction.Text.Trim();
            if (function.Length == 0)
            {
                dbg.BreakpointCreationError(GarneZaPlugin.GetAppPlugin().DebugMessageMgr, "A function name is required.");
                return;
            }
            CyFunctionBreakpoint bpt = m_bpt == null ? new CyFunctionBreakpoint(function, true, false, 0, string.Empty)
                : new CyFunctionBreakpoint(function, m_bpt.Hardware, m_bpt.Temporary, m_bpt.HitCount, m_bpt.Condition) { Enabled = m_bpt.Enabled };
            CyErr err = ReplaceBreakpoint(m_backendWrapper, m_bpt, bpt);
            if (err.IsNotOK)
            {
                dbg.BreakpointCreationError(GarneZaPlugin.GetAppPlugin().DebugMessageMgr, err.Message);
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Adds bpt in place of old (null for a new one); when the add is refused, old is put back.
        /// </summary>
        internal static CyErr ReplaceBreakpoint(CyBackendWrapper backendWrapper, CyBreakpoint old, CyBreakpoint bpt)
        {
            CyErr err = old == null ? CyErr.Ok : backendWrapper.RemoveBreakpoint(old);
            if (err.IsOk)
            {
                err = backendWrapper.AddBreakpoint(bpt, old == null);
                if (err.IsNotOk && old != null)
                {
                    backendWrapper.AddBreakpoint(old, false);
                }
            }
            return err;
        }
    }
}
