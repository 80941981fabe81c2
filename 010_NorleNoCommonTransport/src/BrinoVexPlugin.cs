using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Framework;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// The transport plug-in: holds the transport manager that the channel plug-ins register
    /// with, and the Tools > Options pages of the transport, which other plug-ins can extend. The
    /// GUID is the key under which GetAppPlugin finds the running instance.
    /// </summary>
    [Guid("007283F3-8D60-4C86-8260-821FD530E17D")]
    public class BrinoVexPlugin : ICyPlugin
    {
        private const string HELP_TOPIC = "understanding_norleno/framework/debugging_options.htm";

        private readonly List<Action<CyOptionsTreeNode, CyOptionsTreeNode>> m_optionsExtenders =
            new List<Action<CyOptionsTreeNode, CyOptionsTreeNode>>();

        public BrinoVexPlugin()
        {
            PluginInfo = new CyPluginInfo(typeof(BrinoVexPlugin), typeof(BrinoVexPlugin).GUID,
                CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(GetType())),
                "Transport", "Northwind Microsystems", "Transport Plugin");
            TransportManager = new BrinoVexMgr();
        }

        public CyPluginInfo PluginInfo { get; private set; }

        public BrinoVexMgr TransportManager { get; private set; }

        /// <summary>
        /// Without a framework (a run with no window) there are no images or options to add.
        /// </summary>
        public void Init(NorleNoFramework framework)
        {
            if (framework != null)
            {
                BrinoVexImage.AddImageStrips(framework.ImageStrips);
                framework.RegisterOptionsPage(f => CreateOptionsNode());
            }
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
            TransportManager.Dispose();
        }

        /// <summary>
        /// The extender is called each time the options are shown, with the transport's root node
        /// and its port configuration node.
        /// </summary>
        public void RegisterToExtendOptionsNode(Action<CyOptionsTreeNode, CyOptionsTreeNode> extender)
        {
            m_optionsExtenders.Add(extender);
        }

        /// <summary>
        /// Returns null when there is no current app or no plug-in stored under this type's GUID.
        /// </summary>
        public static BrinoVexPlugin GetAppPlugin()
        {
            object data;
            CyApp app = CyApp.GetCurrentApp();
            if (app != null && app.DataRepository.TryGetValue(typeof(BrinoVexPlugin).GUID.ToString(), out data))
            {
                return data as BrinoVexPlugin;
            }
            return null;
        }

        private CyOptionsTreeNode CreateOptionsNode()
        {
            var root = new CyOptionsTreeNode("Program/Debug", HELP_TOPIC);
            var ports = new CyOptionsTreeNode("Port Configuration", HELP_TOPIC);
            root.Nodes.Add(ports);
            root.Nodes.Add(new CyOptionsTreeNode("Device Configuration", new CyDeviceConfigurationOptions(), HELP_TOPIC));
            foreach (Action<CyOptionsTreeNode, CyOptionsTreeNode> extender in m_optionsExtenders)
            {
                extender(root, ports);
            }
            return root;
        }
    }
}
