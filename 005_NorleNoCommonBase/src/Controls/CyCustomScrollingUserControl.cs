using System;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// A scrolling user control that reports every change of its scroll position, whether from
    /// the scroll bars, the wheel or code.
    /// </summary>
    public class CyCustomScrollingUserControl : UserControl
    {
        public class CyScrollEventArgs : EventArgs
        {
            public Point OldPosition { get; private set; }
            public Point NewPosition { get; private set; }

            public CyScrollEventArgs(Point oldPosition, Point newPosition)
            {
                OldPosition = oldPosition;
                NewPosition = newPosition;
            }
        }

        private Point m_lastPosition;

        public event EventHandler<CyScrollEventArgs> ScrollPositionChanged;

        /// <summary>
        /// Sets the scroll position in positive world coordinates (the top-left point to show).
        /// </summary>
        public Point AutoScrollPositionInWorld
        {
            get { return new Point(-AutoScrollPosition.X, -AutoScrollPosition.Y); }
            set
            {
                AutoScrollPosition = value;
                CheckScrollPosition();
            }
        }

        protected override void OnScroll(ScrollEventArgs se)
        {
            base.OnScroll(se);
            CheckScrollPosition();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            CheckScrollPosition();
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            // Under Mono a scroll bar laid out in a client area smaller than the bars gets a
            // negative range and throws on every later layout; the layout runs once it is sized.
            if (ClientSize.Width >= SystemInformation.VerticalScrollBarWidth && ClientSize.Height >= SystemInformation.HorizontalScrollBarHeight)
            {
                base.OnLayout(e);
            }
            CheckScrollPosition();
        }

        private void CheckScrollPosition()
        {
            Point position = AutoScrollPosition;
            if (position != m_lastPosition)
            {
                Point old = m_lastPosition;
                m_lastPosition = position;
                EventHandler<CyScrollEventArgs> handler = ScrollPositionChanged;
                if (handler != null)
                {
                    handler(this, new CyScrollEventArgs(old, position));
                }
            }
        }
    }
}
