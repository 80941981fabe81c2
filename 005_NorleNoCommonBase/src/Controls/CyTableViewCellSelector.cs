/*
 * Implements a table selector whose selection is a single cell. It reports the row count and the
 * selected rows from that one cell and its owning row, and takes the cell under the pointer from
 * hit-test results.
 */
using System.Collections.Generic;

namespace NorleNo.Common.Base.Controls
{
    public class CyTableViewCellSelector : CyTableViewElementSelector<CyTableViewCell>
    {
        #region CyTableViewElementSelector Members

        protected internal override int SelectedNonPlaceholderRowCount
        {
            get
            {
                // A placeholder cell counts as no selection, so the count is 0 or 1.
                if (this.SelectedItem == null || SelectedItem.IsPlaceholder)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
        }

        protected override CyTableViewCell GetHitItem(CyTableViewBase.CyHitTestInfo info)
        {
            return info.Cell;
        }

        protected internal override IEnumerable<CyTableViewRow> GetSelectedRows()
        {
            if (SelectedItem != null)
            {
                // This still returns the owning row when the selected cell is a placeholder,
                // unlike the count above, which reports 0 in that case.
                return new CyTableViewRow[] { SelectedItem.OwningRow };
            }
            else
            {
                return new CyTableViewRow[] { };
            }
        }

        #endregion
    }
}
