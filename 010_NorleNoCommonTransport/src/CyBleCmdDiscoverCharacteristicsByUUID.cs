/*
 * Builds the GATT command that asks for characteristics matching a UUID within a handle range on
 * one connection. The constructor hands the base class its parameters in wire order: the
 * connection handle word, the UUID parameter object as given, then the start and end handle words.
 * The readonly fields keep the same values for callers.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleCmdDiscoverCharacteristicsByUUID : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE04;

        public readonly ushort ConnectionHandle;
        public readonly CyBlePacketParamUuid CharacteristicUUID;
        public readonly ushort StartHandle;
        public readonly ushort EndHandle;

        public CyBleCmdDiscoverCharacteristicsByUUID(ushort connectionHandle, CyBlePacketParamUuid characteristicUUID, ushort startHandle, ushort endHandle)
            : base(CyBleCommandCategory.GATT, DEFAULT_OPERATION_TIMEOUT, OPCODE, new ICyBlePacketParam[]{
                new CyBlePacketParamWord(connectionHandle),
                characteristicUUID,
                new CyBlePacketParamWord(startHandle),
                new CyBlePacketParamWord(endHandle)})
        {
            ConnectionHandle = connectionHandle;
            CharacteristicUUID = characteristicUUID;
            StartHandle = startHandle;
            EndHandle = endHandle;
        }
    }
}
