namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Response to entering the bootloader; it is not decoded and arrives as an unknown packet.
    /// </summary>
    public class CyBleEvtEnterBootloaderRsp : CyBleEventPacket
    {
        public const ushort OPCODE = 0x0409;

        public CyBleEvtEnterBootloaderRsp()
            : base(CyBleCommandCategory.GENERAL, OPCODE)
        {
        }
    }
}
