using System;
using System.Drawing;
using System.Windows.Forms;

namespace Colorbobox
{
    /// <summary>
    /// 颜色棒: the draggable colour stop under the bar. It paints itself in its colour, with a
    /// dark frame while it holds the focus.
    /// </summary>
    public class FlagColor : UserControl
    {
        public delegate void UpdataColorBarHandler();

        /// <summary>
        /// Raised when the stop's colour changes, so the bar is drawn again.
        /// </summary>
        public event UpdataColorBarHandler UpdataColorBarEvent;

        private bool m_isCurFocus;
        private Color m_curColor = Color.Red;

        public MyColorStruct iColorStruct;
        public int[] canMoveSpan = new int[2];
        public int LeftLocation;

        public FlagColor()
        {
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            this.Size = new Size(10, 16);
            this.Cursor = Cursors.Hand;
        }

        public bool isCurFocus
        {
            get { return m_isCurFocus; }
            set { m_isCurFocus = value; Invalidate(); }
        }

        public Color curColor
        {
            get { return m_curColor; }
            set { m_curColor = value; Invalidate(); }
        }

        /// <summary>
        /// Sets the stop's colour, keeps its place on the bar and tells the bar.
        /// </summary>
        public void setCurColor(Color color)
        {
            curColor = color;
            iColorStruct.iColor = color;
            if (UpdataColorBarEvent != null)
            {
                UpdataColorBarEvent();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle rect = new Rectangle(0, 0, Width - 1, Height - 1);
            using (SolidBrush brush = new SolidBrush(m_curColor))
            {
                e.Graphics.FillRectangle(brush, rect);
            }
            using (Pen pen = new Pen(m_isCurFocus ? Color.Black : Color.Gray, m_isCurFocus ? 2 : 1))
            {
                e.Graphics.DrawRectangle(pen, rect);
            }
        }
    }
}
