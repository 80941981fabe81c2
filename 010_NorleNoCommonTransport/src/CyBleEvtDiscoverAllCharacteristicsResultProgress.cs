/*
 * Represents a GATT event with opcode 0x0603 that reports a batch of discovered characteristics
 * for one command opcode and connection handle. The constructor serializes the two words followed
 * by each characteristic. Parse reads the two words, then keeps parsing characteristics from the
 * stream until the parameter byte count is used up, and returns them as an array.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtDiscoverAllCharacteristicsResultProgress : CyBleEventPacket
    {
        public const ushort OPCODE = 0x0603;

        public readonly ushort CommandOpCode;
        public readonly ushort ConnectionHandle;
        public readonly CyBlePacketParamCharacteristicWithUuid[] Characteristics;

        public CyBleEvtDiscoverAllCharacteristicsResultProgress(ushort commandOpCode, ushort connectionHandle, CyBlePacketParamCharacteristicWithUuid[] characteristics)
            : base(CyBleCommandCategory.GATT, OPCODE, GetParams(new CyBlePacketParamWord(commandOpCode), new CyBlePacketParamWord(connectionHandle), characteristics))
        {
            CommandOpCode = commandOpCode;
            ConnectionHandle = connectionHandle;
            Characteristics = characteristics;
        }

        public static CyBleEvtDiscoverAllCharacteristicsResultProgress Parse(CyByteStream bytes)
        {
            return Parse(bytes, 10, OPCODE, delegate(CyByteStream stream, ushort paramBytes)
            {
                ushort commandOpCode = bytes.ExtractUInt16();
                ushort connectionHandle = bytes.ExtractUInt16();

                var characteristics = new System.Collections.Generic.List<CyBlePacketParamCharacteristicWithUuid>();

                // Bytes already accounted for before the first characteristic, so only what lies
                // beyond them is treated as characteristic data.
                var countBytes = 2 + 2 + 2; // size word, command opcode, and connection handle
                // Each pass adds the parsed characteristic's Size. For example, paramBytes 20 with
                // 7-byte characteristics goes 6, 13, 20 and yields two entries, while paramBytes 6
                // or less yields an empty array.
                while (paramBytes > countBytes)
                {
                    var characteristic = CyBlePacketParamCharacteristicWithUuid.Parse(stream);
                    countBytes += (ushort)(characteristic.Size);
                    characteristics.Add(characteristic);
                }


                return new CyBleEvtDiscoverAllCharacteristicsResultProgress(commandOpCode, connectionHandle, characteristics.ToArray());
            });
        }
    }
}
