/*
 * Builds the GAP command with opcode 0xFE9F that carries a connection parameter update response,
 * sending the connection handle and then the response as two 16-bit words with a 2000 millisecond
 * timeout.
 */
using System;
using NorleNo.Common.Transport;

namespace NorleNo.Common.BleCommon.BleStackCommands
{
    public class CyBleCmdUpdateConnectionParameterRsp : CyBleCommandPacket
    {
        #region Constants
        public const UInt16 OPCODE = 0xFE9F;
        #endregion

        #region Properties
        public readonly UInt16 ConnectionHandle;
        public readonly CyBleUpdateConnectionParameterRsp Response;
        #endregion

        /// <summary>
        ///  Initializes a new instance of the CyBleCmdUpdateConnectionParameterRsp class.
        /// </summary>
        /// <param name="connectionHandle">    The handle of the connection.</param>
        /// <param name="response">    The response.</param>
        public CyBleCmdUpdateConnectionParameterRsp(UInt16 connectionHandle,
            CyBleUpdateConnectionParameterRsp response)
            : base(CyBleCommandCategory.GAP, timeoutMilliseconds: 2000, opcode:OPCODE,
                params_: new ICyBlePacketParam[] {
                    new CyBlePacketParamWord(connectionHandle),
                    new CyBlePacketParamWord((UInt16)response)
                })
        {
            ConnectionHandle = connectionHandle;
            // The field keeps the enum value, while the packet parameter built above holds its
            // numeric value cast to UInt16.
            Response = response;
        }
    }
}
