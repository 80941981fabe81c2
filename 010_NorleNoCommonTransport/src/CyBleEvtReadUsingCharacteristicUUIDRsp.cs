/*
 * Holds the GATT response with opcode 0x0607 for a read by characteristic UUID: the command
 * opcode, the connection handle and a list of characteristic values. Parse reads the two header
 * words and then parses values until the parameter byte count is used up.
 */
using System.Collections.Generic;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtReadUsingCharacteristicUUIDRsp : CyBleEventPacket
    {
        public const ushort OPCODE = 0x0607;

        public readonly ushort CommandOpCode;
        public readonly ushort ConnectionHandle;
        public readonly CyBlePacketParamCharacteristicValue[] Values;

        public CyBleEvtReadUsingCharacteristicUUIDRsp(ushort commandOpCode, ushort connectionHandle, CyBlePacketParamCharacteristicValue[] values)
            : base(CyBleCommandCategory.GATT, OPCODE, CyBlePacket.GetParams(new CyBlePacketParamWord(commandOpCode), new CyBlePacketParamWord(connectionHandle), values))
        {
            CommandOpCode = commandOpCode;
            ConnectionHandle = connectionHandle;
            Values = values;
        }

        public static CyBleEvtReadUsingCharacteristicUUIDRsp Parse(CyByteStream bytes)
        {
            return Parse(bytes, 10, OPCODE, (stream, paramBytes) =>
            {
                ushort commandOpCode = bytes.ExtractUInt16();
                ushort connectionHandle = bytes.ExtractUInt16();

                var values = new List<CyBlePacketParamCharacteristicValue>();
                // The counter starts at 6 and adds each parsed value's Size, stopping once it
                // reaches paramBytes. For example, paramBytes 18 holding values of 5 and 7 bytes
                // gives two entries (6 → 11 → 18). A paramBytes of 6 or less yields an empty
                // array.
                for (int i = 6; paramBytes > i; )
                {
                    var value = CyBlePacketParamCharacteristicValue.Parse(stream);
                    i += value.Size;
                    values.Add(value);
                }

                return new CyBleEvtReadUsingCharacteristicUUIDRsp(commandOpCode, connectionHandle, values.ToArray());
            });
        }
    }
}
