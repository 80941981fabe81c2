using System;
using NorleNo.Common.Transport;

namespace NorleNo.Common.BleCommon.BleStackCommands
{
    /// <summary>
    /// Unregisters an L2CAP PSM. The payload is a single word and the timeout is 2000 ms.
    /// </summary>
    public class CyBleCmdUnregisterPsm : CyBleCommandPacket
    {
        #region Constants
        public const UInt16 OPCODE = 0xFD01;
        #endregion

        #region Properties
        public readonly UInt16 PSM;
        #endregion

        /// <summary>
        ///  Initializes a new instance of the CyBleCmdUnregisterPsm class.
        /// </summary>
        /// <param name="pSM">    The L2CAP PSM which was previously registered.</param>
        public CyBleCmdUnregisterPsm(UInt16 pSM)
            : base(CyBleCommandCategory.L2CAP, timeoutMilliseconds: 2000, opcode:OPCODE,
                params_: new ICyBlePacketParam[] {
                    new CyBlePacketParamWord(pSM)
                })
        {
            PSM = pSM;
        }
    }
}
