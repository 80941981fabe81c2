using System;
using System.Windows.Forms;
using System.Drawing;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// This class extends "TableLayoutPanel" to allow the columns/rows resize when the
    ///   splitter bar is dragged. 
    /// </summary>
    public class CyResizeTableLayoutPanel : TableLayoutPanel
    {
        /// <summary>
        /// Index of the column or row left of or above the divider under the mouse. A drag always
        /// resizes this index and the next one.
        /// </summary>
        private const int INVALID_IDX = -1;
        /// <summary>
        /// Point.Empty means no drag is in progress. Any other value is the last mouse position of
        /// the current drag.
        /// </summary>
        private Point m_clickPoint = Point.Empty;
        private int m_colStyleIdx = INVALID_IDX;
        private int m_rowStyleIdx = INVALID_IDX;
        // The width of the column margin.
        private const int CELL_BORDER = 2;

        #region Overriden methods

        /// <summary>
        /// This method gets the row size in pixels.
        /// </summary>
        public float GetRowSize(int index)
        {
            // A Percent height is turned into pixels through the scale factor. For example, 50% of
            // a 200 px panel with scale 0.9 gives 90 px, and 92 once the border is added.
            float rowHeight = (RowStyles[index].SizeType == SizeType.Percent) ?
                RowStyles[index].Height * Height * GetScaleFactorY() / 100 : RowStyles[index].Height;
            return rowHeight + CELL_BORDER;

        }

        /// <summary>
        /// This method gets the column width in pixels.
        /// </summary>
        public float GetColumnSize(int index)
        {
            float columnWidth = (ColumnStyles[index].SizeType == SizeType.Percent) ?
                ColumnStyles[index].Width * Width * GetScaleFactorX() / 100 : ColumnStyles[index].Width;

            return columnWidth + CELL_BORDER;
        }

        /// <summary>
        /// This method is invoked when the mouse hovers over the control.
        /// </summary>
        /// <param name="e">Stores additional information.</param>
        protected override void OnMouseHover(System.EventArgs e)
        {
            // The hover event carries no location, so the cursor position is mapped into client
            // coordinates.
            UpdateStylesUnderMouse(PointToClient(Cursor.Position));
            base.OnMouseHover(e);
        }

        /// <summary>
        /// This method is invoked when a mouse button is pressed.
        /// </summary>
        /// <param name="e">Stores additional information.</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                UpdateStylesUnderMouse(e.Location);
                // A drag starts only if the press lands on a divider band. Otherwise m_clickPoint
                // stays empty and moves only update the cursor.
                if ((INVALID_IDX != m_colStyleIdx) || (INVALID_IDX != m_rowStyleIdx))
                {
                    // Mark it as a user drag operation.
                    m_clickPoint = e.Location;
                }
            }
            base.OnMouseDown(e);
		}

        /// <summary>
        /// This method is invoked when the mouse moves over the control.
        /// </summary>
        /// <param name="e">Stores additional information.</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
        	Point mousePos = e.Location;
            // Columns take priority over rows, matching the cursor choice in
            // UpdateStylesUnderMouse.
            if (Point.Empty != m_clickPoint)
            {
                if (INVALID_IDX != m_colStyleIdx)
                {
                    // Resize the columns
                    if (mousePos.X >= Width)
                    {
                        // The position is clamped inside the panel. A drag that leaves the control
                        // then moves the divider only to the edge.
                        mousePos.X = Width - 1;
                    }
                    else if (mousePos.X <= 0)
                    {
                        mousePos.X = 1;
                    }

                    // The offset is measured from the previous move, not from the press, because
                    // m_clickPoint is updated after every move.
                    int offsetX = mousePos.X - m_clickPoint.X;
                    // If they are percent than convert the offset in points
                    float offsetFirst = (ColumnStyles[m_colStyleIdx].SizeType == SizeType.Percent) ?
                        offsetX * 100.0f / (Width * GetScaleFactorX()) : offsetX;
                    // Each side of the pair is converted by its own SizeType, so an Absolute
                    // column next to a Percent one still moves together. For example, 6 px on a
                    // 300 px panel with scale 0.5 gives 6*100/150 = 4 percentage points.
                    float offsetSecond = (ColumnStyles[m_colStyleIdx + 1].SizeType == SizeType.Percent) ?
                        offsetX * 100.0f / (Width * GetScaleFactorX()) : offsetX;
                    // If any of them is < 0 then don't change the columns.
                    if (((ColumnStyles[m_colStyleIdx].Width + offsetFirst) > 0)
                        && ((ColumnStyles[m_colStyleIdx + 1].Width - offsetSecond) > 0))
                    {
                        // The change is applied only if both sides stay above zero. The saved
                        // position still advances, so the rejected movement is dropped rather than
                        // carried into the next move.
                        ColumnStyles[m_colStyleIdx].Width += offsetFirst;
                        ColumnStyles[m_colStyleIdx + 1].Width -= offsetSecond;
                    }
                    // Save the last position.
                    m_clickPoint = mousePos;
                }
                else if (INVALID_IDX != m_rowStyleIdx)
                {
                    // Resize the rows
                    if (mousePos.Y >= Height)
                    {
                        mousePos.Y = Height - 1;
                    }
                    else if (mousePos.Y <= 0)
                    {
                        mousePos.Y = 1;
                    }

                    int offsetY = mousePos.Y - m_clickPoint.Y;
                    // If they are percent than convert the offset in points
                    float offsetFirst = (RowStyles[m_rowStyleIdx].SizeType == SizeType.Percent) ?
                        offsetY * 100.0f / (Height * GetScaleFactorY()) : offsetY;
                    float offsetSecond = (RowStyles[m_rowStyleIdx + 1].SizeType == SizeType.Percent) ?
                        offsetY * 100.0f / (Height * GetScaleFactorY()) : offsetY;
                    // If any of them is < 0 then don't change the rows.
                    if (((RowStyles[m_rowStyleIdx].Height + offsetFirst) > 0)
                        && ((RowStyles[m_rowStyleIdx + 1].Height - offsetSecond) > 0))
                    {
                        RowStyles[m_rowStyleIdx].Height += offsetFirst;
                        RowStyles[m_rowStyleIdx + 1].Height -= offsetSecond;
                    }
                    // Save the last position.
                    m_clickPoint = mousePos;
                }
            }
            else
            {
                // Update the current styles and mouse status.
                UpdateStylesUnderMouse(mousePos);
            }

            base.OnMouseMove(e);
        }

        /// <summary>
        /// This method is invoked when a mouse button is released.
        /// </summary>
        /// <param name="e">Stores additional information.</param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Restore the state to "None"
            if (Point.Empty != m_clickPoint)
            {
                Cursor = Cursors.Arrow;
                // Clearing the indices forces the next move to look up the divider again instead
                // of reusing the dragged one.
                m_clickPoint = Point.Empty;
                m_colStyleIdx = INVALID_IDX;
                m_rowStyleIdx = INVALID_IDX;
                Invalidate();
            }
            base.OnMouseUp(e);
        }
        #endregion
        #region Private methods

        /// <summary>
        /// This method checks if there is a column/row under the mouse cursor and
        ///   changes the cursor to SPLIT_V/SPLIT_H if there is one.
        /// </summary>
        private void UpdateStylesUnderMouse(Point mouseLoc)
        {
            float width = 0, height = 0;
            // Restor the current column/row style "Under" the cursor position.
            m_colStyleIdx = INVALID_IDX;
            m_rowStyleIdx = INVALID_IDX;

            // The last column is skipped because it has no divider on its right, and a drag
            // changes both colIdx and colIdx + 1.
            for (int colIdx = 0; (colIdx < ColumnStyles.Count - 1); colIdx++)
            {
                width += GetColumnSize(colIdx);
                // Check if the mouse coincides with the border.
                if (((mouseLoc.X + CELL_BORDER) >= width) && (mouseLoc.X <= (width + CELL_BORDER)))
                {
                    m_colStyleIdx = colIdx;
                    break;
                }
            }
            for (int rowIdx = 0; (rowIdx < RowStyles.Count - 1); rowIdx++)
            {
                height += GetRowSize(rowIdx);
                // Check if the mouse coincides with the border.
                if (((mouseLoc.Y + CELL_BORDER) >= height) && (mouseLoc.Y <= (height + CELL_BORDER)))
                {
                    m_rowStyleIdx = rowIdx;
                    break;
                }
            }
            // Change the mouse appearence according to the style under the mouse.
            if (INVALID_IDX != m_colStyleIdx)
            {
                Cursor = Cursors.VSplit;
            }
            else if (INVALID_IDX != m_rowStyleIdx)
            {
                Cursor = Cursors.HSplit;
            }
            else
            {
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// This method returns the horizontal scale factor for the column sizes.
        /// </summary>
        private float GetScaleFactorX()
        {
            // Percent styles are measured against the space left after Absolute sizes and borders.
            // For example, Width 300 with Absolute 100 and two 50% columns gives sizeX 106 and
            // percentX 300, so the scale is (300 - 106) / 300, about 0.65.
            float sizeX = 0, percentX = 0;
            foreach ( ColumnStyle style in ColumnStyles)
            {
                if (style.SizeType == SizeType.Percent)
                {
                    percentX += style.Width * Width / 100;
                }
                else
                {
                    sizeX += style.Width;
                }
                // Add the column border.
                sizeX += CELL_BORDER;
            }
            // With no Percent columns, percentX is 0 and the float division gives Infinity or NaN
            // without throwing. Callers only use the result for Percent styles.
            return (Width - sizeX) / percentX;
        }

        /// <summary>
        /// This method returns the vertical scale factor for the row sizes.
        /// </summary>
        private float GetScaleFactorY()
        {
            float sizeY = 0, percentY = 0;
            foreach (RowStyle style in RowStyles)
            {
                if (style.SizeType == SizeType.Percent)
                {
                    percentY += style.Height * Height / 100;
                }
                else
                {
                    sizeY += style.Height;
                }
                // Add the row border.
                sizeY += CELL_BORDER;
            }
            return (Height - sizeY) / percentY;
        }
        #endregion
    }
}
