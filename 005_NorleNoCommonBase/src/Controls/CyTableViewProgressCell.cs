namespace NorleNo.Common.Base.Controls
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A text cell that paints a filled bar in proportion to CurrentValue out of Max, with "value
    /// of max" text drawn over it.
    /// </summary>
    public class CyTableViewProgressCell : CyTableViewTextCell
    {
        private Color m_progressColor = Color.DarkSeaGreen;

        private int m_max;
        private int m_value;
        private Padding m_progressPadding;

        /// <summary>
        /// The color applied to the inside progress bar.
        /// </summary>
        public Color ProgressBarColor
        {
            get { return m_progressColor; }
            // Repaints only when the cell is attached to a table; a detached cell just stores the
            // color.
            set { m_progressColor = value; if (OwningTable != null) { OwningTable.Invalidate(this); } }
        }
        public int Max 
        {
            get { return m_max; }
            // Changing Max or CurrentValue rewrites the text immediately, so Text always reads
            // "CurrentValue of Max".
            set { m_max = value; UpdateText(); }
        }
        public int CurrentValue 
        {
            get { return m_value; }
            set { m_value = value; UpdateText(); }
        }

        /// <summary>
        /// This is the padding between the edge of the progress bar, and the color it's showing.
        /// For example a PaddingAll = 1 would mean a 1px space between the cell border and edge of the progress color.
        /// </summary>
        public Padding ProgressBarPadding
        {
            get { return m_progressPadding; }
            set { m_progressPadding = value; if (OwningTable != null) { OwningTable.Invalidate(this); } }
        }

        public CyTableViewProgressCell(bool spansAllColumns, int max, int value): base(spansAllColumns)
        {
            m_max = max;
            m_value = value;
            m_progressPadding = new Padding(0);
            CellStyle = new CyTableViewStyle();
            CellStyle.Alignment = StringAlignment.Center;
            UpdateText();
        }

        private void UpdateText()
        {
            Text = CurrentValue + " of " + Max;
        }

        protected override void DrawContents(Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style)
        {
            // Content area after the style padding; the fill is placed inside this, while the text
            // uses the box without style padding.
            Rectangle contentsBounds = new Rectangle(
                contentBounds.X + style.Padding.Left,
                contentBounds.Y + style.Padding.Top,
                contentBounds.Width - (style.Padding.Left + style.Padding.Right),
                contentBounds.Height - (style.Padding.Top + style.Padding.Bottom));

            // The bounds of the outline of the progress bar.
            Rectangle paddedBounds = new Rectangle(
                contentBounds.X + ProgressBarPadding.Left,
                contentBounds.Y + ProgressBarPadding.Top,
                contentBounds.Width - (ProgressBarPadding.Left + ProgressBarPadding.Right),
                contentBounds.Height - (ProgressBarPadding.Top + ProgressBarPadding.Bottom));

            // The padded bounds of the content inside, where we position the color, and text.
            Rectangle progressContentBounds = new Rectangle(
                contentsBounds.X + ProgressBarPadding.Left,
                contentsBounds.Y + ProgressBarPadding.Top,
                contentsBounds.Width - (ProgressBarPadding.Left + ProgressBarPadding.Right),
                contentsBounds.Height - (ProgressBarPadding.Top + ProgressBarPadding.Bottom));

            // With Max of zero this divides by zero and yields infinity or NaN, so the fill width
            // depends on that result rather than on a real ratio.
            double pixelsPerValue = (double)(progressContentBounds.Width) / (double)Max;
            // Example: width 200, Max 50, value 10 gives 4 pixels per value and a 40 pixel fill;
            // values above Max are clamped to the full width.
            Rectangle progressColorBounds = new Rectangle(
                progressContentBounds.X,
                progressContentBounds.Y,
                Math.Min((int)Math.Round(pixelsPerValue * CurrentValue), progressContentBounds.Width),
                progressContentBounds.Height);

            using (SolidBrush brush = new SolidBrush(ProgressBarColor))
            {
                g.FillRectangle(brush, progressColorBounds);
            }

            // The fill is drawn first so the base text is painted on top of it.
            base.DrawContents(g, clipBounds, paddedBounds, style);
        }
    }
}
