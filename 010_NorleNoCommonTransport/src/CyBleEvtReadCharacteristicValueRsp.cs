/*
 * Represents the GATT event that returns a characteristic value read on a connection. The layout
 * is the command opcode word, the connection handle word, a word holding the value length, then
 * the value bytes. The constructor writes it through GetParams and ConvertArray, and Parse reads
 * the length word and then exactly that many single bytes.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtReadCharacteristicValueRsp : CyBleEventPacket
    {
        public const ushort OPCODE = 0x0606;

        public readonly ushort CommandOpCode;
        public readonly ushort ConnectionHandle;
        public readonly byte[] Value;

        /// <summary>
        /// value must not be null, because its Length is read while the parameters are built.
        /// </summary>
        public CyBleEvtReadCharacteristicValueRsp(ushort commandOpCode, ushort connectionHandle, byte[] value) :
            base(CyBleCommandCategory.GATT, OPCODE,
            CyBlePacket.GetParams(new CyBlePacketParamWord(commandOpCode),
                                  new CyBlePacketParamWord(connectionHandle),
                                  new CyBlePacketParamWord((ushort)value.Length),
                                  CyBlePacket.ConvertArray(value)))
        {
            CommandOpCode = commandOpCode;
            ConnectionHandle = connectionHandle;
            Value = value;
        }

        public static CyBleEvtReadCharacteristicValueRsp Parse(CyByteStream bytes)
        {
            return CyBleEventPacket.Parse<CyBleEvtReadCharacteristicValueRsp>(
                bytes, 12, OPCODE,
                (stream, paramBytes) =>
                {
                    ushort commandOpCode = bytes.ExtractUInt16();
                    ushort connectionHandle = bytes.ExtractUInt16();
                    // A length word of 0 gives an empty Value; a length of 5 consumes five more
                    // bytes after the three header words.
                    ushort valueLen = bytes.ExtractUInt16();
                    byte[] value = new byte[valueLen];
                    for (var i = 0; i < value.Length; i++)
                    {
                        value[i] = bytes.ExtractUInt8();
                    }
                    return new CyBleEvtReadCharacteristicValueRsp(commandOpCode, connectionHandle, value);
                }
                );
        }

    }
}
