/*
 * SWD channel whose one addition is sending a sequence of CySwdPacket values to an ICySwdTarget.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    #region Interface

    public interface ICySwdChannel : IBrinoVexChannel
    {
        #region Methods

        CyErr SendPacket(ICySwdTarget target, IEnumerable<CySwdPacket> packets);

        #endregion
    }

    #endregion
}
