/*
 * Carries a focus change between two ActiproSoftware TabbedMdiWindow instances as event data: the
 * constructor stores the previously and currently focused windows, and two read-only properties
 * return them unchanged.
 */
using System;
using ActiproSoftware.UIStudio.Dock;

namespace NorleNo.Framework
{
    public class CyWindowFocusChangeEventArgs : EventArgs
    {
        ActiproSoftware.UIStudio.Dock.TabbedMdiWindow m_prev;
        ActiproSoftware.UIStudio.Dock.TabbedMdiWindow m_current;
        public ActiproSoftware.UIStudio.Dock.TabbedMdiWindow LastFocusedWindow
        {
            get
            {
                return m_prev;
            }
        }
        public ActiproSoftware.UIStudio.Dock.TabbedMdiWindow WindowThatGotFocus
        {
            get
            {
                return m_current;
            }
        }

        /// <summary>
        /// Arguments are stored without null checks, so a null passed in is returned as null by the
        /// matching property.
        /// </summary>
        public CyWindowFocusChangeEventArgs(ActiproSoftware.UIStudio.Dock.TabbedMdiWindow previouslyFocused, ActiproSoftware.UIStudio.Dock.TabbedMdiWindow currentlyFocused)
        {
            m_prev = previouslyFocused;
            m_current = currentlyFocused;
        }
    }
}
