namespace NorleNo.Common.Debugger.Properties
{
    /// <summary>
    /// Where a debug session started by the debugger first stops.
    /// </summary>
    public enum CyRunDebugTill
    {
        RESET_VECTOR,
        FIRST_BREAKPOINT,
        MAIN,
    }
}
