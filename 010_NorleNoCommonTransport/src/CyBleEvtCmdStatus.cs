using NorleNo.Common.Base.Containers;
namespace NorleNo.Common.Transport
{
	/// <summary>
	/// General status event reporting the outcome of an earlier command, identified by its opcode.
	/// </summary>
	public class CyBleEvtCmdStatus : CyBleEventPacket
	{
		public const ushort OPCODE = 0x047E;

        public readonly ushort CommandOpCode;
        public readonly StatusCode Status;

		public CyBleEvtCmdStatus(ushort commandOpCode, StatusCode status)
			: base(CyBleCommandCategory.GENERAL, OPCODE,
                new CyBlePacketParamWord(commandOpCode),
                new CyBlePacketParamWord((ushort)status))
		{
            CommandOpCode = commandOpCode;
            Status = status;
		}

		public static CyBleEvtCmdStatus Parse(CyByteStream bytes)
		{
			// Size 10 covers two words (4 bytes) plus the same 6-byte offset used by the other
			// events.
			return Parse(bytes, 10, OPCODE,
                (stream, paramBytes) =>
                {
                    var commandOpCode = bytes.ExtractUInt16();
                    // The cast does not check the value, so a code outside the list stays as its
                    // raw number rather than becoming UNKNOWN.
                    var status = (StatusCode)bytes.ExtractUInt16();
                    return new CyBleEvtCmdStatus(commandOpCode, status);
                });
		}

        /*Enum containing the list of status code */
        public enum StatusCode : ushort
        {
            STATUS_OK                               = 0x0000, /* Command Completed Successfully */
            ERROR_INVALID_PARAMETER                 = 0x0001, /* On supplying incorrect parameter to the stack */
            ERROR_INVALID_OPERATION                 = 0x0002, /* On attempting a invalid operation on the stack */
            ERROR_INTERNAL_ERROR                    = 0x0003, /* On occurrence of an internal error */
            ERROR_INSUFFICIENT_RESOURCES            = 0x0004, /* On lack of required resources to execute the operation */
            ERROR_OOB_NOT_AVAILABLE                 = 0x0005, /* On initiating bonding without having OOB data */
            ERROR_NO_CONNECTION                     = 0x0006, /* On using connection parameters in command without connection */
            ERROR_NO_DEVICE_ENTITY                  = 0x0007, /* Peer device address does not have corresponding device entity */
            ERROR_REPEATED_ATTEMTS                  = 0x0008, /* Attempt to read Characteristic value befor previous attempt reading is complete.*/
            ERROR_GAP_ROLE                          = 0x0009, /* Incorrect combination of GAP roles in called command */
            ERROR_TX_POWER_READ                     = 0x000A, /* Error in reading TX power of the device */
            ERROR_BT_ON_NOT_COMPLETED               = 0x000B, /* Error in bluetooth enabling */
            ERROR_SEC_FAILED                        = 0x000C, /* Error in generating security key */
            ERROR_L2CAP_PSM_WRONG_ENCODING          = 0X000D, /* Incorrect encoding of PSM in L2CAP connection request */
            ERROR_L2CAP_PSM_ALREADY_REGISTERED      = 0X000E, /* PSM already registered with stack */
            ERROR_L2CAP_PSM_NOT_REGISTERED          = 0x000F, /* PSM not already registered with stack */
            ERROR_L2CAP_CONNECTION_ENTITY_NOT_FOUND = 0x0010, /* L2CAP connection entity not found */
            ERROR_L2CAP_CHANNEL_NOT_FOUND           = 0X0011, /* L2CAP dynamic channel not found */
            ERROR_L2CAP_NOT_ENOUGH_CREDITS          = 0X0012, /* Not enough credit to send block of data */
            ERROR_L2CAP_PSM_NOT_IN_RANGE            = 0X0013, /* PSM not in permissible range */
            /// <summary>
            /// Written as 0xFF rather than 0x00FF, but it has the same value, so it cannot clash
            /// with the 0x0000 to 0x0013 range.
            /// </summary>
            UNKNOWN                                 = 0xFF,   /* Unknown error */
        }
	}
}
