/*
 * A selection policy for the table view that never selects anything: it reports zero selected rows
 * and an empty row set, and it ignores cell changes and invalidation requests.
 */
using System.Collections.Generic;

namespace NorleNo.Common.Base.Controls
{
    public class CyTableViewNoSelect : CyTableViewSelector
    {
        protected internal override int SelectedNonPlaceholderRowCount
        {
            get { return 0; }
        }

        protected internal override void OnCurrentCellChanged(CyTableViewBase.CyHitTestInfo hitTestInfo)
        {

        }

        protected internal override void InvalidateSelection()
        {

        }

        protected internal override IEnumerable<CyTableViewRow> GetSelectedRows()
        {
            return new CyTableViewRow[0];
        }
    }
}
