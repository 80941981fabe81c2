/*
 * Row-based multi-selection for the table view. It decides which rows count as visible, skips
 * placeholder rows when reporting the selection, and moves the current cell when a row header is
 * clicked before the base class updates the selection.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    public class CyTableViewMultiRowSelector : CyTableViewMultiElementSelector<CyTableViewRow>
    {
        protected override IEnumerable<CyTableViewRow> VisibleItemsToUser
        {
            get 
            {
                // Rows are filtered by the Visible and AncestorCollapsed states.
                return TableView.GetAllRows(CyTableViewState.Visible, CyTableViewState.AncestorCollapsed);
            }
        }

        protected internal override int SelectedNonPlaceholderRowCount
        {
            get
            {
                // The filtered selection is copied into a list only to count it, so each read
                // walks all selected items.
                List<CyTableViewRow> lst = new List<CyTableViewRow>(GetSelectedRows());
                return lst.Count;
            }

        }

        protected override CyTableViewRow GetHitItem(CyTableViewBase.CyHitTestInfo info)
        {
            return info.Row; 
        }

        /// <summary>
        /// Hidden rows are included only when the table view allows them to be selected.
        /// </summary>
        public override void SelectAll()
        {
            if (TableView.AllowSelectionOfHiddenRows)
            {
                SetSelected(TableView.GetAllRows(), true);
            }
            else
                SetSelected(VisibleItemsToUser, true);
        }

        /// <summary>
        /// Filtering is lazy, so the result reflects the selection at the time it is enumerated.
        /// </summary>
        protected internal override IEnumerable<CyTableViewRow> GetSelectedRows()
        {
            foreach (CyTableViewRow rw in SelectedItems)
            {
                if (! rw.IsPlaceholder)
                {
                    yield return rw;
                }
            }
        }

        // This is only called for selecting using the mouse 
        protected internal override void OnMouseClick(CyTableViewMouseEventArgs e, Keys modifierKeys)
        {
            if (e.Info.Type == CyTableViewBase.CyHitTestType.RowHeader)
            {
                bool setCurrentCell = true;
                // When exactly one item is selected and it is the clicked row, the current cell
                // stays where it is. Any other case moves the current cell to the clicked row's
                // first cell.
                if (Count == 1)
                {
                    IEnumerator<CyTableViewRow> enumerator = SelectedItems.GetEnumerator();
                    enumerator.MoveNext();

                    if (enumerator.Current == e.Info.Row) setCurrentCell = false;
                }
                
                if (setCurrentCell)
                {
                    TableView.CurrentCell = e.Info.Row.Cells[0];
                }
            }

            // The base selector still handles every click, including row-header clicks, after the
            // current cell has been set.
            base.OnMouseClick(e, modifierKeys);
        }
    }
}
