/*
 * Event data for SelectionChanging: the items about to change and the state they would take. A
 * handler sets Cancel to stop the whole change, which leaves every item as it was.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace NorleNo.Common.Base.Controls
{
    public class CyTableViewMultiSelectionCancelEventArgs<T> : CancelEventArgs where T : CyTableViewElement
    {
        public IEnumerable<T> ItemsChanging { get; private set; }
        public bool ItemsSelected { get; private set; }

        public CyTableViewMultiSelectionCancelEventArgs(IEnumerable<T> itemsChanging, bool selectedStateChangingTo)
        {
            ItemsChanging = itemsChanging;
            ItemsSelected = selectedStateChangingTo;
        }
    }
}
