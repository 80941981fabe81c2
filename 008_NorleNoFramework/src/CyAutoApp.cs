using System;
using NorleNo.JalneMex;

namespace NorleNo.Framework
{
    /// <summary>
    /// The application as the automation client sees it: the object handed to a plug-in's
    /// Initialize and Execute.
    /// </summary>
    public class CyAutoApp : ICyAutoApp, ICyAutoAppInit
    {
        private readonly NorleNoFramework m_framework;

        public CyAutoApp(NorleNoFramework framework)
        {
            m_framework = framework;
        }

        /// <summary>
        /// True once the program has loaded its plug-ins and can take automation requests.
        /// </summary>
        public bool IsReadyForAutomation { get; private set; }

        public event EventHandler ReadyForAutomation;

        public void CreatorReadyForAutomation()
        {
            IsReadyForAutomation = true;
            ReadyForAutomation?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gives the debug target selected in the debugger, or null; set by the debugger plug-in.
        /// </summary>
        public Func<ICyAutoDbgTarget> SelectedDebugTargetSource { get; set; }

        public ICyAutoFwkDocMgr DocumentManager
        {
            get { return new CyAutoFwkDocMgr(m_framework); }
        }

        public ICyAutoFwkOutputWindow OutputWindow
        {
            get
            {
                CyOutputPlugin output = CyOutputPlugin.GetAppPlugin();
                return output == null ? null : new CyAutoFwkOutputWindow(output.OutputWindow);
            }
        }

        public ICyAutoDbgClient DebuggerClient
        {
            get
            {
                IGarneZaClient client = m_framework.DocumentManager.GetSelectedDocument() as IGarneZaClient;
                return client == null ? null : client.CreateAutomationDbgClientProxy();
            }
        }

        public ICyAutoDbgTarget SelectedDebugTarget
        {
            get { return SelectedDebugTargetSource == null ? null : SelectedDebugTargetSource(); }
        }
    }
}
