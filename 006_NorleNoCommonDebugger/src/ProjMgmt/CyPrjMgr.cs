using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using NorleNo.Framework.FindReplace;
using NorleNo.JalneMex;

namespace NorleNo.Common.ProjMgmt
{
    /// <summary>
    /// The project manager plug-in. It opens a project file (File > Open, a file dropped on the
    /// main window, or OpenItem) as the workspace's project, lists its files in the Workspace
    /// Explorer, builds it from the Build toolbar and writes the build's output to the Build
    /// pane of the Output window. The framework creates it with the other plug-ins and keeps it
    /// in the application's data repository under its Guid, where GetAppPlugin finds it.
    /// </summary>
    [Guid("5C8E2F41-9D7B-4A36-B0E5-2F61C4D8A97B")]
    public class CyPrjMgr : ICyPlugin, ICyCommandTarget
    {
        public static readonly CyUniqueID BuildToolbarID = new CyUniqueID("Build", typeof(CyPrjMgr).GUID, "Build");
        private static readonly CyUniqueID m_explorerID = new CyUniqueID("Workspace", typeof(CyPrjMgr).GUID, "Workspace Explorer");
        private static readonly CyCommandID m_buildID = CyCommandID.ObtainID("Build", "Build");
        // gcc's "file:line:column:" at the start of a message line.
        private static readonly Regex m_gccLocation = new Regex(@"^(.+?):(\d+):(\d+):");

        private NorleNoFramework m_framework;
        private CyOutputWindowPane m_buildOutput;

        public CyPrjMgr()
        {
            PluginInfo = new CyPluginInfo(typeof(CyPrjMgr), typeof(CyPrjMgr).GUID,
                                          CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(GetType())),
                                          "Project Manager", "Northwind Microsystems", "Project Management Plugin");
        }

        public CyPluginInfo PluginInfo { get; private set; }

        /// <summary>
        /// Raised after the workspace's current project has changed.
        /// </summary>
        public event EventHandler<CyPrjMgmtWrkspcCurPrjChangeEventArgs> CurrentProjectChanged;

        /// <summary>
        /// The debugger's services for the project's editors; set by the debugger.
        /// </summary>
        public IGarneZaProvider DebuggerProvider { get; set; }

        /// <summary>
        /// The open workspace, or null when no project is open.
        /// </summary>
        public CyPrjMgmtWrkspc CurrentWrkspc { get; private set; }

        public CyPrjMgmtExplorerWindow ExplorerWindow { get; private set; }

        /// <summary>
        /// The loaded instance, or null when none is loaded.
        /// </summary>
        public static CyPrjMgr GetAppPlugin()
        {
            object data;
            CyApp app = CyApp.GetCurrentApp();
            return app != null && app.DataRepository.TryGetValue(typeof(CyPrjMgr).GUID.ToString(), out data) ? data as CyPrjMgr : null;
        }

        public void Init(NorleNoFramework framework)
        {
            m_framework = framework;

            ExplorerWindow = new CyPrjMgmtExplorerWindow(framework, m_explorerID, this);
            framework.RequestVisible(ExplorerWindow);

            CyButtonCommand build = CyButtonCommand.Obtain(framework, m_buildID, "&Build");
            framework.RegisterCommandHandler(m_buildID, this, BuildClicked);
            CyDockableToolBar toolbar = new CyDockableToolBar(framework, BuildToolbarID);
            toolbar.CommandLinks.Add(build.CreateCommandLink());
            toolbar.DefaultCommandLinks.AddRange(toolbar.CommandLinks.CloneToArray());
            framework.RequestVisible(toolbar);

            CyOutputPlugin output = CyOutputPlugin.GetAppPlugin();
            if (output != null)
            {
                m_buildOutput = new CyOutputWindowPane(CyAutoFwkOutputDisplay.CyAutoFwkOutputDisplay_Build.ToString());
                output.OutputWindow.AddOutputLog(CyAutoFwkOutputDisplay.CyAutoFwkOutputDisplay_Build, m_buildOutput, true);
            }

            framework.RegisterEditorFactory(new CyPrjMgmtFileFactory(this));
            framework.FindReplaceManager.AddScope(new CyFindReplaceScope("Project", "Current Project", true, false,
                state => CurrentWrkspc != null,
                () => CurrentWrkspc == null ? new ICyFindReplaceDoc[0] :
                      CurrentWrkspc.CurrentProject.Items.Select(i => framework.FindReplaceManager.GetDocument(i.VirtualName)).Where(d => d != null)));
            // The framework's own drop handler leaves project files to the project manager.
            framework.Form.DragDrop += FormDragDrop;
        }

        public void PostPluginsLoadedInit()
        {
        }

        public CyClosingResult Closing()
        {
            if (CurrentWrkspc != null)
            {
                CurrentWrkspc.CurrentProject.Save();
            }
            return CyClosingResult.Ok;
        }

        public void Closed()
        {
        }

        /// <summary>
        /// Opens the project file as the workspace's project, in place of the one open before,
        /// which is saved first. A file that cannot be opened leaves the workspace as it was.
        /// </summary>
        public CyErr OpenProject(string file)
        {
            CyPrjMgmtWrkspc wrkspc = new CyPrjMgmtWrkspc();
            CyPrjMgmtProjectPrivoNoExe project;
            CyErr err = CyPrjMgmtProjectPrivoNoExe.Load(wrkspc, file, out project);
            if (err.IsOk)
            {
                CyPrjMgmtProject oldProject = CurrentWrkspc == null ? null : CurrentWrkspc.CurrentProject;
                if (oldProject != null)
                {
                    oldProject.Save();
                }
                wrkspc.CurrentProject = project;
                CurrentWrkspc = wrkspc;
                if (CurrentProjectChanged != null)
                {
                    CurrentProjectChanged(this, new CyPrjMgmtWrkspcCurPrjChangeEventArgs(oldProject, project));
                }
            }
            return err;
        }

        /// <summary>
        /// Opens a project file as the project, and any other file in the editor.
        /// </summary>
        public bool OpenItem(string file)
        {
            CyErr err;
            if (CyPrjMgmtProjectPrivoNoExe.PROJECT_EXTENSION.Equals(Path.GetExtension(file), StringComparison.OrdinalIgnoreCase))
            {
                err = OpenProject(file);
            }
            else
            {
                m_framework.DocumentManager.OpenFile(file, out err);
                if (err.IsNotOk)
                {
                    fmk.ErrorOpeningFile(CyApp.CurrentMsgMgr, file, err.Message);
                }
            }
            return err.IsOk;
        }

        /// <summary>
        /// Clears the Build pane and shows it for a new build.
        /// </summary>
        internal void StartBuildOutput()
        {
            if (m_buildOutput != null)
            {
                m_buildOutput.Clear();
                CyOutputPlugin.GetAppPlugin().OutputWindow.SetSelectedDisplay(CyAutoFwkOutputDisplay.CyAutoFwkOutputDisplay_Build);
            }
        }

        /// <summary>
        /// Adds a line of a build's output to the Build pane; any thread may call it. A line
        /// that starts with gcc's "file:line:column:" leads to that place on a double-click.
        /// </summary>
        internal void WriteBuildOutput(string line)
        {
            if (m_buildOutput != null)
            {
                Match match = m_gccLocation.Match(line);
                CyDocLoc[] locs = null;
                if (match.Success && CurrentWrkspc != null)
                {
                    string file = Path.Combine(CurrentWrkspc.CurrentProject.VirtualDirectoryName, match.Groups[1].Value);
                    locs = new CyDocLoc[] { new CyDocLoc(file, match.Groups[2].Value + "," + match.Groups[3].Value, "line " + match.Groups[2].Value) };
                }
                m_buildOutput.WriteMethod(line, locs);
            }
        }

        /// <summary>
        /// The Build pane of the Output window.
        /// </summary>
        public CyOutputWindowPane BuildOutput
        {
            get { return m_buildOutput; }
        }

        private void FormDragDrop(object sender, DragEventArgs e)
        {
            string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (files != null)
            {
                foreach (string file in files)
                {
                    if (CyPrjMgmtProjectPrivoNoExe.PROJECT_EXTENSION.Equals(Path.GetExtension(file), StringComparison.OrdinalIgnoreCase))
                    {
                        CyErr err = OpenProject(file);
                        if (err.IsNotOk)
                        {
                            fmk.ErrorOpeningFile(CyApp.CurrentMsgMgr, file, err.Message);
                        }
                    }
                }
            }
        }

        private void BuildClicked(object sender, CyCommandClickedEventArgs e)
        {
            CyPrjMgmtDebugBuildProvider provider = new CyPrjMgmtDebugBuildProvider(CurrentWrkspc, CurrentWrkspc.CurrentProject);
            if (provider.IsProjectUpToDate() == CyPrjMgmtBuildStatus.UpToDate)
            {
                StartBuildOutput();
                WriteBuildOutput(string.Format("{0} is up to date.", Path.GetFileName(CurrentWrkspc.CurrentProject.VirtualName)));
            }
            else
            {
                provider.BuildProject(null);
            }
        }

        public void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e)
        {
            handler(sender, e);
        }

        public bool IsValid(CyCommandID commandId)
        {
            return commandId == m_buildID && CurrentWrkspc != null &&
                   !new CyPrjMgmtDebugBuildProvider(CurrentWrkspc, CurrentWrkspc.CurrentProject).BuildInProgress;
        }
    }
}
