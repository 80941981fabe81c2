using System;


namespace NorleNo.Common.Base.Controls 
{
    /// <summary>Glorified delegator class. This class delegates calls to individual classes that performs specific routines</summary>
    public class CyTableViewController<TSelector> 
        where TSelector : CyTableViewSelector, new()
    {
        #region Members

        /// <summary>
        /// Each helper receives the table through TableView; until that setter runs, none of them
        /// has a table to work on.
        /// </summary>
        private CyTableView<TSelector>             m_tableView;
        private CyTableViewNavigator            m_navigator;
        private TSelector                       m_selector;
        private CyTableViewResizer              m_resizer;
        private CyTableViewEditor               m_editor;
        private CyTableViewColumnSorter         m_columnSorter;
        private CyTableViewUserRowDeleter<TSelector>       m_userRowDeleter;
        private CyTableViewContextMenuDisplayer m_contextMenuDisplayer;
        /// <summary>
        /// Holds the real editor while the table is locked; its being non-null is what Locked
        /// reports.
        /// </summary>
        private CyTableViewEditor               m_tempEditor;

        /// <summary>A flag that determines whether the table is locked.</summary>
        public bool Locked
        {
            get
            {
                return m_tempEditor != null;
            }
            set
            {
                // Setting the same value twice does nothing, so the real editor is never swapped
                // out twice or lost.
                if (Locked != value)
                {
                    if (value)
                    {
                        // The pending edit is cancelled before the swap, so no edit stays open on
                        // an editor that is about to be detached.
                        m_editor.CancelEdit();
                        // The real editor is parked here and given back unchanged on unlock, so
                        // its settings survive a lock and unlock cycle.
                        m_tempEditor = m_editor;
                        m_editor = new CyLockedTableViewEditor();
                        m_editor.TableView = TableView;
                        // The parked editor is detached from the table so it stops reacting while
                        // the locked editor stands in for it.
                        m_tempEditor.TableView = null;
                    }
                    else
                    {
                        // Unlocking restores the parked editor and attaches it to whatever table
                        // is current now, which may differ from the table at lock time.
                        m_editor = m_tempEditor;
                        m_tempEditor = null;
                        m_editor.TableView = TableView;
                    }
                }
            }
        }
        /// <summary>The Table View that this controller serves</summary>
        public CyTableView<TSelector> TableView
        {
            get
            {
                return m_tableView;

            }
            set
            {
                // Every helper must be assigned here; a helper that is skipped keeps pointing at
                // the old table or at null.
                m_tableView = value;
                m_navigator.TableView = m_tableView;    //  Navigator needs to know the table to know where to navigate
                m_selector.TableView = m_tableView;     //  Selector needs to know the table to know what to select
                m_resizer.TableView = m_tableView;      //  Resizer needs to know the table to know what to manipulate
                // While locked this reaches the locked editor, and the parked editor gets the new
                // table only on unlock.
                m_editor.TableView = m_tableView;       //  Editor needs to know the table to know what to edit
                m_columnSorter.TableView = m_tableView; //  Column sorter needs to know the table to know what to sort
                m_userRowDeleter.TableView = m_tableView; //  User row deleter needs to know the table to know what rows to delete
                m_contextMenuDisplayer.TableView = m_tableView; //  Context menu displayer needs to know the table to display its menu
            }
        }

        public CyTableViewCell CurrentCell
        {
            get
            {
                return m_navigator.CurrentCell;
            }
            set
            {
                // The change is reported as coming from Other, so the navigator can tell
                // code-driven moves from mouse or keyboard moves.
                m_navigator.SetCurrentCell(value, CyTableViewBase.CyHitTestSource.Other);
            }
        }

        /// <summary>A wrapper to this control's selection object</summary>
        public TSelector Selection
        {
            get
            {
                return m_selector;
            }
        }

        /// <summary>Defines the width of the resizing line. (Must be an odd number greater than 0)</summary>
        public int ResizeLineWidth
        {
            get
            {
                return m_resizer.ResizeLineWidth;
            }
            set
            {
                m_resizer.ResizeLineWidth = value;
            }
        }

        /// <summary>Defines the color of the resizing line.</summary>
        public System.Drawing.Color ResizeLineColor
        {
            get
            {
                return m_resizer.ResizeLineColor;
            }
            set
            {
                m_resizer.ResizeLineColor = value;
            }
        }

        /// <summary>Returns a value that indicates whether the current cell is in an editing state (i.e. BeginEdit has been called)</summary>
        public bool IsCurrentCellInEditMode
        {
            get
            {
                return m_editor.IsCurrentCellInEditMode;
            }
        }

        /// <summary>Returns a value that indicates whether the current cell's content as been modified</summary>
        public bool IsCurrentCellDirty
        {
            get
            {
                return m_editor.IsCurrentCellDirty;
            }
        }

        /// <summary>A wrapper for Editor's EditMode property</summary>
        public CyTableViewEditMode CellEditMode
        {
            get
            {
                return m_editor.CellEditMode;
            }
            set
            {
                m_editor.CellEditMode = value;
            }
        }

        /// <summary>A wrapper for Editor's EditingControl property</summary>
        public ICyTabelViewEditingControl EditingControl
        {
            get
            {
                return m_editor.EditingControl;
            }
        }

        /// <summary>A wrapper for Editor's EditingPanel property</summary>
        public System.Windows.Forms.Panel EditingPanel
        {
            get
            {
                return m_editor.EditingPanel;
            }
        }
        #endregion

        #region Constructor and Components
        /// <summary>
        /// Builds the default set of helpers around the given selector; the selector is the only
        /// part the caller must supply.
        /// </summary>
        public CyTableViewController(TSelector selector) 
            : this(new CyTableViewNavigator(), 
                  selector,
                  new CyTableViewResizer(),
                  new CyTableViewEditor(), 
                  new CyTableViewColumnSorter(), 
                  new CyTableViewUserRowDeleter<TSelector>(), 
                  new CyTableViewContextMenuDisplayer())
        {
        }

        /// <summary>
        /// Same as the default set, but with a caller-supplied context menu displayer.
        /// </summary>
        public CyTableViewController(TSelector selector, CyTableViewContextMenuDisplayer contextMenuDisplayer)
            : this(new CyTableViewNavigator(), 
                  selector,
                  new CyTableViewResizer(),
                  new CyTableViewEditor(), 
                  new CyTableViewColumnSorter(), 
                  new CyTableViewUserRowDeleter<TSelector>(), 
                  contextMenuDisplayer)
        {
        }

        /// <summary>
        /// None of the arguments is checked; a null helper fails only when the first call is
        /// forwarded to it.
        /// </summary>
        public CyTableViewController(CyTableViewNavigator navigator, TSelector selector, CyTableViewResizer resizer, CyTableViewEditor editor,
                                                    CyTableViewColumnSorter columnSorter, CyTableViewUserRowDeleter<TSelector> userRowDeleter, 
                                                    CyTableViewContextMenuDisplayer contextMenuDisplayer)
        {
            m_navigator = navigator;
            m_selector = selector;
            m_resizer = resizer;
            m_editor = editor;
            m_columnSorter = columnSorter;
            m_userRowDeleter = userRowDeleter;
            m_contextMenuDisplayer = contextMenuDisplayer;
        }
        #endregion

        #region Methods

        internal void ReCalculateBounds(System.Drawing.Graphics g)
        {
            m_resizer.ReCalculateBounds(g);
        }

        /// <summary>Handles what happens to components before the current cell gets changed.</summary>
        public void OnCurrentCellChanging(CyTableViewCancelableEventArgs e)
        {
            // Only the editor is told before a change; through the cancelable arguments it can
            // stop the move, for example to keep an edit open.
            m_editor.OnCurrentCellChanging(e);
        }

        /// <summary>Handles what happens to components when the current cell has been changed.</summary>
        public void OnCurrentCellChanged(CyTableViewBase.CyHitTestInfo hitTestInfo)
        {
            // The selector runs before the editor, so the editor sees the selection that matches
            // the new current cell.
            m_selector.OnCurrentCellChanged(hitTestInfo);
            m_editor.OnCurrentCellChanged(hitTestInfo);
        }

        public void OnCellErrorTextChanged(CyTableViewCellEventArgs e)
        {
            m_resizer.OnCellErrorTextChanged(e);
        }

        /// <summary>Handles what happens to components when the table is entered.</summary>
        public void OnEnter(EventArgs e)
        {
            m_navigator.OnEnter(e);
            m_selector.OnEnter(e);
        }

        public void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
        {
            m_editor.OnKeyDown(e);
        }

        /// <summary>Handles what happens to components when the F2 key has been pressed.</summary>
        /// <returns>Returns a boolean that denotes whether the key event has been handled.</returns>
        public bool ProcessF2Key(System.Windows.Forms.Keys keyData)
        {
            return m_editor.ProcessF2Key(keyData);
        }

        /// <summary>Handles what happens to components when the Enter key has been pressed.</summary>
        /// <returns>Returns a boolean that denotes whether the key event has been handled.</returns>
        public bool ProcessEnterKey(System.Windows.Forms.Keys keyData)
        {
            // Enter, Escape, Insert and Space are never handled here; returning false leaves them
            // to the default key processing.
            return false;
        }

        /// <summary>Handles what happens to components when the Escape key has been pressed.</summary>
        /// <returns>Returns a boolean that denotes whether the key event has been handled.</returns>
        public bool ProcessEscapeKey(System.Windows.Forms.Keys keyData)
        {
            return false;
        }

        /// <summary>Handles what happens to components when the insert key has been pressed.</summary>
        /// <returns>Returns a boolean that denotes whether the key event has been handled.</returns>
        public bool ProcessInsertKey(System.Windows.Forms.Keys keyData)
        {
            return false;
        }

        /// <summary>Handles what happens to components when the space key has been pressed.</summary>
        /// <returns>Returns a boolean that denotes whether the key event has been handled.</returns>
        public bool ProcessSpaceKey(System.Windows.Forms.Keys keyData)
        {
            return false;
        }

        /// <summary>Handles what happens to components when the delete key has been pressed.</summary>
        /// <returns>Returns a boolean that denotes whether the key event has been handled.</returns>
        public bool ProcessDeleteKey(System.Windows.Forms.Keys keyData)
        {
            // Delete goes only to the row deleter; the editor never sees it through this path.
            return m_userRowDeleter.ProcessDeleteKey(keyData);
        }

        /// <summary>Handles what happens to components when the Tab key has been pressed.</summary>
        /// <returns>Returns a boolean that denotes whether the key event has been handled.</returns>
        public bool ProcessTabKey(System.Windows.Forms.Keys keyData)
        {
            return m_navigator.ProcessTabKey(keyData);
        }

        /// <summary>Handles what happens to components when the Shift + Tab key has been pressed.</summary>
        /// <returns>Returns a boolean that denotes whether the key event has been handled.</returns>
        public bool ProcessShiftTabKey(System.Windows.Forms.Keys keyData)
        {
            return m_navigator.ProcessShiftTabKey(keyData);
        }

        /// <summary>Handles what happens to components when the Down key has been pressed.</summary>
        /// <returns>Returns a boolean that denotes whether the key event has been handled.</returns>
        public bool ProcessDownKey(System.Windows.Forms.Keys keyData)
        {
            return m_navigator.ProcessDownKey(keyData);
        }

        /// <summary>Handles what happens to components when the End key has been pressed.</summary>
        /// <returns>Returns a boolean that denotes whether the key event has been handled.</returns>
        public bool ProcessEndKey(System.Windows.Forms.Keys keyData)
        {
            return m_navigator.ProcessEndKey(keyData);
        }

        /// <summary>Handles what happens to components when the Home key has been pressed.</summary>
        /// <returns>Returns a boolean that denotes whether the key event has been handled.</returns>
        public bool ProcessHomeKey(System.Windows.Forms.Keys keyData)
        {
            return m_navigator.ProcessHomeKey(keyData);
        }

        /// <summary>Handles what happens to components when the Left key has been pressed.</summary>
        /// <returns>Returns a boolean that denotes whether the key event has been handled.</returns>
        public bool ProcessLeftKey(System.Windows.Forms.Keys keyData)
        {
            return m_navigator.ProcessLeftKey(keyData);
        }

        /// <summary>Handles what happens to components when the Ctrl + Left key has been pressed.</summary>
        /// <returns>Returns a boolean that denotes whether the key event has been handled.</returns>
        public bool ProcessControlLeftKey(System.Windows.Forms.Keys keyData)
        {
            return m_navigator.ProcessControlLeftKey(keyData);
        }

        /// <summary>Handles what happens to components when the Page Down key has been pressed.</summary>
        /// <returns>Returns a boolean that denotes whether the key event has been handled.</returns>
        public bool ProcessPageDownKey(System.Windows.Forms.Keys keyData)
        {
            return m_navigator.ProcessPageDownKey(keyData);
        }

        /// <summary>Handles what happens to components when the Page Up key has been pressed.</summary>
        /// <returns>Returns a boolean that denotes whether the key event has been handled.</returns>
        public bool ProcessPageUpKey(System.Windows.Forms.Keys keyData)
        {
            return m_navigator.ProcessPageUpKey(keyData);
        }

        /// <summary>Handles what happens to components when the Right key has been pressed.</summary>
        /// <returns>Returns a boolean that denotes whether the key event has been handled.</returns>
        public bool ProcessRightKey(System.Windows.Forms.Keys keyData)
        {
            return m_navigator.ProcessRightKey(keyData);
        }

        /// <summary>Handles what happens to components when the Ctrl + Right key has been pressed.</summary>
        /// <returns>Returns a boolean that denotes whether the key event has been handled.</returns>
        public bool ProcessControlRightKey(System.Windows.Forms.Keys keyData)
        {
            return m_navigator.ProcessControlRightKey(keyData);
        }

        /// <summary>Handles what happens to components when the Up key has been pressed.</summary>
        /// <returns>Returns a boolean that denotes whether the key event has been handled.</returns>
        public bool ProcessUpKey(System.Windows.Forms.Keys keyData)
        {
            return m_navigator.ProcessUpKey(keyData);
        }

        public void OnRowPreRemoved(CyTableViewRowCollectionEventArgs e)
        {
            // Navigator and editor are both told before removal, while the row still exists, so
            // the current cell and any edit on it can be moved or ended first.
            m_navigator.OnRowPreRemoved(e);
            m_editor.OnRowPreRemoved(e);
        }

        public void OnRowRemoved(CyTableViewRowCollectionEventArgs e)
        {
            // After removal only the navigator needs updating.
            m_navigator.OnRowRemoved(e);
        }

        /// <summary>Handles what happens to components when a mouse button has been clicked on the table.</summary>
        public void OnMouseClick(CyTableViewMouseEventArgs e, System.Windows.Forms.Keys modifierKeys)
        {
            // The order matters: the navigator moves the current cell first, then selection,
            // editing, sorting and the context menu act on that updated position.
            m_navigator.OnMouseClick(e, modifierKeys);  //  for reseting node position to current
            m_selector.OnMouseClick(e, modifierKeys);   //  for selecting
            m_editor.OnMouseClick(e, modifierKeys);     //  for edit stuff
            m_columnSorter.OnMouseClick(e, modifierKeys);   //  for column sorting
            m_contextMenuDisplayer.OnMouseClick(e, modifierKeys);   //  for displaying a right-click menu
        }

        /// <summary>Handles what happens to components when the focus leaves the table.</summary>
        public void OnLeave(EventArgs e)
        {
            m_selector.OnLeave(e);
        }

        /// <summary>Handles what happens to components when the table loses focus.</summary>
        public void OnLostFocus(EventArgs e)
        {
            m_selector.OnLostFocus(e);
        }

        /// <summary>Handles what happens to components when the table receives focus.</summary>
        internal void OnGotFocus(EventArgs e)
        {
            m_selector.OnGotFocus(e);
        }


        /// <summary>Handles what happens to components when new columns are added</summary>
        public void OnColumnsAdded(CyTableViewColumn column)
        {
            m_resizer.OnColumnsAdded(column);
        }

        /// <summary>Handles what happens to components when the table is about to go through painting process</summary>
        public bool PerformBoundsDirtyCleanUp()
        {
            // The return value is whatever the resizer reports from its clean-up.
            return m_resizer.PerformBoundsDirtyCleanUp();
        }

        /// <summary>Handles what happens to components when any cell's value has been modified</summary>
        public void OnCellValueChange(CyTableViewCell cell)
        {
            
            m_resizer.OnCellValueChange(cell);
        }

        /// <summary>Handles what happens to components when a row has been added</summary>
        public void OnRowsAdded(CyTableViewRowCollection collection, CyTableViewRow row)
        {
            m_resizer.OnRowsAdded(collection, row);
        }

        public void OnColumnWidthChanged(EventArgs e)
        {
            m_resizer.OnColumnWidthChanged(e);
        }

        /// <summary>Handles what happens to components when the table's size gets changed</summary>
        public void OnResize(EventArgs e)
        {
            m_resizer.OnResize(e);
        }

        /// <summary>Handles what happens to components when the mouse pointer passes over the child control in the table</summary>
        public bool UpdateCursor(CyTableViewBase.CyHitTestInfo info)
        {
            return m_resizer.UpdateCursor(info);
        }

        /// <summary>Handles what happens to components when the mouse gets double clicked on the table</summary>
        public void OnMouseDoubleClickedTable(CyTableViewMouseEventArgs e)
        {
            // The resizer goes first, so a double click on a resize edge is seen by it before the
            // editor can start an edit.
            m_resizer.OnMouseDoubleClickedTable(e);
            m_editor.OnMouseDoubleClickedTable(e);
        }

        public void OnMouseDown(CyTableViewBase.CyHitTestInfo info, System.Windows.Forms.MouseEventArgs e)
        {
            m_resizer.OnMouseDown(info, e);
        }

        /// <summary>Handles what happens to components when the mouse gets moved on the table</summary>
        public void OnMouseMove(CyTableViewBase.CyHitTestInfo info,System.Windows.Forms.MouseEventArgs e)
        {
            m_resizer.OnMouseMove(info, e);
        }

        /// <summary>Handles what happens to components when the mouse button gets released</summary>
        public void OnMouseUp(CyTableViewBase.CyHitTestInfo info, System.Windows.Forms.MouseEventArgs e)
        {
            m_resizer.OnMouseUp(info, e);
        }

        /// <summary>Handles what happens to components when the child control gets painted</summary>
        public void OnChildPainted(System.Windows.Forms.PaintEventArgs e)
        {
            m_resizer.OnChildPainted(e);
        }

        /// <summary>Notifies the editor that current cell has been changes.</summary>
        public void NotifyCurrentCellDirty(bool dirty)
        {
            m_editor.NotifyCurrentCellDirty(dirty);
        }

        public bool BeginEdit(bool selectAll)
        {
            return m_editor.BeginEdit(selectAll);
        }

        public bool CancelEdit()
        {
            return m_editor.CancelEdit();
        }

        public bool CommitEdit()
        {
            return m_editor.CommitEdit();
        }

        public bool EndEdit()
        {
            return m_editor.EndEdit();
        }
        #endregion

        /// <summary>
        /// Scrolling is not forwarded to any helper.
        /// </summary>
        public void OnScroll()
        {
            
        }

        public void OnValidating(System.ComponentModel.CancelEventArgs e)
        {
            m_editor.OnValidating(e);
        }

        internal void OnSorted()
        {
            m_resizer.OnSorted();
        }

        public void OnRowExpandedChanged(CyTableViewRow row)
        {
            m_resizer.OnRowExpandedChanged(row);
        }

        public void OnStyleChanged(CyTableViewStyleChangedEventArgs e)
        {
            m_resizer.OnStyleChanged(e);
        }

        public void OnVisibleChanged()
        {
            m_resizer.OnVisibleChanged();
        }  
    }

    /// <summary>
    /// Cancelable event arguments that carry the column concerned; the column is set only through
    /// the constructor.
    /// </summary>
    public class CyTableViewCancelableColumnEventArgs : System.ComponentModel.CancelEventArgs
    {
        #region Members
        private CyTableViewColumn m_column;

        public CyTableViewColumn Column
        {
            get { return m_column; }
            private set { m_column = value; }
        }
        #endregion

        #region Constructors
        public CyTableViewCancelableColumnEventArgs(CyTableViewColumn column)
        {
            Column = column;
        }
        #endregion
    }
}
