namespace NorleNo.Common.Transport
{
    /// <summary>
    /// En uint16 connHandle;
    /// Connection handle of the peer device
    /// </summary>
    public class CyBleCmdGetPeerBDAddr : CyBleCommandPacket
    {
        new public const ushort OPCODE = 0xFE84;

        /// <summary>
        /// Connection handle of the peer device
        /// </summary>
        public readonly ushort ConnectionHandle;

        /// <summary>
        /// The only parameter is the two-byte connection handle.
        /// </summary>
        public CyBleCmdGetPeerBDAddr(ushort connectionHandle)
            : base(CyBleCommandCategory.GAP, 2000, OPCODE, new ICyBlePacketParam[]
            {
                new CyBlePacketParamWord(connectionHandle)
            })
        {
            this.ConnectionHandle = connectionHandle;
        }
    }
}
