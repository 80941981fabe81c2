namespace NorleNo.JalneMex
{
    /// <summary>
    /// NoTarget, Loaded, PausedUser and PausedBreakpoint are other names for NONE, UNINITIALIZED
    /// and HALTED, so both spellings name the same states.
    /// </summary>
    public enum CyAutoDbgRunState
    {
        NONE,
        UNINITIALIZED,
        INITIALIZED,
        RUNNING,
        HALTED,
        NoTarget = NONE,
        Loaded = UNINITIALIZED,
        PausedUser = HALTED,
        PausedBreakpoint = HALTED
    }
}
