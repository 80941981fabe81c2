using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    /// <summary>
    /// The plug-in that knows the installed kit add-ins and the device tags they unlock. Devices
    /// tagged for a kit are shown only when such a tag is present; with no kit add-in installed
    /// no tag is.
    /// </summary>
    [Guid("3C8E5B52-61D4-4F0B-A7A9-5E2D9B1C4F13")]
    public class CyAddinManager : ICyPlugin
    {
        private readonly HashSet<string> m_kitDeviceTags = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public CyAddinManager()
        {
            PluginInfo = new CyPluginInfo(typeof(CyAddinManager), typeof(CyAddinManager).GUID, CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(GetType())),
                                          "Add-in Manager", "Northwind Microsystems", "Add-in Manager Plugin");
        }

        public CyPluginInfo PluginInfo { get; private set; }

        /// <summary>
        /// The loaded instance, or null when none is loaded.
        /// </summary>
        public static CyAddinManager GetAppPlugin()
        {
            object data;
            CyApp app = CyApp.GetCurrentApp();
            return app != null && app.DataRepository.TryGetValue(typeof(CyAddinManager).GUID.ToString(), out data) ? data as CyAddinManager : null;
        }

        public bool IsKitDeviceTagPresent(string tag)
        {
            return m_kitDeviceTags.Contains(tag);
        }

        public void Init(NorleNoFramework framework)
        {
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
