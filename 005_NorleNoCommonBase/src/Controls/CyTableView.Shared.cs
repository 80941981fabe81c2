/*
 * Event argument types for the table view. One carries a multi-selection change: the earlier and
 * current selections, the items that changed and the state they changed to. The other names a
 * column collection and a single column within it.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base.Controls
{
    public class CyTableViewMultiSelectionEventArgs<T> : EventArgs where T : CyTableViewElement
    {
        public IEnumerable<T> PreviousSelectedItems { get; private set; }
        public IEnumerable<T> CurrentSelectedItems { get; private set; }
        public IEnumerable<T> ItemsChanged { get; private set; }
        public bool ItemsSelected { get; private set; }

		/// <summary>
		/// All four values are stored as given and exposed read-only. The flag keeps the value of
		/// selectedStateChangedTo.
		/// </summary>
		public CyTableViewMultiSelectionEventArgs(IEnumerable<T> prevItems, IEnumerable<T> currentItems, IEnumerable<T> itemsChanged, bool selectedStateChangedTo)
        {
            PreviousSelectedItems = prevItems;
            CurrentSelectedItems = currentItems;
            ItemsChanged = itemsChanged;
            ItemsSelected = selectedStateChangedTo;
        }
    }

    public class CyTableViewColumnCollectionEventArgs : EventArgs 
    {
        public CyTableViewColumnCollection Collection { get; private set; }
        public CyTableViewColumn Column { get; private set; }

        public CyTableViewColumnCollectionEventArgs( CyTableViewColumnCollection collection, CyTableViewColumn column ) 
        {
            Collection = collection;
            Column = column;
        }
    }
}
