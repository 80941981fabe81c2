/*
 * Runs the column-resize drag. A left press on a resizable column's right border starts it, mouse
 * moves draw a vertical guide line, and release sets the column width. The table calls in with
 * hit-test info for cursor, press, move and release, and calls OnChildPainted after painting so
 * the guide is drawn on top. Double-clicking the border fits the width to the widest cell, and
 * value changes trigger a full relayout when any sizing is automatic.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Lets the user drag a column header's right border to resize the column (double-click
    /// fits it to its contents) and keeps auto-sized layouts current when values change. The
    /// table itself lays out again after adds, removes, sorting and expanding, so those
    /// notifications need nothing more here.
    /// </summary>
    public class CyTableViewResizer
    {
        private CyTableViewColumn m_resizingColumn;
        /// <summary>
        /// -1 means there is no guide line to draw.
        /// </summary>
        private int m_resizeLineX = -1;

        public CyTableViewResizer()
        {
            ResizeLineWidth = 1;
            ResizeLineColor = Color.Black;
        }

        public CyTableViewBase TableView { get; set; }
        public int ResizeLineWidth { get; set; }
        public Color ResizeLineColor { get; set; }

        internal void ReCalculateBounds(Graphics g)
        {
            TableView.LayoutAll(g);
        }

        public bool PerformBoundsDirtyCleanUp()
        {
            return false;
        }

        public void OnCellValueChange(CyTableViewCell cell)
        {
            // A Fixed row size mode together with a Fixed column, or no column, leaves bounds
            // alone; any other combination lays everything out again.
            if (TableView.RowSizeMode != CyTableViewSizeMode.Fixed || (cell.OwningColumn != null && cell.OwningColumn.SizeMode != CyTableViewSizeMode.Fixed))
            {
                TableView.UpdateAllBounds();
            }
        }

        public void OnCellErrorTextChanged(CyTableViewCellEventArgs e) { }
        public void OnColumnsAdded(CyTableViewColumn column) { }
        public void OnRowsAdded(CyTableViewRowCollection collection, CyTableViewRow row) { }
        public void OnColumnWidthChanged(EventArgs e) { }
        public void OnResize(EventArgs e) { }
        public void OnSorted() { }
        public void OnRowExpandedChanged(CyTableViewRow row) { }
        public void OnStyleChanged(CyTableViewStyleChangedEventArgs e) { }
        public void OnVisibleChanged() { }

        public bool UpdateCursor(CyTableViewBase.CyHitTestInfo info)
        {
            // While dragging, the split cursor stays even off the border. Returning true tells the
            // caller the cursor is handled.
            if (m_resizingColumn != null || info.Type == CyTableViewBase.CyHitTestType.ColumnHeaderRightBorder)
            {
                TableView.SetWorldCursor(Cursors.VSplit);
                return true;
            }
            return false;
        }

        public void OnMouseDown(CyTableViewBase.CyHitTestInfo info, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && info.Type == CyTableViewBase.CyHitTestType.ColumnHeaderRightBorder && info.Column.Resizable)
            {
                m_resizingColumn = info.Column;
                m_resizeLineX = e.X;
            }
        }

        public void OnMouseMove(CyTableViewBase.CyHitTestInfo info, MouseEventArgs e)
        {
            if (m_resizingColumn != null)
            {
                // The guide cannot come closer than 5 pixels to the column's left edge, measured
                // in VFrozen client coordinates. The whole table repaints to move the line.
                m_resizeLineX = Math.Max(TableView.RectangleToClient(m_resizingColumn.Bounds, CyTableViewBase.CyCoordinateSystem.VFrozen).Left + 5, e.X);
                TableView.Invalidate(true);
            }
        }

        public void OnMouseUp(CyTableViewBase.CyHitTestInfo info, MouseEventArgs e)
        {
            if (m_resizingColumn != null)
            {
                Rectangle r = TableView.RectangleToClient(m_resizingColumn.Bounds, CyTableViewBase.CyCoordinateSystem.VFrozen);
                CyTableViewColumn column = m_resizingColumn;
                // Drag state is cleared before Width is set, so any repaint that triggers draws no
                // guide.
                m_resizingColumn = null;
                m_resizeLineX = -1;
                // Example: with the column's left edge at 100, a release at 180 gives 80, and a
                // release at 102 gives the 5-pixel minimum.
                column.Width = Math.Max(5, e.X - r.Left);
                TableView.Invalidate(true);
            }
        }

        public void OnMouseDoubleClickedTable(CyTableViewMouseEventArgs e)
        {
            if (e.Info.Type == CyTableViewBase.CyHitTestType.ColumnHeaderRightBorder && e.Info.Column.Resizable)
            {
                CyTableViewColumn column = e.Info.Column;
                int width = 5;
                using (Graphics g = TableView.CreateGraphics())
                {
                    foreach (CyTableViewRow row in TableView.GetAllRows(CyTableViewState.Visible, CyTableViewState.AncestorCollapsed))
                    {
                        // Rows with too few cells, and cells spanning all columns, are ignored.
                        CyTableViewCell cell = row.Cells.Count > column.Index ? row.Cells[column.Index] : null;
                        if (cell != null && !cell.SpansAllColumns)
                        {
                            // Each candidate is the content's preferred width, plus the content's
                            // offset inside the cell, plus 4. For example, a preferred width of 60
                            // with content starting 3 pixels in gives 67.
                            width = Math.Max(width, cell.GetPrefferedContentSize(g, -1, row.Height, cell.InheritedStyle).Width + cell.ContentBounds.Left - cell.Left + 4);
                        }
                    }
                }
                column.Width = width;
            }
        }

        public void OnChildPainted(PaintEventArgs e)
        {
            if (m_resizingColumn != null && m_resizeLineX >= 0)
            {
                using (Pen pen = new Pen(ResizeLineColor, ResizeLineWidth))
                {
                    // Resetting the transform puts the line in plain client coordinates, matching
                    // the mouse X it was taken from.
                    e.Graphics.ResetTransform();
                    e.Graphics.DrawLine(pen, m_resizeLineX, 0, m_resizeLineX, TableView.ClientSize.Height);
                }
            }
        }
    }
}
