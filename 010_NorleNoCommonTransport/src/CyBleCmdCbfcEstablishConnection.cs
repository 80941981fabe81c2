namespace NorleNo.Common.Transport
{
    /// <summary>
    /// En uint16 connHandle;
    /// Connection handle of the peer device.
    /// 
    /// uint16 remotePsm;
    /// Remote Protocol/Service Multiplexer.
    /// 
    /// uint16 localPsm;
    /// Local Protocol/Service Multiplexer.
    /// 
    /// uint16 mtu;
    /// Value of L2CAP flow control Mtu used for the connections.
    /// 
    /// uint16 mps;
    /// Value of L2CAP flow control Mps used for the connections.
    /// 
    /// uint16 initCredit;
    /// Value of L2CAP flow control credits used for the connections.
    /// </summary>
    public class CyBleCmdCbfcEstablishConnection : CyBleCommandPacket
    {
        new public const ushort OPCODE = 0xFD02;
        
        /// <summary>
        /// Connection handle of the peer device.
        /// </summary>
        public readonly ushort ConnectionHandle;
        /// <summary>
        /// Remote Protocol/Service Multiplexer.
        /// </summary>
        public readonly ushort RemotePSM;
        /// <summary>
        /// Local Protocol/Service Multiplexer.
        /// </summary>
        public readonly ushort LocalPSM;
        /// <summary>
        /// Value of L2CAP flow control Mtu used for the connections.
        /// </summary>
        public readonly ushort MTU;
        /// <summary>
        /// Value of L2CAP flow control Mps used for the connections.
        /// </summary>
        public readonly ushort MPS;
        /// <summary>
        /// Value of L2CAP flow control credits used for the connections.
        /// </summary>
        public readonly ushort Credit;
        
        /// <summary>
        /// Six words are sent in this exact order: handle, remote PSM, local PSM, MTU, MPS, credit,
        /// twelve parameter bytes. Unlike the other commands here, 0 is passed as the second base
        /// argument.
        /// </summary>
        public CyBleCmdCbfcEstablishConnection(ushort connectionHandle, ushort remotePSM, ushort localPSM, ushort mTU, ushort mPS, ushort credit)
            : base(CyBleCommandCategory.L2CAP, 0, OPCODE,
            new ICyBlePacketParam[]
            {
                new CyBlePacketParamWord(connectionHandle),
                new CyBlePacketParamWord(remotePSM),
                new CyBlePacketParamWord(localPSM),
                new CyBlePacketParamWord(mTU),
                new CyBlePacketParamWord(mPS),
                new CyBlePacketParamWord(credit)
            })
        {
            ConnectionHandle = connectionHandle;
            RemotePSM = remotePSM;
            LocalPSM = localPSM;
            MTU = mTU;
            MPS = mPS;
            // No range checks are made on MTU, MPS or credit; whatever values are given are sent
            // as they are.
            Credit = credit;
        }
    }
}
