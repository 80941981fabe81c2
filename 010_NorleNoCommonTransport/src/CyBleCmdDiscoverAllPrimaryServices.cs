namespace NorleNo.Common.Transport
{
    /// <summary>
    /// En uint16 connHandle;
    /// Connection handle of the peer device
    /// </summary>
    public class CyBleCmdDiscoverAllPrimaryServices : CyBleCommandPacket
    {
        new public const ushort OPCODE = 0xFE00;
        
        /// <summary>
        /// Connection handle of the peer device
        /// </summary>
        public readonly ushort ConnectionHandle;

        /// <summary>
        /// This command passes 5000 rather than the 2000 used by the GAP commands here.
        /// </summary>
        public CyBleCmdDiscoverAllPrimaryServices(ushort connectionHandle)
            : base(CyBleCommandCategory.GATT, 5000, OPCODE, new ICyBlePacketParam[]
            {
                new CyBlePacketParamWord(connectionHandle)
            })
        {
            this.ConnectionHandle = connectionHandle;
        }
    }
}
