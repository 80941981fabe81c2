/*
 * Runs the edit cycle for a table's current cell: entering edit mode, hosting the cell's editing
 * control in a panel over the cell, committing the edited value through the table's validating
 * events, and leaving edit mode. Edit mode exists exactly while m_editingCell is set, so every
 * entry and exit path turns on that field. The table forwards keyboard, mouse, focus, current-cell
 * and row-removal notifications here, and CellEditMode decides whether each one starts editing or
 * must first end the current edit. TableView must be set before these handlers run.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Puts the current cell of a table into edit mode, hosts its editing control in a panel
    /// over the cell, and commits or cancels the edited value.
    /// </summary>
    public class CyTableViewEditor
    {
        private CyTableViewBase m_tableView;
        /// <summary>
        /// Created once and moved between tables by TableView; it holds at most one editing control
        /// at a time.
        /// </summary>
        private readonly Panel m_editingPanel;
        private ICyTabelViewEditingControl m_editingControl;
        private CyTableViewCell m_editingCell;
        private bool m_dirty;
        /// <summary>
        /// Set when the current cell changes and cleared by the next click, so the click that
        /// selects a cell does not also start editing it.
        /// </summary>
        private bool m_currentCellJustChanged;
        /// <summary>
        /// Defaults to F2, double click and code; OnKeyStroke is off, so typing does not start
        /// editing.
        /// </summary>
        private CyTableViewEditMode m_cellEditMode = CyTableViewEditMode.OnF2 | CyTableViewEditMode.OnDoubleClick | CyTableViewEditMode.Programmatically;

        public CyTableViewEditor()
        {
            m_editingPanel = new Panel();
            m_editingPanel.Visible = false;
        }

        public CyTableViewBase TableView
        {
            get { return m_tableView; }
            set
            {
                if (m_tableView != null)
                {
                    m_tableView.Controls.Remove(m_editingPanel);
                }
                m_tableView = value;
                if (m_tableView != null)
                {
                    m_tableView.Controls.Add(m_editingPanel);
                    m_editingPanel.BringToFront();
                }
            }
        }

        public virtual bool IsCurrentCellInEditMode
        {
            get { return m_editingCell != null; }
        }

        public virtual bool IsCurrentCellDirty
        {
            get { return m_dirty; }
        }

        public CyTableViewEditMode CellEditMode
        {
            get { return m_cellEditMode; }
            set { m_cellEditMode = value; }
        }

        public ICyTabelViewEditingControl EditingControl
        {
            get { return m_editingControl; }
        }

        public Panel EditingPanel
        {
            get { return m_editingPanel; }
        }

        public virtual void NotifyCurrentCellDirty(bool dirty)
        {
            // Raises the dirty-state event only on an actual change, so repeated calls with the
            // same value stay silent.
            if (m_dirty != dirty)
            {
                m_dirty = dirty;
                if (m_tableView != null)
                {
                    m_tableView.RaiseCurrentCellDirtyStateChanged();
                }
            }
        }

        /// <summary>
        /// Puts the current cell into edit mode unless it is read-only, not editable, or a
        /// CellBeginEdit handler cancels.
        /// </summary>
        public virtual bool BeginEdit(bool selectAll)
        {
            if (m_tableView == null || IsCurrentCellInEditMode)
            {
                return IsCurrentCellInEditMode;
            }
            CyTableViewCell cell = m_tableView.CurrentCell;
            ICyTableViewEditingCell editingCell = cell as ICyTableViewEditingCell;
            if (editingCell == null || cell.Readonly)
            {
                return false;
            }
            CyTableViewCancelableCellEventArgs e = new CyTableViewCancelableCellEventArgs(cell);
            m_tableView.RaiseCellBeginEdit(e);
            if (e.Cancel)
            {
                return false;
            }
            // The cell is made visible first, as the editing control is then positioned over it.
            m_tableView.EnsureCellVisible(cell, CyScrollPosition.None);
            m_editingCell = cell;
            // Reset directly rather than through NotifyCurrentCellDirty, so no dirty-state event
            // fires on entry.
            m_dirty = false;
            m_editingControl = editingCell.CreateEditingControl();
            // A cell may return no control; edit mode is still entered and the cell repainted.
            if (m_editingControl != null)
            {
                Control control = m_editingControl.EditingControl;
                m_editingControl.ApplyCellStyleToEditingControl(cell.InheritedStyle);
                m_editingPanel.Controls.Clear();
                m_editingPanel.Controls.Add(control);
                editingCell.PositionEditingControl();
                // Handlers see the control after it is styled and positioned but before it is
                // shown and focused.
                m_tableView.RaiseEditingControlShowing(new CyTableViewEditingControlShowingEventArgs(control));
                editingCell.EditingControlShowing();
                m_editingPanel.Visible = true;
                m_editingPanel.BringToFront();
                control.Visible = true;
                m_editingControl.PrepareEditingControlForEdit(selectAll);
                control.Focus();
            }
            m_tableView.Invalidate(cell);
            return true;
        }

        /// <summary>
        /// Validates the edited value and writes it to the cell, staying in edit mode.
        /// </summary>
        public virtual bool CommitEdit()
        {
            if (!IsCurrentCellInEditMode)
            {
                return false;
            }
            // Nothing was changed, so there is nothing to validate and the commit succeeds.
            if (!m_dirty)
            {
                return true;
            }
            CyTableViewCell cell = m_editingCell;
            object value = ((ICyTableViewEditingCell)cell).CellEditValue;
            CyTableViewBase.CyHitTestInfo info = new CyTableViewBase.CyHitTestInfo(CyTableViewBase.CyHitTestType.Cell,
                CyTableViewBase.CyHitTestSource.Other, cell.OwningColumn, cell.OwningRow, cell);
            CyTableViewCellValidatingEventArgs e = new CyTableViewCellValidatingEventArgs(info, value);
            m_tableView.RaiseCellValidating(e);
            if (e.Cancel)
            {
                // With CancelEditOnFailedValidation set, a rejected value leaves edit mode;
                // otherwise the editor stays in edit mode holding the rejected value.
                if (m_tableView.CancelEditOnFailedValidation && IsCurrentCellInEditMode)
                {
                    CancelEdit();
                }
                return false;
            }
            // A validating handler may have ended or cancelled the edit, and then the value is not
            // written.
            if (m_editingCell != cell)
            {
                return false;
            }
            cell.Value = value;
            NotifyCurrentCellDirty(false);
            m_tableView.RaiseCellValidated(new CyTableViewEventArgs(info));
            return true;
        }

        /// <summary>
        /// Commits and leaves edit mode; stays in edit mode when the value is not accepted.
        /// </summary>
        public virtual bool EndEdit()
        {
            if (!IsCurrentCellInEditMode)
            {
                return true;
            }
            if (!CommitEdit())
            {
                // A failed commit still counts as ended when the editor has left edit mode, as
                // after a rejected value with CancelEditOnFailedValidation.
                return !IsCurrentCellInEditMode;
            }
            LeaveEditMode();
            return true;
        }

        /// <summary>
        /// Leaves edit mode without writing the edited value.
        /// </summary>
        public virtual bool CancelEdit()
        {
            if (IsCurrentCellInEditMode)
            {
                NotifyCurrentCellDirty(false);
                LeaveEditMode();
            }
            return true;
        }

        private void LeaveEditMode()
        {
            CyTableViewCell cell = m_editingCell;
            // Read before the panel is hidden, because hiding it moves focus away; focus returns
            // to the table only if the editor held it.
            bool hadFocus = m_editingPanel.ContainsFocus;
            // Cleared first, so IsCurrentCellInEditMode is already false for any code reached from
            // the steps and events below.
            m_editingCell = null;
            m_editingPanel.Visible = false;
            if (m_editingControl != null)
            {
                Control control = m_editingControl.EditingControl;
                m_editingControl = null;
                m_editingPanel.Controls.Clear();
                control.Dispose();
            }
            if (hadFocus)
            {
                m_tableView.Focus();
            }
            m_tableView.Invalidate(cell);
            m_tableView.RaiseCellEndEdit(new CyTableViewCellEventArgs(cell));
        }

        public virtual void OnCurrentCellChanging(CyTableViewCancelableEventArgs e)
        {
            if (IsCurrentCellInEditMode && !EndEdit())
            {
                e.Cancel = true;
            }
        }

        public virtual void OnCurrentCellChanged(CyTableViewBase.CyHitTestInfo info)
        {
            m_currentCellJustChanged = true;
        }

        public virtual void OnKeyDown(KeyEventArgs e)
        {
            // Only the letters A-Z and digits 0-9 without Ctrl or Alt can start editing, and only
            // when OnKeyStroke is set and the cell agrees through KeyEntersEditMode.
            if ((m_cellEditMode & CyTableViewEditMode.OnKeyStroke) != 0 && !IsCurrentCellInEditMode && m_tableView.CurrentCell != null
                && !e.Control && !e.Alt && ((e.KeyCode >= Keys.A && e.KeyCode <= Keys.Z) || (e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9)))
            {
                ICyTableViewEditingCell cell = m_tableView.CurrentCell as ICyTableViewEditingCell;
                if (cell != null && cell.KeyEntersEditMode(e) && BeginEdit(true))
                {
                    e.Handled = true;
                }
            }
        }

        public virtual bool ProcessF2Key(Keys keyData)
        {
            // True only when F2 editing is enabled and an edit actually began, which tells the
            // caller the key was used.
            return (m_cellEditMode & CyTableViewEditMode.OnF2) != 0 && !IsCurrentCellInEditMode && BeginEdit(false);
        }

        public virtual void OnRowPreRemoved(CyTableViewRowCollectionEventArgs e)
        {
            // Cancels without validating when the row being removed is the editing cell's row or a
            // row that the editing cell's row IsAncestorOf.
            if (m_editingCell != null && (m_editingCell.OwningRow == e.Row || (m_editingCell.OwningRow != null && m_editingCell.OwningRow.IsAncestorOf(e.Row))))
            {
                CancelEdit();
            }
        }

        /// <summary>
        /// A click on the current cell a second time begins editing; a check cell begins at once
        /// so that the click toggles it.
        /// </summary>
        public virtual void OnMouseClick(CyTableViewMouseEventArgs e, Keys modifierKeys)
        {
            bool justChanged = m_currentCellJustChanged;
            m_currentCellJustChanged = false;
            CyTableViewCell cell = e.Info.Cell;
            if (e.Button != MouseButtons.Left || cell == null || cell != m_tableView.CurrentCell || IsCurrentCellInEditMode
                || (e.Info.Type != CyTableViewBase.CyHitTestType.Cell && e.Info.Type != CyTableViewBase.CyHitTestType.CellContents)
                || modifierKeys != Keys.None)
            {
                return;
            }
            // Example: clicking a new cell sets the flag, so that click only selects it; a second
            // click then begins editing if OnEnter or OnF2 is set. Check cells skip this wait, so
            // a single click edits them.
            if (cell is CyTableViewCheckCell || (!justChanged && (m_cellEditMode & (CyTableViewEditMode.OnEnter | CyTableViewEditMode.OnF2)) != 0))
            {
                BeginEdit(true);
            }
        }

        public virtual void OnMouseDoubleClickedTable(CyTableViewMouseEventArgs e)
        {
            // Unlike a single click, a double click starts editing even on the click that made the
            // cell current.
            if ((m_cellEditMode & CyTableViewEditMode.OnDoubleClick) != 0 && e.Info.Cell != null && e.Info.Cell == m_tableView.CurrentCell
                && !IsCurrentCellInEditMode)
            {
                BeginEdit(true);
            }
        }

        public virtual void OnValidating(CancelEventArgs e)
        {
            // Cancelling keeps focus in the table while the edited value is rejected.
            if (IsCurrentCellInEditMode && !EndEdit())
            {
                e.Cancel = true;
            }
        }
    }
}
