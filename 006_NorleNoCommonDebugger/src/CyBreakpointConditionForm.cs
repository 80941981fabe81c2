using System;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Asks for a breakpoint's condition: an expression that must be true for the breakpoint to
    /// stop. Empty means none.
    /// </summary>
    public class CyBreakpointConditionForm : CyDialog
    {
        private readonly TextBox m_txtCondition = new TextBox();

        public CyBreakpointConditionForm(string condition)
        {
            CyBreakpointDialogs.LayOutField(this, "Breakpoint Condition", "Condition:", m_txtCondition).DialogResult = DialogResult.OK;
            m_txtCondition.Text = condition;
        }

        public string Condition
        {
            get { return m_txtCondition.Text.Trim(); }
        }
    }
}
