/*
 * Event data carrying a single colour, fixed at construction.
 */
using System;
using System.Drawing;

namespace NorleNo.Common.Controls
{
    public class CyColorEventArgs : EventArgs
    {
        public Color Color { get; private set; }

        public CyColorEventArgs(Color color)
        {
            Color = color;
        }
    }
}
