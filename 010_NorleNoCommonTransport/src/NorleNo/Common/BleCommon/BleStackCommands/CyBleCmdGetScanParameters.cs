/*
 * Builds the parameterless GAP command with opcode 0xFE8A and a 2000 millisecond timeout, adding
 * nothing beyond the base command packet.
 */
using System;
using NorleNo.Common.Transport;

namespace NorleNo.Common.BleCommon.BleStackCommands
{
    public class CyBleCmdGetScanParameters : CyBleCommandPacket
    {

        #region Constants
        public const UInt16 OPCODE = 0xFE8A;


        #endregion

        /// <summary>
        /// Initializes a new instance of the CyBleCmdGetScanParameters class.
        /// </summary>
        public CyBleCmdGetScanParameters() : base(CyBleCommandCategory.GAP, timeoutMilliseconds: 2000, opcode: OPCODE, params_: new ICyBlePacketParam[] { }) { }
    }
}
