/*
 * Builds a GAP-category command packet with opcode 0xFE92 and no parameters, passing 2000 to the
 * base constructor.
 */
namespace NorleNo.Common.Transport
{
    public class CyBleCmdClearWhiteList : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE92;
        
        public CyBleCmdClearWhiteList()
            : base(CyBleCommandCategory.GAP, 2000, OPCODE)
        {
        }
    }
}
