using System;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// A breakpoint was added, removed or changed; Breakpoint is null when all of them changed.
    /// </summary>
    public class CyBreakpointEventArgs : EventArgs
    {
        public CyBreakpointEventArgs(CyBreakpoint breakpoint)
        {
            Breakpoint = breakpoint;
        }

        public CyBreakpoint Breakpoint { get; private set; }
    }
}
