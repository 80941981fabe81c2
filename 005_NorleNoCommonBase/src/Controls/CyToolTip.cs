/***************************************************************************//**
* \file CyToolTip.cs
*
* \brief
* This class provides a customized tooltip, that allows
* user to set the font, width and location of the tool tip,
* rather than relying on the default defined by the OS.
*******************************************************************************/

using System;
using System.Windows.Forms;
using System.Drawing;

#pragma warning disable 1587

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Owner-drawn tooltip whose size is computed in the Popup event. The text wraps at a share of
    /// the monitor width, and the height is clipped to the space below the show point.
    /// </summary>
    class CyToolTip : ToolTip
    {
        #region Constants

        /// <summary>
        /// Default share of the working-area width, in percent, used as the wrap width.
        /// </summary>
        private const int DEFAULT_SCREEN_PERCENT = 50;

        #endregion


        #region Variables

        /// <summary>
        /// Percent of the working-area width allowed for the tooltip. For example, 50 on a
        /// 1920-pixel-wide working area gives a 960-pixel wrap width.
        /// </summary>
        private readonly int m_screenPercent;
        private readonly StringFormat m_fmt;

        /// <summary>
        /// Text and screen position are saved by ShowToolTip for the next Popup measurement.
        /// </summary>
        string m_text;
        Point  m_showLocInScreen;
        Font m_font;

        #endregion


        #region Construction / Destruction

        public CyToolTip()
            : this(DEFAULT_SCREEN_PERCENT)
        {
        }

        public CyToolTip(int screenPercent) : base()
        {
            m_fmt = new StringFormat();
            m_fmt.FormatFlags = StringFormatFlags.LineLimit;
            m_fmt.Trimming = StringTrimming.EllipsisCharacter;

            // This is the measuring font only until the first Draw replaces it with the font the
            // tooltip actually draws with.
            m_font = new Font(SystemFonts.MessageBoxFont.FontFamily, 15, FontStyle.Regular, GraphicsUnit.World);

            m_screenPercent = screenPercent;
            // OwnerDraw must be on for the Draw event to be raised at all.
            OwnerDraw = true;
            Draw += new DrawToolTipEventHandler(CyToolTip_Draw);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Draw -= new DrawToolTipEventHandler(CyToolTip_Draw);
                Popup -= new PopupEventHandler(CyToolTip_Popup);
            }

            base.Dispose(disposing);
        }

        #endregion


        private void CyToolTip_Draw(object sender, DrawToolTipEventArgs e)
        {
            // Keeps the draw font so later Popup measurements use the same font the text is drawn
            // with.
            m_font = e.Font;
            e.DrawBackground();
            e.DrawBorder();
            e.Graphics.DrawString(e.ToolTipText, e.Font, SystemBrushes.InfoText, e.Bounds, m_fmt);
        }

        public void ShowToolTip(string toolTipText, Control ctrl, int x, int y, int duration)
        {
            // Popup is subscribed on each call, and the handler unsubscribes itself when it runs.
            Popup += new PopupEventHandler(CyToolTip_Popup);

            m_text = toolTipText;
            // The control-relative point is converted to screen coordinates because Popup compares
            // it with the monitor's working area.
            m_showLocInScreen = ctrl.PointToScreen(new Point(x, y));
            Show(toolTipText, ctrl, x, y, duration);
        }

        private void CyToolTip_Popup(object sender, PopupEventArgs e)
        {
            Popup -= CyToolTip_Popup;
            // Calculate available displayable area
            Rectangle activeMonitor = Screen.GetWorkingArea(Cursor.Position);
            // The height is the space from the show point down to the bottom of the monitor; it is
            // measured from the working-area bottom edge.
            int height = activeMonitor.Bottom - m_showLocInScreen.Y;
            int width = activeMonitor.Width * m_screenPercent / 100;

            using (Graphics g = e.AssociatedControl.CreateGraphics())
            {
                // Passing a width makes MeasureString wrap the text at that width, using the
                // LineLimit and ellipsis settings of m_fmt.
                SizeF strSize = g.MeasureString(m_text, m_font, width, m_fmt);
                int toolTipWidth = (int)Math.Ceiling(strSize.Width);
                // Width follows the measured text, while height is the smaller of the text height
                // and the space below the show point. For example, 300 measured against 140
                // available gives 140, and LineLimit then draws only the whole lines that fit.
                int toolTipHeight = Math.Min(height, (int)Math.Ceiling(strSize.Height));
                e.ToolTipSize = new Size(toolTipWidth, toolTipHeight);
            }
        }
    }
}
