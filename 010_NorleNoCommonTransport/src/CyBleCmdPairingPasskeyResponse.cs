/*
 * Builds the GAP command that answers a pairing passkey request on a connection, sending a word
 * handle, a double-word passkey and the response status narrowed to one byte, in that order.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleCmdPairingPasskeyResponse : CyBleCommandPacket
    {
        public const ushort OPCODE = 0xFE9B;

        public readonly ushort ConnectionHandle;
        public readonly uint PassKey;
        public readonly CyPasskeyResponseStatus ResponseStatus;

        /// <summary>
        /// Passes a fixed 2000 as the timeout argument, where the other commands here pass
        /// DEFAULT_OPERATION_TIMEOUT.
        /// </summary>
        public CyBleCmdPairingPasskeyResponse(ushort connectionHandle, uint passKey, CyPasskeyResponseStatus responseStatus)
            : base(CyBleCommandCategory.GAP, 2000, OPCODE, new ICyBlePacketParam[]{
            new CyBlePacketParamWord(connectionHandle),
            new CyBlePacketParamDWord(passKey),
            new CyBlePacketParamByte((byte)responseStatus)})
        {
            ConnectionHandle = connectionHandle;
            PassKey = passKey;
            ResponseStatus = responseStatus;
        }
    }
}
