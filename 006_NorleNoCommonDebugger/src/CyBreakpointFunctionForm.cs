/*
 * Asks for a function name and builds a CyFunctionBreakpoint from it. The one-argument constructor
 * lays out the single field and wires the OK click; the other constructor also fills in the
 * function of an existing breakpoint. On OK, a blank or whitespace-only name is reported and the
 * dialog stays open.
 */
using System;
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
            CyBreakpointDialogs.LayOutField(this, "Function Breakpoint", "Function:", m_txtFunction).Click += Ok_Click;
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
            // A new breakpoint is built with true, false, 0 and an empty condition; an edited one
            // keeps the old Hardware, Temporary, HitCount, Condition and Enabled, so only the
            // function changes. Commit receives both the old and the new breakpoint.
            CyFunctionBreakpoint bpt = m_bpt == null ? new CyFunctionBreakpoint(function, true, false, 0, string.Empty)
                : new CyFunctionBreakpoint(function, m_bpt.Hardware, m_bpt.Temporary, m_bpt.HitCount, m_bpt.Condition) { Enabled = m_bpt.Enabled };
            CyBreakpointDialogs.Commit(this, m_backendWrapper, m_bpt, bpt);
        }
    }
}
