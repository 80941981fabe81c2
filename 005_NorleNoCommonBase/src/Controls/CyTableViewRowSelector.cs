using System.Collections.Generic;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Selects one whole row at a time: the row of the current cell.
    /// </summary>
    public class CyTableViewRowSelector : CyTableViewElementSelector<CyTableViewRow>
    {
        protected internal override int SelectedNonPlaceholderRowCount
        {
            get { return SelectedItem == null || SelectedItem.IsPlaceholder ? 0 : 1; }
        }

        protected override CyTableViewRow GetHitItem(CyTableViewBase.CyHitTestInfo info)
        {
            return info.Row;
        }

        protected internal override IEnumerable<CyTableViewRow> GetSelectedRows()
        {
            return SelectedItem != null ? new CyTableViewRow[] { SelectedItem } : new CyTableViewRow[] { };
        }
    }
}
