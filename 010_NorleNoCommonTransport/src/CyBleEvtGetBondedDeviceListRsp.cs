/*
 * Represents the GAP event listing the addresses of bonded devices, built from a command opcode
 * and an array of address parameters or parsed from a stream. The parse lambda reads the opcode
 * word and then reads 7-byte address entries until its counter reaches paramBytes.
 */
using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtGetBondedDeviceListRsp : CyBleEventPacket
    {
        public const ushort OPCODE = 0x0695;

        public readonly ushort CommandOpCode;
        public readonly CyBlePacketParamAddr[] BondedList;

        public CyBleEvtGetBondedDeviceListRsp(ushort commandOpCode, CyBlePacketParamAddr[] bondedList)
            : base(CyBleCommandCategory.GAP, OPCODE, 
            CyBlePacket.GetParams(new CyBlePacketParamWord(commandOpCode), bondedList))
        {
            CommandOpCode = commandOpCode;
            BondedList = bondedList;
        }

        public static CyBleEvtGetBondedDeviceListRsp Parse(CyByteStream bytes)
        {
            return CyBleEventPacket.Parse<CyBleEvtGetBondedDeviceListRsp>(
                bytes, 10, OPCODE, 
                (stream, paramBytes) =>
                {
                    ushort commandOpCode = bytes.ExtractUInt16();
                    List<CyBlePacketParamAddr> bondedAddressList = new List<CyBlePacketParamAddr>();
                    // The counter starts at 4 and advances by 7, the size of one
                    // CyBlePacketParamAddr. With paramBytes 18 it takes the values 4 and 11, so
                    // two addresses are read. A paramBytes of 4 or less gives an empty list.
                    for (var i = 4; i < paramBytes; i += 7)
                    {
                        bondedAddressList.Add(CyBlePacketParamAddr.Parse(bytes));
                    }
                    return new CyBleEvtGetBondedDeviceListRsp(commandOpCode, bondedAddressList.ToArray());
                });
        }

    }
}
