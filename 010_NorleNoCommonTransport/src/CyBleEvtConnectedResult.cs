namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Connection result of older firmware; not supported, so it arrives as an unknown packet.
    /// </summary>
    public class CyBleEvtConnectedResult : CyBleEventPacket
    {
        public const ushort OPCODE = 0x068C;

        public CyBleEvtConnectedResult()
            : base(CyBleCommandCategory.GAP, OPCODE)
        {
        }
    }
}
