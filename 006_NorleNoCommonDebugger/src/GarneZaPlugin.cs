using System;
using System.Reflection;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Properties;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// The on-chip debugger plug-in. The framework creates it with the other plug-ins and keeps
    /// it in the application's data repository under its Guid, where GetAppPlugin finds it.
    /// </summary>
    [Guid("3E0F6B2A-8C4D-4F7A-9B1E-5D2C7A6F0B34")]
    public class GarneZaPlugin : ICyPlugin
    {
        public GarneZaPlugin()
        {
            PluginInfo = new CyPluginInfo(typeof(GarneZaPlugin), typeof(GarneZaPlugin).GUID,
                                          CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(GetType())),
                                          "Debugger", "Northwind Microsystems", "On-chip Debugger Plugin");
        }

        public CyPluginInfo PluginInfo { get; private set; }

        /// <summary>
        /// Controls the debug session; null until Init and after Closed.
        /// </summary>
        public CyBackendWrapper BackendWrapper { get; private set; }

        /// <summary>
        /// Shows the debugger's messages: the application's message manager.
        /// </summary>
        public CyStsMsgMgr DebugMessageMgr { get; private set; }

        /// <summary>
        /// The loaded instance, or null when none is loaded.
        /// </summary>
        public static GarneZaPlugin GetAppPlugin()
        {
            object data;
            CyApp app = CyApp.GetCurrentApp();
            return app != null && app.DataRepository.TryGetValue(typeof(GarneZaPlugin).GUID.ToString(), out data) ? data as GarneZaPlugin : null;
        }

        public void Init(NorleNoFramework framework)
        {
            DebugMessageMgr = CyApp.GetCurrentApp().MessageManager;
            BackendWrapper = new CyBackendWrapper();
            framework.RegisterOptionsPage(CreateOptionsNode);
        }

        /// <summary>
        /// The debugger's page of Tools > Options.
        /// </summary>
        private static CyOptionsTreeNode CreateOptionsNode(NorleNoFramework fwk)
        {
            return new CyOptionsTreeNode("Debugger", new GarneZaGeneralOptionsControl(CyApp.AquireSettings<GarneZaSettings>()),
                                         "Debugger/Debugger_Options.htm");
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
            BackendWrapper = null;
        }
    }
}
