using System;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Memory of the target changed: Length bytes from Address, or all of it when Length is 0
    /// (after a run, a step or a refresh).
    /// </summary>
    public class CyChangedMemoryEventArgs : EventArgs
    {
        public CyChangedMemoryEventArgs(UInt64 address, UInt64 length)
        {
            Address = address;
            Length = length;
        }

        public UInt64 Address { get; private set; }

        public UInt64 Length { get; private set; }
    }
}
