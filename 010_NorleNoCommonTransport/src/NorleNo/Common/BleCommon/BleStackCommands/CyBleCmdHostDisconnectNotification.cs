/*
 * Builds the parameterless command in the GENERAL category with opcode 0xFC08 and a 1000
 * millisecond timeout, shorter than the 2000 used by the GAP commands here.
 */
using System;
using NorleNo.Common.Transport;

namespace NorleNo.Common.BleCommon.BleStackCommands
{
    public class CyBleCmdHostDisconnectNotification : CyBleCommandPacket
    {
        #region Constants
        public const UInt16 OPCODE = 0xFC08;
        #endregion

        /// <summary>
        /// Initializes a new instance of the CyBleCmdHostDisconnectNotification class.
        /// </summary>
        public CyBleCmdHostDisconnectNotification() : base(CyBleCommandCategory.GENERAL, timeoutMilliseconds: 1000, opcode: OPCODE, params_: new ICyBlePacketParam[] { })
        {
        }
    }
}
