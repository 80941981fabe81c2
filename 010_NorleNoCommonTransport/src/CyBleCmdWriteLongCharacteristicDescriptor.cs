/*
 * Builds a GATT-category command with opcode 0xFE11. Its parameters are serialized in this order:
 * connection handle, attribute handle, offset, a byte-count word, then the value bytes. The inputs
 * are also kept in read-only fields.
 */
namespace NorleNo.Common.Transport
{
    public class CyBleCmdWriteLongCharacteristicDescriptor : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE11;

        public readonly ushort ConnectionHandle;
        public readonly ushort AttributeHandle;
        public readonly ushort Offset;
        public readonly byte[] Values;

        /// <summary>
        /// values.Length is read while the base arguments are built, before the body runs, so a
        /// null array throws here. The count word is that length cast to ushort.
        /// </summary>
        public CyBleCmdWriteLongCharacteristicDescriptor(ushort connectionHandle, ushort attributeHandle, ushort offset, byte[] values)
            : base(CyBleCommandCategory.GATT, 5000, OPCODE, GetParams(new CyBlePacketParamWord(connectionHandle), 
                new CyBlePacketParamWord(attributeHandle), new CyBlePacketParamWord(offset), new CyBlePacketParamWord((ushort)values.Length), ConvertArray(values)))
        {
            ConnectionHandle = connectionHandle;
            AttributeHandle = attributeHandle;
            Offset = offset;
            Values = values;
        }
    }
}
