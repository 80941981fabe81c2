using System;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Memory of the target as the back end read or wrote it: the bytes from Address on.
    /// </summary>
    public class CyCachedMemory
    {
        public CyCachedMemory(UInt64 address, byte[] data)
        {
            Address = address;
            Data = data;
        }

        public UInt64 Address { get; private set; }

        public byte[] Data { get; private set; }
    }
}
