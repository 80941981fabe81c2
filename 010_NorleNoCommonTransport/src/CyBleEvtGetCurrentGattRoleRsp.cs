/*
 * Represents the GENERAL-category response with opcode 0x0408, which reports the current GATT role
 * as a command opcode word followed by a one-byte role flag set; Parse reads them back in that
 * order through CyBleEventPacket.Parse.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
  /// <summary>
  /// This is a parsed packet. 
  /// </summary>
  public class CyBleEvtGetCurrentGattRoleRsp : CyBleEventPacket
  {
    public const ushort OPCODE = 0x0408;
    public readonly ushort CommandOpCode;
    public readonly CyGattRolesFlags CurrentGattRole;

    public CyBleEvtGetCurrentGattRoleRsp(ushort commandOpCode, CyGattRolesFlags currentGattRole)
      : base(CyBleCommandCategory.GENERAL, OPCODE,
          new ICyBlePacketParam[] {
            new CyBlePacketParamWord(commandOpCode),
            new CyBlePacketParamByte((byte) currentGattRole)
          })
    {
      CommandOpCode = commandOpCode;
      CurrentGattRole = currentGattRole;
    }

    public static new CyBleEvtGetCurrentGattRoleRsp Parse(CyByteStream bytes)
    {
      return CyBleEventPacket.Parse(bytes, 9, OPCODE, (stream, paramBytes) =>
      {
        var commandOpCode = bytes.ExtractUInt16();
        // The byte is cast without checking, so an unlisted bit combination is kept as its numeric
        // value.
        var currentGattRole = (CyGattRolesFlags)bytes.ExtractUInt8();
        return new CyBleEvtGetCurrentGattRoleRsp(commandOpCode, currentGattRole);
      });
    }
  }
}
