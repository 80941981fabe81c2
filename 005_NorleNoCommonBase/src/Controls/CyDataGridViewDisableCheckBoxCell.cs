/*
 * A check box cell with an Enabled flag. While enabled it paints as the base cell. While disabled
 * it paints its own background and border and a centered, unchecked, disabled check box glyph,
 * whatever the cell's value is.
 */
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    public class CyDataGridViewDisableCheckBoxCell : DataGridViewCheckBoxCell
    {
        #region Members
        private bool m_enabledValue;
        #endregion

        #region Properties
        public bool Enabled
        {
            get
            {
                return m_enabledValue;
            }
            set
            {
                m_enabledValue = value;
            }
        }
        #endregion

        #region Constructors
        public CyDataGridViewDisableCheckBoxCell()
        {
            m_enabledValue = true;
        }
        #endregion

        /// <summary>
        /// Copies Enabled to the clone, so copies of this cell, such as those made from a column's
        /// template cell, keep the flag.
        /// </summary>
        public override object Clone()
        {
            CyDataGridViewDisableCheckBoxCell c = (CyDataGridViewDisableCheckBoxCell)base.Clone();
            c.Enabled = Enabled;
            return c;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds,
            int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, 
            string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, 
            DataGridViewPaintParts paintParts)
        {
            // Background and Border are drawn by hand only when paintParts asks for them, but the
            // glyph is drawn every time; the background uses BackColor, and no selection color or
            // focus mark is painted.
            if (!Enabled)
            {

                if ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
                {
                    SolidBrush cellBackground = new SolidBrush(cellStyle.BackColor);
                    graphics.FillRectangle(cellBackground, cellBounds);
                    cellBackground.Dispose();
                }
                if ((paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border)
                {
                    PaintBorder(graphics, clipBounds, cellBounds, cellStyle,
                        advancedBorderStyle);
                }

                // Calculate the area in which to draw the check box.
                Size checkBoxSize = CheckBoxRenderer.GetGlyphSize(graphics, System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedDisabled);
                // Integer division centers the glyph: a 100x20 cell and a 13x13 glyph place it at
                // left + 43, top + 3.
                Point checkBoxLocation = new Point(cellBounds.Left + (cellBounds.Width - checkBoxSize.Width) / 2,
                    cellBounds.Top + (cellBounds.Height - checkBoxSize.Height) / 2);

                // Draw the check box.
                CheckBoxRenderer.DrawCheckBox(graphics, checkBoxLocation,
                    System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedDisabled);
            }
            else
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
        }
    }
}
