/*
 * Holds the PrivoNo executable project and build provider that the debugger works against, and
 * answers its path, file, breakpoint, watch and build queries from them. The constructor
 * subscribes to three sources: project switches from the project manager, debug state changes from
 * the backend wrapper, and Debug_Data_Changed batches from the refresh manager. Each of them ends
 * in UpdateDataProviders, which re-reads the workspace's current project, rebuilds the build
 * provider and reports the device through the ProjectChanged callback. The constructor does not
 * refresh, so both fields stay null until the first of those events arrives. Dispose undoes every
 * subscription the constructor made.
 */
namespace NorleNo.Common.Debugger
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using NorleNo.Common.Base;
    using NorleNo.Common.Db.DeviceDb;
    using NorleNo.Common.Db.DeviceDb.Catalog;
    using NorleNo.Common.ProjMgmt;
    using NorleNo.Common.ProjMgmt.Model;
    using NorleNo.Common.ProjMgmt.Toolchains;
    using NorleNo.Framework;
    using NorleNo.JalneMex;

    /// <summary>
    /// Bridges the project manager and the debugger. It keeps the PrivoNo executable project and build
    /// provider that were current at the last refresh, and answers path, file, breakpoint, watch
    /// and build queries from them. Most members return empty, null or false while no such project
    /// is held.
    /// </summary>
    public class CyProjectDebugData : ICyRfrReceivingClient, IDisposable
    {

        /// <summary>
        /// Callback shape passed to the constructor. It receives the held project's selected
        /// device, or null when there is none.
        /// </summary>
        public delegate void ProjectChanged(ICyDcDevice newDevice);

        /// <summary>
        /// Invoked directly at the end of every refresh that is not skipped, so the constructor
        /// must be given a non-null delegate.
        /// </summary>
        private readonly ProjectChanged m_projChanged;

        /// <summary>
        /// Non-null only while the held project has a selected device. A new instance is created on
        /// each refresh rather than being updated in place.
        /// </summary>
        private ICyCheckBuild m_activeDebugBuildProvider;
        /// <summary>
        /// Null when there is no workspace or when the current project is not a
        /// CyPrjMgmtProjectPrivoNoExe. It is assigned only in UpdateDataProviders.
        /// </summary>
        private CyPrjMgmtProjectPrivoNoExe m_activeDebugProject;

        /// <summary>
        /// Each subscription is made only if its host object exists, so a missing plugin leaves
        /// that trigger unconnected without raising an error.
        /// </summary>
        public CyProjectDebugData(ProjectChanged projChanged, GarneZaProvider debugProvider)
        {
            m_projChanged = projChanged;
            CyApp app = CyApp.GetCurrentApp();
            if (app != null)
            {
                app.RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.Debug_Data_Changed, this);
            }
            CyPrjMgr appProject = CyPrjMgr.GetAppPlugin();
            if (appProject != null)
            {
                // The project manager keeps this provider until Dispose sets it back to null.
                appProject.DebuggerProvider = debugProvider;
                appProject.CurrentProjectChanged += HandlePrjChanged;
            }
            GarneZaPlugin debugPlugin = GarneZaPlugin.GetAppPlugin();
            if (debugPlugin != null)
            {
                debugPlugin.BackendWrapper.OnDebugStateChanged += BackendWrapperOnOnDebugStateChanged;
            }
        }

        /// <summary>
        /// Fallback path used while no project is held: DebugFile returns it, DoesDebugFileExist
        /// checks it first, and ProjectDir cuts the project folder out of it.
        /// </summary>
        public string TempDebugFile { get; set; }

        /// <summary>
        /// Returns the build toolbar's ID from the project manager, rendered as a string.
        /// </summary>
        public static string ProjectToolBar
        {
            get { return CyPrjMgr.BuildToolbarID.ToString(); }
        }

        public static void ShowWorkspaceExplorer()
        {
            CyPrjMgr projPlug = CyPrjMgr.GetAppPlugin();
            projPlug.ExplorerWindow.UserActivate();
        }

        /// <summary>
        /// The toolchain context comes from the given project, but the configuration always comes
        /// from the held project's workspace, so every dependency is resolved under the active
        /// workspace configuration. Callers use this only while m_activeDebugProject is non-null.
        /// </summary>
        private CyBuildContext GetBuildContext(CyPrjMgmtProject proj)
        {
            return new CyBuildContext(proj.CurrentToolchainContext, m_activeDebugProject.Workspace.CurrentConfig);
        }

        /// <summary>
        /// Returns an empty string when no project or toolchain is present. Otherwise it returns
        /// the toolchain's hex target path with its slashes made uniform.
        /// </summary>
        public string HexFile
        {
            get
            {
                string hexFile = string.Empty;
                CyPrjMgmtProject project = m_activeDebugProject;
                if (project != null)
                {
                    ICyToolChain toolChain = project.GetCurrentToolchain();
                    if (toolChain != null)
                    {
                        hexFile = toolChain.GetHexTargetFile(project, GetBuildContext(project));
                        hexFile = CyPathUtil.MakeSlashesUniform(hexFile);
                    }
                }
                
                return hexFile;
            }
        }

        /// <summary>
        /// Unlike HexFile, the fallback here is TempDebugFile, which may be null. When a toolchain
        /// is available, its debug target path replaces TempDebugFile, even if TempDebugFile is
        /// set.
        /// </summary>
        public string DebugFile
        {
            get
            {
                string debugFile = TempDebugFile;
                CyPrjMgmtProject project = m_activeDebugProject;
                if (project != null)
                {
                    ICyToolChain toolChain = project.GetCurrentToolchain();
                    if (toolChain != null)
                    {
                        debugFile = toolChain.GetDebugTargetFile(project, GetBuildContext(project));
                        debugFile = CyPathUtil.MakeSlashesUniform(debugFile);
                    }
                }
                
                return debugFile;
            }
        }

        /// <summary>
        /// Breakpoints are stored as the project's custom data under the GUID of the
        /// CyBreakpointList type. The getter returns null when nothing is stored, unlike
        /// WatchedVariables, which returns an empty list.
        /// </summary>
        public CyBreakpointList Breakpoints
        {
            get
            {
                CyBreakpointList breakpoints = null;
                CyPrjMgmtProject project = m_activeDebugProject;
                if (project != null)
                {
                    System.Xml.Serialization.IXmlSerializable data = project.GetCustomData(typeof(CyBreakpointList).GUID);
                    if ((null != data) && (data is CyBreakpointList))
                    {
                        breakpoints = (CyBreakpointList)data;
                        // The anchor is reassigned on every read, so the list resolves its paths
                        // against the folder of the project held at that moment.
                        breakpoints.CanonicalAnchor = project.VirtualDirectoryName;
                    }
                }

                return breakpoints;
            }
            // Stores the value under the GUID of its runtime type. It needs a held project and a
            // non-null value.
            set
            {
                CyBreakpointList breakpoints = value as CyBreakpointList;
                breakpoints.CanonicalAnchor = m_activeDebugProject.VirtualDirectoryName;
                m_activeDebugProject.RegisterCustomData(breakpoints.GetType().GUID, breakpoints);
            }
        }

        /// <summary>
        /// Returns null when no project is held. When the project has no stored list, it returns a
        /// new empty list that is not registered, so changes to that list persist only if it is
        /// assigned back through the setter.
        /// </summary>
        public CyWatchedVariableList WatchedVariables
        {
            get
            {
                CyWatchedVariableList watchVars = null;
                if (m_activeDebugProject != null)
                {
                    System.Xml.Serialization.IXmlSerializable data = m_activeDebugProject.GetCustomData(typeof(CyWatchedVariableList).GUID);
                    if ((null != data) && (data is CyWatchedVariableList))
                    {
                        watchVars = (CyWatchedVariableList)data;
                    }
                    if (watchVars == null)
                    {
                        watchVars = new CyWatchedVariableList();
                    }
                }

                return watchVars;
            }
            set
            {
                CyWatchedVariableList watchVars = value as CyWatchedVariableList;
                // Stored under the same type-GUID key that the getter looks up.
                m_activeDebugProject.RegisterCustomData(watchVars.GetType().GUID, watchVars);
            }
        }

        /// <summary>
        /// Returns null both when no project is held and when the held project has no device
        /// selected.
        /// </summary>
        public ICyDcDevice SelectedDevice
        {
            get
            {
                ICyDcDevice device = null;
                if (m_activeDebugProject != null)
                {
                    device = m_activeDebugProject.SelectedDevice;
                }
                return device;
            }
        }

        /// <summary>
        /// Defaults to true, including when no project is held.
        /// </summary>
        public bool CanDebugToMain
        {
            get
            {
                bool canDebug = true;
                // Debugging to main is refused only for a PrivoNo_3_LP build whose debug target is
                // the bootloader.
                if ((m_activeDebugProject != null) && (m_activeDebugProject.BuildVariation == DralaLixProjectVariation.PrivoNo_3_LP))
                {
                    if (m_activeDebugProject.DebugTarget == DralaLixProjectDebugTarget.DebugBootLoader)
                    {
                        canDebug = false;
                    }
                }
                return canDebug;
            }
        }

        /// <summary>
        /// Returns the project's virtual name with uniform slashes, or an empty string when no
        /// project is held.
        /// </summary>
        public string ProjectPath
        {
            get
            {
                if (m_activeDebugProject == null)
                {
                    return string.Empty;
                }
                return CyPathUtil.MakeSlashesUniform(m_activeDebugProject.VirtualName);
            }
        }

        /// <summary>
        /// Uses the held project's directory when one exists. Without a project, it falls back to
        /// the part of TempDebugFile up to the first ".cydsn".
        /// </summary>
        public string ProjectDir
        {
            get
            {
                string proj = string.Empty;

                if (m_activeDebugProject == null)
                {
                    // Attempt to get the project directory from the TempDebugFile.
                    string tmpDebugFile = TempDebugFile;
                    if (tmpDebugFile != null && tmpDebugFile.Contains(".cydsn"))
                    {
                        // For example, "C:/w/Blinky.cydsn/out/a.elf" gives "C:/w/Blinky.cydsn". If
                        // the path has no ".cydsn", the result stays empty.
                        proj = tmpDebugFile.Substring(0, tmpDebugFile.IndexOf(".cydsn") + ".cydsn".Length);
                    }
                }
                else
                {
                    proj = CyPathUtil.MakeSlashesUniform(m_activeDebugProject.VirtualDirectoryName);
                }

                return proj;
            }
        }

        /// <summary>
        /// Looks up the held project's toolchain by ID through the toolchain manager and returns
        /// the first compiler bin directory it reports. Returns an empty string when no project is
        /// held.
        /// </summary>
        public string ToolchainBinDirectory
        {
            get
            {
                string toolBinDir;
                if (m_activeDebugProject != null)
                {
                    Guid toolChainID = m_activeDebugProject.CurrentToolchainContext.ToolchainID;
                    ICyToolChain toolChain = CyToolchainMgr.GetAppPlugin().GetToolchain(toolChainID);
                    toolBinDir = toolChain.GetToolBinDirs(CyToolChainTool.Compiler)[0];
                }
                else
                {
                    toolBinDir = string.Empty;
                }

                return toolBinDir;
            }
        }

        /// <summary>
        /// Builds the directories the backend searches for sources. A normal build walks the active
        /// project and its code dependencies. A bootloader debug target takes its paths from the
        /// bootloader's .cydsn folder instead. Returns an empty sequence when no project is held.
        /// </summary>
        public IEnumerable<String> SourcePaths
        {
            get
            {
                CyVector<string> sourcePaths = new CyVector<string>();
                if (m_activeDebugProject != null)
                {
                    CyErr err;
                    List<string> includes;
                    CyPathUtil pathUtil = new CyPathUtil();
                    if (m_activeDebugProject == null || m_activeDebugProject.DebugTarget != DralaLixProjectDebugTarget.DebugBootLoader)
                    {
                        // Get project dependencies, which include custom component projects along with the active project.
                        List<CyPrjMgmtProject> dependencies = m_activeDebugProject.Workspace.GetCodeDependencyProjects(m_activeDebugProject,
                            CyPrjMgmtDependencySetFlags.Project, out err);
                        // The active project is put first so that its paths come ahead of its
                        // dependencies' paths.
                        dependencies.Insert(0, m_activeDebugProject);

                        // If the dependency lookup fails, nothing is added and the result is
                        // empty.
                        if (err.IsOk)
                        {
                            string installLocation = CyApp.GetCurrentApp().InstallLocation;
                            foreach (CyPrjMgmtProject project in dependencies)
                            {
                                // err is shared across the whole walk and is overwritten by the
                                // include lookup and by canonicalization. If a project leaves it
                                // failed, all remaining projects are skipped.
                                if (err.IsOk)
                                {
                                    // Only library and executable projects contribute paths. Other
                                    // dependency kinds are passed over.
                                    if (project is CyPrjMgmtProjectLib || project is CyPrjMgmtProjectExe)
                                    {
                                        // Filter out system components from the dependencies, since they do not need to be added to the path.
                                        if (!project.VirtualDirectoryName.StartsWith(installLocation, StringComparison.OrdinalIgnoreCase))
                                        {
                                            includes = project.GetIncludePath(GetBuildContext(project), ref err);
                                            if (err.IsOk)
                                            {
                                                foreach (string inc in includes)
                                                {
                                                    string incPath = inc;
                                                    if (!CyPathUtil.IsCanonical(inc))
                                                    {
                                                        // Canonize relative include paths using the project folder as an anchor, because the include paths
                                                        // we send to the backend are relative to garneza.exe, and are not canonical for custom components.
                                                        // This also does nothing for absolute paths.
                                                        incPath = pathUtil.CreateCanonical(inc, project.VirtualDirectoryName, out err);
                                                    }
                                                    // Include paths are added as given, duplicates
                                                    // included. Only item directories get the
                                                    // case-insensitive duplicate check below.
                                                    if (err.IsOK)
                                                    {
                                                        sourcePaths.Add(incPath);
                                                    }
                                                }
                                            }

                                            // Also add project folder relative paths
                                            foreach (CyPrjMgmtItem item in project.Items)
                                            {
                                                // Each item's directory is added once, compared
                                                // without case against everything collected so far,
                                                // including the include paths.
                                                string path = item.VirtualDirectoryName;
                                                if (!CyBasic.ListContainsStringCaseInsensitive(sourcePaths, path))
                                                {
                                                    sourcePaths.Add(path);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Get paths for debug bootloadable, which will need to find includes from generated source.
                        CyBootloadableBuildData bootloadableData;
                        // Bootloader debug target: the paths come from the bootloadable build data
                        // rather than from the dependency walk.
                        err = m_activeDebugProject.GetBootloadableData(out bootloadableData);
                        if (err.IsOK)
                        {
                            // Add bootloader file path, including generated source.
                            string debugBootloader = bootloadableData.BootloaderHexFilePath;
                            // For example, a BootloaderHexFilePath of "../Boot.cydsn/out/b.hex" is
                            // cut to "../Boot.cydsn", then combined with the project directory and
                            // passed through RemoveRelatives. Without ".cydsn" in the path, this
                            // branch adds nothing.
                            int index = debugBootloader.IndexOf(".cydsn");
                            if (index >= 0)
                            {
                                debugBootloader = debugBootloader.Substring(0, index + ".cydsn".Length);
                                debugBootloader = Path.Combine(m_activeDebugProject.VirtualDirectoryName, debugBootloader);
                                debugBootloader = CyPathUtil.RemoveRelatives(debugBootloader);
                                sourcePaths.Add(debugBootloader);
                                // The generated-files subfolder is added next to the bootloader
                                // folder so that generated headers can be found.
                                sourcePaths.Add(Path.Combine(debugBootloader, CyPrjMgmtProjectPrivoNoExe.GenFilesDirName));

                                // Add other workspace paths.
                                // Don't use the project's include paths though, or every source path will be in the paths twice.
                                includes = m_activeDebugProject.GetIncludePath(GetBuildContext(m_activeDebugProject), ref err);
                                if (err.IsOk)
                                {
                                    // Removes the first entry that exactly equals the project
                                    // directory string. An entry that differs only in slashes or
                                    // case stays in the list.
                                    includes.Remove(m_activeDebugProject.VirtualDirectoryName);

                                    foreach (string inc in includes)
                                    {
                                        string incPath = inc;
                                        if (!CyPathUtil.IsCanonical(inc))
                                        {
                                            // Canonize relative include paths using the project folder as an anchor, because the include paths
                                            // we send to the backend are relative to garneza.exe, and are not canonical for custom components.
                                            // This also does nothing for absolute paths.
                                            incPath = pathUtil.CreateCanonical(inc, m_activeDebugProject.VirtualDirectoryName, out err);
                                        }
                                        if (err.IsOK)
                                        {
                                            sourcePaths.Add(incPath);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                return sourcePaths;
            }
        }

        /// <summary>
        /// Also true when no build provider exists, so having no project or no selected device
        /// counts as out of date.
        /// </summary>
        public bool IsProjectOutOfDate
        {
            get { return m_activeDebugBuildProvider == null || m_activeDebugBuildProvider.IsProjectUpToDate() == CyPrjMgmtBuildStatus.OutOfDate; }
        }

        /// <summary>
        /// False when no build provider exists. Otherwise it is whatever the provider reports.
        /// </summary>
        public bool DoesBuildFileExist
        {
            get { return m_activeDebugBuildProvider != null && m_activeDebugBuildProvider.DoesBuildFileExist(); }
        }

        /// <summary>
        /// TempDebugFile is checked first, and File.Exists returns false for a null path. The
        /// second test requires both a held project and an existing build file.
        /// </summary>
        public bool DoesDebugFileExist()
        {
            // If the debug file exists, but is not the build file, then this is a special debug case
            // and we should not care about the build file's existence.
            // (This could happen, e.g. launching from a standalone/debug project).

            if (File.Exists(TempDebugFile)) return true;

            return m_activeDebugProject != null && DoesBuildFileExist;
        }

        /// <summary>
        /// False when no build provider exists, so callers see no build in progress while no device
        /// is selected.
        /// </summary>
        public bool BuildInProgress
        {
            get { return m_activeDebugBuildProvider != null && m_activeDebugBuildProvider.BuildInProgress; }
        }

        /// <summary>
        /// Returns Guid.Empty when no project is held.
        /// </summary>
        public Guid ActiveDataReporterProjectID
        {
            get
            {
                if (m_activeDebugProject != null)
                {
                    return m_activeDebugProject.DataReporterProjectID;
                }
                else
                {
                    return Guid.Empty;
                }
            }
        }

        /// <summary>
        /// Returns a new empty list on each call when no build provider exists.
        /// </summary>
        public IEnumerable<string> BuildFiles
        {
            get
            {
                return m_activeDebugBuildProvider != null ? m_activeDebugBuildProvider.BuildFiles : new List<string>();
            }
        }

        /// <summary>
        /// Returns false without starting a build when no provider exists. In that case the
        /// callback is not passed on to anything.
        /// </summary>
        public bool BuildProject(BuildDone callback)
        {
            return m_activeDebugBuildProvider != null && m_activeDebugBuildProvider.BuildProject(callback);
        }

        /// <summary>
        /// Goes straight to the project manager and does not depend on the held project.
        /// </summary>
        public bool OpenItem(string file)
        {
            return CyPrjMgr.GetAppPlugin().OpenItem(file);
        }

        /// <summary>
        /// Returns null when no project is held. Otherwise it asks the project's DWRMgr for the
        /// model of the given type.
        /// </summary>
        public ICyResourceModel GetResourceModel(CyResourceType type)
        {
            ICyResourceModel model = null;
            if (m_activeDebugProject != null)
            {
                model = m_activeDebugProject.DWRMgr.GetResourceModel(type);
            }
            return model;
        }

        /// <summary>
        /// The event arguments are not used. The handler always re-reads the workspace's current
        /// project.
        /// </summary>
        private void HandlePrjChanged(object sender, CyPrjMgmtWrkspcCurPrjChangeEventArgs e)
        {
            UpdateDataProviders();
        }

        /// <summary>
        /// Every debug state change triggers a refresh attempt. While a session is HALTED or
        /// RUNNING, UpdateDataProviders skips it.
        /// </summary>
        private void BackendWrapperOnOnDebugStateChanged(object sender, CyDebugStateEventArgs cyDebugStateEventArgs)
        {
            UpdateDataProviders();
        }

        void ICyRfrReceivingClient.ProcessTkt(List<ICyRfrTkt> tickets)
        {
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            foreach (ICyRfrTkt tkt in tickets)
            {
                CyPrjMgmtProjectPrivoNoExe activeProject = tkt.Project as CyPrjMgmtProjectPrivoNoExe;
                // The current project is read again for each item in the batch. It is null when
                // there is no workspace or when the current project is not a PrivoNo executable.
                CyPrjMgmtProjectPrivoNoExe currentProject = prjMgr.CurrentWrkspc == null ? null : prjMgr.CurrentWrkspc.CurrentProject as CyPrjMgmtProjectPrivoNoExe;

                // Only tickets for the current PrivoNo executable project with a selected device
                // cause a refresh. Several matching tickets in one batch refresh once each.
                if (currentProject != null && activeProject == currentProject && currentProject.SelectedDevice != null)
                {
                    UpdateDataProviders();
                }
            }
        }

        private void UpdateDataProviders()
        {
            // Update the data providers, since the project may have been switched.
            GarneZaPlugin debugPlugin = GarneZaPlugin.GetAppPlugin();
            // Refreshes unless a session has the target HALTED or RUNNING. During a session,
            // project switches and tickets are ignored, and the previously held project and build
            // provider stay in use.
            if (debugPlugin.BackendWrapper.RunStatus != CyAutoDbgRunState.HALTED && debugPlugin.BackendWrapper.RunStatus != CyAutoDbgRunState.RUNNING)
            {
                CyPrjMgr projPlug = CyPrjMgr.GetAppPlugin();
                CyPrjMgmtWrkspc wrkspc = projPlug.CurrentWrkspc;
                ICyDcDevice device;
                if (wrkspc == null)
                {
                    m_activeDebugProject = null;
                    device = null;
                }
                else
                {
                    m_activeDebugProject = wrkspc.CurrentProject as CyPrjMgmtProjectPrivoNoExe;
                    device = m_activeDebugProject == null ? null : m_activeDebugProject.SelectedDevice;
                }
                // A device can only be non-null when both the workspace and the project are
                // non-null, so the provider is built only from a real workspace and project.
                m_activeDebugBuildProvider = device == null ? null : new CyPrjMgmtDebugBuildProvider(wrkspc, m_activeDebugProject);

                // Runs on every refresh. It gets a null device when there is no workspace, when
                // the current project is not a PrivoNo executable, or when no device is selected.
                m_projChanged(device);
            }
        }


        #region IDisposable Members

        /// <summary>
        /// Dispose managed resources.
        /// </summary>
        public void Dispose()
        {
            // Finalization is suppressed because the explicit call has already removed the
            // subscriptions.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose managed resources.
        /// </summary>
        ~CyProjectDebugData()
        {
            // Called with false, so the finalizer removes no subscriptions and touches no other
            // objects.
            Dispose(false);
        }

        /// <summary>
        /// Dispose managed resources.
        /// </summary>
        /// <param name="wasUser">True if disposing has been requested by the user, false if invoked by the garbage collector.</param>
        protected virtual void Dispose(bool wasUser)
        {
            // The unsubscriptions run only on an explicit Dispose. They reach other managed
            // objects, which must not be used from a finalizer.
            if (wasUser)
            {
                CyApp app = CyApp.GetCurrentApp();
                if (app.RfrMgr != null)
                {
                    app.RfrMgr.UnRegisterAsReceivingClient(CyRfrMgrAction.Debug_Data_Changed, this);
                }
                CyPrjMgr appProject = CyPrjMgr.GetAppPlugin();
                if (appProject != null)
                {
                    appProject.CurrentProjectChanged -= HandlePrjChanged;
                    // Clearing the provider reverses the assignment made in the constructor.
                    appProject.DebuggerProvider = null;
                }
                GarneZaPlugin debugPlugin = GarneZaPlugin.GetAppPlugin();
                if (debugPlugin != null && debugPlugin.BackendWrapper != null)
                {
                    debugPlugin.BackendWrapper.OnDebugStateChanged -= BackendWrapperOnOnDebugStateChanged;
                }
            }
        }

        #endregion
    }
}
