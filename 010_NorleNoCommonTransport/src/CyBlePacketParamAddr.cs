/*
 * Encodes a device address as a 7-byte packet parameter: six address bytes, lowest first, then the
 * address-type byte. The constructor masks the address to 48 bits and builds the bytes once, and
 * Parse rebuilds the address from a four-byte low part and a two-byte high part.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBlePacketParamAddr : ICyBlePacketParam
    {
        public const int SIZE = 7;

        public enum CyBleAutoBdAddrType : byte
        {
            PUBLIC_ADDRESS = 0,
            RANDOM_ADDRESS = 1
        }

        private const ulong ADDRESS_MASK = 0xFFFFFFFFFFFF;

        public readonly CyBleAutoBdAddrType AddressType;
        public readonly ulong Address;
        private readonly byte[] Bytes;

        public CyBlePacketParamAddr(CyBleAutoBdAddrType type, ulong address)
        {
            AddressType = type;
            // Masking drops the bits above 48: 0x1122334455667788 is stored as 0x334455667788 and
            // encoded as 88 77 66 55 44 33.
            Address = address & ADDRESS_MASK;

            this.Bytes = new byte[] { (byte)Address, (byte)(Address >> 8), (byte)(Address >> 16), (byte)(Address >> 24), (byte)(Address >> 32), (byte)(Address >> 40), (byte)AddressType };
        }

        public byte[] GetBytes()
        {
            // Returns the internal array itself, not a copy, so a caller that changes it also
            // changes this parameter's bytes.
            return this.Bytes;
        }

        public static CyBlePacketParamAddr Parse(CyByteStream bytes)
        {
            uint addrLower = bytes.ExtractUInt32();
            uint addrHigh = bytes.ExtractUInt16();
            ulong address = ((ulong)addrHigh) << 32 | addrLower;
            CyBleAutoBdAddrType type = (CyBleAutoBdAddrType)bytes.ExtractUInt8();

            return new CyBlePacketParamAddr(type, address);
        }
    }
}
