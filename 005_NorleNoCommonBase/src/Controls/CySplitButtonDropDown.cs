using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.Base.Controls
{
    // Drop down menu for split buttons that keeps its items
    // at least as wide as the minimum size of the menu
    internal class CySplitButtonDropDown : ToolStripDropDownMenu
    {
        // Gets the MaxItemSize calculated for the preferred size system
        protected override System.Drawing.Size MaxItemSize
        {
            get
            {
                // Widening the largest item to the menu's minimum width makes every item fill the
                // menu when the menu is wider than its content.
                Size maxItemSize = base.MaxItemSize;
                int width = Math.Max(maxItemSize.Width,MinimumSize.Width);
                return new Size(width, maxItemSize.Height);
            }
        }
    }
}
