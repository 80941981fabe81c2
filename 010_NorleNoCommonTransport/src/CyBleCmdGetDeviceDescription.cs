/*
 * Builds a GENERAL-category command packet with opcode 0xFC0A and no parameters, passing 1000 to
 * the base constructor.
 */
namespace NorleNo.Common.Transport
{
    public class CyBleCmdGetDeviceDescription : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFC0A;

        public CyBleCmdGetDeviceDescription()
            : base(CyBleCommandCategory.GENERAL, 1000, OPCODE)
        {
        }
    }
}
