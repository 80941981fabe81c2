using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Toolchains;

namespace NorleNo.Common.ProjMgmt
{
    /// <summary>
    /// Checks and builds the outputs the debugger needs from a project: its ELF file and its hex
    /// file. A build runs the project's toolchain on a thread of its own, one build at a time,
    /// writes the tools' output to the Build pane of the Output window and then calls BuildDone
    /// with the result on the application's thread.
    /// </summary>
    public class CyPrjMgmtDebugBuildProvider : ICyCheckBuild
    {
        private static int m_buildsInProgress;

        private readonly CyPrjMgmtWrkspc m_wrkspc;
        private readonly CyPrjMgmtProject m_project;

        public CyPrjMgmtDebugBuildProvider(CyPrjMgmtWrkspc wrkspc, CyPrjMgmtProject project)
        {
            m_wrkspc = wrkspc;
            m_project = project;
        }

        private CyBuildContext BuildContext
        {
            get { return new CyBuildContext(m_project.CurrentToolchainContext, m_wrkspc.CurrentConfig); }
        }

        /// <summary>
        /// Up to date when every output exists and the oldest of them is newer than every source.
        /// </summary>
        public CyPrjMgmtBuildStatus IsProjectUpToDate()
        {
            DateTime oldestOutput = DateTime.MaxValue;
            foreach (string file in BuildFiles)
            {
                if (!File.Exists(file))
                {
                    return CyPrjMgmtBuildStatus.OutOfDate;
                }
                DateTime time = File.GetLastWriteTimeUtc(file);
                if (time < oldestOutput)
                {
                    oldestOutput = time;
                }
            }
            foreach (CyPrjMgmtItem item in m_project.Items)
            {
                if (!File.Exists(item.VirtualName) || File.GetLastWriteTimeUtc(item.VirtualName) >= oldestOutput)
                {
                    return CyPrjMgmtBuildStatus.OutOfDate;
                }
            }
            return CyPrjMgmtBuildStatus.UpToDate;
        }

        public bool DoesBuildFileExist()
        {
            foreach (string file in BuildFiles)
            {
                if (!File.Exists(file))
                {
                    return false;
                }
            }
            return true;
        }

        public bool BuildInProgress
        {
            get { return m_buildsInProgress > 0; }
        }

        /// <summary>
        /// The ELF file, then the hex file.
        /// </summary>
        public IEnumerable<string> BuildFiles
        {
            get
            {
                List<string> files = new List<string>();
                ICyToolChain toolchain = m_project.GetCurrentToolchain();
                if (toolchain != null)
                {
                    files.Add(toolchain.GetDebugTargetFile(m_project, BuildContext));
                    files.Add(toolchain.GetHexTargetFile(m_project, BuildContext));
                }
                return files;
            }
        }

        /// <summary>
        /// Starts the build; false when another build is running or the project has no
        /// toolchain, in which case callback is not called.
        /// </summary>
        public bool BuildProject(BuildDone callback)
        {
            ICyToolChain toolchain = m_project.GetCurrentToolchain();
            if (toolchain == null || Interlocked.CompareExchange(ref m_buildsInProgress, 1, 0) != 0)
            {
                return false;
            }

            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            Action<string> output = line =>
            {
                if (prjMgr != null)
                {
                    prjMgr.WriteBuildOutput(line);
                }
            };
            if (prjMgr != null)
            {
                prjMgr.StartBuildOutput();
            }
            CyBuildContext context = BuildContext;
            Thread thread = new Thread(() =>
            {
                bool success = false;
                try
                {
                    output(string.Format("Build started: {0} ({1})", Path.GetFileName(m_project.VirtualName), context.Config));
                    success = toolchain.Build(m_project, context, output);
                    output(success ? "Build succeeded." : "Build failed.");
                }
                catch (Exception e)
                {
                    output("Build failed: " + e.Message);
                }
                finally
                {
                    Interlocked.Exchange(ref m_buildsInProgress, 0);
                }
                if (callback != null)
                {
                    CyApp app = CyApp.GetCurrentApp();
                    if (app != null && app.InvokeRequired)
                    {
                        app.BeginInvoke(callback, success);
                    }
                    else
                    {
                        callback(success);
                    }
                }
            });
            thread.IsBackground = true;
            thread.Name = "Build";
            thread.Start();
            return true;
        }
    }
}
