using System;
using System.Drawing;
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
            Text = "Breakpoint Condition";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(300, 80);
            Controls.Add(new Label { Text = "Condition:", Location = new Point(10, 13), AutoSize = true });
            m_txtCondition.SetBounds(90, 10, 200, 20);
            m_txtCondition.Text = condition;
            Button ok = new Button { Text = cydebugviewmsg.generic_menu_ok, Location = new Point(134, 45), DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = cydebugviewmsg.generic_menu_cancel, Location = new Point(215, 45), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { m_txtCondition, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string Condition
        {
            get { return m_txtCondition.Text.Trim(); }
        }
    }
}
