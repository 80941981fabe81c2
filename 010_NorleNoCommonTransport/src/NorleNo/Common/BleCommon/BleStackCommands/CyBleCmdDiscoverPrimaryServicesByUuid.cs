using System;
using NorleNo.Common.Transport;

namespace NorleNo.Common.BleCommon.BleStackCommands
{
    /// <summary>
    /// GATT discovery that uses a 5000 ms timeout, longer than the 2000 ms used by GAP and L2CAP
    /// commands.
    /// </summary>
    public class CyBleCmdDiscoverPrimaryServicesByUUID : CyBleCommandPacket
    {
        #region Constants
        public const UInt16 OPCODE = 0xFE01;
        #endregion

        #region Properties
        public readonly UInt16 ConnectionHandle;
        public readonly CyBlePacketParamUuid PrimaryServiceUUID;
        #endregion

        /// <summary>
        ///  Initializes a new instance of the CyBleCmdDiscoverPrimaryServicesByUUID class.
        /// </summary>
        /// <param name="connectionHandle">        The ATT connection handle of the related client.</param>
        /// <param name="primaryServiceUuid">     (Required) The primaryServiceUUID of the service to query.</param>
        public CyBleCmdDiscoverPrimaryServicesByUUID(UInt16 connectionHandle, CyBlePacketParamUuid primaryServiceUuid)
            : base(CyBleCommandCategory.GATT, timeoutMilliseconds: 5000, opcode:OPCODE,
                params_: new ICyBlePacketParam[] {
                    new CyBlePacketParamWord(connectionHandle),
                    primaryServiceUuid
                })
        {
            ConnectionHandle = connectionHandle;
            PrimaryServiceUUID = primaryServiceUuid;
        }
    }
}
