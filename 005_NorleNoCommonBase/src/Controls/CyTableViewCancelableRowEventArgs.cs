/*
 * Carries one row to a cancelable event, so a handler can set Cancel to veto what is about to
 * happen to that row.
 */
using System.ComponentModel;

namespace NorleNo.Common.Base.Controls
{
    public class CyTableViewCancelableRowEventArgs : CancelEventArgs
    {
        public CyTableViewRow Row { get; private set; }

        public CyTableViewCancelableRowEventArgs(CyTableViewRow row)
        {
            Row = row;
        }
    }
}
