/*
 * Shows a dialog that starts from the breakpoint's current hit count and returns the chosen value
 * through HitCountCondition, with OK closing it directly.
 */
using System;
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
            CyBreakpointDialogs.LayOutField(this, "Breakpoint Hit Count", "Break on hit:", m_numHitCount).DialogResult = DialogResult.OK;
            // Maximum must be raised before Value is set, because NumericUpDown's default Maximum
            // is 100 and a larger Value would throw ArgumentOutOfRangeException.
            m_numHitCount.Maximum = uint.MaxValue;
            m_numHitCount.Value = bpt.HitCount;
        }

        public uint HitCountCondition
        {
            get { return (uint)m_numHitCount.Value; }
        }
    }
}
