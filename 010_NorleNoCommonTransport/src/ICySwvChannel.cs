/*
 * Extends the SWD channel with SWV clock and encoding setup, packet polling with a timeout, forced
 * sync, and an event for received packets.
 */
using System;
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    public interface ICySwvChannel : ICySwdChannel,IBrinoVexChannel
    {
        #region Events

        event EventHandler<CySwvEventArgs> OnPacketsReceived;

        #endregion

        #region Methods

        bool ConfigureSwvSettings(int clock, CySwvEncoding encoding);
        CyErr RequestSwvPackets(out byte[] result, UInt32 timeout);
        void ForceSync();

        #endregion
    }
}
