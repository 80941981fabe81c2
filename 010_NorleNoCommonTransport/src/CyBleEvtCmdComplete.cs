using NorleNo.Common.Base.Containers;
namespace NorleNo.Common.Transport
{
    /// <summary>
    /// uint16 opCode;
    /// HCI command opcode.
    /// 
    /// En uint16 status; enum { ResponseSuccess = 0x0000, UnknownError = 0x0001, ParameterInvalid = 0x0002, OperationNotAllowedInCurrentState = 0x0003, CommandThrottled = 0x0004, CommandNotSupposedByCurrentRole = 0x0005, CommandNotSupportedByCurrentSecurityMode = 0x0006, VsCodeError = 0x0007, HciCommandTimeout = 0x0008, Reserved9 = 0x0009, Reserved10 = 0x000a, Reserved11 = 0x000b, Reserved12 = 0x000c, Reserved13 = 0x000d, ErrorSupervisorTimerExpired = 0x000e, ErrorSlInitError = 0x000f, OperationNamespaceMask = 0x0FF0, OperationMask = 0x0FFF };
    /// Command completion status.
    /// </summary>
    public class CyBleEvtCmdComplete : CyBleEventPacket
    {
        /// <summary>
        /// Opcode of the general command-complete event; CommandOpCode inside it names the command
        /// being completed.
        /// </summary>
        new public const ushort OPCODE = 0x047F;
        
        /// <summary>
        /// HCI command opcode.
        /// </summary>
        public readonly ushort CommandOpCode;
        /// <summary>
        /// Command completion status.
        /// </summary>
        public readonly CyBleEvtCmdStatus.StatusCode Status;


        public CyBleEvtCmdComplete(ushort commandOpCode, CyBleEvtCmdStatus.StatusCode status)
            : base(CyBleCommandCategory.GENERAL, OPCODE,
            new ICyBlePacketParam[]
            {
                new CyBlePacketParamWord(commandOpCode),
                new CyBlePacketParamWord((ushort)status)
            })
        {
            CommandOpCode = commandOpCode;
            Status = status;
        }

        /// <summary>
        /// The expected length of 10 covers two word parameters, four bytes, plus the framing
        /// counted by the base parser.
        /// </summary>
        public static CyBleEvtCmdComplete Parse(CyByteStream bytes)
        {
            return CyBleEventPacket.Parse<CyBleEvtCmdComplete>(bytes, 10, OPCODE, (stream, paramBytes) =>
            {
                var commandOpCode = bytes.ExtractUInt16();
                // Status is read as a full 16-bit word, not a byte, matching the word written by
                // the constructor.
                var status = (CyBleEvtCmdStatus.StatusCode) bytes.ExtractUInt16();
                return new CyBleEvtCmdComplete(commandOpCode, status);
            });
        }
    }
}
