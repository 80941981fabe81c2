using System;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Asks on which hit the breakpoint stops; 0 and 1 both stop on every hit.
    /// </summary>
    public class CyBreakpointHitCountForm : CyDialog
    {
        private readonly NumericUpDown m_numHitCount = new NumericUpDown();

        public CyBreakpointHitCountForm(CyBackendWrapper backendWrapper, CyBreakpoint bpt)
        {
            Text = "Breakpoint Hit Count";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(300, 80);
            Controls.Add(new Label { Text = "Break on hit:", Location = new Point(10, 13), AutoSize = true });
            m_numHitCount.SetBounds(90, 10, 200, 20);
            m_numHitCount.Maximum = uint.MaxValue;
            m_numHitCount.Value = bpt.HitCount;
            Button ok = new Button { Text = cydebugviewmsg.generic_menu_ok, Location = new Point(134, 45), DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = cydebugviewmsg.generic_menu_cancel, Location = new Point(215, 45), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { m_numHitCount, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public uint HitCountCondition
        {
            get { return (uint)m_numHitCount.Value; }
        }
    }
}
