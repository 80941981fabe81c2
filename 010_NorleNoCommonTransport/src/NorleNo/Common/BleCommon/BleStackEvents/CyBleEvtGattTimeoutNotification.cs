/*
 * Represents the GATT event with opcode 0x0611, whose single parameter is a 16-bit command opcode.
 * Instances come either from the constructor or from Parse, which reads that word from a byte
 * stream.
 */
using System;
using NorleNo.Common.Transport;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.BleCommon.BleStackEvents
{
    public class CyBleEvtGattTimeoutNotification : CyBleEventPacket
    {
        #region Constants

        public const UInt16 OPCODE = 0x0611;

        #endregion

        #region Properties

        public readonly UInt16 CommandOpCode;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="CyBleEvtGattTimeoutNotification"/> class.
        /// </summary>
        public CyBleEvtGattTimeoutNotification(UInt16 commandOpCode)
            : base(CyBleCommandCategory.GATT,
                   OPCODE,
                   new ICyBlePacketParam[]
                       {
                           new CyBlePacketParamWord(commandOpCode)
                       })
        {
            CommandOpCode = commandOpCode;
        }

        #region Methods

        /// <summary>
        /// Hands the stream, the value 8 and OPCODE to the generic base parser. The delegate it
        /// supplies reads one UInt16 from bytes and builds the event from it, so this read must
        /// stay in step with the one word the constructor packs.
        /// </summary>
        public static CyBleEvtGattTimeoutNotification Parse(CyByteStream bytes)
        {
            return CyBleEventPacket.Parse<CyBleEvtGattTimeoutNotification>(bytes, 8, OPCODE,
                delegate (CyByteStream stream, UInt16 paramBytes)
                    {
                        // Process event parameters here before constructing the new event
                        UInt16 commandOpCode = bytes.ExtractUInt16();

                        return new CyBleEvtGattTimeoutNotification(commandOpCode);
                    });
        }

        #endregion
    }
}
