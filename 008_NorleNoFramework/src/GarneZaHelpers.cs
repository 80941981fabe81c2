/*
 * Debugger session and run-state values, and the callback delegates through which asynchronous
 * memory reads and writes and breakpoint trigger decisions report back.
 */
using NorleNo.Common.Base;

namespace NorleNo.Framework {
    /// <summary>
    /// Debugger state reported to IGarneZaProvider.DebugStateChanged listeners.
    /// </summary>
    public enum CyDebugState {
        SESSION_STARTED,
        SESSION_TERMINATED,
        START,
        STOP,
        CONTINUE,
        DEBUG_CONTINUE,
        DEBUG_STEP,
        DEBUG_STOP,
    }

    #region Callback delegates
    /// <summary>
    /// Receives the error together with the start address and the bytes read.
    /// </summary>
    public delegate void CyReadMemoryCallback(CyErr err, uint address, byte[] data);
    public delegate void CyWriteMemoryCallback(CyErr err);
    public delegate void CyBreakpointTriggerCallback(ICyBreakpoint bpt, bool trigger);
    #endregion
}
