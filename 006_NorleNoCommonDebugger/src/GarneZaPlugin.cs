using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Debugger.GDB;
using NorleNo.Common.Debugger.Properties;
using NorleNo.JalneMex;
using NorleNo.Common.Transport;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// The on-chip debugger plug-in. The framework creates it with the other plug-ins and keeps
    /// it in the application's data repository under its Guid, where GetAppPlugin finds it. Init
    /// builds the hardware manager and the backend wrapper; once every plug-in is in, the
    /// interface manager with the Debug menu and windows, the provider for the editors and the
    /// project's debug data follow. The debugger of a device (its GDB back end) and the target providers come
    /// from the architecture assemblies of the install, found by their types.
    /// </summary>
    [Guid("3E0F6B2A-8C4D-4F7A-9B1E-5D2C7A6F0B34")]
    public class GarneZaPlugin : ICyPlugin
    {
        private readonly object m_backendLock = new object();
        private readonly List<ICyTargetProvider> m_targetProviders = new List<ICyTargetProvider>();
        private NorleNoFramework m_framework;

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

        public CyDebugHardwareMgr HardwareManager { get; private set; }

        public CyInterfaceMgr DebugInterfaceMgr { get; private set; }

        /// <summary>
        /// The debugger's services for the editors and the project manager.
        /// </summary>
        public GarneZaProvider DebuggerProvider { get; private set; }

        public CyProjectDebugData ProjectData { get; private set; }

        /// <summary>
        /// The debugger loaded for the debug project's device; null while none is.
        /// </summary>
        public CyDebugger ActiveDebugger { get; private set; }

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
            HardwareManager = new CyDebugHardwareMgr(m_backendLock);
            BackendWrapper = new CyBackendWrapper();
            m_framework = framework;
            framework.RegisterOptionsPage(CreateOptionsNode);
        }

        /// <summary>
        /// The debug project or its device changed: the debugger of the device is loaded, and the
        /// breakpoints become the project's.
        /// </summary>
        private void HandleProjectChanged(ICyDcDevice newDevice)
        {
            // A running session (an attach with only a debug file has no project) keeps its debugger.
            if (newDevice == null && BackendWrapper.RunStatus != CyAutoDbgRunState.NONE && BackendWrapper.RunStatus != CyAutoDbgRunState.UNINITIALIZED)
            {
                return;
            }
            LoadDebugger(newDevice);
            CyBreakpointList breakpoints = ProjectData.Breakpoints;
            if (breakpoints == null && newDevice != null)
            {
                breakpoints = new CyBreakpointList();
                ProjectData.Breakpoints = breakpoints;
            }
            BackendWrapper.BreakpointStore = breakpoints;
        }

        /// <summary>
        /// Loads the debugger of the device: the GDB back end that an architecture assembly gives
        /// for it (a CyGdbBackend with a constructor taking the device). False when there is none.
        /// </summary>
        public bool LoadDebugger(ICyDcDevice device)
        {
            if (device != null && ActiveDebugger != null && ActiveDebugger.Device == device)
            {
                return true;
            }
            CyGdbBackend backend = null;
            if (device != null)
            {
                foreach (Type type in FindTypes(typeof(CyGdbBackend)))
                {
                    ConstructorInfo ctor = type.GetConstructor(new Type[] { typeof(ICyDcDevice) });
                    if (ctor != null)
                    {
                        try
                        {
                            backend = (CyGdbBackend)ctor.Invoke(new object[] { device });
                            break;
                        }
                        catch (TargetInvocationException)
                        {
                            // This back end is not for the device.
                        }
                    }
                }
            }
            ActiveDebugger = backend == null ? null : new CyDebugger(device, backend);
            BackendWrapper.SetBackend(backend);
            return backend != null;
        }

        /// <summary>
        /// The public concrete types of the loaded assemblies and the debugger assemblies of the
        /// install that derive from or implement baseType.
        /// </summary>
        private static IEnumerable<Type> FindTypes(Type baseType)
        {
            string dir = Path.GetDirectoryName(typeof(GarneZaPlugin).Assembly.Location);
            foreach (string file in Directory.GetFiles(dir, "NorleNo.Common.Debugger.*.dll"))
            {
                try
                {
                    Assembly.Load(AssemblyName.GetAssemblyName(file));
                }
                catch (Exception)
                {
                    // Not an assembly that loads here.
                }
            }
            List<Type> found = new List<Type>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!assembly.GetReferencedAssemblies().Any(a => a.Name == typeof(GarneZaPlugin).Assembly.GetName().Name))
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                found.AddRange(types.Where(t => t.IsPublic && !t.IsAbstract && !t.IsInterface && baseType.IsAssignableFrom(t)));
            }
            return found;
        }

        /// <summary>
        /// The debugger's page of Tools > Options.
        /// </summary>
        private static CyOptionsTreeNode CreateOptionsNode(NorleNoFramework fwk)
        {
            return new CyOptionsTreeNode("Debugger", new GarneZaGeneralOptionsControl(CyApp.AquireSettings<GarneZaSettings>()),
                                         "Debugger/Debugger_Options.htm");
        }

        /// <summary>
        /// Once every plug-in has its toolbars and menus (the project manager's Build toolbar gets
        /// the debugger's buttons): the interface manager, the provider and the project's debug
        /// data. The target providers of the architecture assemblies refine the probes' targets.
        /// </summary>
        public void PostPluginsLoadedInit()
        {
            DebugInterfaceMgr = new CyInterfaceMgr(HardwareManager, BackendWrapper, m_framework, DebugMessageMgr, m_backendLock);
            DebuggerProvider = new GarneZaProvider(BackendWrapper, m_framework, DebugMessageMgr, DebugInterfaceMgr, m_backendLock);
            ProjectData = new CyProjectDebugData(HandleProjectChanged, DebuggerProvider);
            m_framework.AutomationApp.SelectedDebugTargetSource = () => HardwareManager.SelectedTarget == null ? null : HardwareManager.SelectedTarget.CreateAutomationProxy();
            foreach (Type type in FindTypes(typeof(ICyTargetProvider)))
            {
                if (type.GetConstructor(Type.EmptyTypes) != null)
                {
                    ICyTargetProvider provider = (ICyTargetProvider)Activator.CreateInstance(type);
                    m_targetProviders.Add(provider);
                    HardwareManager.RegisterTargetProvider(provider);
                }
            }
        }

        public CyClosingResult Closing()
        {
            if (BackendWrapper != null && BackendWrapper.RunStatus != NorleNo.JalneMex.CyAutoDbgRunState.NONE &&
                BackendWrapper.RunStatus != NorleNo.JalneMex.CyAutoDbgRunState.UNINITIALIZED)
            {
                BackendWrapper.StopSession();
            }
            return CyClosingResult.Ok;
        }

        public void Closed()
        {
            foreach (ICyTargetProvider provider in m_targetProviders)
            {
                HardwareManager.UnRegisterTargetProvider(provider);
            }
            m_targetProviders.Clear();
            if (DebugInterfaceMgr != null)
            {
                DebugInterfaceMgr.Dispose();
                DebugInterfaceMgr = null;
            }
            if (ProjectData != null)
            {
                ProjectData.Dispose();
                ProjectData = null;
            }
            if (DebuggerProvider != null)
            {
                DebuggerProvider.Dispose();
                DebuggerProvider = null;
            }
            if (HardwareManager != null)
            {
                HardwareManager.Dispose();
                HardwareManager = null;
            }
            BackendWrapper = null;
        }
    }
}
