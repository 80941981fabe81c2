namespace NorleNo.Common.Transport
{
    /// <summary>
    /// En uint16 connHandle;
    /// Connection handle of the peer device
    /// 
    /// En uint8 keyFlag;   enum { GetLocalKeys = 0x00, GetExchangeKeys = 0x01 };
    /// Flag to indicate what type of keys to be fetched
    /// </summary>
    public class CyBleCmdGetPeerDeviceSecurityKeys : CyBleCommandPacket
    {
        new public const ushort OPCODE = 0xFEA0;

        /// <summary>
        /// Connection handle of the peer device
        /// </summary>
        public readonly ushort ConnectionHandle;
        /// <summary>
        /// Flag to indicate what type of keys to be fetched
        /// </summary>
        public readonly KeyType KeyFlag;

        /// <summary>
        /// Writes the handle as a word followed by the key flag as one byte, three parameter bytes
        /// in all.
        /// </summary>
        public CyBleCmdGetPeerDeviceSecurityKeys(ushort connectionHandle, KeyType keyFlag)
            : base(CyBleCommandCategory.GAP, 2000, OPCODE, new ICyBlePacketParam[]
            {
                new CyBlePacketParamWord(connectionHandle),
                new CyBlePacketParamByte((byte)keyFlag)
            })
        {
            this.ConnectionHandle = connectionHandle;
            // The key flag is cast to a byte on the wire; KeyType values above 255 would be
            // truncated.
            this.KeyFlag = keyFlag;
        }
    }
}
