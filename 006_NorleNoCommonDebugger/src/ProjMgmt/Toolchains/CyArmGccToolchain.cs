/*
 * Builds executable projects by running the GNU ARM tools, found in one bin folder, as child
 * processes, and streams each output line to a callback. Build collects the project's flags,
 * include folders, linker scripts and sources into one gcc command that writes the ELF file.
 * Objcopy then turns the ELF file into the hex file, and only if gcc succeeded. GetDebugTargetFile
 * and GetHexTargetFile report those same two paths. A project that is not a CyPrjMgmtProjectExe
 * gets empty paths and a failed build.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
    /// <summary>
    /// The GNU ARM toolchain (arm-none-eabi-*) in one bin folder. A build compiles and links the
    /// project's sources into its ELF file with gcc, then writes the hex file with objcopy.
    /// </summary>
    public class CyArmGccToolchain : ICyToolChain
    {
        /// <summary>
        /// These are base names only: FindTool tries each one both bare and with ".exe".
        /// </summary>
        private const string GCC = "arm-none-eabi-gcc";
        private const string OBJCOPY = "arm-none-eabi-objcopy";

        /// <summary>
        /// This is the only folder searched for tools; PATH is never used.
        /// </summary>
        private readonly string m_binDir;

        public CyArmGccToolchain(Guid id, string binDir)
        {
            ID = id;
            m_binDir = binDir;
        }

        public Guid ID { get; private set; }

        public string GetHexTargetFile(CyPrjMgmtProject project, CyBuildContext context)
        {
            CyPrjMgmtProjectExe exe = project as CyPrjMgmtProjectExe;
            // The result is an empty string rather than null for projects that make no program.
            return exe == null ? string.Empty : exe.HexFile;
        }

        public string GetDebugTargetFile(CyPrjMgmtProject project, CyBuildContext context)
        {
            CyPrjMgmtProjectExe exe = project as CyPrjMgmtProjectExe;
            return exe == null ? string.Empty : exe.ElfFile;
        }

        public string[] GetToolBinDirs(CyToolChainTool tool)
        {
            // The same single folder is reported for every tool.
            return new string[] { m_binDir };
        }

        public bool Build(CyPrjMgmtProject project, CyBuildContext context, Action<string> output)
        {
            CyPrjMgmtProjectExe exe = project as CyPrjMgmtProjectExe;
            if (exe == null)
            {
                output(string.Format("The project \"{0}\" makes no program to build.", project.VirtualName));
                return false;
            }

            // The command starts with the project's own flags, and null flags become empty.
            StringBuilder args = new StringBuilder(exe.Flags ?? string.Empty);
            CyErr err = CyErr.OK;
            foreach (string inc in project.GetIncludePath(context, ref err))
            {
                args.AppendFormat(" -I\"{0}\"", inc);
            }
            foreach (CyPrjMgmtItem item in project.Items)
            {
                // Extensions are compared without regard to case, so "boot.S" counts as assembly
                // and "MAIN.C" as C. Items of any other type, such as headers, are left out of the
                // command.
                string ext = Path.GetExtension(item.VirtualName);
                if (".ld".Equals(ext, StringComparison.OrdinalIgnoreCase))
                {
                    // Names are passed as they stand; relative names resolve against the working
                    // folder, which Run sets to the project's VirtualDirectoryName.
                    args.AppendFormat(" -T \"{0}\"", item.VirtualName);
                }
                else if (".c".Equals(ext, StringComparison.OrdinalIgnoreCase) || ".s".Equals(ext, StringComparison.OrdinalIgnoreCase) ||
                         ".cpp".Equals(ext, StringComparison.OrdinalIgnoreCase))
                {
                    args.AppendFormat(" \"{0}\"", item.VirtualName);
                }
            }
            // The output file comes last, after all the inputs.
            args.AppendFormat(" -o \"{0}\"", exe.ElfFile);

            // Both output folders are created first, so the tools can write their files even when
            // the folders do not exist yet.
            CreateFolderOf(exe.ElfFile);
            CreateFolderOf(exe.HexFile);
            // Because && short-circuits, objcopy runs only after gcc exits with 0. A failure in
            // either step makes Build return false.
            return Run(GCC, args.ToString(), project.VirtualDirectoryName, output) &&
                   Run(OBJCOPY, string.Format("-O ihex \"{0}\" \"{1}\"", exe.ElfFile, exe.HexFile), project.VirtualDirectoryName, output);
        }

        private static void CreateFolderOf(string file)
        {
            // For a bare file name the folder is empty, so nothing is created and the file lands
            // in the working folder.
            string dir = Path.GetDirectoryName(file);
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
        }

        /// <summary>
        /// The tool's path in the bin folder, with or without the Windows extension, or null.
        /// </summary>
        private string FindTool(string tool)
        {
            string binDir = CyPathUtil.MakeSlashesUniform(m_binDir);
            // The bare name is tried first, then the name with ".exe"; the first file that exists
            // wins.
            foreach (string name in new string[] { tool, tool + ".exe" })
            {
                string path = Path.Combine(binDir, name);
                if (File.Exists(path))
                {
                    return path;
                }
            }
            return null;
        }

        private bool Run(string tool, string args, string workDir, Action<string> output)
        {
            string exePath = FindTool(tool);
            if (exePath == null)
            {
                output(string.Format("{0} was not found in \"{1}\".", tool, m_binDir));
                return false;
            }

            // The command line is echoed before it runs, so the build output shows exactly what
            // was called.
            output(Path.GetFileName(exePath) + " " + args);
            ProcessStartInfo info = new ProcessStartInfo(exePath, args);
            info.WorkingDirectory = workDir;
            // Shell execution must be off for the output streams to be redirected.
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            try
            {
                using (Process process = new Process())
                {
                    process.StartInfo = info;
                    // A null Data marks the end of a stream and is skipped. These handlers run on
                    // other threads, so output must accept calls from them, and stdout and stderr
                    // lines may interleave.
                    process.OutputDataReceived += (s, e) => { if (e.Data != null) output(e.Data); };
                    process.ErrorDataReceived += (s, e) => { if (e.Data != null) output(e.Data); };
                    process.Start();
                    // Both streams are read as lines arrive, so neither pipe can fill up and stall
                    // the child process.
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();
                    // The overload without a timeout waits until the process exits and both
                    // redirected streams have been read to the end.
                    process.WaitForExit();
                    return process.ExitCode == 0;
                }
            }
            catch (Exception e)
            {
                output(string.Format("{0} could not be started: {1}", exePath, e.Message));
                return false;
            }
        }
    }
}
