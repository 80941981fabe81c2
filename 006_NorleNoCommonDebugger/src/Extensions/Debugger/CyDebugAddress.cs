using System;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.Extensions.Debugger
{
    /// <summary>
    /// An address of a target: an offset into one of its address spaces.
    /// </summary>
    public sealed class CyDebugAddress
    {
        private CyDebugAddress(CyAddressSpace space, UInt32 offset)
        {
            AddressSpace = space;
            Offset = offset;
        }

        public CyAddressSpace AddressSpace { get; private set; }

        public UInt32 Offset { get; private set; }

        public UInt32 HardwareAddress
        {
            get { return AddressSpace.HardwareAddress + Offset; }
        }

        /// <summary>
        /// Maps an address of the back end (gdb); the back end addresses the spaces as the
        /// hardware does.
        /// </summary>
        public static CyDebugAddress FromBackendAddress(CyAddressSpace[] spaces, uint beAddress, out CyErr err)
        {
            return FromHardwareAddress(spaces, beAddress, out err);
        }

        /// <summary>
        /// Maps a hardware address into the first space that holds it; null and an error when none does.
        /// </summary>
        public static CyDebugAddress FromHardwareAddress(CyAddressSpace[] spaces, uint hwAddress, out CyErr err)
        {
            UInt32 offset;
            foreach (CyAddressSpace space in spaces ?? new CyAddressSpace[0])
            {
                if (space.TryGetOffset(hwAddress, out offset))
                {
                    err = CyErr.Ok;
                    return new CyDebugAddress(space, offset);
                }
            }
            err = new CyErr(String.Format("Address 0x{0:X8} is in no address space of the device.", hwAddress));
            return null;
        }

        public override bool Equals(object obj)
        {
            CyDebugAddress other = obj as CyDebugAddress;
            return other != null && other.AddressSpace == AddressSpace && other.Offset == Offset;
        }

        public override int GetHashCode()
        {
            return Offset.GetHashCode() ^ (AddressSpace == null ? 0 : AddressSpace.GetHashCode());
        }

        public override String ToString()
        {
            return "0x" + HardwareAddress.ToString("X8");
        }
    }
}
