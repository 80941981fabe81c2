/*
 * Represents the GAP event with opcode 0x0696 that reports updated connection parameters for a
 * connection handle. Parse reads five 16-bit words from a byte stream through the generic base
 * parser and hands them to the constructor, which repacks them as five word parameters in the same
 * order.
 */
using System;
using NorleNo.Common.Transport;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.BleCommon.BleStackEvents
{
    public class CyBleEvtUpdateConnectionParametersNotification : CyBleEventPacket
    {
        #region Constants

        public const UInt16 OPCODE = 0x0696;

        #endregion

        #region Properties

        /// <summary>
        /// Unlike the fields of the other events here, these are not readonly and can be reassigned
        /// after construction.
        /// </summary>
        public UInt16 ConnectionHandle;
        
        public UInt16 ConnectionIntervalMin;

        public UInt16 ConnectionIntervalMax;

        public UInt16 SlaveLatency;

        public UInt16 SupervisionTimeout;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="CyBleEvtUpdateConnectionParametersNotification"/> class.
        /// </summary>
        public CyBleEvtUpdateConnectionParametersNotification(
            UInt16 connectionHandle,
            UInt16 connectionIntervalMin,
            UInt16 connectionIntervalMax,
            UInt16 slaveLatency,
            UInt16 supervisionTimeout)
            : base(CyBleCommandCategory.GAP, OPCODE, new ICyBlePacketParam[]
                   {
                       new CyBlePacketParamWord(connectionHandle),
                       new CyBlePacketParamWord(connectionIntervalMin),
                       new CyBlePacketParamWord(connectionIntervalMax),
                       new CyBlePacketParamWord(slaveLatency),
                       new CyBlePacketParamWord(supervisionTimeout)
                   })
        {
            ConnectionHandle = connectionHandle;
            ConnectionIntervalMin = connectionIntervalMin;
            ConnectionIntervalMax = connectionIntervalMax;
            SlaveLatency = slaveLatency;
            SupervisionTimeout = supervisionTimeout;
        }

        #region Methods

        /// <summary>
        /// Reads the words in the order handle, minimum interval, maximum interval, slave latency,
        /// supervision timeout. Because all five are UInt16, swapping two reads would store values
        /// under the wrong names with no error. For example, words 0x0040, 0x0006, 0x000C, 0x0000,
        /// 0x01F4 give handle 64, intervals 6 to 12, latency 0 and timeout 500.
        /// </summary>
        public static CyBleEvtUpdateConnectionParametersNotification Parse(CyByteStream bytes)
        {
            return CyBleEventPacket.Parse<CyBleEvtUpdateConnectionParametersNotification>(bytes, 16, OPCODE,
               delegate(CyByteStream stream, UInt16 paramBytes)
               {
                   UInt16 connectionHandle = bytes.ExtractUInt16();
                   UInt16 connectionIntervalMin = bytes.ExtractUInt16();
                   UInt16 connectionIntervalMax = bytes.ExtractUInt16();
                   UInt16 slaveLatency = bytes.ExtractUInt16();
                   UInt16 supervisionTimeout = bytes.ExtractUInt16();
                return new CyBleEvtUpdateConnectionParametersNotification(connectionHandle, connectionIntervalMin, connectionIntervalMax, slaveLatency, supervisionTimeout);
               });
        }

        #endregion
    }
}
