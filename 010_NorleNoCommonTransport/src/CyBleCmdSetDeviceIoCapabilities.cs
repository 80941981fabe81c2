namespace NorleNo.Common.Transport
{
    /// <summary>
    /// En uint8 ioCaps; , enum { IoCapsDisplayOnly = 0x00, IoCapsDisplayYesNo = 0x01, IoCapsKeyboardOnly = 0x02, IoCapsNoInput = 0x03, IoCapsKeyboardDisplay = 0x04 };
    /// I/O capability of the device.
    /// </summary>
    public class CyBleCmdSetDeviceIoCapabilities : CyBleCommandPacket
    {
        new public const ushort OPCODE = 0xFE80;

        /// <summary>
        /// I/O capability of the device.
        /// </summary>
        public readonly CyDeviceIoCapabilities IoCapabilities;

        /// <summary>
        /// The 2000 passed to the base is a per-command value; the discovery command uses 5000 and
        /// the channel command 0.
        /// </summary>
        public CyBleCmdSetDeviceIoCapabilities(CyDeviceIoCapabilities ioCapabilities)
            : base(CyBleCommandCategory.GAP, 2000, OPCODE, new ICyBlePacketParam[]
            {
                new CyBlePacketParamByte((byte)ioCapabilities)
            })
        {
            // The enum goes on the wire as a single byte, so its values must stay within 0 to 255.
            this.IoCapabilities = ioCapabilities;
        }
    }
}
