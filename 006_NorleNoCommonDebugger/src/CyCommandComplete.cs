namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Called when an asynchronous debugger command has finished; the status carries the
    /// caller's tag and the error.
    /// </summary>
    public delegate void CyCommandComplete<T>(CyCompletedCommandStatus<T> status);

    /// <summary>
    /// Called when an asynchronous debugger command that returns data has finished.
    /// </summary>
    public delegate void CyCommandComplete<D, T>(CyCompletedCommandStatus<D, T> status);
}
