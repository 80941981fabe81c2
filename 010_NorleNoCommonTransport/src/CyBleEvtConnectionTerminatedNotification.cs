/*
 * Decodes and builds the GAP event that reports a connection has ended. The constructor hands the
 * base packet the handle as a word and the reason as a byte, while Parse checks the stream for
 * this opcode and the fixed size before its lambda reads the two fields.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// A connection has ended: its handle and the reason code.
    /// </summary>
    public class CyBleEvtConnectionTerminatedNotification : CyBleEventPacket
    {
        public const ushort OPCODE = 0x0690;

        public readonly ushort ConnectionHandle;
        public readonly byte Reason;

        public CyBleEvtConnectionTerminatedNotification(ushort connectionHandle, byte reason)
            : base(CyBleCommandCategory.GAP, OPCODE,
                new CyBlePacketParamWord(connectionHandle),
                new CyBlePacketParamByte(reason))
        {
            ConnectionHandle = connectionHandle;
            Reason = reason;
        }

        public static CyBleEvtConnectionTerminatedNotification Parse(CyByteStream bytes)
        {
            // Size 9 is 3 bytes of parameters plus the 6 that every event adds.
            return Parse(bytes, 9, OPCODE,
                (stream, paramBytes) =>
                {
                    // Fields are read in the order the constructor passes them to the base: the
                    // 2-byte handle first, then the 1-byte reason.
                    var connectionHandle = bytes.ExtractUInt16();
                    var reason = bytes.ExtractUInt8();
                    return new CyBleEvtConnectionTerminatedNotification(connectionHandle, reason);
                });
        }
    }
}
