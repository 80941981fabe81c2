using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
    /// <summary>
    /// The toolchains the projects build with, by ID. The framework creates it with the other
    /// plug-ins; a project registers the toolchain of its bin folder when it is opened.
    /// </summary>
    [Guid("7B1D2C9E-4A63-4E0F-8D25-93C6F1A2B7E4")]
    public class CyToolchainMgr : ICyPlugin
    {
        private readonly Dictionary<Guid, ICyToolChain> m_toolchains = new Dictionary<Guid, ICyToolChain>();

        public CyToolchainMgr()
        {
            PluginInfo = new CyPluginInfo(typeof(CyToolchainMgr), typeof(CyToolchainMgr).GUID,
                                          CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(GetType())),
                                          "Toolchains", "Northwind Microsystems", "Toolchain Manager Plugin");
        }

        public CyPluginInfo PluginInfo { get; private set; }

        /// <summary>
        /// The loaded instance, or null when none is loaded.
        /// </summary>
        public static CyToolchainMgr GetAppPlugin()
        {
            object data;
            CyApp app = CyApp.GetCurrentApp();
            return app != null && app.DataRepository.TryGetValue(typeof(CyToolchainMgr).GUID.ToString(), out data) ? data as CyToolchainMgr : null;
        }

        /// <summary>
        /// The toolchain registered under the ID, or null.
        /// </summary>
        public ICyToolChain GetToolchain(Guid id)
        {
            ICyToolChain toolchain;
            lock (m_toolchains)
            {
                return m_toolchains.TryGetValue(id, out toolchain) ? toolchain : null;
            }
        }

        public void AddToolchain(ICyToolChain toolchain)
        {
            lock (m_toolchains)
            {
                m_toolchains[toolchain.ID] = toolchain;
            }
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
