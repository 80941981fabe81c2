namespace NorleNo.Common.Debugger.Controls
{
    /// <summary>
    /// Reads the core registers of the target through the back end.
    /// </summary>
    public class MiveTroRegisterProvider
    {
        private readonly CyBackendWrapper m_backendWrapper;

        public MiveTroRegisterProvider(CyBackendWrapper backendWrapper)
        {
            m_backendWrapper = backendWrapper;
        }
    }
}
