/*
 * Builds a GENERAL command packet with no parameters, carrying only its category, the value 1000
 * and its opcode.
 */
using NorleNo.Common.Base.Containers;
namespace NorleNo.Common.Transport
{
    public class CyBleCmdHostTimedoutNotification : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFC09;

        public CyBleCmdHostTimedoutNotification()
            : base(CyBleCommandCategory.GENERAL, 1000, OPCODE)
        {}
    }
}
