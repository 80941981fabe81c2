using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Represents a table. Allows for rows and columns to be tabulated in various ways.
    /// </summary>
    public class CyTableView<TSelector> : CyTableViewBase
        where TSelector : CyTableViewSelector, new()
    {
        CyTableViewController<TSelector> m_controller;
        bool m_hideSelection;
        CyTableViewRow m_currentRowToPrint;
        int m_totalUsedHeight;

        /// <summary>Gets the controller for the table view.</summary>
        protected CyTableViewController<TSelector> Controller
        {
            get { return m_controller; }
        }

        /// <summary>Gets the currently selected cell.</summary>
        public override CyTableViewCell CurrentCell
        {
            get { return Controller.CurrentCell; }
            set { Controller.CurrentCell = value; }
        }

        /// <summary>
        /// The width in pixels of the resize line.
        /// </summary>
        public int ResizeLineWidth
        {
            get { return Controller.ResizeLineWidth; }
            set { Controller.ResizeLineWidth = value; }
        }

        /// <summary>
        /// The color of the resize line.
        /// </summary>
        public Color ResizeLineColor
        {
            get { return Controller.ResizeLineColor; }
            set { Controller.ResizeLineColor = value; }
        }

        /// <summary>
        /// Gets selection information about the table.
        /// </summary>
        public TSelector Selection
        {
            get { return Controller.Selection; }
        }

        /// <summary>Gets or sets whether or not the selection should be hidden.</summary>
        public override bool HideSelection
        {
            get { return m_hideSelection; }
            set
            {
                m_hideSelection = value;
                // Invalidates the selection so the hidden or shown state appears on the next
                // repaint.
                Selection.InvalidateSelection();
            }
        }

        /// <summary>Whether or not the table can be edited by the user.</summary>
        public bool Locked
        {
            get { return m_controller.Locked; }
            set { m_controller.Locked = value; }
        }

        /// <summary>Gets a value indicating whether a cell in the table is in edit mode.</summary>
        public override bool IsCurrentCellInEditMode
        {
            get { return Controller.IsCurrentCellInEditMode; }
        }

        /// <summary>Gets a value indicating whether the current cell has uncommitted changes.</summary>
        public override bool IsCurrentCellDirty
        {
            get { return Controller.IsCurrentCellDirty; }
        }

        /// <summary>Gets or sets the edit mode (programmatic, f2, etc...)</summary>
        public override CyTableViewEditMode CellEditMode
        {
            get { return Controller.CellEditMode; }
            set { Controller.CellEditMode = value; }
        }

        /// <summary>Gets the current editing control.</summary>
        public override ICyTabelViewEditingControl EditingControl
        {
            get { return Controller.EditingControl; }
        }

        /// <summary>Gets a reference to a panel which can be used as a container for editing controls.</summary>
        public override Panel EditingPanel
        {
            get { return Controller.EditingPanel; }
        }

        /// <summary>Gets a value indicating whether the user can delete rows from the grid.</summary>
        public bool CanUserDeleteSelectedRows
        {
            // Requires delete permission, a current cell and at least one selected non-placeholder
            // row. A selection of only the placeholder row gives false.
            get
            {
                // allow the user to delete row only if the
                // row can be deleted
                int count = Selection.SelectedNonPlaceholderRowCount;

                return AllowUserToDeleteRows && CurrentCell != null && count > 0;
            }
        }

        /// <summary>
        /// Recalculates all bounds. Used when a graphics is required to accurate determine the data.
        /// </summary>
        /// <param name="g">The graphics to use when determining the size of data.</param>
        internal void ReCalculateBounds(Graphics g)
        {
            Controller.ReCalculateBounds(g);
        }

        /// <summary>
        /// Initializes a new instance of the CyTableView class.
        /// </summary>
        public CyTableView() : this(new CyTableViewController<TSelector>(new TSelector())) { }

        /// <summary>Initializes a new instance of the CyTableView class.</summary>
        public CyTableView(CyTableViewContextMenuDisplayer contextMenuDisplayer)
            : this(new CyTableViewController<TSelector>(new TSelector(), contextMenuDisplayer)) { }

        /// <summary>
        /// Initializes a new instance of the CyTableView class.
        /// </summary>
        /// <param name="controller">The controller to use for the behaviors of the grid.</param>
        public CyTableView(CyTableViewController<TSelector> controller)
        {
            // The controller gets a back-reference to this view. Controller members called from
            // this class depend on that link.
            m_controller = controller;
            m_controller.TableView = this;
        }

        /// <summary>Raises the <see cref="Controller.CurrentCellChanged"/> event.</summary>
        /// <param name="hitTestInfo">The event hit test information.</param>
        public override void RaiseCurrentCellChangedEvent(CyHitTestInfo hitTestInfo)
        {
            OnCurrentCellChanged(new CyTableViewContextualCellEventArgs(hitTestInfo));
        }

        /// <summary>Raises the <see cref="Controller.CurrentCellChanging"/> event.</summary>
        /// <param name="e">The cancelable event arguments.</param>
        public override void RaiseCurrentCellChangingEvent(CyTableViewCancelableEventArgs e)
        {
            OnCurrentCellChanging(e);
        }

        /// <summary>Notifies the current cell that its value is dirty.</summary>
        public override void NotifyCurrentCellDirty(bool dirty)
        {
            Controller.NotifyCurrentCellDirty(dirty);
        }

        /// <summary>Puts the current cell into edit mode.</summary>
        /// <returns>Whether or not edit mode was entered.</returns>
        public override bool BeginEdit(bool selectAll)
        {
            return Controller.BeginEdit(selectAll);
        }

        /// <summary>Cancels the edit mode of the datagrid</summary>
        public override bool CancelEdit()
        {
            return Controller.CancelEdit();
        }

        /// <summary>Commits the edit mode of the datagrid.</summary>
        public override bool CommitEdit()
        {
            return Controller.CommitEdit();
        }

        /// <summary>Ends the edit mode of the datagrid.</summary>
        public override bool EndEdit()
        {
            return Controller.EndEdit();
        }

        /// <summary>
        /// Deletes the selected rows from the CyTableView.
        /// </summary>
        /// <returns>true if the selected rows were successfully deleted</returns>
        public bool DeleteSelectedRows(bool raiseUserDeletedRowEvents)
        {
            // Deletes the selected non-placeholder rows and returns true if at least one removal
            // succeeded. It returns false when the event is cancelled or nothing is removed.
            bool succeeded = false;

            int selectedRowCount = Selection.SelectedNonPlaceholderRowCount;
            // The selection is read before any removal, and the same sequence is then iterated
            // while rows are removed.
            IEnumerable<CyTableViewRow> selectedRows = Selection.GetSelectedRows();

            CyTableViewCancelableRowsEventArgs e = new CyTableViewCancelableRowsEventArgs(selectedRows,
                selectedRowCount);

            // The deleting event, and so any cancel from handlers, only happens when events are
            // requested. Without events the deletion always goes ahead.
            if (raiseUserDeletedRowEvents)
            {
                OnUserDeletingRows(e);
            }

            if (!e.Cancel)
            {
                // Bounds updates are suspended for the whole batch, so layout is worked out once
                // at ResumeBoundsUpdates rather than after each removal.
                SuspendBoundsUpdates();
                foreach (CyTableViewRow row in selectedRows)
                {
                    // Cant' delete the placeholder row
                    if (!row.IsPlaceholder)
                    {
                        bool removed = row.OwningCollection.Remove(row);
                        // Uses |=, so one successful removal is enough for a true result even if
                        // later removals fail.
                        succeeded |= removed;

                        // The deleted event fires per row and only for rows the owning collection
                        // actually removed.
                        if (removed && raiseUserDeletedRowEvents)
                        {
                            OnUserDeletedRow(new CyTableViewRowEventArgs(row));
                        }
                    }
                }
                ResumeBoundsUpdates();
            }

            return succeeded;
        }

        #region Key Processors
        /// <summary>Called when the table gets the focus.</summary>
        protected override void OnGotFocus(EventArgs e)
        {
            Controller.OnGotFocus(e);
            base.OnGotFocus(e);
        }

        /// <summary>Called when the component "enters" this UI</summary>
        protected override void OnEnter(EventArgs e)
        {
            Controller.OnEnter(e);
            base.OnEnter(e);
        }

        /// <summary>Processes the down key.</summary>
        /// <param name="keyData">Information about the key pressed.</param>
        /// <returns>Whether the key was processed.</returns>
        protected override bool ProcessDownKey(Keys keyData)
        {
            // Every key processor below follows this pattern: the controller gets the key first,
            // and the base handling runs only if the controller returns false.
            bool result = Controller.ProcessDownKey(keyData);
            if (!result)
            {
                return base.ProcessDownKey(keyData);
            }
            return result;
        }

        /// <summary>Processes the end key.</summary>
        /// <param name="keyData">Information about the key pressed.</param>
        /// <returns>Whether the key was processed.</returns>
        protected override bool ProcessEndKey(Keys keyData)
        {
            bool result = Controller.ProcessEndKey(keyData);
            if (!result)
            {
                return base.ProcessEndKey(keyData);
            }
            return result;
        }

        /// <summary>Processes the enter key.</summary>
        /// <param name="keyData">Information about the key pressed.</param>
        /// <returns>Whether the key was processed.</returns>
        protected override bool ProcessEnterKey(Keys keyData)
        {
            bool result = Controller.ProcessEnterKey(keyData);
            if (!result)
            {
                return base.ProcessEnterKey(keyData);
            }
            return result;
        }

        /// <summary>Processes the escape key.</summary>
        /// <param name="keyData">Information about the key pressed.</param>
        /// <returns>Whether the key was processed.</returns>
        protected override bool ProcessEscapeKey(Keys keyData)
        {
            bool result = Controller.ProcessEscapeKey(keyData);
            if (!result)
            {
                return base.ProcessEscapeKey(keyData);
            }
            return result;
        }

        /// <summary>Processes the F2 key.</summary>
        /// <param name="keyData">Information about the key pressed.</param>
        /// <returns>Whether the key was processed.</returns>
        protected override bool ProcessF2Key(Keys keyData)
        {
            bool result = Controller.ProcessF2Key(keyData);
            if (!result)
            {
                return base.ProcessF2Key(keyData);
            }
            return result;
        }

        /// <summary>Processes the home key.</summary>
        /// <param name="keyData">Information about the key pressed.</param>
        /// <returns>Whether the key was processed.</returns>
        protected override bool ProcessHomeKey(Keys keyData)
        {
            bool result = Controller.ProcessHomeKey(keyData);
            if (!result)
            {
                return base.ProcessHomeKey(keyData);
            }
            return result;
        }

        /// <summary>Processes the insert key.</summary>
        /// <param name="keyData">Information about the key pressed.</param>
        /// <returns>Whether the key was processed.</returns>
        protected override bool ProcessInsertKey(Keys keyData)
        {
            bool result = Controller.ProcessInsertKey(keyData);
            if (!result)
            {
                return base.ProcessInsertKey(keyData);
            }
            return result;
        }

        /// <summary>Processes the left key.</summary>
        /// <param name="keyData">Information about the key pressed.</param>
        /// <returns>Whether the key was processed.</returns>
        protected override bool ProcessLeftKey(Keys keyData)
        {
            bool result = Controller.ProcessLeftKey(keyData);

            if (!result)
            {
                return base.ProcessLeftKey(keyData);
            }
            return result;
        }

        /// <summary>Processes the page down key.</summary>
        /// <param name="keyData">Information about the key pressed.</param>
        /// <returns>Whether the key was processed.</returns>
        protected override bool ProcessPageDownKey(Keys keyData)
        {
            bool result = Controller.ProcessPageDownKey(keyData);
            if (!result)
            {
                return base.ProcessPageDownKey(keyData);
            }
            return result;
        }

        /// <summary>Processes the page up key.</summary>
        /// <param name="keyData">Information about the key pressed.</param>
        /// <returns>Whether the key was processed.</returns>
        protected override bool ProcessPageUpKey(Keys keyData)
        {
            bool result = Controller.ProcessPageUpKey(keyData);
            if (!result)
            {
                return base.ProcessPageUpKey(keyData);
            }
            return result;
        }

        /// <summary>Processes the right key.</summary>
        /// <param name="keyData">Information about the key pressed.</param>
        /// <returns>Whether the key was processed.</returns>
        protected override bool ProcessRightKey(Keys keyData)
        {
            bool result = Controller.ProcessRightKey(keyData);
            if (!result)
            {
                return base.ProcessRightKey(keyData);
            }
            return result;
        }

        /// <summary>Processes the space key.</summary>
        /// <param name="keyData">Information about the key pressed.</param>
        /// <returns>Whether the key was processed.</returns>
        protected override bool ProcessSpaceKey(Keys keyData)
        {
            bool result = Controller.ProcessSpaceKey(keyData);
            if (!result)
            {
                return base.ProcessSpaceKey(keyData);
            }
            return result;
        }

        /// <summary>Processes the tab key.</summary>
        /// <param name="keyData">Information about the key pressed.</param>
        /// <returns>Whether the key was processed.</returns>
        protected override bool ProcessTabKey(Keys keyData)
        {
            bool result = Controller.ProcessTabKey(keyData);
            if (!result)
            {
                return base.ProcessTabKey(keyData);
            }
            return result;
        }

        /// <summary>Processes the delete key.</summary>
        /// <param name="keyData">Information about the key pressed.</param>
        /// <returns>Whether the key was processed.</returns>
        protected override bool ProcessDeleteKey(Keys keyData)
        {
            bool result = Controller.ProcessDeleteKey(keyData);
            if (!result)
            {
                return base.ProcessDeleteKey(keyData);
            }
            return result;
        }

        /// <summary>Processes the shift + tab key.</summary>
        /// <param name="keyData">Information about the key pressed.</param>
        /// <returns>Whether the key was processed.</returns>
        protected override bool ProcessShiftTabKey(Keys keyData)
        {
            bool result = Controller.ProcessShiftTabKey(keyData);
            if (!result)
            {
                return base.ProcessShiftTabKey(keyData);
            }
            return result;
        }

        /// <summary>Processes the up key.</summary>
        /// <param name="keyData">Information about the key pressed.</param>
        /// <returns>Whether the key was processed.</returns>
        protected override bool ProcessUpKey(Keys keyData)
        {
            bool result = Controller.ProcessUpKey(keyData);
            if (!result)
            {
                return base.ProcessUpKey(keyData);
            }
            return result;
        }

        /// <summary>Processes the ctrl + left key.</summary>
        /// <param name="keyData">Information about the key pressed.</param>
        /// <returns>Whether the key was processed.</returns>
        protected override bool ProcessControlLeftKey(Keys keyData)
        {
            bool result = Controller.ProcessControlLeftKey(keyData);
            if (!result)
            {
                return base.ProcessControlLeftKey(keyData);
            }
            return result;
        }

        /// <summary>Processes the ctrl + right key.</summary>
        /// <param name="keyData">Information about the key pressed.</param>
        /// <returns>Whether the key was processed.</returns>
        protected override bool ProcessControlRightKey(Keys keyData)
        {
            bool result = Controller.ProcessControlRightKey(keyData);
            if (!result)
            {
                return base.ProcessControlRightKey(keyData);
            }
            return result;
        }

        /// <summary>Called when the key is pressed down.</summary>
        /// <param name="e">The key event args.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            Controller.OnKeyDown(e);
            base.OnKeyDown(e);
        }

        /// <summary>Processes a key.</summary>
        /// <param name="keyData">The key data.</param>
        /// <returns>Whether the key was handled or not.</returns>
        /// <remarks>This method maps keys to their corresponding actions. If no action handles the key,
        /// the base implementation is used.</remarks>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            bool handled = false;
            // Splits by the numeric value of Keys. Plain keys up to Delete are handled first. Next
            // come values up to Shift+Tab, which includes F2 because the Shift modifier bit is far
            // above every plain key code. Other Shift and Control combinations go to the last
            // switch.
            if (keyData <= Keys.Delete)
            {
                Keys keyValues = keyData;

                switch (keyValues)
                {
                    case Keys.Tab:
                        {
                            handled = ProcessTabKey(keyData);
                            break;
                        }
                    case Keys.Return:
                        {
                            handled = ProcessEnterKey(keyData);
                            break;
                        }
                    case Keys.Escape:
                        {
                            handled = ProcessEscapeKey(keyData);
                            break;
                        }
                    case Keys.Space:
                        {
                            handled = ProcessSpaceKey(keyData);
                            break;
                        }
                    // Keys.Prior is Page Up and Keys.Next is Page Down.
                    case Keys.Prior:
                        {
                            handled = ProcessPageUpKey(keyData);
                            break;
                        }
                    case Keys.Next:
                        {
                            handled = ProcessPageDownKey(keyData);
                            break;
                        }
                    case Keys.End:
                        {
                            handled = ProcessEndKey(keyData);
                            break;
                        }
                    case Keys.Home:
                        {
                            handled = ProcessHomeKey(keyData);
                            break;
                        }
                    case Keys.Left:
                        {
                            handled = ProcessLeftKey(keyData);
                            break;
                        }
                    case Keys.Up:
                        {
                            handled = ProcessUpKey(keyData);
                            break;
                        }
                    case Keys.Right:
                        {
                            handled = ProcessRightKey(keyData);
                            break;
                        }
                    case Keys.Down:
                        {
                            handled = ProcessDownKey(keyData);
                            break;
                        }
                    case Keys.Insert:
                        {
                            handled = ProcessInsertKey(keyData);
                            break;
                        }
                    case Keys.Delete:
                        {
                            handled = ProcessDeleteKey(keyData);
                            break;
                        }
                }
            }
            else if (keyData <= (Keys.Shift | Keys.Tab))
            {
                if (keyData == Keys.F2)
                {
                    handled = ProcessF2Key(keyData);
                }
                else if (keyData == (Keys.Shift | Keys.Tab))
                {
                    handled = ProcessShiftTabKey(keyData);
                }
            }
            else
            {
                Keys keyValues = keyData;

                switch (keyValues)
                {
                    // Shift+arrow goes to the same processors as the plain arrows. The handlers
                    // get keyData, so they can tell the two apart.
                    case Keys.Shift | Keys.Left:
                        {
                            handled = ProcessLeftKey(keyData);
                            break;
                        }
                    case Keys.Shift | Keys.Up:
                        {
                            handled = ProcessUpKey(keyData);
                            break;
                        }
                    case Keys.Shift | Keys.Right:
                        {
                            handled = ProcessRightKey(keyData);
                            break;
                        }
                    case Keys.Shift | Keys.Down:
                        {
                            handled = ProcessDownKey(keyData);
                            break;
                        }
                    case Keys.Control | Keys.Left:
                        {
                            handled = ProcessControlLeftKey(keyData);
                            break;
                        }
                    case Keys.Control | Keys.Right:
                        {
                            handled = ProcessControlRightKey(keyData);
                            break;
                        }
                }
            }
            // Keys that no processor handled, or that matched no case, go to the base dialog key
            // handling.
            if (!handled)
            {
                handled = base.ProcessDialogKey(keyData);
            }
            return handled;
        }
        #endregion

        /// <summary>Called before a row is removed from the grid.</summary>
        /// <param name="e">The <see cref="CyTableViewRowCollectionEventArgs"/> that was fired with this event.</param>
        protected internal override void OnRowPreRemoved(CyTableViewRowCollectionEventArgs e)
        {
            Controller.OnRowPreRemoved(e);
            base.OnRowPreRemoved(e);
        }
 
        /// <summary>Called after a row is removed from the grid.</summary>
        /// <param name="e">The <see cref="CyTableViewRowCollectionEventArgs"/> that was fired with this event.</param>
        protected internal override void OnRowRemoved(CyTableViewRowCollectionEventArgs e)
        {
            Controller.OnRowRemoved(e);
            base.OnRowRemoved(e);
        }
      

        /// <summary>Called when a mouse button was clicked.</summary>
        /// <param name="e">The mouse event args.</param>
        /// <param name="modifierKeys">The state of the modifier keys.</param>
        protected override void OnMouseClick(CyTableViewMouseEventArgs e, Keys modifierKeys)
        {
            Controller.OnMouseClick(e, modifierKeys);
            base.OnMouseClick(e, modifierKeys);
        }

        /// <summary>Called when the grid's components leave it.</summary>
        protected override void OnLeave(EventArgs e)
        {
            Controller.OnLeave(e);
            base.OnLeave(e);
        }

        /// <summary>Called when the user no longer focused on this grid.</summary>
        protected override void OnLostFocus(EventArgs e)
        {
            Controller.OnLostFocus(e);
            base.OnLostFocus(e);
        }

        /// <summary>
        /// Called after a column is added to the grid.
        /// </summary>
        protected internal override void OnColumnAdded(CyTableViewColumnEventArgs e)
        {
            Controller.OnColumnsAdded(e.Column);
            base.OnColumnAdded(e);
        }

        /// <summary>
        /// Called when the error text of a cell is changed.
        /// </summary>
        protected override void OnCellErrorTextChanged(CyTableViewCellEventArgs e)
        {
            // Unlike the other handlers, this one calls the base first and the controller after
            // it.
            base.OnCellErrorTextChanged(e);

            Controller.OnCellErrorTextChanged(e);
        }

        /// <summary>Performs bounds clean up when the bounds are dirty.</summary>
        protected override void PerformBoundsDirtyCleanUp()
        {
            // The controller may take over bounds clean-up. The base clean-up runs only when it
            // returns false.
            if (!Controller.PerformBoundsDirtyCleanUp())
            {
                base.PerformBoundsDirtyCleanUp();
            }
        }

        /// <summary>
        /// Called when a cell's value is changed.
        /// </summary>
        protected internal override void OnCellValueChange(CyTableViewCellEventArgs e)
        {
            Controller.OnCellValueChange(e.Cell);
            base.OnCellValueChange(e);
        }

        /// <summary>Called when a rows expanded state is changed.</summary>
        protected override void OnRowExpandedChanged(CyTableViewRowEventArgs e)
        {
            Controller.OnRowExpandedChanged(e.Row);
            base.OnRowExpandedChanged(e);
        }

        /// <summary> Called after a row is added to the grid. </summary>
        protected internal override void OnRowAdded(CyTableViewRowCollectionEventArgs e)
        {
            Controller.OnRowsAdded(e.Collection, e.Row);
            base.OnRowAdded(e);
        }

        /// <summary> Called when a column's width changes. </summary>
        protected internal override void OnColumnWidthChanged(CyTableViewColumnEventArgs e)
        {
			Controller.OnColumnWidthChanged(e);
            base.OnColumnWidthChanged(e);
        }

        /// <summary> Called when the control is resized. </summary>
        protected internal override void OnWorldResized(EventArgs e)
        {
            // Guard for calls that come before the constructor body has assigned m_controller,
            // such as from base class construction.
            if (Controller != null)
            {
                Controller.OnResize(e);
            }
            base.OnWorldResized(e);
        }

        /// <summary>Raises the <see cref="Controller.CurrentCellChanged"/> event.</summary>
        /// <param name="e">The event hit test information.</param>
        protected override void OnCurrentCellChanged(CyTableViewContextualCellEventArgs e)
        {
            Controller.OnCurrentCellChanged(e.HitInfo);
            base.OnCurrentCellChanged(e);
        }

        /// <summary>Raises the <see cref="Controller.CurrentCellChanging"/> event.</summary>
        /// <param name="e">The cancelable event arguments.</param>
        protected override void OnCurrentCellChanging(CyTableViewCancelableEventArgs e)
        {
            Controller.OnCurrentCellChanging(e);
            base.OnCurrentCellChanging(e);
        }

        /// <summary>
        /// Updates the cursor if necessary.
        /// </summary>
        /// <param name="info">Info about where the mouse is at.</param>
        protected override void UpdateCursor(CyHitTestInfo info)
        {
            if (!Controller.UpdateCursor(info))
            {
                base.UpdateCursor(info);
            }
            else
            {
                // Records that the cursor was set here, so the table's own cursor handling can
                // respect it.
                CursorWasSetByTable = true;
            }
        }

        /// <summary>
        /// Called when the mouse is double clicked.
        /// </summary>
        /// <param name="e">The mouse button event args.</param>
        protected override void OnMouseDoubleClickedTable(CyTableViewMouseEventArgs e)
        {
            Controller.OnMouseDoubleClickedTable(e);
            base.OnMouseDoubleClickedTable(e);
        }

		/// <summary> Called when the user presses the mouse button.</summary>
		/// <param name="e">The mouse event args.</param>
        protected override void OnMouseDownTable(CyTableViewMouseEventArgs e)
        {
            Controller.OnMouseDown(e.Info, e);
            base.OnMouseDownTable(e);
        }

		/// <summary>Called when the mouse move while over the grid.</summary>
		/// <param name="info">The hit test information.</param>
		/// <param name="e">The mouse event args.</param>
		protected override void OnMouseMove(CyHitTestInfo info, MouseEventArgs e)
		{
			Controller.OnMouseMove(info, e);
            base.OnMouseMove(info, e);
		}

		/// <summary>Called when the user releases the mouse button.</summary>
		/// <param name="e">The mouse button event arguments.</param>
		protected override void OnMouseUpTable(CyTableViewMouseEventArgs e)
		{
			Controller.OnMouseUp(e.Info, e);
            base.OnMouseUpTable(e);
		}

        /// <summary>
        /// Called when the scroll position is changed.
        /// </summary>
        /// <param name="e">The events args for the eent.</param>
        protected override void OnTableViewScrollPostionChanged(CyCustomScrollingUserControl.CyScrollEventArgs e)
        {
            Controller.OnScroll();
            base.OnTableViewScrollPostionChanged(e);
        }

        /// <summary>
        /// Called when child of a table view is painted.
        /// </summary>
        protected override void OnChildPainted(PaintEventArgs e)
        {
            Controller.OnChildPainted(e);
            base.OnChildPainted(e);
        }

        /// <summary>Called when this control is validated..</summary>
        protected override void OnValidating(CancelEventArgs e)
        {
            Controller.OnValidating(e);
            base.OnValidating(e);
        }

        /// <summary>Called when the rows are re-ordered.</summary>
        protected override void OnSorted()
        {
            Controller.OnSorted();
            base.OnSorted();
        }
        /// <summary>
        /// Called when an element's style is changed.
        /// </summary> 
        protected internal override void OnElementStyleChanged(CyTableViewStyleChangedEventArgs e)
        {
            m_controller.OnStyleChanged(e);

            base.OnElementStyleChanged(e);
        }

        /// <summary>
        /// Called when the visible status of an element is changed.
        /// </summary>
        protected internal override void OnVisibleChanged()
        {
            m_controller.OnVisibleChanged();
            base.OnVisibleChanged();
        }

        /// <summary>
        /// Resets paging state before a print run: the start row becomes the first visible row
        /// whose ancestors are not collapsed, and no height is used yet. If there are no such rows,
        /// m_currentRowToPrint stays null.
        /// </summary>
        public void BeginPrint(RectangleF printArea)
        {
            m_currentRowToPrint = null;
            m_totalUsedHeight = 0;

            IEnumerable<CyTableViewRow> allRows = GetAllRows(CyTableViewState.Visible, CyTableViewState.AncestorCollapsed);

            using (IEnumerator<CyTableViewRow> enumerator = allRows.GetEnumerator())
            {
                // Only the first row is needed, so the enumerator is advanced once and then
                // disposed.
                if (enumerator.MoveNext())
                {
                    CyTableViewRow row = enumerator.Current;
                    m_currentRowToPrint = row;
                }
            }
        }

        /// <summary>
        /// Prints one page and returns true while rows remain for further pages. BeginPrint must
        /// run first so that m_currentRowToPrint holds the row to start from; m_totalUsedHeight
        /// carries the table height already printed on earlier pages.
        /// </summary>
        public bool Print(int pageNum, Graphics graphics, RectangleF printArea)
        {
            int usedHeight = 0;

            // Bounds are recalculated with the printer graphics, because sizes measured on screen
            // may not match the printed output.
            ReCalculateBounds(graphics);

            GraphicsState beginState = graphics.Save();

            // Shifts the table up by the height already printed, so the first row of this page
            // lands at the top of printArea. For example, with 470 pixels used on page 1, page 2
            // draws table y = 470 at printArea.Y.
            graphics.TranslateTransform(printArea.X, -m_totalUsedHeight + printArea.Y);

            // The clip rectangle is in table coordinates and starts where the last page stopped,
            // so GetDrawingData only covers the rows for this page.
            Rectangle clipRectangle = new Rectangle(0, m_totalUsedHeight, (int)Math.Floor(printArea.Width), (int)Math.Floor(printArea.Height));

            Dictionary<CyCoordinateSystem, CyCoordinateData> drawingData = GetDrawingData(clipRectangle, graphics.Transform);

            // Column headers print only on the first page and use part of its height. This path
            // reads Columns[0], so at least one column must exist when headers are visible.
            if (pageNum == 1 && ColumnHeadersVisible)
            {
                DrawColumnHeaders(graphics, drawingData);
                usedHeight += ColumnHeadersHeight;

                Color color = Columns[0].HeaderCell.InheritedStyle.BorderColor;
                ButtonBorderStyle style = Columns[0].HeaderCell.InheritedStyle.BorderStyle;
                // Draws only a 1-pixel left edge on the first header cell. The top, right and
                // bottom widths are 0.
                ControlPaint.DrawBorder(graphics, Columns[0].HeaderCell.Bounds, color, 1, style, color, 0, ButtonBorderStyle.None, color, 0, ButtonBorderStyle.None, color, 0, ButtonBorderStyle.None);
            }
            else
            {
                // On later pages, and on page 1 without headers, this reads the row saved from the
                // last page or from BeginPrint. It must not be null here.
                Color color = m_currentRowToPrint.InheritedStyle.BorderColor;
                ButtonBorderStyle style = m_currentRowToPrint.InheritedStyle.BorderStyle;
                // Draws only a 1-pixel top edge on the first row of the page.
                ControlPaint.DrawBorder(graphics, m_currentRowToPrint.Bounds, color, 0, ButtonBorderStyle.None, color, 1, style, color, 0, ButtonBorderStyle.None, color, 0, ButtonBorderStyle.None);
            }

            bool moreData = false;

            // Row enumeration is given the saved row, so each page continues from the row that did
            // not fit on the page before.
            IEnumerable<CyTableViewRow> allRows = GetAllRows(m_currentRowToPrint, CyTableViewState.Visible, CyTableViewState.AncestorCollapsed);

            foreach (var row in allRows)
            {
                // The current row is saved before the fit check. If the row does not fit, it stays
                // saved and becomes the first row of the next page.
                m_currentRowToPrint = row;

                // Uses >=, so a row that would fill the page exactly moves to the next page.
                // Example: with 500 pixels, a 20-pixel header and 30-pixel rows, 15 rows fit (20 +
                // 15*30 = 470), and the 16th (470 + 30 = 500) breaks.
                if (usedHeight + m_currentRowToPrint.Height >= clipRectangle.Height)
                {
                    moreData = true;
                    break;
                }

                // Only rows inside the clip rectangle of their coordinate system draw cells,
                // image, checkbox and border. Their height still counts below.
                if (m_currentRowToPrint.Bounds.IntersectsWith(drawingData[m_currentRowToPrint.CoordinateSystem].ClipRect))
                {
                    DrawCells(graphics, drawingData, m_currentRowToPrint);
                    DrawImage(graphics, drawingData, m_currentRowToPrint, 0);
                    DrawCheckBox(graphics, drawingData, m_currentRowToPrint, 0);

                    Color color = m_currentRowToPrint.InheritedStyle.BorderColor;
                    ButtonBorderStyle style = m_currentRowToPrint.InheritedStyle.BorderStyle;
                    ControlPaint.DrawBorder(graphics, m_currentRowToPrint.Bounds, color, 1, style, color, 0, ButtonBorderStyle.None, color, 0, ButtonBorderStyle.None, color, 0, ButtonBorderStyle.None);
                }

                // Tree lines and plus/minus marks are drawn for every row in the loop, whether or
                // not it passed the clip test.
                DrawPlusMinusAndLines(graphics, drawingData, m_currentRowToPrint, 0);
                usedHeight += m_currentRowToPrint.Height;
            }

            if (!moreData)
            {
                // Clears the saved row once every row has printed, so a further call needs
                // BeginPrint again.
                m_currentRowToPrint = null;
            }

            // Restores the graphics transform before returning so the caller's later drawing is
            // not shifted.
            graphics.Restore(beginState);

            // Adds this page's height, header included, so the next page's translation and clip
            // start below it.
            m_totalUsedHeight += usedHeight;

            return moreData;
        }
    }
}
