/*
 * Puts a colour grid into a tool strip item so that a drop-down menu can offer colours. The hosted
 * TableLayoutPanel gets one flat button per colour, and each button keeps its colour in Tag. A
 * click closes the owning drop-down and then passes that colour to the handler given to the
 * constructor. Check marks the current colour by thickening its border. Two static helpers make a
 * small menu image and a display name for a colour.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.Controls
{
    /// <summary>
    /// A menu item showing a grid of colour swatches; clicking one reports its colour.
    /// </summary>
    public class CyToolStripColorPicker : ToolStripControlHost
    {
        /// <summary>
        /// Width and height of each swatch button, in pixels.
        /// </summary>
        private const int SwatchSize = 18;

        /// <summary>
        /// Default palette of 24 colours; with six columns it fills four rows.
        /// </summary>
        public static readonly Color[] DefaultColors = new Color[]
        {
            Color.Black, Color.DimGray, Color.Gray, Color.DarkGray, Color.Silver, Color.White,
            Color.DarkRed, Color.Red, Color.Orange, Color.Yellow, Color.Olive, Color.Lime,
            Color.DarkGreen, Color.Green, Color.Teal, Color.Cyan, Color.Navy, Color.Blue,
            Color.Purple, Color.Magenta, Color.Brown, Color.Pink, Color.Gold, Color.SkyBlue
        };

        /// <summary>
        /// The handler may be null, and then a click only closes the drop-down.
        /// </summary>
        private readonly EventHandler<CyColorEventArgs> m_clicked;
        private readonly TableLayoutPanel m_panel;

        public CyToolStripColorPicker(EventHandler<CyColorEventArgs> clicked, Color[] colors, int columnCount)
            : base(new TableLayoutPanel())
        {
            m_clicked = clicked;
            // Control is the panel that was passed to the base constructor, so this cast always
            // holds.
            m_panel = (TableLayoutPanel)Control;
            // The column count is raised to at least 1, so 0 or a negative count gives a single
            // column, and further swatches wrap into new rows.
            m_panel.ColumnCount = Math.Max(1, columnCount);
            m_panel.AutoSize = true;
            m_panel.BackColor = SystemColors.Menu;
            foreach (Color color in colors)
            {
                Button swatch = new Button();
                swatch.FlatStyle = FlatStyle.Flat;
                swatch.Size = new Size(SwatchSize, SwatchSize);
                swatch.Margin = new Padding(1);
                swatch.BackColor = color;
                // Tag holds the colour that SwatchClick and Check read back; BackColor is only
                // what the user sees.
                swatch.Tag = color;
                swatch.Click += SwatchClick;
                m_panel.Controls.Add(swatch);
            }
        }

        /// <summary>
        /// Marks the swatch of the given colour.
        /// </summary>
        public void Check(Color color)
        {
            // Colours are compared by ARGB value, so Color.Red matches Color.FromArgb(255, 0, 0).
            // Every other swatch is reset to a border of 1, so only matching swatches stay marked.
            foreach (Control swatch in m_panel.Controls)
            {
                ((Button)swatch).FlatAppearance.BorderSize = ((Color)swatch.Tag).ToArgb() == color.ToArgb() ? 3 : 1;
            }
        }

        private void SwatchClick(object sender, EventArgs e)
        {
            // The drop-down closes before the handler runs.
            if (Owner is ToolStripDropDown)
            {
                ((ToolStripDropDown)Owner).Close();
            }
            if (m_clicked != null)
            {
                // sender is the clicked swatch, so its Tag gives the chosen colour.
                m_clicked(this, new CyColorEventArgs((Color)((Control)sender).Tag));
            }
        }

        public static Bitmap CreateColorImage(Color color)
        {
            // The outline rectangle is 15 wide from 0, so it covers pixels 0 to 15 and frames the
            // whole 16×16 image around the fill.
            Bitmap image = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(image))
            using (SolidBrush brush = new SolidBrush(color))
            {
                g.FillRectangle(brush, 0, 0, 15, 15);
                g.DrawRectangle(Pens.Black, 0, 0, 15, 15);
            }
            return image;
        }

        public static string ColorToString(Color color)
        {
            // A named colour gives its name, such as "Red". Any other colour gives #RRGGBB with
            // alpha dropped, so FromArgb(128, 255, 0, 0) gives "#FF0000".
            return color.IsNamedColor ? color.Name : string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
        }
    }
}
