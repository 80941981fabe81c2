/*
 * Builds the GATT command that looks for included services on one connection between a start and
 * an end handle. The three values go to the base class as words in the order connection, start,
 * end, and the readonly fields mirror them.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleCmdFindIncludedServices : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE02;

        public readonly ushort ConnectionHandle;
        public readonly ushort StartHandle;
        public readonly ushort EndHandle;

        public CyBleCmdFindIncludedServices(ushort connectionHandle, ushort startHandle, ushort endHandle)
            : base(CyBleCommandCategory.GATT, DEFAULT_OPERATION_TIMEOUT, OPCODE, new ICyBlePacketParam[]{
                new CyBlePacketParamWord(connectionHandle),
                new CyBlePacketParamWord(startHandle),
                new CyBlePacketParamWord(endHandle)})
        {
            ConnectionHandle = connectionHandle;
            StartHandle = startHandle;
            EndHandle = endHandle;
        }
    }
}
