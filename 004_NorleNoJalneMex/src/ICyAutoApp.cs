namespace NorleNo.JalneMex
{
    /// <summary>
    /// The program as an automation plug-in drives it. A member is null while the program holds
    /// nothing of its kind (no debugger loaded, no target selected).
    /// </summary>
    public interface ICyAutoApp
    {
        ICyAutoFwkDocMgr DocumentManager { get; }
        ICyAutoFwkOutputWindow OutputWindow { get; }
        /// <summary>
        /// The debugging actions at the caret line of the active document, in a halted debug
        /// session; null when the active document takes no debugging actions.
        /// </summary>
        ICyAutoDbgClient DebuggerClient { get; }
        ICyAutoDbgTarget SelectedDebugTarget { get; }
    }
}
