using System;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Raised by an SWV channel when trace packets have arrived.
    /// </summary>
    public class CySwvEventArgs : EventArgs
    {
    }
}
