/*
 * Event arguments carrying the previously and currently selected table element of type T; the
 * constructor sets both, and their private setters keep them read-only outside the class.
 */
namespace NorleNo.Common.Base.Controls
{
    using System;

    public class CyTableViewSelectionEventArgs<T>: EventArgs where T: CyTableViewElement
    {
        public T PreviousSelectedItem { get; private set; }
        public T CurrentSelectedItem { get; private set; }
        public CyTableViewSelectionEventArgs(T prevItem, T currentItem)
        {
            PreviousSelectedItem = prevItem;
            CurrentSelectedItem = currentItem;
        }
    }
}
