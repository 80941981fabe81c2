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
        /// Acts on the caret line of the active document in a halted debug session.
        /// </summary>
        ICyAutoDbgClient DebuggerClient { get; }
        ICyAutoDbgTarget SelectedDebugTarget { get; }
    }
}
