namespace NorleNo.Common.Transport
{
    /// <summary>
    /// En Bd_addr PeerBDAddr;
    /// BD Address of the Remote Device
    /// </summary>
    public class CyBleCmdGetPeerDeviceHandle : CyBleCommandPacket
    {
        new public const ushort OPCODE = 0xFE85;

        /// <summary>
        /// BD Address of the Remote Device
        /// </summary>
        public readonly CyBlePacketParamAddr PeerBDAddr;

        /// <summary>
        /// The address object is itself the packet parameter rather than a wrapped copy, so it
        /// serializes itself into the command.
        /// </summary>
        public CyBleCmdGetPeerDeviceHandle(CyBlePacketParamAddr peerBDAddr)
            : base(CyBleCommandCategory.GAP, 2000, OPCODE, new ICyBlePacketParam[]
            {
                peerBDAddr
            })
        {
            this.PeerBDAddr = peerBDAddr;
        }
    }
}
