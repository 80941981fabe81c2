/*
 * Builds the parameterless GAP command with opcode 0xFE81, sent with a 2000 millisecond timeout;
 * it adds no fields beyond what the base packet holds.
 */
using System;
using NorleNo.Common.Transport;

namespace NorleNo.Common.BleCommon.BleStackCommands
{
    public class CyBleCmdGetDeviceIoCapabilities : CyBleCommandPacket
    {

        #region Constants
        public const UInt16 OPCODE = 0xFE81;
        #endregion

        /// <summary>
        /// Initializes a new instance of the CyBleCmdGetDeviceIoCapabilities class.
        /// </summary>
        public CyBleCmdGetDeviceIoCapabilities() : base(CyBleCommandCategory.GAP, timeoutMilliseconds: 2000, opcode: OPCODE, params_: new ICyBlePacketParam[] { }) { }
    }
}
