/*
 * Immutable settings for attaching the debugger to a target: the debug file, whether to halt on
 * attach, and the target itself.
 */
using System;

namespace NorleNo.JalneMex
{
    [Serializable]
    public class CyAutoDbgAttachToTargetInfo : MarshalByRefObject
    {
        public readonly string DebugFile;
        public readonly bool HaltTargetOnAttach;
        public readonly ICyAutoDbgTarget Target;

        public CyAutoDbgAttachToTargetInfo(string debugFile, bool haltTargetOnAttach, ICyAutoDbgTarget target)
        {
            DebugFile = debugFile;
            HaltTargetOnAttach = haltTargetOnAttach;
            Target = target;
        }

        /// <summary>
        /// Null here means an unlimited remoting lease.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }
    }
}
