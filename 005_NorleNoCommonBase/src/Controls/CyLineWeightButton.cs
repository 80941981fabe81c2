/*
 * Check box drawn as a push button that stands for one line weight. It paints a label such as "1.5
 * pt" and a sample line of that pen width.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// One choice of a CyLineWeightControl: a push button showing a line of its weight.
    /// </summary>
    public class CyLineWeightButton : CheckBox
    {
        public CyLineWeightButton(float weight)
        {
            Weight = weight;
            Appearance = Appearance.Button;
            // With AutoCheck off, clicking does not toggle Checked, so whoever owns the button
            // must set which weight is checked.
            AutoCheck = false;
            Dock = DockStyle.Top;
            Height = 20;
            Text = string.Empty;
        }

        public float Weight { get; private set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The label sits at the left, centred vertically; its number text follows the current
            // culture. The sample line runs from 6 pixels past the label to 6 pixels before the
            // right edge, at half height (y = 10 for the 20-pixel height).
            string label = Weight + " pt";
            SizeF size = e.Graphics.MeasureString(label, Font);
            e.Graphics.DrawString(label, Font, SystemBrushes.ControlText, 2, (Height - size.Height) / 2);
            using (Pen pen = new Pen(ForeColor, Weight))
            {
                float y = Height / 2f;
                e.Graphics.DrawLine(pen, size.Width + 6, y, Width - 6, y);
            }
        }
    }
}
