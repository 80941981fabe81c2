/*
 * Two parameter types that write themselves into the body of a BLE packet. The first is a start
 * and end handle pair, which can also be rebuilt from a byte stream by reading two 16-bit values
 * in the same order; the second is a single 32-bit value. Each declares a four-byte size.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBlePacketParamService : ICyBlePacketParam
    {
        public const int SIZE = 4; //2 + 2

        public readonly ushort StartHandle;
        public readonly ushort EndHandle;

        public CyBlePacketParamService(ushort startHandle, ushort endHandle)
        {
            this.StartHandle = startHandle;
            this.EndHandle = endHandle;
        }

        public byte[] GetBytes()
        {
            // Each handle is written low byte first, so start 0x0102 and end 0x0304 give 02 01 04
            // 03.
            return new byte[] 
            {
                (byte)(this.StartHandle),
                (byte)(this.StartHandle >> 8),
                (byte)(this.EndHandle),
                (byte)(this.EndHandle >> 8)
            };
        }

        public static CyBlePacketParamService Parse(CyByteStream bytes)
        {
            ushort startHandle = bytes.ExtractUInt16();
            ushort endHandle = bytes.ExtractUInt16();
            return new CyBlePacketParamService(startHandle, endHandle);
        }
    }

    public class CyBlePacketParamDWord : ICyBlePacketParam
    {
        public const int SIZE = 4;

        public readonly uint Value;

        public CyBlePacketParamDWord(uint value)
        {
            this.Value = value;
        }

        public byte[] GetBytes()
        {
            return System.BitConverter.GetBytes(this.Value);
        }
    }
}
