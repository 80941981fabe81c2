/*
 * Immutable description of a breakpoint on a named function, with the same hardware, temporary,
 * hit-count, condition and enabled options as the address and file breakpoints.
 */
using System;

namespace NorleNo.JalneMex
{
    [Serializable]
    public class CyAutoDbgFuncBrkPtInfo : MarshalByRefObject
    {
        public readonly string FunctionName;
        public readonly bool Hardware;
        public readonly bool Temporary;
        public readonly uint HitCountCondition;
        public readonly string BreakCondition;
        public readonly bool Enabled;

        public CyAutoDbgFuncBrkPtInfo(string functionName, bool hardware, bool temporary,
            uint hitCountCondition, string breakCondition, bool enabled)
        {
            FunctionName = functionName;
            Hardware = hardware;
            Temporary = temporary;
            HitCountCondition = hitCountCondition;
            BreakCondition = breakCondition;
            Enabled = enabled;
        }

        /// <summary>
        /// Null means an unlimited remoting lease, so this object never expires while remoted.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }
    }
}
