/*
 * Represents a GATT event with opcode 0x060C that carries a connection handle, a characteristic
 * value handle and a length-prefixed value. It converts between that form and packet parameters.
 * The constructor serializes the fields in the same order Parse reads them back: two handle words,
 * a length word, then that many bytes.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtCharacteristicValueNotification : CyBleEventPacket
    {
        public const ushort OPCODE = 0x060C;

        public readonly ushort ConnectionHandle;
        public readonly ushort CharacteristicValueHandle;
        public readonly byte[] Value;

        public CyBleEvtCharacteristicValueNotification(ushort connectionHandle, ushort characteristicValueHandle, byte[] value)
            : base(CyBleCommandCategory.GATT, OPCODE, GetParams(
                new CyBlePacketParamWord(connectionHandle),
                new CyBlePacketParamWord(characteristicValueHandle),
                new CyBlePacketParamWord((ushort)value.Length),
                ConvertArray(value)
                ))
        {
            ConnectionHandle = connectionHandle;
            CharacteristicValueHandle = characteristicValueHandle;
            Value = value;
        }

        /// <summary>
        /// Gives the shared base Parse the opcode, the number 12 and a reader delegate. The
        /// delegate pulls the words and value bytes from bytes and builds the event.
        /// </summary>
        public static CyBleEvtCharacteristicValueNotification Parse(CyByteStream bytes)
        {
            return Parse(bytes, 12, OPCODE, delegate(CyByteStream stream, ushort paramBytes)
            {
                ushort connectionHandle = bytes.ExtractUInt16();
                ushort characteristicValueHandle = bytes.ExtractUInt16();
                ushort byteLength = bytes.ExtractUInt16();

                // The array is sized from the length word. For example, a length of 3 reads
                // exactly three more bytes, and a length of 0 gives an empty value and reads
                // nothing.
                var value = new byte[byteLength];
                for (int i = 0; i < value.Length; i++)
                {
                    value[i] = bytes.ExtractUInt8();
                }

                return new CyBleEvtCharacteristicValueNotification(connectionHandle, characteristicValueHandle, value);
            });
        }
    }
}
