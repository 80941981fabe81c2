namespace NorleNo.Common.Debugger.Extensions.Debugger
{
    /// <summary>
    /// Why a target stopped, as read back from its debug unit.
    /// </summary>
    public enum CyHaltReason
    {
        Unknown,
        NotRunning,
        Watchpoint,
        WatchpointRead,
        WatchpointWrite,
    }
}
