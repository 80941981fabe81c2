using System;
using System.Windows.Forms;
using System.Drawing;

using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Data for showing a table context menu: the menu, where it appears on screen and which way it
    /// opens; handlers may replace any of them.
    /// </summary>
    public class CyTableViewContextMenuStripEventArgs : EventArgs
    {
        // The context menu to show
        private ContextMenuStrip m_contextMenuStrip;

        // The point in screen coordinates for the
        // context menu to appear
        private Point m_screenLoc;

        // The direction to open the drop down. The default lets Windows decide 
        private ToolStripDropDownDirection m_dropDirection;

        // Gets/sets the context menu
        public ContextMenuStrip ContextMenuStrip
        {
            get
            {
                return m_contextMenuStrip;
            }
            set
            {
                m_contextMenuStrip = value;
            }
        }

        // Gets/sets the location to show the context menu strip
        // in screen coordinates
        public Point ScreenLocation
        {
            get
            {
                return m_screenLoc;
            }
            set
            {
                m_screenLoc = value;
            }
        }

        // Gets/Sets the direction to open the drop down
        public ToolStripDropDownDirection DropDownDirection
        {
            get
            {
                return m_dropDirection;
            }
            set
            {
                m_dropDirection = value;
            }
        }


        // Constructor to intialize the information needed for this event
        public CyTableViewContextMenuStripEventArgs(ContextMenuStrip contextMenuStrip, Point screenLoc)
        {
            // Set our data members
            ContextMenuStrip = contextMenuStrip;
            ScreenLocation = screenLoc;
            // Default lets Windows pick the direction unless a handler overrides it.
            DropDownDirection = ToolStripDropDownDirection.Default;
        }
    }
}
