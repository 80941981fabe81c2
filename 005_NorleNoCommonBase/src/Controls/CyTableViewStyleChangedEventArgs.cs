/*
 * Event data naming the style property that changed and, when given, the element it belongs to;
 * CyTableViewStyle passes no element.
 */
using System;

namespace NorleNo.Common.Base.Controls
{
    public class CyTableViewStyleChangedEventArgs : EventArgs
    {
        public CyTableViewElement Element { get; private set; }
        public CyTableViewStyle.CyProperties Property { get; private set; }

        public CyTableViewStyleChangedEventArgs(CyTableViewElement element, CyTableViewStyle.CyProperties property)
        {
            Element = element;
            Property = property;
        }
    }
}
