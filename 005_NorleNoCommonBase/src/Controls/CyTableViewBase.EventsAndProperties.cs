/*
 * Exposes the table's public events and properties, most of which simply store or read private
 * fields. Every event keeps its handlers in its own private delegate field. Scrolling properties
 * go through m_worldControl, an inner control: the AutoScrollMinSize setter records the content
 * size, resizes this control under AutoSize, and passes the size to the inner control only while
 * scrollbars are on. BackColor, ForeColor and Font push each new value to the base control, the
 * three drawers and the inner control so they all match. Header and error-display settings call
 * UpdateAllBounds after storing the new value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    public abstract partial class CyTableViewBase : Control
    {
        #region Events
        /// <summary>
        /// Handlers are added to and removed from a private delegate field instead of a
        /// compiler-generated one. Every event in this region uses the same add/remove pattern with
        /// its own field.
        /// </summary>
        public event EventHandler<CyTableViewCellEventArgs> CellMouseEnter
        {
            add { m_cellMouseEnter += value; }
            remove { m_cellMouseEnter -= value; }
        }

        public event EventHandler<CyTableViewCellEventArgs> CellToolTipTextChanged
        {
            add { m_cellToolTipTextChanged += value; }
            remove { m_cellToolTipTextChanged -= value; }
        }

        public event EventHandler AlternatingRowsDefaultCellStyleChanged
        {
            add { m_alternatingRowsDefaultCellStyleChanged += value; }
            remove { m_alternatingRowsDefaultCellStyleChanged -= value; }
        }

        public event EventHandler AllowUserToDeleteRowsChanged
        {
            add { m_allowUserToDeleteRowsChanged += value; }
            remove { m_allowUserToDeleteRowsChanged -= value; }
        }

        public event EventHandler AllowUserToAddRowsChanged
        {
            add { m_allowUserToAddRowsChanged += value; }
            remove { m_allowUserToAddRowsChanged -= value; }
        }

        public event EventHandler<CyTableViewColumnEventArgs> ColumnWidthChanged
        {
            add { m_columnWidthChanged += value; }
            remove { m_columnWidthChanged -= value; }
        }

        public event EventHandler<CyTableViewMouseEventArgs> MouseDoubleClickedTable
        {
            add { m_mouseDoubleClickedTable += value; }
            remove { m_mouseDoubleClickedTable -= value; }
        }

        public event EventHandler<CyTableViewMouseEventArgs> MouseClickedTable
        {
            add { m_mouseClickedTable += value; }
            remove { m_mouseClickedTable -= value; }
        }

        /// <summary>
        /// Pairs with RowExpandedChanged: this "Changing" event takes the cancelable row argument
        /// type, while the "Changed" event takes plain row arguments. RowCheckedChanging and
        /// RowCheckedChanged follow the same pairing.
        /// </summary>
        public event EventHandler<CyTableViewCancelableRowEventArgs> RowExpandedChanging
        {
            add { m_rowExpandedChanging += value; }
            remove { m_rowExpandedChanging -= value; }
        }

        public event EventHandler<CyTableViewRowEventArgs> RowExpandedChanged
        {
            add { m_rowExpandedChanged += value; }
            remove { m_rowExpandedChanged -= value; }
        }

        public event EventHandler AllExpandingCollapsing
        {
            add { m_allExpandingCollapsing += value; }
            remove { m_allExpandingCollapsing -= value; }
        }

        public event EventHandler AllExpandedCollapsed
        {
            add { m_allExpandedCollapsed += value; }
            remove { m_allExpandedCollapsed -= value; }
        }

        public event EventHandler<CyTableViewMouseEventArgs> MouseUpTable
        {
            add { m_mouseUpTable += value; }
            remove { m_mouseUpTable -= value; }
        }

        public event EventHandler<CyTableViewMouseEventArgs> MouseDownTable
        {
            add { m_mouseDownTable += value; }
            remove { m_mouseDownTable -= value; }
        }

        public event EventHandler<CyTableViewCancelableRowEventArgs> RowCheckedChanging
        {
            add { m_rowCheckedChanging += value; }
            remove { m_rowCheckedChanging -= value; }
        }

        public event EventHandler<CyTableViewRowEventArgs> RowCheckedChanged
        {
            add { m_rowCheckedChanged += value; }
            remove { m_rowCheckedChanged -= value; }
        }

        public event EventHandler<CyTableViewCellValidatingEventArgs> CellValidating
        {
            add { m_cellValidating += value; }
            remove { m_cellValidating -= value; }
        }

        public event EventHandler<CyTableViewEventArgs> CellValidated
        {
            add { m_cellValidated += value; }
            remove { m_cellValidated -= value; }
        }

        public event EventHandler<CyTableViewCancelableCellEventArgs> CellBeginEdit
        {
            add { m_cellBeginEdit += value; }
            remove { m_cellBeginEdit -= value; }
        }

        public event EventHandler<CyTableViewCellEventArgs> CellEndEdit
        {
            add { m_cellEndEdit += value; }
            remove { m_cellEndEdit -= value; }
        }

        public event EventHandler<CyTableViewStyleChangedEventArgs> ElementStyleChanged
        {
            add { m_elementStyleChanged += value; }
            remove { m_elementStyleChanged -= value; }
        }
        #endregion

        /// <summary>
        /// Plain flag properties: setting one only stores the value and triggers no bounds update
        /// or redraw from here.
        /// </summary>
        public bool OnlyShowContentAsSelected { get { return m_onlyShowContentAsSelected; } set { m_onlyShowContentAsSelected = value; } }
        public bool AllowSelectionOfHiddenRows { get { return m_allowSelectionOfHiddenRows; } set { m_allowSelectionOfHiddenRows = value; } }
        public bool ChangeSelectionOnRightClick { get { return m_changeSelectionOnRightClick; } set { m_changeSelectionOnRightClick = value; } }
        public bool CancelEditOnFailedValidation { get { return m_cancelEditOnFailedValidation; } set { m_cancelEditOnFailedValidation = value; } }
        public bool DrawFocusRect { get { return m_drawFocusRect; } set { m_drawFocusRect = value; } }
        /// <summary>
        /// TabCellControl is typed as TabCellContr and backed by m_tabCellController. The getter
        /// returns whatever was last assigned, including null.
        /// </summary>
        public TabCellContr TabCellControl { get { return m_tabCellController; } set { m_tabCellController = value; } }
        public bool DeeplyNestedControlsWorkaroundNeeded { get { return m_deeplyNestedControlsWorkaroundNeeded; } set { m_deeplyNestedControlsWorkaroundNeeded = value; } }

        /// <summary>
        /// The setter always stores the value in m_contentSize, even when scrollbars are off. Under
        /// AutoSize it assigns Size only when the preferred size differs. For example, a preferred
        /// size of 300x200 against a current size of 300x180 sets Size to 300x200, while an equal
        /// size leaves Size alone and avoids an extra resize and layout pass.
        /// </summary>
        private Size AutoScrollMinSize
        {
            get
            {
                return m_worldControl.AutoScrollMinSize;
            }
            set
            {
                m_contentSize = value;
                if (AutoSize)
                {
                    Size preferred = GetPreferredSize(Size);

                    if (preferred.Width != Size.Width || preferred.Height != Size.Height)
                    {
                        Size = preferred;
                    }
                }

                // The scroll range is passed to the inner control only while its AutoScroll is on.
                // With scrollbars hidden, the inner control's own AutoScrollMinSize is not
                // updated.
                if (ShowScrollbars)
                {
                    m_worldControl.AutoScrollMinSize = value;
                }
            }
        }


        /// <summary>
        /// The getter reads the inner control's AutoScrollPosition, but the setter writes a
        /// separate property, AutoScrollPositionInWorld. While ShowScrollbars is false the setter
        /// does nothing.
        /// </summary>
        private Point AutoScrollPosition
        {
            get
            {
                return m_worldControl.AutoScrollPosition;
            }

            set
            {
                if (ShowScrollbars)
                {
                    m_worldControl.AutoScrollPositionInWorld = value;
                }
            }
        }

        /// <summary>
        /// Reports the inner control's vertical scrollbar, not a scrollbar of this control.
        /// </summary>
        public bool VerticalScrollVisible
        {
            get
            {
                return m_worldControl.VerticalScroll.Visible;
            }
        }

        public bool HorizontalScrollVisible
        {
            get
            {
                return m_worldControl.HorizontalScroll.Visible;
            }
        }

        /// <summary>
        /// Measured on the inner scrolling control, so the value can differ from this control's own
        /// ClientSize.
        /// </summary>
        public Size ScrollControlClientSize
        {
            get
            {
                return m_worldControl.ClientSize;

            }
        }

        public Rectangle ScrollControlClientRectangle
        {
            get
            {
                return m_worldControl.ClientRectangle;
            }
        }

        /// <summary>
        /// ShowScrollbars is the inner control's AutoScroll. It also decides whether the
        /// AutoScrollMinSize and AutoScrollPosition setters reach the inner control.
        /// </summary>
        public bool ShowScrollbars
        {
            get
            {
                return m_worldControl.AutoScroll;
            }
            set
            {
                m_worldControl.AutoScroll = value;
            }
        }

        /// <summary>
        /// Returns the private AutoScrollMinSize getter, which is the inner control's value rather
        /// than m_contentSize.
        /// </summary>
        public Size SizeUsed
        {
            get
            {
                return AutoScrollMinSize;
            }
        }

        /// <summary>
        /// The legacy ContextMenu always reads as null and assignments are discarded. The
        /// attributes hide the property from the designer's property grid and from editor
        /// completion.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public override ContextMenu ContextMenu
        {
            get
            {
                return null;
            }

            set
            {
                //intentionally left blank.
            }

        }

        /// <summary>
        /// The strip is kept in a private field rather than passed to the base control, so
        /// base.ContextMenuStrip stays unchanged.
        /// </summary>
        public override ContextMenuStrip ContextMenuStrip { get { return m_contextMenuStrip; } set { m_contextMenuStrip = value; } }

        /// <summary>
        /// base.BackColor is set first, then the same color goes to the client drawer, both
        /// frozen-area drawers and the inner control so every painted area matches.
        /// </summary>
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }

            set
            {
                base.BackColor = value;
                m_clientDrawer.BackColor = value;
                m_hFrozenDrawer.BackColor = value;
                m_vFrozenDrawer.BackColor = value;
                m_worldControl.BackColor = value;
            }
        }

        /// <summary>
        /// Same fan-out as BackColor: the base control, the three drawers and the inner control all
        /// receive the new color.
        /// </summary>
        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }

            set
            {
                base.ForeColor = value;
                m_clientDrawer.ForeColor = value;
                m_hFrozenDrawer.ForeColor = value;
                m_vFrozenDrawer.ForeColor = value;
                m_worldControl.ForeColor = value;
            }
        }

        /// <summary>
        /// The font goes to the base control and then to each drawer and the inner control.
        /// </summary>
        public override Font Font
        {
            get
            {
                return base.Font;
            }

            set
            {
                base.Font = value;
                m_clientDrawer.Font = value;
                m_hFrozenDrawer.Font = value;
                m_vFrozenDrawer.Font = value;
                m_worldControl.Font = value;
            }
        }

        /// <summary>
        /// Only a getter: callers change the collection's contents but cannot replace the
        /// collection itself.
        /// </summary>
        public CyTableViewColumnCollection Columns
        {
            get
            {
                return m_columns;
            }
        }

        /// <summary>
        /// Setting this only stores the flag.
        /// </summary>
        public bool AllowUserToDeleteRows { get { return m_allowUserToDeleteRows; } set { m_allowUserToDeleteRows = value; } }

        public CyTableViewSizeMode RowSizeMode
        {
            get
            {
                return m_rowSizeMode;
            }

            set
            {
                m_rowSizeMode = value;
            }
        }

        public CyTableViewBase.CyImageList Images
        {
            get
            {
                return m_images;
            }

            set
            {
                m_images = value;
            }
        }

        /// <summary>
        /// Only a getter, as with Columns: the row collection instance itself cannot be swapped.
        /// </summary>
        public CyTableViewRowCollection Rows
        {
            get
            {
                return m_rows;
            }
        }
        
        /// <summary>
        /// Asks GetAllCells for cells with the Displayed and None states and returns the first one
        /// it yields; returning inside the foreach stops the enumeration at that first cell. If
        /// nothing is yielded, the result is null.
        /// </summary>
        public CyTableViewCell FirstDisplayedCell
        {
            get
            {
                foreach (CyTableViewCell cell in GetAllCells(CyTableViewState.Displayed, CyTableViewState.None))
                {
                    return cell;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the table cell at the specified column and row indexes.
        /// </summary>
        /// <param name="columnIndex">The zero-based index of the column containing the cell to get.</param>
        /// <param name="rowIndex">The zero-based index of the row containing the cell to get.</param>
        public CyTableViewCell this[int columnIndex, int rowIndex]         {             get             {                 return Rows[rowIndex].Cells[columnIndex];             }         }
  
        /// <summary>
        /// UpdateAllBounds runs on every assignment, even when the value is unchanged, because
        /// header visibility changes layout.
        /// </summary>
        public bool ColumnHeadersVisible
        {
            get
            {
                return m_columnHeadersVisible;
            }

            set
            {
                m_columnHeadersVisible = value;
                UpdateAllBounds();
            }
        }
        /// <summary>
        /// Replacing the default header style stores the reference only; no bounds update is
        /// triggered here.
        /// </summary>
        public CyTableViewStyle DefaultColumnHeadersStyle
        {
            get
            {
                return m_defaultColumnHeadersStyle;
            }

            set
            {
                m_defaultColumnHeadersStyle = value;
            }
        }

        /// <summary>
        /// Stores the new height and then recomputes all bounds. The value is not range-checked
        /// here, so zero or negative values are passed on as given.
        /// </summary>
        public Int32 ColumnHeadersHeight
        {
            get
            {
                return m_columnHeadersHeight;
            }

            set
            {
                m_columnHeadersHeight = value;
                UpdateAllBounds();
            }
        }

        /// <summary>
        /// Like ColumnHeadersVisible, this always triggers a full bounds update after storing the
        /// flag.
        /// </summary>
        public bool RowHeadersVisible
        {
            get
            {
                return m_rowHeadersVisible;
            }

            set
            {
                m_rowHeadersVisible = value;
                UpdateAllBounds();
            }
        }


        /// <summary>
        /// Like the column header style, this only stores the reference.
        /// </summary>
        public CyTableViewStyle DefaultRowHeadersStyle
        {
            get
            {
                return m_defaultRowHeadersStyle;
            }

            set
            {
                m_defaultRowHeadersStyle = value;
            }
        }

        /// <summary>
        /// Stores the width without validation and then recomputes all bounds.
        /// </summary>
        public Int32 RowHeadersWidth
        {
            get
            {
                return m_rowHeadersWidth;
            }

            set
            {
                m_rowHeadersWidth = value;
                UpdateAllBounds();
            }
        }

        /// <summary>
        /// A non-null cell is told that this table owns it. Assigning null clears the cell, and a
        /// previously assigned cell keeps its old OwningTable value.
        /// </summary>
        public CyTableViewTopLeftHeaderCell TopLeftHeaderCell
        {
            get
            {
                return m_topLeftHeaderCell;
            }

            set
            {
                m_topLeftHeaderCell = value;
                if (m_topLeftHeaderCell != null)
                {
                    m_topLeftHeaderCell.OwningTable = this;
                }
            }
        }

        /// <summary>
        /// Internal flag that other members of the class can read and set to mark the computed
        /// bounds as out of date.
        /// </summary>
        internal bool BoundsDirty
        {
            get
            {
                return m_boundsDirty;
            }

            set
            {
                m_boundsDirty = value;
            }
        }

        /// <summary>
        /// Read-only from outside. It reports m_boundsUpdatesSuspened and offers no way to change
        /// it here.
        /// </summary>
        public bool BoundsUpdatesSuspended
        {
            get
            {
                return m_boundsUpdatesSuspened;
            }
        }

        /// <summary>
        /// Derived classes can read whether a full bounds update is running, but only this class
        /// can set the flag.
        /// </summary>
        protected bool UpdatingAllBoundsInProgress { get { return m_updatingAllBoundsInProgress; } private set { m_updatingAllBoundsInProgress = value; } }

        /// <summary>
        /// Private and read-only: it exposes m_rowsUseHierarchy and offers no setter.
        /// </summary>
        private bool RowsUseHierarchy
        {
            get
            {
                return m_rowsUseHierarchy;
            }
        }

        /// <summary>
        /// Turning error display on or off is handled like a layout change, so every assignment
        /// recomputes all bounds.
        /// </summary>
        public bool ShowCellErrors
        {
            get
            {
                return m_showCellErrors;
            }

            set
            {
                m_showCellErrors = value;
                UpdateAllBounds();
            }
        }
    }// end public abstract class CyTableViewBase : Control
}
