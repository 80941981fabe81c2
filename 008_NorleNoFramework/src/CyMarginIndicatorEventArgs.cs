using System;

namespace NorleNo.Framework
{
    /// <summary>
    /// An event about one margin indicator.
    /// </summary>
    public class CyMarginIndicatorEventArgs : EventArgs
    {
        public CyMarginIndicatorEventArgs(ICyMarginIndicator indicator)
        {
            Indicator = indicator;
        }

        public ICyMarginIndicator Indicator { get; private set; }
    }
}
