/*
 * Event data that pairs a table-view cell with the Cancel flag inherited from CancelEventArgs.
 */
using System.ComponentModel;

namespace NorleNo.Common.Base.Controls
{
    public class CyTableViewCancelableCellEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Set only by the constructor, which does not check for null.
        /// </summary>
        public CyTableViewCell Cell { get; private set; }

        public CyTableViewCancelableCellEventArgs(CyTableViewCell cell)
        {
            this.Cell = cell;
        }
    }
}
