/*
 * Builds a GAP-category command with opcode 0xFE91 whose only parameter is the given peer address.
 * It passes 2000 to the base constructor and keeps the address in PeerBDAddr for callers.
 */
namespace NorleNo.Common.Transport
{
    public class CyBleCmdRemoveDeviceFromWhiteList : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE91;

        public readonly CyBlePacketParamAddr PeerBDAddr;

        public CyBleCmdRemoveDeviceFromWhiteList(CyBlePacketParamAddr peerBDAddr)
            : base(CyBleCommandCategory.GAP, 2000, OPCODE, peerBDAddr)
        {
            PeerBDAddr = peerBDAddr;
        }
    }
}
