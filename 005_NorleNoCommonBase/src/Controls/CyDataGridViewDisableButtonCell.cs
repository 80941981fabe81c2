/*
 * DataGridView button cell that can be switched off cell by cell. Enabled gates click handling and
 * switches painting to a hand-drawn disabled look. New cells start enabled.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// A button cell that can be disabled: it then draws a greyed button and ignores clicks.
    /// </summary>
    public class CyDataGridViewDisableButtonCell : DataGridViewButtonCell
    {
        public CyDataGridViewDisableButtonCell()
        {
            Enabled = true;
        }

        public bool Enabled { get; set; }

        public override object Clone()
        {
            // DataGridView creates new cells by cloning a template cell. Enabled must be copied
            // here, or every clone would start enabled.
            CyDataGridViewDisableButtonCell c = (CyDataGridViewDisableButtonCell)base.Clone();
            c.Enabled = Enabled;
            return c;
        }

        protected override void OnClick(DataGridViewCellEventArgs e)
        {
            // A disabled cell swallows the click; the base button handling never runs.
            if (Enabled)
            {
                base.OnClick(e);
            }
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates elementState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            if (Enabled)
            {
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText,
                    cellStyle, advancedBorderStyle, paintParts);
                return;
            }
            // Disabled painting draws the cell background and border, then a button inset by 2
            // pixels on each side, with the text in gray. For example, a 100x22 cell gets a 96x18
            // button. elementState and paintParts are not consulted on this path.
            using (SolidBrush background = new SolidBrush(cellStyle.BackColor))
            {
                graphics.FillRectangle(background, cellBounds);
            }
            PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
            Rectangle button = Rectangle.Inflate(cellBounds, -2, -2);
            ButtonRenderer.DrawButton(graphics, button, PushButtonState.Disabled);
            // Only string values get text; any other value leaves the button blank.
            if (formattedValue is string)
            {
                TextRenderer.DrawText(graphics, (string)formattedValue, cellStyle.Font, button, SystemColors.GrayText);
            }
        }
    }
}
