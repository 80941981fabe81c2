/*
 * Represents the GAP event that reports an authentication error on a connection. The constructor
 * packs the command opcode word, the connection handle word and the status byte into the base
 * parameter list and keeps the same values as fields. Parse rebuilds those three fields from a
 * byte stream: it hands the generic base Parse this type's size argument, its opcode and a lambda
 * that reads the fields and constructs the event.
 */
using System;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtAuthenticationErrorNotificaion : CyBleEventPacket
    {
        public const UInt16 OPCODE = 0x0693;
        /// <summary>
        /// Byte-backed so that the status fits the single byte it is packed into. Values jump from
        /// 10 to 21 and 24, and any other byte read by Parse still casts into this type as an
        /// unnamed value.
        /// </summary>
        public enum CyBleGapAuthenticationErrorCode : byte
        {
            SUCCESS = 0,
            AUTH_ERROR_PASSKEY_ENTRY_FAILED = 1,
            AUTH_ERROR_OOB_DATA_NOT_AVAILABLE = 2,
            AUTH_ERROR_AUTHENTICATION_REQ_NOT_MET = 3,
            AUTH_ERROR_CONFIRM_VALUE_NOT_MATCH = 4,
            AUTH_ERROR_PAIRING_NOT_SUPPORTED = 5,
            AUTH_ERROR_INSUFFICIENT_ENCRYPTION_KEY_SIZE = 6,
            AUTH_ERROR_COMMAND_NOT_SUPPORTED = 7,
            AUTH_ERROR_UNSPECIFIED_REASON = 8,
            AUTH_ERROR_REPEATED_ATTEMTS = 9,
            AUTH_ERROR_INVALID_PARAMETERS = 10,
            AUTH_ERROR_AUTHENTICATION_TIMEOUT = 21,
            AUTH_ERROR_LINK_DISCONNECTED = 24,
        };
        public readonly UInt16 CommandOpCode;
        public readonly UInt16 ConnectionHandle;
        public readonly CyBleGapAuthenticationErrorCode Status;

        public CyBleEvtAuthenticationErrorNotificaion(
            UInt16 commandOpCode,
            UInt16 connectionHandle,
            CyBleGapAuthenticationErrorCode status
            )
            : base(CyBleCommandCategory.GAP, OPCODE, new ICyBlePacketParam[]{
                new CyBlePacketParamWord(commandOpCode),
                new CyBlePacketParamWord(connectionHandle),
                new CyBlePacketParamByte((byte)status)
            })
        {
            CommandOpCode = commandOpCode;
            ConnectionHandle = connectionHandle;
            Status = status;
        }
        /// <summary>
        /// Hides the base Parse with a typed result. The lambda reads the opcode word, then the
        /// handle word, then the status byte, which is the constructor's packing order; reordering
        /// either side would mix the fields up.
        /// </summary>
        public static new CyBleEvtAuthenticationErrorNotificaion Parse(CyByteStream bytes)
        {
            return Parse<CyBleEvtAuthenticationErrorNotificaion>(bytes, 4 + 7, OPCODE, (stream, paramBytes) =>
            {
                UInt16 commandOpCode = bytes.ExtractUInt16();
                UInt16 connectionHandle = bytes.ExtractUInt16();
                CyBleGapAuthenticationErrorCode status = (CyBleGapAuthenticationErrorCode)bytes.ExtractUInt8();
                return new CyBleEvtAuthenticationErrorNotificaion(commandOpCode, connectionHandle, status);
            });
        }
    }
}
