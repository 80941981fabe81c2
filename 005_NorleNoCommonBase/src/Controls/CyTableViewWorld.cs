/*
 * Scrolling child control that forms a table's visible surface. It paints nothing itself but hands
 * painting, resizing and every mouse event to the owning table, after the base control's own
 * handling.
 */
using System;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// The scrolling surface of a table: it paints the table and hands mouse input to it.
    /// </summary>
    internal class CyTableViewWorld : CyCustomScrollingUserControl
    {
        private readonly CyTableViewBase m_table;

        public CyTableViewWorld(CyTableViewBase table)
        {
            m_table = table;
            // Not selectable and out of the tab order, so this surface does not take focus by
            // click or Tab.
            SetStyle(ControlStyles.Selectable, false);
            // User painting with double buffering and redraw on resize. Doing all painting in
            // WM_PAINT skips the separate background erase.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            TabStop = false;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // base.OnPaint is not called, so Paint event handlers attached to this control do not
            // run.
            m_table.PaintTable(e);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            m_table.OnWorldResized(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            m_table.HandleMouseMove(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            m_table.HandleMouseLeave();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            m_table.HandleMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            m_table.HandleMouseUp(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            m_table.HandleMouseDoubleClick(e);
        }
    }
}
