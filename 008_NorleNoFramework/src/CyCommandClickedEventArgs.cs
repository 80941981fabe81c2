using System;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.Dock;

namespace NorleNo.Framework
{
    /// <summary>
    /// A click on a command; a handler sets Handled to keep later handlers from running.
    /// </summary>
    public class CyCommandClickedEventArgs : EventArgs
    {
        public CyCommandClickedEventArgs(BarCommand command, BarCommandLink link, TabbedMdiWindow document, CyCommandID id)
        {
            Command = command;
            CommandLink = link;
            Document = document;
            ID = id;
        }

        public BarCommand Command { get; private set; }
        public BarCommandLink CommandLink { get; private set; }
        public TabbedMdiWindow Document { get; private set; }
        public CyCommandID ID { get; private set; }
        public bool Handled { get; set; }
    }
}
