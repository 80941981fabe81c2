using System;
using NorleNo.Common.Transport;

namespace NorleNo.Common.BleCommon.BleStackCommands
{
    /// <summary>
    /// GATT descriptor discovery that sends three words in this order: connection, start and end.
    /// It uses a 5000 ms timeout.
    /// </summary>
    public class CyBleCmdDiscoverAllCharacteristicDescriptors : CyBleCommandPacket
    {
        #region Constants
        public const UInt16 OPCODE = 0xFE05;
        #endregion

        #region Properties
        public readonly UInt16 ConnectionHandle;

        /* The first Handle in the requested range. */
        public readonly UInt16 StartHandle;

        /* The last Handle in the requested range. */
        public readonly UInt16 EndHandle;
        #endregion

        /// <summary>
        ///  Initializes a new instance of the CyBleCmdDiscoverAllCharacteristicDescriptors class.
        /// </summary>
        /// <param name="connectionHandle">        The ATT connection handle of the related client.</param>
        /// <param name="startHandle">    The first Handle in the requested range.</param>
        /// <param name="endHandle">      The last Handle in the requested range.</param>
        public CyBleCmdDiscoverAllCharacteristicDescriptors(UInt16 connectionHandle, UInt16 startHandle, UInt16 endHandle)
            : base(CyBleCommandCategory.GATT, timeoutMilliseconds: 5000, opcode:OPCODE,
                params_: new ICyBlePacketParam[] {
                    new CyBlePacketParamWord(connectionHandle),
                    new CyBlePacketParamWord(startHandle),
                    new CyBlePacketParamWord(endHandle),
                })
        {
            ConnectionHandle = connectionHandle;
            StartHandle = startHandle;
            EndHandle = endHandle;
        }
    }
}
