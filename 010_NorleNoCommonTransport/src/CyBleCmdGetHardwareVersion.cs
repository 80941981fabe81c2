/*
 * Builds a GENERAL command with no parameters, made of just its category, the value 1000 and its
 * opcode.
 */
using NorleNo.Common.Base.Containers;
namespace NorleNo.Common.Transport
{
    public class CyBleCmdGetHardwareVersion : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFC0B;

        public CyBleCmdGetHardwareVersion()
            : base(CyBleCommandCategory.GENERAL, 1000, OPCODE)
        { }
    }
}
