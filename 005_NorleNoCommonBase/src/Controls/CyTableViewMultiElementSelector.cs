/*
 * Keeps the list of selected elements of one kind and turns current-cell moves into selection
 * changes, based on the Ctrl and Shift keys held at that moment. Every change goes through
 * SetSelected. It filters the request, lets SelectionChanging cancel it, updates both the list and
 * each element's Selected flag, repaints the items, then raises SelectionChanged. The anchor is
 * where Shift runs start. Subclasses supply the visible items in order and the mapping from a hit
 * to an item.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Selects several elements: a plain move of the current cell selects its item alone, Ctrl
    /// toggles the item and Shift selects the run from the last anchor to it.
    /// </summary>
    public abstract class CyTableViewMultiElementSelector<T> : CyTableViewSelector where T : CyTableViewElement
    {
        private readonly List<T> m_selectedItems = new List<T>();
        /// <summary>
        /// Set by plain and Ctrl moves and by ReplaceSelectedItems. A Shift move leaves it in
        /// place, so repeated Shift moves extend from the same start.
        /// </summary>
        private T m_anchor;

        public event EventHandler<CyTableViewMultiSelectionEventArgs<T>> SelectionChanged;
        public event EventHandler<CyTableViewMultiSelectionCancelEventArgs<T>> SelectionChanging;

        /// <summary>
        /// The items the user can see, in display order; Shift-selection runs over these.
        /// </summary>
        protected abstract IEnumerable<T> VisibleItemsToUser { get; }

        protected abstract T GetHitItem(CyTableViewBase.CyHitTestInfo info);

        public abstract void SelectAll();

        public IEnumerable<T> SelectedItems
        {
            // A copy, so callers can keep enumerating it while the selection changes.
            get { return m_selectedItems.ToArray(); }
        }

        public int Count
        {
            get { return m_selectedItems.Count; }
        }

        /// <summary>
        /// Sets the selected state of the given items, raising SelectionChanging (which may
        /// cancel) and SelectionChanged.
        /// </summary>
        protected bool SetSelected(IEnumerable<T> items, bool selected)
        {
            List<T> changing = new List<T>();
            foreach (T item in items)
            {
                // Skips nulls, duplicates and items already in the wanted state. It also skips
                // items whose Selectable is false in either direction, so an item made
                // unselectable while selected is not removed here.
                if (item != null && item.Selectable && m_selectedItems.Contains(item) != selected && !changing.Contains(item))
                {
                    changing.Add(item);
                }
            }
            if (changing.Count == 0)
            {
                // A request with nothing to change raises no events and counts as success.
                return true;
            }
            CyTableViewMultiSelectionCancelEventArgs<T> ce = new CyTableViewMultiSelectionCancelEventArgs<T>(changing, selected);
            EventHandler<CyTableViewMultiSelectionCancelEventArgs<T>> changingHandler = SelectionChanging;
            if (changingHandler != null)
            {
                changingHandler(this, ce);
            }
            if (ce.Cancel)
            {
                return false;
            }
            // Snapshot taken before any change, so SelectionChanged can report the old selection.
            T[] previous = m_selectedItems.ToArray();
            foreach (T item in changing)
            {
                item.Selected = selected;
                if (selected)
                {
                    m_selectedItems.Add(item);
                }
                else
                {
                    m_selectedItems.Remove(item);
                }
                if (TableView != null)
                {
                    TableView.Invalidate(item);
                }
            }
            EventHandler<CyTableViewMultiSelectionEventArgs<T>> changed = SelectionChanged;
            if (changed != null)
            {
                changed(this, new CyTableViewMultiSelectionEventArgs<T>(previous, m_selectedItems.ToArray(), changing, selected));
            }
            return true;
        }

        public void ReplaceSelectedItems(IEnumerable<T> items)
        {
            List<T> keep = new List<T>(items);
            // Deselecting the dropped items and selecting the new ones are separate requests with
            // separate events. Cancelling the first does not stop the second.
            SetSelected(m_selectedItems.FindAll(i => !keep.Contains(i)), false);
            SetSelected(keep, true);
            m_anchor = keep.Count > 0 ? keep[0] : null;
        }

        public void ClearSelection()
        {
            SetSelected(m_selectedItems.ToArray(), false);
        }

        protected internal override void OnCurrentCellChanged(CyTableViewBase.CyHitTestInfo info)
        {
            T item = info.Type == CyTableViewBase.CyHitTestType.None ? null : GetHitItem(info);
            if (item == null)
            {
                ClearSelection();
                return;
            }
            Keys modifiers = Control.ModifierKeys;
            // Ctrl is tested first, so Ctrl+Shift toggles rather than extends.
            if ((modifiers & Keys.Control) != 0)
            {
                SetSelected(new T[] { item }, !m_selectedItems.Contains(item));
                m_anchor = item;
            }
            else if ((modifiers & Keys.Shift) != 0 && m_anchor != null)
            {
                List<T> run = new List<T>();
                bool inRun = false;
                // Collects the visible items from anchor to item inclusive, in either order,
                // toggling inRun at each end. Example: visible a, b, c, d, e with anchor d and
                // item b collects b (run starts), c, then d (run ends). When anchor equals item,
                // nothing toggles and the run is just that item. When the anchor is not among the
                // visible items, the run goes from the item to the end.
                foreach (T visible in VisibleItemsToUser)
                {
                    bool edge = visible == m_anchor || visible == item;
                    if (edge || inRun)
                    {
                        run.Add(visible);
                    }
                    if (edge && (m_anchor != item))
                    {
                        inRun = !inRun;
                    }
                }
                SetSelected(m_selectedItems.FindAll(i => !run.Contains(i)), false);
                SetSelected(run, true);
            }
            else
            {
                // Other items are cleared before the item is selected, each step raising its own
                // events.
                SetSelected(m_selectedItems.FindAll(i => i != item), false);
                SetSelected(new T[] { item }, true);
                m_anchor = item;
            }
        }

        protected internal override void InvalidateSelection()
        {
            if (TableView != null)
            {
                foreach (T item in m_selectedItems)
                {
                    TableView.Invalidate(item);
                }
            }
        }
    }
}
