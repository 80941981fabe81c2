/*
 * Carries several rows plus a separate count to a cancelable event. Count is stored as given and
 * is never computed from or checked against Rows.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace NorleNo.Common.Base.Controls
{
    public class CyTableViewCancelableRowsEventArgs : CancelEventArgs
    {
        public IEnumerable<CyTableViewRow> Rows { get; private set; }
        public int Count { get; private set; }

        public CyTableViewCancelableRowsEventArgs(IEnumerable<CyTableViewRow> rows, int count)
        {
            Rows = rows;
            Count = count;
        }
    }
}
