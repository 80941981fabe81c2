/*
 * Defines how a table view tracks selection. The base class repaints the selection on each focus
 * change and leaves row queries, click handling and current-cell reactions to subclasses. The
 * generic selector holds one selected element: assigning it raises a cancelable SelectionChanging,
 * moves the Selected flag from the old element to the new one and repaints both, then raises
 * SelectionChanged. When the current cell changes, the hit-test result is turned into a new
 * selection through GetHitItem.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
namespace NorleNo.Common.Base.Controls
{
    public abstract class CyTableViewSelector
    {
        private CyTableViewBase m_tableView;
        protected internal abstract int SelectedNonPlaceholderRowCount { get; }

        /// <summary>
        /// Must be set before SelectedItem changes or InvalidateSelection runs, since both call
        /// into it.
        /// </summary>
        internal CyTableViewBase TableView
        {
            get { return m_tableView; }
            set { m_tableView = value; }
        }

        protected internal abstract void OnCurrentCellChanged(CyTableViewBase.CyHitTestInfo hitTestInfo);

        /// <summary>
        /// Each focus transition repaints the selection, so it can be drawn with or without focus.
        /// </summary>
        protected internal void OnEnter(EventArgs e)
        {
            InvalidateSelection();
        }

        protected internal void OnLeave(EventArgs e)
        {
            InvalidateSelection();
        }

        protected internal void OnLostFocus(EventArgs e)
        {
            InvalidateSelection();
        }

        protected internal void OnGotFocus(EventArgs e)
        {
            InvalidateSelection();
        }

        protected internal abstract void InvalidateSelection();

        protected internal abstract IEnumerable<CyTableViewRow> GetSelectedRows();

        protected internal virtual void OnMouseClick(CyTableViewMouseEventArgs e, Keys modifierKeys)
        {
        }
    }

    public abstract class CyTableViewElementSelector<T> : CyTableViewSelector where T : CyTableViewElement
    {
        public event EventHandler<CyTableViewSelectionEventArgs<T>> SelectionChanged;

        public event EventHandler<CyTableViewSelectionCancelEventArgs<T>> SelectionChanging;

        private T m_selectedItem = default(T);
        /// <summary>
        /// SelectionChanging fires before selectability is checked, so a non-selectable value is
        /// dropped after listeners have already seen it. Null clears the selection. Assigning the
        /// current item again deselects and reselects it and still raises SelectionChanged with the
        /// same old and new item.
        /// </summary>
        public T SelectedItem
        {
            get { return m_selectedItem; }
            set
            {
                CyTableViewSelectionCancelEventArgs<T> e = new CyTableViewSelectionCancelEventArgs<T>(value);
                OnSelectionChanging(e);
                if (e.Cancel)
                {
                    return;
                }

                T oldSelectedItem = SelectedItem;
                if (value == null || value.Selectable)
                {
                    if (m_selectedItem != null)
                    {
                        m_selectedItem.Selected = false;
                        TableView.Invalidate(m_selectedItem);
                    }
                    m_selectedItem = value;
                    if (m_selectedItem != null)
                    {
                        m_selectedItem.Selected = true;
                        TableView.Invalidate(m_selectedItem);
                    }
                    OnSelectionChanged(new CyTableViewSelectionEventArgs<T>(oldSelectedItem, SelectedItem));
                }
            }
        }


        protected virtual void OnSelectionChanged(CyTableViewSelectionEventArgs<T> e)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            EventHandler<CyTableViewSelectionEventArgs<T>> selectionChanged = SelectionChanged;
            if (selectionChanged != null)
            {
                selectionChanged(this, e);
            }
        }

        protected virtual void OnSelectionChanging(CyTableViewSelectionCancelEventArgs<T> e)
        {
            EventHandler<CyTableViewSelectionCancelEventArgs<T>> selectionChanging = SelectionChanging;
            if (selectionChanging != null)
            {
                selectionChanging(this, e);
            }
        }

        protected abstract T GetHitItem(CyTableViewBase.CyHitTestInfo info);

        protected internal override void OnCurrentCellChanged(CyTableViewBase.CyHitTestInfo hitTestInfo)
        {
            UpdateSelection(hitTestInfo);
        }

        /// <summary>
        /// A hit on nothing clears the selection. Cell, cell-content, error-icon and row-image hits
        /// select what GetHitItem returns if it is selectable, so GetHitItem must not return null
        /// for those. All header, border, check-box and plus/minus hits leave the selection
        /// unchanged.
        /// </summary>
        protected virtual void UpdateSelection(CyTableViewBase.CyHitTestInfo info)
        {
            switch (info.Type)
            {
                case CyTableViewBase.CyHitTestType.None:
                    SelectedItem = default(T);
                    break;
                case CyTableViewBase.CyHitTestType.Cell:
                case CyTableViewBase.CyHitTestType.CellErrorIcon:
                case CyTableViewBase.CyHitTestType.CellContents:
                case CyTableViewBase.CyHitTestType.RowImage:
                    T newItem = GetHitItem(info);
                    if (newItem.Selectable)
                    {
                        SelectedItem = newItem;
                    }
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
                default:
                    break;
            }
        }

        /// <summary>
        /// Repaints only the selected element, and does nothing when there is none.
        /// </summary>
        protected internal override void InvalidateSelection()
        {
            if (SelectedItem != null)
            {
                TableView.Invalidate(SelectedItem);
            }
        }
    }
}
