using System;
using System.Reflection;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    /// <summary>
    /// The framework's own plug-in that creates the Output tool window, shown by default at the
    /// bottom of the main window. Plug-ins add their panes to it.
    /// </summary>
    [Guid("6A0C2C31-2F7B-4D1E-9C55-0B8E4F7D2A61")]
    public class CyOutputPlugin : ICyPlugin
    {
        private static readonly Guid m_guid = new Guid("{6A0C2C31-2F7B-4D1E-9C55-0B8E4F7D2A61}");
        private static readonly CyUniqueID m_windowID = new CyUniqueID("Output", m_guid, "Output Window");

        public CyOutputPlugin()
        {
            PluginInfo = new CyPluginInfo(typeof(CyOutputPlugin), m_guid, CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(GetType())),
                                          "Output", "Northwind Microsystems", "Output Window Plugin");
        }

        public CyPluginInfo PluginInfo { get; private set; }

        public CyOutputToolWindow OutputWindow { get; private set; }

        /// <summary>
        /// The loaded instance, or null when none is loaded.
        /// </summary>
        public static CyOutputPlugin GetAppPlugin()
        {
            object data;
            CyApp app = CyApp.GetCurrentApp();
            return app != null && app.DataRepository.TryGetValue(typeof(CyOutputPlugin).GUID.ToString(), out data) ? data as CyOutputPlugin : null;
        }

        public void Init(NorleNoFramework framework)
        {
            OutputWindow = new CyOutputToolWindow(framework, m_windowID);
            framework.RequestVisible(OutputWindow);
        }

        public void PostPluginsLoadedInit()
        {
        }

        public CyClosingResult Closing()
        {
            return CyClosingResult.Ok;
        }

        public void Closed()
        {
        }
    }
}
