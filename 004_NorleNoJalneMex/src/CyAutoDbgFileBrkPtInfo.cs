/*
 * Immutable description of a breakpoint at a line of a source file, with hardware, temporary,
 * hit-count, condition and enabled options, all fixed by the constructor.
 */
using System;

namespace NorleNo.JalneMex
{
    [Serializable]
    public class CyAutoDbgFileBrkPtInfo : MarshalByRefObject
    {
        public readonly string FileName;
        public readonly uint LineNumber;
        public readonly bool Hardware;
        public readonly bool Temporary;
        public readonly uint HitCountCondition;
        public readonly string BreakCondition;
        public readonly bool Enabled;

        public CyAutoDbgFileBrkPtInfo(string fileName, uint lineNumber, bool hardware, bool temporary,
            uint hitCountCondition, string breakCondition, bool enabled)
        {
            FileName = fileName;
            LineNumber = lineNumber;
            Hardware = hardware;
            Temporary = temporary;
            HitCountCondition = hitCountCondition;
            BreakCondition = breakCondition;
            Enabled = enabled;
        }

        /// <summary>
        /// Null means an unlimited lease, so the remoting runtime never expires this object.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }
    }
}
