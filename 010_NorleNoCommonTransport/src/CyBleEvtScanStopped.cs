namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Scan stop event of older firmware; not supported, so it arrives as an unknown packet.
    /// </summary>
    public class CyBleEvtScanStopped : CyBleEventPacket
    {
        public const ushort OPCODE = 0x068B;

        public CyBleEvtScanStopped()
            : base(CyBleCommandCategory.GAP, OPCODE)
        {
        }
    }
}
