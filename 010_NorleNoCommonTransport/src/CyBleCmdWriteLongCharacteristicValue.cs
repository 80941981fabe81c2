/*
 * Builds the GATT command that writes a long characteristic value starting at an offset. The
 * payload is laid out as connection handle, attribute handle, offset, a word holding the value
 * length, then the value bytes, so a 3-byte value is preceded by the length word 3.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleCmdWriteLongCharacteristicValue : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE0C;

        public readonly ushort ConnectionHandle;
        public readonly ushort AttributeHandle;
        public readonly ushort Offset;
        public readonly byte[] Values;

        /// <summary>
        /// values must not be null, because its Length is read while the base parameters are built.
        /// </summary>
        public CyBleCmdWriteLongCharacteristicValue(ushort connectionHandle, ushort attributeHandle, ushort offset, byte[] values)
            : base(CyBleCommandCategory.GATT, CyBlePacket.DEFAULT_OPERATION_TIMEOUT, OPCODE,
            CyBlePacket.GetParams(
                new CyBlePacketParamWord(connectionHandle),
                new CyBlePacketParamWord(attributeHandle),
                new CyBlePacketParamWord(offset),
                new CyBlePacketParamWord((ushort)values.Length),
                CyBlePacket.ConvertArray(values)
                ))
        {
            ConnectionHandle = connectionHandle;
            AttributeHandle = attributeHandle;
            Offset = offset;
            Values = values;
        }
    }
}
