/*
 * Moves a table view's current cell in response to keys, mouse clicks and row removal, and defines
 * a cell-based multi-selector. Each move goes through SetCurrentCell, which raises a cancelable
 * changing event, stores the cell, invalidates old and new cells and raises the changed event;
 * most callers then ask the table to scroll the cell into view. Arrow and Tab handlers share
 * private workers that skip hidden rows and rows under collapsed ancestors and wrap at row ends.
 * Row deletion needs OnRowPreRemoved before OnRowRemoved, because the first picks a replacement
 * cell that the second applies.
 */
namespace NorleNo.Common.Base.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Diagnostics;

    /// <summary>Handles navigation of a CyTableView object.</summary>
    [DebuggerDisplay("{ToString()}")]
    public class CyTableViewNavigator
    {
        /// <summary>
        /// Handlers dereference this without a null check, so it has to be assigned before any key,
        /// mouse or row event is forwarded here.
        /// </summary>
        private CyTableViewBase m_tableView;
        /// <summary>The table we're navigating around.</summary>
        public CyTableViewBase TableView
        {
            get { return m_tableView; }
            set { m_tableView = value; }
        }

        /// <summary>
        /// Assigned only inside SetCurrentCell, which accepts null or a cell whose OwningTable is
        /// TableView.
        /// </summary>
        private CyTableViewCell m_currentCell;
        /// <summary>The current selected cell of the table. Can be null in rare cases.</summary>
        public virtual CyTableViewCell CurrentCell
        {
            get { return m_currentCell; }
        }

        /// <summary>
        /// Initializes the TableView.CurrentCell to be the first cell of the table if
        /// the TableView.CurrentCellRequired = true.
        /// </summary>
        /// <param name="e"></param>
        public virtual void OnEnter(EventArgs e)
        {
            // A current cell is filled in only when the table requires one and none is set; the
            // loop takes just the first cell yielded with the Displayed state, so a table with no
            // displayed cells leaves it null.
            if (TableView.CurrentCellRequired && (CurrentCell == null))
            {
                foreach (CyTableViewCell firstDisplayedCell
                    in TableView.GetAllCells(CyTableViewState.Displayed, CyTableViewState.None))
                {
                    SetCurrentCell(firstDisplayedCell, CyTableViewBase.CyHitTestSource.Other);
                    break;
                }
            }
        }

        /// <summary>
        /// Changes the current cell and raises the current cell changed event.
        /// </summary>
        public void SetCurrentCell(CyTableViewCell value, CyTableViewBase.CyHitTestSource source)
        {
            // Setting the same instance again is a no-op: no events are raised and nothing is
            // invalidated.
            if (object.ReferenceEquals(m_currentCell, value) == false)
            {
                CyTableViewCancelableEventArgs cancelEventArgs;
                if (value == null)
                {
                    // Clearing still builds hit info, of type None with no column, row or cell, so
                    // changing handlers are told about the clear too.
                    cancelEventArgs = new CyTableViewCancelableEventArgs(
                        new CyTableViewBase.CyHitTestInfo(CyTableViewBase.CyHitTestType.None,
                        source, null, null, null));
                }
                else
                {
                    // The column is looked up in the cell's own OwningTable, which may differ from
                    // TableView; that case is filtered out only after the changing event.
                    cancelEventArgs = new CyTableViewCancelableEventArgs(
                        new CyTableViewBase.CyHitTestInfo(CyTableViewBase.CyHitTestType.Cell, source,
                        value.OwningTable.Columns[value.ColumnIndex], value.OwningRow, value));
                }

                TableView.RaiseCurrentCellChangingEvent(cancelEventArgs);
                // A changing handler can set Cancel; then nothing is stored, invalidated or raised
                // as changed.
                if (!cancelEventArgs.Cancel)
                {
                    // A cell owned by another table is not stored and no changed event follows,
                    // although the changing event has already been raised.
                    if ((value == null) || (object.ReferenceEquals(value.OwningTable, TableView)))
                    {
                        CyTableViewCell oldCell = m_currentCell;
                        m_currentCell = value;

                        // Both the old and the new cell are invalidated so each is redrawn with
                        // its new current-cell state; either may be null.
                        if (oldCell != null)
                        {
                            TableView.Invalidate(oldCell);
                        }

                        if (m_currentCell != null)
                        {
                            TableView.Invalidate(m_currentCell);
                        }

                        // Changed handlers receive the same hit info that changing handlers saw.
                        TableView.RaiseCurrentCellChangedEvent(cancelEventArgs.Info);
                    }
                }
            }
        }

        public virtual bool ProcessUpKey(Keys keyData)
        {
            CyTableViewCell currentCell = CurrentCell;
            // Short-circuits on a null current cell; _navigateUp finds the row above and scrolls
            // it to the top.
            return currentCell != null && _navigateUp(currentCell);
        }

        /// <summary>
        /// Same search as _navigateDown, but it scrolls only when the target cell is not displayed,
        /// and then with ScrollToBottom rather than EnsureCurrentCellVisible.
        /// </summary>
        public virtual bool ProcessDownKey(Keys keyData)
        {
            CyTableViewCell currentCell = CurrentCell;
            if (currentCell != null)
            {
                CyTableViewRow nextRow = (CyTableViewRow)currentCell.OwningRow.GetNextItem();
                // Rows that are hidden or under a collapsed ancestor are skipped; reaching null
                // means the current row is the last reachable one and the key is not handled.
                while (nextRow != null && (nextRow.Visible == false || nextRow.AncestorCollapsed == true))
                {
                    nextRow = (CyTableViewRow)nextRow.GetNextItem();
                }

                if (nextRow != null)
                {
                    CyTableViewCell cellToSelect = nextRow.Cells[currentCell.ColumnIndex];
                    SetCurrentCell(cellToSelect, CyTableViewBase.CyHitTestSource.Other);
                    if (cellToSelect.Displayed == false)
                    {
                        TableView.ScrollToBottom(cellToSelect);
                    }
                    // Reports the key handled even if a changing handler cancelled the move.
                    return true;
                }
            }
            return false;
        }

        /// <summary>Moves the CurrentCell right and handles the scrolling
        /// behaviors associated with a right arrow navigation.</summary>
        public virtual bool ProcessRightKey(Keys keyData)
        {
            CyTableViewCell startingCell = CurrentCell;

            if (CurrentCell == null)
            {
                return false;
            }
            else if (!CurrentCell.OwningRow.IsLeaf && !CurrentCell.OwningRow.Expanded)
            {
                // Right on a collapsed parent row expands it and consumes the key without moving
                // the cell; the next Right press then moves.
                CurrentCell.OwningRow.Expanded = true;
                return true;
            }
            return _navigateRight(startingCell);
        }

        public virtual bool ProcessLeftKey(Keys keyData)
        {
            CyTableViewCell startingCell = CurrentCell;
            if (startingCell == null)
            {
                return false;
            }
            else if (!startingCell.OwningRow.IsLeaf && startingCell.OwningRow.Expanded)
            {
                // Left on an expanded parent row collapses it instead of moving; otherwise
                // _navigateLeft may still jump to a parent row.
                startingCell.OwningRow.Expanded = false;
                return true;
            }

            return _navigateLeft(startingCell);
        }

        internal bool ProcessTabKey(Keys keyData)
        {
            CyTableViewCell startingCell = CurrentCell;
            if (startingCell != null)
            {
                // CELL_SELECT moves right and wraps into the next row, ROW_SELECT moves to the
                // same column of the next row; any other TabCellControl value leaves Tab
                // unhandled.
                if (m_tableView.TabCellControl == CyTableViewBase.TabCellContr.CELL_SELECT)
                {
                    return _navigateRight(startingCell);
                }
                else if (m_tableView.TabCellControl == CyTableViewBase.TabCellContr.ROW_SELECT)
                {
                    return _navigateDown(startingCell);
                }
            }
            return false;
        }

        internal bool ProcessShiftTabKey(Keys keyData)
        {
            CyTableViewCell startingCell = CurrentCell;
            // Shift+Tab moves left whatever TabCellControl is set to.
            return startingCell != null && _navigateLeft(startingCell);
        }

        public virtual bool ProcessControlRightKey(Keys keyData)
        {
            // Expanding or collapsing everything reports the key handled even when there is no
            // current cell.
            TableView.ExpandAll();
            return true;
        }

        public virtual bool ProcessControlLeftKey(Keys keyData)
        {
            TableView.CollapseAll();
            return true;
        }

        /// <summary>
        /// Walks visible rows upward from the current row, or from the end when there is none,
        /// adding non-frozen row heights to the frozen height until the total would exceed the
        /// client height; the last row that still fit becomes current. Example: frozen height 20,
        /// client height 100, rows of 30: 50 and 80 fit, 110 breaks, so the second row yielded is
        /// chosen.
        /// </summary>
        public virtual bool ProcessPageUpKey(Keys keyData)
        {
            int height = TableView.GetFrozenHeight();
            CyTableViewRow pageUpRow = null;
            IEnumerable<CyTableViewRow> allRows = CurrentCell == null ?
                TableView.GetAllRowsInReverse(CyTableViewState.Visible, CyTableViewState.AncestorCollapsed) :
                TableView.GetAllRowsInReverse(CurrentCell.OwningRow, CyTableViewState.Visible, CyTableViewState.AncestorCollapsed);

            foreach (CyTableViewRow row in allRows)
            {
                if (!row.Frozen)
                {
                    height += row.Height;
                }

                // The limit is checked after adding the row's height but before recording it, so a
                // row that would overflow the page is never chosen.
                if (height > TableView.ScrollControlClientSize.Height)
                {
                    break;
                }

                // Frozen rows are never chosen; their height is counted once up front through
                // GetFrozenHeight.
                if (!row.Frozen)
                {
                    pageUpRow = row;
                }
            }

            if (pageUpRow != null)
            {
                // Without a current cell the first column is used.
                var columnIndex = CurrentCell != null ? CurrentCell.ColumnIndex : 0;

                SetCurrentCell(pageUpRow.Cells[columnIndex], CyTableViewBase.CyHitTestSource.Other);
                TableView.EnsureCurrentCellVisible(CyScrollPosition.Top);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mirror of ProcessPageUpKey: walks forward instead and scrolls the chosen row to the
        /// bottom.
        /// </summary>
        public virtual bool ProcessPageDownKey(Keys keyData)
        {
            int height = TableView.GetFrozenHeight();
            CyTableViewRow pageDownRow = null;
            IEnumerable<CyTableViewRow> allRows = (CurrentCell == null ?
                TableView.GetAllRows(CyTableViewState.Visible, CyTableViewState.AncestorCollapsed) :
                TableView.GetAllRows(CurrentCell.OwningRow, CyTableViewState.Visible, CyTableViewState.AncestorCollapsed));

            foreach (CyTableViewRow row in allRows)
            {
                if (!row.Frozen)
                {
                    height += row.Height;
                }

                if (height > TableView.ScrollControlClientSize.Height)
                {
                    break;
                }

                if (!row.Frozen)
                {
                    pageDownRow = row;
                }
            }

            if (pageDownRow != null)
            {
                var columnIndex = CurrentCell != null ? CurrentCell.ColumnIndex : 0;

                SetCurrentCell(pageDownRow.Cells[columnIndex], CyTableViewBase.CyHitTestSource.Other);
                TableView.EnsureCurrentCellVisible(CyScrollPosition.Bottom);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Picks the last visible, non-frozen row not under a collapsed ancestor, keeping the
        /// current column or column 0, and scrolls it to the bottom.
        /// </summary>
        public virtual bool ProcessEndKey(Keys keyData)
        {
            CyTableViewRow homeRow = null;
            foreach (var row in TableView.GetAllRowsInReverse(CyTableViewState.Visible, CyTableViewState.AncestorCollapsed))
            {
                if (!row.Frozen)
                {
                    homeRow = row;
                    break;
                }
            }

            if (homeRow != null)
            {
                var columnIndex = CurrentCell != null ? CurrentCell.ColumnIndex : 0;

                SetCurrentCell(homeRow.Cells[columnIndex], CyTableViewBase.CyHitTestSource.Other);
                TableView.EnsureCurrentCellVisible(CyScrollPosition.Bottom);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Picks the first visible, non-frozen row not under a collapsed ancestor, keeping the
        /// current column or column 0, and scrolls it to the top.
        /// </summary>
        public virtual bool ProcessHomeKey(Keys keyData)
        {
            CyTableViewRow homeRow = null;
            foreach (var row in TableView.GetAllRows(CyTableViewState.Visible, CyTableViewState.AncestorCollapsed))
            {
                if (!row.Frozen)
                {
                    homeRow = row;
                    break;
                }
            }

            if (homeRow != null)
            {
                var columnIndex = CurrentCell != null ? CurrentCell.ColumnIndex : 0;

                SetCurrentCell(homeRow.Cells[columnIndex], CyTableViewBase.CyHitTestSource.Other);
                TableView.EnsureCurrentCellVisible(CyScrollPosition.Top);
                return true;
            }
            return false;
        }

        /// <summary>Worker function to navigate cell up.</summary>
        /// <returns>True if the navigation caused the cell selection to change, false otherwise.</returns>
        private bool _navigateUp(CyTableViewCell startingCell)
        {
            bool changed = false;
            if (startingCell != null)
            {
                // Steps backward past hidden rows and rows under collapsed ancestors; null means
                // there is no row above and nothing changes.
                CyTableViewRow prevRow = (CyTableViewRow)startingCell.OwningRow.GetPrevItem();
                while (prevRow != null && (prevRow.Visible == false || prevRow.AncestorCollapsed == true))
                {
                    prevRow = (CyTableViewRow)prevRow.GetPrevItem();
                }

                if (prevRow != null)
                {
                    // Same column, previous row.
                    CyTableViewCell prevCell = prevRow.Cells[startingCell.ColumnIndex];
                    SetCurrentCell(prevCell, CyTableViewBase.CyHitTestSource.Other);
                    TableView.EnsureCurrentCellVisible(CyScrollPosition.Top);
                    // This reports that a target row was found, not that a changing handler
                    // accepted the move.
                    changed = true;
                }
            }
            return changed;
        }

        /// <summary>Worker function to navigate cell down.</summary>
        /// <returns>True if the navigation caused the cell selection to change, false otherwise.</returns>
        private bool _navigateDown(CyTableViewCell startingCell)
        {
            bool changed = false;
            if (startingCell != null)
            {
                // Steps forward past hidden rows and rows under collapsed ancestors; null means
                // there is no row below and nothing changes.
                CyTableViewRow nextRow = (CyTableViewRow)startingCell.OwningRow.GetNextItem();
                while (nextRow != null && (nextRow.Visible == false || nextRow.AncestorCollapsed == true))
                {
                    nextRow = (CyTableViewRow)nextRow.GetNextItem();
                }

                if (nextRow != null)
                {
                    // Same column, next row.
                    CyTableViewCell nextCell = nextRow.Cells[startingCell.ColumnIndex];
                    SetCurrentCell(nextCell, CyTableViewBase.CyHitTestSource.Other);
                    TableView.EnsureCurrentCellVisible(CyScrollPosition.Bottom);
                    changed = true;
                }
            }
            return changed;
        }

        /// <summary>Worker function to navigate cell right, on current row.
        /// If this is the last cell of the current row, we move to the 
        /// first column of the next row (or stay put if there is no next row).
        /// </summary>
        /// <remarks>Horizontally scrolls the table as needed.</remarks>
        /// <returns>True if the navigation caused the cell selection to change, false otherwise.</returns>
        private bool _navigateRight(CyTableViewCell startingCell)
        {
            bool changed = false;
            if (startingCell != null)
            {
                // The modulo wraps past the last column to 0. Example: with 4 columns, index 3
                // gives (3+1)%4 = 0 and the move goes down a row; index 1 gives 2 and stays in the
                // row.
                int column = (startingCell.ColumnIndex + 1) % startingCell.OwningTable.Columns.Count;
                CyTableViewCell nextCell = startingCell.OwningRow.Cells[column];
                // A cell spanning all columns has no neighbour in its row, so every right move
                // from it leaves the row.
                if (column == 0 || startingCell.SpansAllColumns)
                {
                    // We navigated off the current row.
                    changed = _navigateDown(nextCell);
                    // _navigateDown was given nextCell, so the next row is entered at nextCell's
                    // column, which is 0 after a wrap; scrolling left then shows the start of the
                    // row.
                    TableView.EnsureCurrentCellVisible(CyScrollPosition.Left);
                }
                else
                {
                    // We are navigating within the current row.  Just 
                    // update our selection and ensure it is visible.
                    if (CurrentCell != nextCell)
                    {
                        // Compared with CurrentCell by reference, so no change is reported when
                        // the target is already current.
                        SetCurrentCell(nextCell, CyTableViewBase.CyHitTestSource.Other);
                        TableView.EnsureCurrentCellVisible(CyScrollPosition.Right);
                        changed = true;
                    }
                }
            }
            return changed;
        }

        /// <summary>Worker function to navigate cell left, on current row.
        /// If this is the first cell of the current row, we move to the
        /// last column of the previous row (or stay put if there is no previous row).
        /// </summary>
        /// <remarks>Horizontally scrolls the table as needed.</remarks>
        /// <returns>True if the navigation caused the cell selection to change, false otherwise.</returns>
        private bool _navigateLeft(CyTableViewCell startingCell)
        {
            bool changed = false;
            if (startingCell != null)
            {
                // Moving left from column 0 wraps to the last column. Example: with 4 columns,
                // index 0 gives -1, which becomes 3.
                int column = startingCell.ColumnIndex - 1;
                if (column < 0)
                {
                    column = startingCell.OwningTable.Columns.Count - 1;
                }
                CyTableViewCell prevCell = startingCell.OwningRow.Cells[column];
                // Landing on the last column means the move left the start of the row; in a
                // single-column table this holds for every left move, since index 0 wraps back to
                // 0.
                if (column == (startingCell.OwningTable.Columns.Count - 1))
                {
                    CyTableViewRow parentRow = startingCell.OwningRow.ParentRow;
                    if (parentRow != null)
                    {
                        // A row with a parent exits left to the parent's first cell rather than to
                        // the previous row.
                        SetCurrentCell(parentRow.Cells[0], CyTableViewBase.CyHitTestSource.Other);
                        TableView.EnsureCurrentCellVisible(CyScrollPosition.Left);
                        changed = true;
                    }
                    else
                    {
                        // We are navigating off the current row.
                        changed = _navigateUp(prevCell);
                        // _navigateUp was given prevCell, which sits in the last column, so the
                        // previous visible row is entered at its last column.
                        TableView.EnsureCurrentCellVisible(CyScrollPosition.Left);
                    }
                }
                else
                {
                    // We are navigating within the current row.  Just 
                    // update our selection and ensure it is visible.
                    if (CurrentCell != prevCell)
                    {
                        SetCurrentCell(prevCell, CyTableViewBase.CyHitTestSource.Other);
                        TableView.EnsureCurrentCellVisible(CyScrollPosition.Left);
                        changed = true;
                    }
                }
            }
            return changed;
        }

        /// <summary>
        /// Must run while the row is still in the table: it chooses where the current cell goes,
        /// and OnRowRemoved applies that choice afterwards.
        /// </summary>
        public virtual void OnRowPreRemoved(CyTableViewRowCollectionEventArgs e)
        {
            // Cleared first so a replacement chosen for an earlier removal is not applied again.
            m_currentCellNeedsUpdatingAfterDelete = false;
            if (CurrentCell != null)
            {
                // Rows are compared by Index, so only removing the row that holds the current cell
                // triggers a replacement.
                bool changing = e.Row.Index == CurrentCell.OwningRow.Index;
                if (changing)
                {
                    m_currentCellNeedsUpdatingAfterDelete = true;
                    // The column is captured now so the replacement cell keeps the same column.
                    CyTableViewColumn column = TableView.Columns[CurrentCell.ColumnIndex];

                    CyTableViewRow row = e.Row;
                    // Searches forward for the next visible row that is not an ancestor of the
                    // removed row.
                    do
                    {
                        row = (CyTableViewRow)row.GetNextItem();
                    }
                    while (row != null && (row.Visible == false || row.IsAncestorOf(e.Row)));

                    if (row == null)
                    {
                        // With nothing usable below, falls back to the nearest visible row above;
                        // this search does not check ancestry.
                        row = e.Row;
                        do
                        {
                            row = (CyTableViewRow)row.GetPrevItem();
                        }
                        while (row != null && row.Visible == false);
                    }

                    if (row == null)
                    {
                        // No visible row on either side, so OnRowRemoved will clear the current
                        // cell.
                        m_nextCurrentCellAfterDelete = null;
                    }
                    else
                    {
                        m_nextCurrentCellAfterDelete = row.Cells[column.Index];
                    }
                }
            }
        }

        CyTableViewCell m_nextCurrentCellAfterDelete;
        bool m_currentCellNeedsUpdatingAfterDelete;

        public virtual void OnRowRemoved(CyTableViewRowCollectionEventArgs e)
        {
            // Does nothing unless OnRowPreRemoved found the removed row held the current cell; a
            // null choice clears the current cell through SetCurrentCell, which still raises the
            // events.
            if (m_currentCellNeedsUpdatingAfterDelete)
            {
                if (m_nextCurrentCellAfterDelete == null)
                {
                    SetCurrentCell(null, CyTableViewBase.CyHitTestSource.Other);
                }
                else
                {
                    SetCurrentCell(m_nextCurrentCellAfterDelete, CyTableViewBase.CyHitTestSource.Other);
                }
            }
        }

        public virtual void OnMouseClick(CyTableViewMouseEventArgs e, Keys modifierKeys)
        {
            // Left clicks always update the current cell; right clicks do so only when
            // ChangeSelectionOnRightClick is set, and other buttons are ignored.
            if (e.Button == MouseButtons.Left || (m_tableView.ChangeSelectionOnRightClick && e.Button == MouseButtons.Right))
            {
                UpdateCurrentCell(e.Info);
            }
        }

        // Sets the current cell according to the type of hit that was done.
        private void UpdateCurrentCell(CyTableViewBase.CyHitTestInfo info)
        {
            // Empty-area hits clear the current cell only when none is required; cell, cell icon,
            // contents and row image hits select the hit cell with the click's source; header,
            // border, checkbox and plus/minus hits leave the current cell as it is.
            switch (info.Type)
            {
                case CyTableViewBase.CyHitTestType.None:
                    if (!TableView.CurrentCellRequired)
                    {
                        SetCurrentCell(null, CyTableViewBase.CyHitTestSource.Other);
                    }
                    break;
                case CyTableViewBase.CyHitTestType.Cell:
                case CyTableViewBase.CyHitTestType.CellErrorIcon:
                case CyTableViewBase.CyHitTestType.CellContents:
                case CyTableViewBase.CyHitTestType.RowImage:
                    SetCurrentCell(info.Cell, info.Source);
                    break;
                case CyTableViewBase.CyHitTestType.RowCheckBox:
                case CyTableViewBase.CyHitTestType.PlusMinusSign:
                case CyTableViewBase.CyHitTestType.ColumnHeader:
                case CyTableViewBase.CyHitTestType.RowHeader:
                case CyTableViewBase.CyHitTestType.TopLeftHeader:
                case CyTableViewBase.CyHitTestType.ColumnHeaderRightBorder:
                case CyTableViewBase.CyHitTestType.ColumnHeaderBottomBorder:
                case CyTableViewBase.CyHitTestType.RowHeaderBottomBorder:
                case CyTableViewBase.CyHitTestType.RowHeaderRightBorder:
                    break;
                default:
                    // Debug.Fail only reports in debug builds; in release builds an unknown type
                    // is ignored.
                    Debug.Fail("Unknown hit test type encountered.");
                    break;
            }
        }

        /// <summary>
        /// Used by the DebuggerDisplay attribute on this class.
        /// </summary>
        public override string ToString()
        {
            if (CurrentCell == null)
            {
                return "CurrentCell: null";
            }
            else
            {
                return "CurrentCell: " + CurrentCell.ToString();
            }
        }
    }

    /// <summary>
    /// A selector whose items are cells; row-level queries are derived from the selected cells.
    /// </summary>
    public class CyTableViewMultiCellSelector: CyTableViewMultiElementSelector<CyTableViewCell>
    {
        protected override IEnumerable<CyTableViewCell> VisibleItemsToUser
        {
            get
            {
                // Cells the user can see: those in the Visible state, leaving out cells under
                // collapsed ancestors.
                return TableView.GetAllCells(CyTableViewState.Visible, CyTableViewState.AncestorCollapsed);
            }
        }

        protected internal override int SelectedNonPlaceholderRowCount
        {
            get
            {
                // Counts the distinct rows of non-placeholder selected cells by materializing
                // GetSelectedRows.
                List<CyTableViewRow> list = new List<CyTableViewRow>(this.GetSelectedRows());
                return list.Count;
            }
        }

        protected override CyTableViewCell GetHitItem(CyTableViewBase.CyHitTestInfo info)
        {
            return info.Cell;
        }

        public override void SelectAll()
        {
            // Hidden cells are selected too only when the table allows selection of hidden rows.
            if (TableView.AllowSelectionOfHiddenRows)
            {
                SetSelected(TableView.GetAllCells(), true);
            }
            else
            {
                SetSelected(VisibleItemsToUser, true);
            }
        }

        protected internal override IEnumerable<CyTableViewRow> GetSelectedRows()
        {
            List<CyTableViewRow> returnRows = new List<CyTableViewRow>();
            foreach (CyTableViewCell cell in SelectedItems)
            {
                // Placeholder cells are skipped and rows are kept once, in first-seen order.
                // Example: selected cells in (r1,c0), (r1,c1), (r2,c0) give [r1, r2].
                if (!cell.IsPlaceholder && !returnRows.Contains(cell.OwningRow))
                {
                    returnRows.Add(cell.OwningRow);
                }
            }
            return returnRows;
        }
    } // End class CyTableViewMultiCellSelector
}
