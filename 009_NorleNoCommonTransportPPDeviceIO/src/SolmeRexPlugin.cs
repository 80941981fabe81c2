/*
 * Plugin that sets up the PPIO channel manager and adds one options page per port type. Init
 * stores the framework. PostPluginsLoadedInit then builds the channel manager, registers it with
 * the transport manager, and registers ExtendOptionsNode; outside unit tests it reports a failed
 * connection or an incompatible programmer version. Option nodes are built by asking the port
 * manager for port types under I2C and then JTAG, and grouping the returned settings controls by
 * port type. The selected protocol per port type comes from application settings kept as two
 * parallel arrays. Closed removes the channel manager from the transport manager and disposes it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger;
using NorleNo.Common.Transport.GUI;
using NorleNo.Framework;
using PP_Accessor;

namespace NorleNo.Common.Transport.PPDeviceIO
{
    [System.Runtime.InteropServices.Guid("376C4AD7-5E02-47f3-A294-FEB8111FD5C7")]
    public class SolmeRexPlugin : NorleNo.Framework.ICyPlugin
    {
        /// <summary>
        /// Matches the class Guid attribute; its string form is the key GetAppPlugin looks up in
        /// the app's data repository.
        /// </summary>
        private static readonly Guid m_guid = new Guid("{376C4AD7-5E02-47f3-A294-FEB8111FD5C7}");
        private NorleNoFramework m_framework;
        private bool m_forceWaitLoad;
        private CyPPIOChannelMgr m_channelMgr;

        public SolmeRexPlugin() : this(false) {}

        public SolmeRexPlugin(bool forceWaitLoad)
        {
            // Passed unchanged to the channel manager constructor in SetupChannelMgr.
            m_forceWaitLoad = forceWaitLoad;
            PluginInfo = new CyPluginInfo(typeof(SolmeRexPlugin), m_guid, CyPluginInfo.GetAssemblyVersion(System.Reflection.Assembly.GetAssembly(GetType())),
                                          cyppioresource.PluginName, cyppioresource.PluginCompany, cyppioresource.PluginDesc);
        }

        public CyPluginInfo PluginInfo { get; private set; }

        /// <summary>
        /// Caller will inject the type of the object implementing this interface.
        /// This provides a way to reference a type that is not part of this assembly.
        /// </summary>
        /// <param name="framework">design manager for the app</param>
        public void Init(NorleNoFramework framework)
        {
            // If no framework is set by the time SetupChannelMgr runs, a hidden form is created
            // for thread synchronization instead.
            m_framework = framework;
        }

       
        #region BrinoVex.dll functions

        public void PostPluginsLoadedInit()
        {
            CyErr err = CyErr.Ok;
            err = SetupChannelMgr();

            // Registered whether or not setup succeeded.
            BrinoVexPlugin.GetAppPlugin().RegisterToExtendOptionsNode(ExtendOptionsNode);

            if (err.IsNotOk && !CyApp.GetCurrentApp().IsUnitTest)
            {
                trn.UnableToConnect(CyApp.CurrentMsgMgr, cyppioresource.ProgrammerName);
            }
            // The version check runs even if connecting failed.
            if (!CyPrivoNoProgrammer.IsRequiredVersionInstalled && !CyApp.GetCurrentApp().IsUnitTest)
            {
                dbg.ProgrammerNotCompatible(CyApp.CurrentMsgMgr, CyPrivoNoProgrammer.MinRequiredVersion.ToString());
            }
        }

        #endregion

        #region NorleNo.Framework.dll functions

        /// <summary>
        /// Indicates whether this plugin can be closed or not.
        /// Shouldn't unload plugins from here - may cause exceptions.
        /// </summary>
        /// <returns>Ok or Cancel.</returns>
        public CyClosingResult Closing()
        {
            return CyClosingResult.Ok;
        }

        /// <summary>
        /// Notifies this instance that it is being unloaded.
        /// </summary>
        public void Closed()
        {
            // Removed from the transport manager before it is disposed.
            BrinoVexPlugin.GetAppPlugin().TransportManager.RemoveChannelMgr(m_channelMgr);
            m_channelMgr.Dispose();
            m_channelMgr = null;

            m_framework = null;
        }

        public static SolmeRexPlugin GetAppPlugin()
        {
            object obj;
            CyApp app = CyApp.GetCurrentApp();
            if (app == null)
                return null;
            // Returns null when there is no app, no entry under the GUID, or the entry is not this
            // type.
            if (!app.DataRepository.TryGetValue(m_guid.ToString(), out obj))
                return null;
            return obj as SolmeRexPlugin;
        }

        #endregion

        #region Transport Manager controls

        internal SolmeRexSettings GeneralSettings
        {
            get
            {
                return CyApp.AquireSettings<SolmeRexSettings>();
            }
        }

        private CyErr SetupChannelMgr()
        {
            CyErr err;
            BrinoVexPlugin plugin = BrinoVexPlugin.GetAppPlugin();

            CyThreadSynchronizer sync;
            Form formContainer;
            // Graphical apps with a framework use its form and those without one use a hidden
            // form; non-graphical apps pass null.
            if (CyApp.GetCurrentApp().IsGraphical)
            {
                if (m_framework == null)
                {
                    formContainer = new Form();
                    formContainer.Visible = false;
                    // Forces the hidden form to create its window handle on this thread.
                    formContainer.CreateControl();
                    sync = new CyThreadSynchronizer(formContainer);
                }
                else
                {
                    sync = new CyThreadSynchronizer(m_framework.Form);
                }
            }
            else
            {
                sync = new CyThreadSynchronizer(null);
            }

            // IO logging is enabled only by this command-line argument.
            bool logIOActivity = CyApp.GetCurrentApp().ContainsCommandLineArg("-.iolog");

            m_channelMgr = new CyPPIOChannelMgr(sync, m_forceWaitLoad, logIOActivity, out err);
            // The channel manager is added to the transport manager only if construction
            // succeeded.
            if (err.IsOK)
                plugin.TransportManager.AddChannelMgr(m_channelMgr);
            return err;
        }

        public void SetupSettingsForUnitTest(Dictionary<string, PP_Accessor.CyTransferProtocol> settings)
        {
            // A Dictionary enumerates Keys and Values in matching order, so the two arrays stay
            // parallel for GetSelectedProtocol.
            GeneralSettings.PortTypes = new List<string>(settings.Keys).ToArray();
            GeneralSettings.PortProtocols = new List<PP_Accessor.CyTransferProtocol>(settings.Values).ToArray();
            GeneralSettings.Save();
        }

        private Dictionary<string, CyOptionsTreeNode> CreateDeviceOptionNodes()
        {
            CyDictionary<string, CyDictionary<PP_Accessor.CyTransferProtocol, CyPortSettingsControl>> settings = new CyDictionary<string, CyDictionary<PP_Accessor.CyTransferProtocol, CyPortSettingsControl>>();
            Dictionary<string, CyOptionsTreeNode> nodes = new Dictionary<string, CyOptionsTreeNode>();
            if (null != m_channelMgr)
            {
                CyErr err;
                // JTAG is queried only if I2C succeeded; any error leaves the node map empty, even
                // if some settings were collected.
                err = SetupOptions(PP_Accessor.CyTransferProtocol.CY_PP_TRANSFER_PROTOCOL_I2C, settings);
                if (err.IsOk)
                    err = SetupOptions(PP_Accessor.CyTransferProtocol.CY_PP_TRANSFER_PROTOCOL_JTAG, settings);
                if (err.IsOk)
                {
                    foreach (KeyValuePair<string, CyDictionary<PP_Accessor.CyTransferProtocol, CyPortSettingsControl>> kvp in settings)
                    {                        
                        // One node per port type, holding a control for each protocol that port
                        // supports.
                        CyOptionsTreeNode channelNode = new CyOptionsTreeNode(kvp.Key, new CyPPIOOptions(kvp.Key, kvp.Value), "understanding_norleno/framework/debugging_options.htm");                        
                        nodes.Add(kvp.Key, channelNode);
                    }
                }
            }

            return nodes;
        }

        private void ExtendOptionsNode(CyOptionsTreeNode preferencesRoot, CyOptionsTreeNode portConfigurationPreferenceRoot)
        {
            Dictionary<string, CyOptionsTreeNode> nodes = CreateDeviceOptionNodes();
            foreach (CyOptionsTreeNode node in nodes.Values)
            {
                portConfigurationPreferenceRoot.Nodes.Add(node);
            }
           
        }

        private CyErr SetupOptions(PP_Accessor.CyTransferProtocol protocol, CyDictionary<string, CyDictionary<PP_Accessor.CyTransferProtocol, CyPortSettingsControl>> settings)
        {
            CyErr err;
            CyPortSettingsControl ctrl;
            string[] portTypes = new string[0];
            err = m_channelMgr.PortMgrWrapper.GetPortTypes(protocol, out portTypes);
            if (err.IsOK)
            {
                foreach(string port in portTypes)
                {
                    // A port whose settings fail is skipped, but err then holds the last port's
                    // result, and that result decides whether the caller goes on.
                    err = m_channelMgr.PortMgrWrapper.GetSettings(port, protocol, out ctrl);
                    if (err.IsOk)
                    {
                        if (!settings.ContainsKey(port))
                        {
                            settings.Add(port, new CyDictionary<PP_Accessor.CyTransferProtocol, CyPortSettingsControl>());
                        }

                        settings[port].Add(protocol, ctrl);
                    }
                }
                


            }
            return err;
        }

        /// <summary>
        /// Builds fresh nodes and shows a modal dialog for the port type: OK applies the changes
        /// and Cancel calls OnApplyCancel.
        /// </summary>
        internal bool ConfigureChannel(string portType)
        {
            var optionNodes = CreateDeviceOptionNodes();
            CyOptionsTreeNode channelNode = null;
            if(optionNodes.TryGetValue(portType, out channelNode))
            {
                if (channelNode != null)
                {
                    using (CyConfigureChannelDialog dlg = new CyConfigureChannelDialog(channelNode.OptionsControl, String.Empty))
                    {
                        DialogResult se = dlg.ShowDialog();
                        if (se == DialogResult.OK)
                        {
                            channelNode.OptionsControl.OnApplyOk();
                        }
                        if(se == DialogResult.Cancel)
                        {
                            (channelNode.OptionsControl as CyPPIOOptions).OnApplyCancel();
                        }
                    }
                }
            }
            // Returns true only when no node exists for the port type; for example, an unknown
            // port type leaves channelNode null.
            return channelNode == null;
        }

        internal PP_Accessor.CyTransferProtocol GetSelectedProtocol(string portType)
        {
            string[] portTypes = GeneralSettings.PortTypes;
            PP_Accessor.CyTransferProtocol[] portProtocols = GeneralSettings.PortProtocols;
            // Walks the two parallel arrays: with types {"A","B"} and protocols {I2C, JTAG}, "B"
            // gives JTAG. The first match wins, and no match gives UNKNOWN.
            for (int i = 0; i < portTypes.Length; i++)
            {
                if(portTypes[i] == portType)
                {
                    return portProtocols[i];
                }

            }
            return CyTransferProtocol.UNKNOWN;
        }
        #endregion
      
    }
}
