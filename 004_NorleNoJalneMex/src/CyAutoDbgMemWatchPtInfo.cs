/*
 * Immutable description of a watch on a hardware address. MaskBits widens the watched range by
 * ignoring low address bits, and the watch type, temporary, hit count, condition and enabled flags
 * complete it.
 */
using System;

namespace NorleNo.JalneMex
{
    [Serializable]
    public class CyAutoDbgMemWatchPtInfo : MarshalByRefObject
    {
        /// <summary>
        /// Matched with MaskBits low bits ignored; for example, with MaskBits 4 an address of
        /// 0x1000 stands for 0x1000 through 0x100F.
        /// </summary>
        public readonly uint HardwareAddress;
        /// <summary>
        /// Count of low address bits ignored by the watch.
        /// </summary>
        public readonly byte MaskBits;
        public readonly CyAutoDbgWatchType WatchType;
        public readonly bool Temporary;
        public readonly uint HitCount;
        public readonly string Condition;
        public readonly bool Enabled;

        public CyAutoDbgMemWatchPtInfo(uint hardwareAddress, byte maskBits, CyAutoDbgWatchType watchType, bool temporary,
            uint hitCount, string condition, bool enabled)
        {
            HardwareAddress = hardwareAddress;
            MaskBits = maskBits;
            WatchType = watchType;
            Temporary = temporary;
            HitCount = hitCount;
            Condition = condition;
            Enabled = enabled;
        }

        /// <summary>
        /// Null gives an unlimited remoting lease.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }
    }
}
