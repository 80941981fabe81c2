/*
 * Represents the GATT error event with opcode 0x060E, carrying a command opcode, a connection
 * handle, a PDU opcode byte, the attribute handle and an error byte. The constructor lists the
 * parameters explicitly as word and byte params. Parse rebuilds an instance through
 * CyBleEventPacket.Parse by reading the same five fields in the same order.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
  /// <summary>
  /// This is a parsed packet. 
  /// </summary>
  public class CyBleEvtGattErrorNotification : CyBleEventPacket
  {
    public const ushort OPCODE = 0x060E;
    public readonly ushort CommandOpCode;
    public readonly ushort ConnectionHandle;
    public readonly byte GattPduOpCodeIgnored;
    public readonly ushort AttributeHandle;
    /// <summary>
    /// Kept as a raw byte. Casting it to CyBleGattErrorCode gives a name for the listed values; any
    /// other value still casts, but it matches no member.
    /// </summary>
    public readonly byte ErrorCode;

    public CyBleEvtGattErrorNotification(
      ushort commandOpCode,
      ushort connectionHandle,
      byte gattPduOpCodeIgnored,
      ushort attributeHandle,
      byte errorCode)
      : base(CyBleCommandCategory.GATT, OPCODE,
        new ICyBlePacketParam[] {
          new CyBlePacketParamWord(commandOpCode),
          new CyBlePacketParamWord(connectionHandle),
          new CyBlePacketParamByte(gattPduOpCodeIgnored),
          new CyBlePacketParamWord(attributeHandle),
          new CyBlePacketParamByte(errorCode)
        })
    {
      CommandOpCode = commandOpCode;
      ConnectionHandle = connectionHandle;
      GattPduOpCodeIgnored = gattPduOpCodeIgnored;
      AttributeHandle = attributeHandle;
      ErrorCode = errorCode;
    }

    public new static CyBleEvtGattErrorNotification Parse(CyByteStream bytes)
    {
      return CyBleEventPacket.Parse(bytes, 14, OPCODE, (stream, paramBytes) =>
      {
        // Reads must follow the constructor's parameter order: word, word, byte, word, byte.
        var commandOpCode = bytes.ExtractUInt16();
        var connectionHandle = bytes.ExtractUInt16();
        var gattPduOpCodeIgnored = bytes.ExtractUInt8();
        var attributeHandle = bytes.ExtractUInt16();
        var errorCode = bytes.ExtractUInt8();
        return new CyBleEvtGattErrorNotification(
          commandOpCode,
          connectionHandle,
          gattPduOpCodeIgnored,
          attributeHandle,
          errorCode);
      });
    }

    /// <summary>
    /// Names for ErrorCode values. 0x00 to 0x11 are consecutive, then 0xFD to 0xFF; 0x12 to 0xFC
    /// have no name.
    /// </summary>
    public enum CyBleGattErrorCode : byte
    {
      SUCCESS = 0x00,
      ERR_INVALID_HANDLE = 0x01,
      ERR_READ_NOT_PERMITTED = 0x02,
      ERR_WRITE_NOT_PERMITTED = 0x03,
      ERR_INVALID_PDU = 0x04,
      ERR_INSUFFICIENT_AUTHENTICATION = 0x05,
      ERR_REQUEST_NOT_SUPPORTED = 0x06,
      ERR_INVALID_OFFSET = 0x07,
      ERR_INSUFFICIENT_AUTHORIZATION = 0x08,
      ERR_PREPARE_WRITE_QUEUE_FULL = 0x09,
      ERR_ATTRIBUTE_NOT_FOUND = 0x0A,
      ERR_ATTRIBUTE_NOT_LONG = 0x0B,
      ERR_INSUFFICIENT_ENC_KEY_SIZE = 0x0C,
      ERR_INVALID_ATTRIBUTE_LEN = 0x0D,
      ERR_UNLIKELY_ERROR = 0x0E,
      ERR_INSUFFICIENT_ENCRYPTION = 0x0F,
      ERR_UNSUPPORTED_GROUP_TYPE = 0x10,
      ERR_INSUFFICIENT_RESOURCE = 0x11,
      ERR_CCD_IMPROPERLY_CONFIGURED = 0xFD,
      ERR_PROCEDURE_ALREADY_IN_PROGRESS = 0xFE,
      ERR_OUT_OF_RANGE = 0xFF,
    }
  }
}
