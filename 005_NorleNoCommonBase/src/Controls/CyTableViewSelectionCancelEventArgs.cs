/*
 * Cancelable event data carrying one table element of type T, set only in the constructor;
 * handlers can set the inherited Cancel flag.
 */
using System.ComponentModel;

namespace NorleNo.Common.Base.Controls
{
	public class CyTableViewSelectionCancelEventArgs<T> :
		CancelEventArgs
		where T : CyTableViewElement
	{
		#region Properties
		#region SelectedItem

		private T selectedItem = null;
		public T SelectedItem
		{
			get { return selectedItem; }
			private set { selectedItem = value; }
		}

		#endregion
		#endregion

		#region IntializeComponents
		public CyTableViewSelectionCancelEventArgs(T item)
			: base()
		{
			SelectedItem = item;
		}
		#endregion
	}
}
