/*
 * A general-category command with opcode 0xFC0D, passing 1000 to the base constructor.
 */
namespace NorleNo.Common.Transport
{
    public class CyBleCmdResetBleStack : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFC0D;

        public CyBleCmdResetBleStack() : base(CyBleCommandCategory.GENERAL, 1000, OPCODE) { }
    }
}
