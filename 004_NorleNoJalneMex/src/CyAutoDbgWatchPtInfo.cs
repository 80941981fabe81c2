/*
 * Immutable description of a watchpoint on a named variable, with a watch type and the usual
 * hardware, temporary, hit-count, condition and enabled options; a two-argument constructor fills
 * in the common defaults.
 */
using System;

namespace NorleNo.JalneMex
{
    [Serializable]
    public class CyAutoDbgWatchPtInfo : MarshalByRefObject
    {
        public readonly string VariableName;
        public readonly CyAutoDbgWatchType WatchType;
        public readonly bool Hardware;
        public readonly bool Temporary;
        public readonly uint HitCountCondition;
        public readonly string BreakCondition;
        public readonly bool Enabled;

        /// <summary>
        /// Every field is set here, and the two-argument constructor chains to this one, so any
        /// checks or new fields added here apply to both constructors.
        /// </summary>
        public CyAutoDbgWatchPtInfo(string variableName, CyAutoDbgWatchType watchType, bool hardware, bool temporary,
            uint hitCountCondition, string breakCondition, bool enabled)
        {
            VariableName = variableName;
            WatchType = watchType;
            Hardware = hardware;
            Temporary = temporary;
            HitCountCondition = hitCountCondition;
            BreakCondition = breakCondition;
            Enabled = enabled;
        }

        /// <summary>
        /// A new watchpoint: hardware, permanent, hit count 0, no condition, enabled.
        /// </summary>
        public CyAutoDbgWatchPtInfo(string variableName, CyAutoDbgWatchType watchType)
            : this(variableName, watchType, true, false, 0, String.Empty, true)
        {
        }

        /// <summary>
        /// Null gives an unlimited remoting lease.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }
    }
}
