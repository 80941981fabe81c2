using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Forms;
using NorleNo.Common;

namespace NorleNo.Common.Base.Controls
{
    [DebuggerDisplay("{ToString()}")]
    public abstract partial class CyTableViewBase : Control
    {
        #region Private Fields

        private const int BorderHitHalo = 2;
        private const int UNSET = 0;

        private CyTableViewDrawer m_clientDrawer;
        private CyTableViewDrawer m_hFrozenDrawer;
        private CyTableViewDrawer m_vFrozenDrawer;
        private CyTableViewWorld m_worldControl;
        private Size m_contentSize;
        /// <summary>
        /// Keys are rows, so lookups go through CyTableViewRow's equality and hashing. Each row
        /// maps to at most one cached int.
        /// </summary>
        private Dictionary<CyTableViewRow, int> m_rowDisplayIndexCache;
        private Size m_plusMinusSize;
        private bool m_showRootShadow;
        private int m_spacing;
        private CyToolTip m_tooltip;
        private CyTableViewColumnCollection m_columns;
        private CyTableViewRowCollection m_rows;
        private CyImageList m_images;
        private CyTableViewStyle m_defaultCellStyle;
        private CyTableViewStyle m_alternatingRowCellStyle;
        private bool m_rowsUseHierarchy;
        private bool m_boundsUpdatesSuspened;
        private bool m_boundsDirty;
        private CyTableViewStyle m_defaultColumnHeadersStyle;
        private CyTableViewStyle m_defaultRowHeadersStyle;
        private CyTableViewTopLeftHeaderCell m_topLeftHeaderCell;
        private CyHitTestInfo m_currentInfo;
        private CyTableViewSizeMode m_rowSizeMode;
        /// <summary>
        /// Qualified in full because System.Threading is also imported and declares its own Timer,
        /// so the bare name would be ambiguous and fail to compile.
        /// </summary>
        private System.Windows.Forms.Timer m_hoverTimer;
        private CyRectangleF m_hoverRect;
        private Size m_checkBoxSize;
        private CyHitTestInfo m_mouseDownInfo;
        private CyPlaceholderRowCreatorDelegate m_placeholderRowCreator;
        private bool m_cursorWasSet;
        private bool m_markAllInheritedStylesDirtyNeedsUpdating;
        private bool m_editingPlaceholder;
        private bool m_placeholderValueChanged;
        private bool m_layoutFlag;
        private bool m_paintFlag;
        private bool m_scrollFlag;
        private bool m_selectionFlag;
        private bool m_focusFlag;
        private TabCellContr m_tabCellController;
        private bool m_contextMenuFlag;
        private ContextMenuStrip m_contextMenuStrip;
        private bool m_dragFlag;
        private bool m_editFlag;
        /// <summary>
        /// A Comparison must return a negative, zero or positive result consistently for any pair
        /// of cells. An inconsistent one can make a sort throw or produce an unstable order.
        /// </summary>
        private Comparison<CyTableViewCell> m_sortComparison;
        private CyTableViewColumn m_sortColumn;
        private CyTableViewSortDirection m_sortDirection;
        private bool m_sortFlag;
        private MakeUniqueRowIdDelegate m_makeUniqueRowId;

        #endregion

        #region Events

        /// <summary>
        /// Field-like events are null while no handler is attached, so every place that raises them
        /// must check for null first.
        /// </summary>
        public event EventHandler WorldAutoScrollPositionChanged;
        
        public event EventHandler<CyTableViewMouseEventArgs> ContextMenuRequested;
        
        /// <summary>
        /// The state-changing and state-changed notifications are two separate events. A listener
        /// that needs both moments must subscribe to each.
        /// </summary>
        public event EventHandler SuspendBoundsUpdatesStateChanged;

        public event EventHandler SuspendBoundsUpdatesStateChanging;

        public event EventHandler<CyTableViewItemDragEventArgs> ItemDrag;
        
        public event EventHandler<CyTableViewContextMenuStripEventArgs> DisplayContextMenuStrip;
        
        /// <summary>
        /// The arguments are cancelable, so handlers can veto the deletion. UserDeletedRow is
        /// declared separately for the outcome.
        /// </summary>
        public event EventHandler<CyTableViewCancelableRowsEventArgs> UserDeletingRows;
        
        public event EventHandler<CyTableViewRowEventArgs> UserDeletedRow;
        
        public event EventHandler<CyTableViewRowEventArgs> UserAddedRow;
        
        /// <summary>
        /// RowPreRemoved and RowRemoved share one argument type, so a single handler method can
        /// serve both.
        /// </summary>
        public event EventHandler<CyTableViewRowCollectionEventArgs> RowPreRemoved;

        public event EventHandler<CyTableViewRowCollectionEventArgs> RowRemoved;

        public event EventHandler<CyTableViewRowCollectionEventArgs> RowAdded;

        public event EventHandler<CyTableViewEditingControlShowingEventArgs> EditingControlShowing;

        public event EventHandler CurrentCellDirtyStateChanged;

        /// <summary>
        /// The cancelable arguments let a handler block the change of current cell.
        /// RaiseCurrentCellChangingEvent takes the same argument type, so callers can read the
        /// handler's decision from it.
        /// </summary>
        public event EventHandler<CyTableViewCancelableEventArgs> CurrentCellChanging;

        /// <summary>
        /// Unlike the changing event, this one carries cell arguments rather than cancelable ones,
        /// so handlers cannot stop the change from here.
        /// </summary>
        public event EventHandler<CyTableViewCellEventArgs> CurrentCellChanged;

        public event EventHandler<CyTableViewColumnEventArgs> ColumnAdded;

        public event EventHandler<CyTableViewCellEventArgs> CellValueChanged;
        
        public event EventHandler<CyTableViewCellEventArgs> CellMouseMove;

        public event EventHandler<CyTableViewCellEventArgs> CellMouseLeave;

        public event EventHandler<CyTableViewCellEventArgs> CellErrorTextChanged;

        #endregion

        #region Abstract Properties

        /// <summary>
        /// Gets or sets whether the selected items indicates that it does not have focus.
        /// </summary>
        public abstract bool HideSelection
        {
            // Every concrete grid must supply both accessors; the base class holds no backing
            // field for this value.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the current cell.
        /// </summary>
        public abstract CyTableViewCell CurrentCell
        {
            // The setter is abstract too, so how a new current cell is validated is left to each
            // concrete grid.
            get;
            set;
        }

        /// <summary>
        /// Gets a value indicating whether the current cell has entered edit mode.
        /// </summary>
        public abstract bool IsCurrentCellInEditMode
        {
            // Read-only here; derived grids decide how edit mode is entered and left.
            get;
        }

        /// <summary>
        /// Gets a value indicating whether the current cell has uncommitted changes.
        /// </summary>
        public abstract bool IsCurrentCellDirty
        {
            // Only readable; the dirty state is reported from outside through
            // NotifyCurrentCellDirty.
            get;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the tableview allows
        /// editing cell values.
        /// </summary>
        public abstract CyTableViewEditMode CellEditMode
        {
            // Settable, so a concrete grid must handle a mode change that arrives while a cell may
            // be in edit mode.
            get;
            set;
        }

        /// <summary>
        /// Gets the editing control that is actively being used to edit the CyTableViewCell being edited, if
        /// there is one.
        /// </summary>
        public abstract ICyTabelViewEditingControl EditingControl
        {
            get;
        }

        /// <summary>
        /// Gets the panel that hosts the editing control, if there is one.
        /// </summary>
        public abstract Panel EditingPanel
        {
            // Typed as a Windows Forms Panel, so a derived grid can return any Panel subclass as
            // the host.
            get;
        }

        #endregion

        #region Abstract Methods

        /// <summary>
        /// Raise CurrentCellChanged event.
        /// </summary>
        public abstract void RaiseCurrentCellChangedEvent(CyHitTestInfo hitTestInfo);

        /// <summary>
        /// Raise CurrentCellChanging event.
        /// </summary>
        public abstract void RaiseCurrentCellChangingEvent(CyTableViewCancelableEventArgs e);

        /// <summary>
        /// Indicates whether the current value of the current cell has been modified.
        /// </summary>
        /// <param name="dirty">true to indicate the current value of the current cell has unsaved changes.</param>
        public abstract void NotifyCurrentCellDirty(bool dirty);

        /// <summary>
        /// Puts the current cell into edit mode and redraw reflect the change.
        /// </summary>
        /// <param name="selectAll">
        /// true to select all the text in the editing control; otherwise, false.
        /// </param>
        /// <returns>true if the current cell is put into edit mode; otherwise, false.</returns>
        public abstract bool BeginEdit(bool selectAll);

        /// <summary>
        /// Cancels edit.
        /// </summary>
        /// <returns>true if the cancellation request succeeded; otherwise, false.</returns>
        public abstract bool CancelEdit();

        /// <summary>
        /// Commits any uncommitted modifications to the data source and pushes them back to the original
        /// value when success.
        /// </summary>
        /// <returns>true if the pending values are successfully committed to the backing store; otherwise, false.</returns>
        public abstract bool CommitEdit();

        /// <summary>
        /// Commits the current cell's value to the backing data cache while remaining in edit mode and
        /// redraw reflect the change.
        /// </summary>
        /// <returns>true if the value is succesfully commited; otherwise, false.</returns>
        public abstract bool EndEdit();

        #endregion
    }
}
