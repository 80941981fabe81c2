/*
 * Holds the GATT event with opcode 0x060F, which reports the MTU size negotiated on a connection.
 * The constructor keeps three words: the opcode of the command it answers, the connection handle
 * and the MTU.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtExchangeGattMtuSizeRsp : CyBleEventPacket
    {
        public const ushort OPCODE = 0x060F;

        public readonly ushort CommandOpCode;
        public readonly ushort ConnectionHandle;
        public readonly ushort MtuSize;

        public CyBleEvtExchangeGattMtuSizeRsp(ushort commandOpCode, ushort connectionHandle, ushort mtuSize)
            : base(CyBleCommandCategory.GATT, OPCODE, new ICyBlePacketParam[] { new CyBlePacketParamWord(commandOpCode), new CyBlePacketParamWord(connectionHandle), new CyBlePacketParamWord(mtuSize) })
        {
            CommandOpCode = commandOpCode;
            ConnectionHandle = connectionHandle;
            MtuSize = mtuSize;
        }

        public static CyBleEvtExchangeGattMtuSizeRsp Parse(CyByteStream bytes)
        {
            // The words are read in wire order (command opcode, connection handle, MTU), which is
            // also the constructor's argument order. Reordering these reads would swap the fields.
            return Parse(bytes, 12, OPCODE, (stream, paramBytes) =>
            {
                ushort commandOpCode = bytes.ExtractUInt16();
                // This second word becomes ConnectionHandle.
                ushort acId = bytes.ExtractUInt16();
                ushort mtuSize = bytes.ExtractUInt16();
                return new CyBleEvtExchangeGattMtuSizeRsp(commandOpCode, acId, mtuSize);
            });
        }
    }
}
