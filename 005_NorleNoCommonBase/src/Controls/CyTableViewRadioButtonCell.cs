using System.Windows.Forms;
using System.Drawing;

using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.Base.Controls
{
    // The radio button will act, really, like a toggle check box
    // so the radio button performs the same actions and toggleing
    // mechanism as for the checkbox
    [System.Diagnostics.DebuggerDisplay("Checked={Checked}")]
    public class CyTableViewRadioButtonCell : CyTableViewCheckCell
    {
        /// <summary>
        /// Radio-style check cell: it draws with the radio button renderer and can only be switched
        /// on by the user, never off.
        /// </summary>
        public CyTableViewRadioButtonCell(bool spansAllColumns)
            : this(spansAllColumns, false)
        { 
        }

        public CyTableViewRadioButtonCell(bool spansAllColumns, bool isChecked)
            : base(spansAllColumns, isChecked)
        { 
        }

        // Grabs the size of the cell depending on the state
        protected override Size GetGlyphSize(Graphics g, CyState state, bool drawChecked)
        {
            // Glyph size depends on the mapped visual state, so measuring and drawing use the same
            // mapping.
            return RadioButtonRenderer.GetGlyphSize(g, GetState(state, drawChecked));
        }

        // Draws the check value in the rectangle depending on the state 
        protected override void DrawGlyph(Graphics g, Rectangle bounds, 
            CyTableViewStyle style, CyTableViewCheckCell.CyState state, bool focused, bool drawChecked)
        {
            // No text is drawn beside the glyph; an empty rectangle and string give only the
            // circle at the bounds' top-left.
            RadioButtonRenderer.DrawRadioButton(g, bounds.Location, Rectangle.Empty, string.Empty, 
                style.Font, focused, GetState(state, drawChecked));
        }

        // Maps our state into the radio button state 
        private static System.Windows.Forms.VisualStyles.RadioButtonState GetState(CyTableViewCheckCell.CyState state, bool drawChecked)
        {
            // We switch the state of the check mark 
            switch (state)
            {
                // Each cell state maps to the checked or unchecked variant of the matching visual
                // state, chosen by drawChecked.
                case CyState.DISABLED:
                {
                    return drawChecked ? System.Windows.Forms.VisualStyles.RadioButtonState.CheckedDisabled :
                        System.Windows.Forms.VisualStyles.RadioButtonState.UncheckedDisabled;
                }
                case CyState.PRESSED:
                {
                    return drawChecked ? System.Windows.Forms.VisualStyles.RadioButtonState.CheckedPressed :
                        System.Windows.Forms.VisualStyles.RadioButtonState.UncheckedPressed;
                }
                case CyState.HOT:
                {
                    return drawChecked ? System.Windows.Forms.VisualStyles.RadioButtonState.CheckedHot :
                       System.Windows.Forms.VisualStyles.RadioButtonState.UncheckedHot;
                }
                case CyState.NORMAL:
                {
                    return drawChecked ? System.Windows.Forms.VisualStyles.RadioButtonState.CheckedNormal :
                        System.Windows.Forms.VisualStyles.RadioButtonState.UncheckedNormal;
                }
            }

            // We default just in case
            return drawChecked ? System.Windows.Forms.VisualStyles.RadioButtonState.CheckedNormal:
                System.Windows.Forms.VisualStyles.RadioButtonState.UncheckedNormal;
        }

        /// <summary>
        /// A checked cell refuses the toggle, so clearing it must come from code, such as setting
        /// another cell in the group.
        /// </summary>
        protected override bool CanUserToggleValue(bool currentValue)
        {
            // Only allow users to set the value if it is not checked right now.
            // This emulates the behavior of a radio button.
            return !currentValue;
        }
    }
}
