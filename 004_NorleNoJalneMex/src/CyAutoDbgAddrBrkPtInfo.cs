/*
 * Immutable description of a breakpoint at a target address, for passing across remoting
 * boundaries; every field is readonly and set once by the constructor.
 */
using System;

namespace NorleNo.JalneMex
{
    [Serializable]
    public class CyAutoDbgAddrBrkPtInfo : MarshalByRefObject
    {
        public readonly ulong Address;
        public readonly bool Hardware;
        public readonly bool Temporary;
        public readonly uint HitCountCondition;
        public readonly string BreakCondition;
        public readonly bool Enabled;

        public CyAutoDbgAddrBrkPtInfo(ulong address, bool hardware, bool temporary,
            uint hitCountCondition, string breakCondition, bool enabled)
        {
            Address = address;
            Hardware = hardware;
            Temporary = temporary;
            HitCountCondition = hitCountCondition;
            BreakCondition = breakCondition;
            Enabled = enabled;
        }

        /// <summary>
        /// Returning null gives the object an unlimited remoting lease, so a remote holder never
        /// loses it to lease expiry.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }
    }
}
