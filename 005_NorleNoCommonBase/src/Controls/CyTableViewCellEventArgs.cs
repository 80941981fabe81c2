/*
 * Carries the one cell that a cell event, such as the end of an edit, concerns.
 */
using System;

namespace NorleNo.Common.Base.Controls
{
    public class CyTableViewCellEventArgs : EventArgs
    {
        public CyTableViewCell Cell { get; private set; }

        public CyTableViewCellEventArgs(CyTableViewCell cell)
        {
            Cell = cell;
        }
    }
}
