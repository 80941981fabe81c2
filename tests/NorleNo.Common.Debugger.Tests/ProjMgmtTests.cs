/*
 * Drives the project manager end to end inside a started framework. Each test writes a new
 * two-source C project into its own temporary folder and opens it by one of three routes: the
 * document manager, the project manager, or a file drop. It then checks the explorer tree, the
 * debug plug-in's project data and the build output pane. Start must run before WriteProject,
 * because WriteProject takes its device from the catalog plug-in that LoadPlugins loads. Builds
 * finish asynchronously, so Build pumps the Windows Forms message loop until the completion
 * callback reports.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using Xunit;

namespace NorleNo.Common.Debugger.Tests
{
    /// <summary>
    /// The project manager as the program loads it: project files, the build and the project's
    /// custom data.
    /// </summary>
    public class ProjMgmtTests
    {
        /// <summary>
        /// Written verbatim into the project file's Flags element. -nostdlib leaves out the
        /// standard startup files, and -Wl,-e,main gives the linker main as the entry symbol.
        /// </summary>
        private const string FLAGS = "-mcpu=cortex-m0 -mthumb -g -O0 -nostdlib -Wl,-e,main";

        /// <summary>
        /// Runs once for the class, before the first test calls Start, so the variables are already
        /// set when the framework first resolves its settings and desktop folders.
        /// </summary>
        static ProjMgmtTests()
        {
            // The settings files go to a folder of the tests, not the user's.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "NorleNo.Common.Debugger.Tests"));
            // Mono's file dialog starts in the desktop folder when the folder it last showed is gone,
            // and stops on a message box when that does not exist either.
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", Path.GetTempPath());
            // Hands the assembly that holds CyBreakpoint to CyTypeMapper once for the whole class,
            // ahead of any plug-in load.
            CyTypeMapper.pvt_MapTypesFromAssembly(typeof(CyBreakpoint).Assembly);
        }

        /// <summary>
        /// Ties the framework to the app's form and publishes it as MainFramework before
        /// LoadPlugins runs. Plug-ins therefore load into a framework that is already wired.
        /// Callers dispose the result through using.
        /// </summary>
        private static NorleNoFramework Start()
        {
            CyApp app = new CyApp(new string[0]) { IsGraphical = true };
            NorleNoFramework fwk = new NorleNoFramework();
            app.AppForm = fwk.Form;
            NorleNoFramework.MainFramework = fwk;
            fwk.LoadPlugins();
            return fwk;
        }

        /// <summary>
        /// A two-file C program and its project file in a new folder; Debian's arm-none-eabi
        /// tools build it.
        /// </summary>
        private static string WriteProject(string mainSource)
        {
            // The "N" format gives 32 hex digits without hyphens, so every call gets a folder of
            // its own and tests never share sources or build outputs.
            string dir = Path.Combine(Path.GetTempPath(), "pm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "main.c"), mainSource);
            // util.c defines the add that MAIN declares and calls, so a link succeeds only when
            // both sources compile.
            File.WriteAllText(Path.Combine(dir, "util.c"), "int add(int a, int b)\n{\n    return a + b;\n}\n");
            // Takes whichever device the catalog lists first. First throws if plug-ins are not
            // loaded yet or the catalog is empty.
            string part = CyDcPlugin.GetAppPlugin().DeviceCatalog.GetDevices().First().PartNumber;
            string path = Path.Combine(dir, "prog.cyprj");
            // Elf and Hex are relative to the project folder; the project-data test shows them
            // resolved to dir/out/prog.elf and dir/out/prog.hex.
            File.WriteAllText(path,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Project>\n  <Device>" + part + "</Device>\n" +
                "  <ToolchainBin>/usr/bin</ToolchainBin>\n  <Flags>" + FLAGS + "</Flags>\n" +
                "  <Elf>out/prog.elf</Elf>\n  <Hex>out/prog.hex</Hex>\n" +
                "  <Sources>\n    <File>main.c</File>\n    <File>util.c</File>\n  </Sources>\n</Project>\n");
            return path;
        }

        /// <summary>
        /// main returns add(1, 2), which is 3, so the program needs util.c to link.
        /// </summary>
        private const string MAIN = "int add(int a, int b);\nint main(void)\n{\n    return add(1, 2);\n}\n";

        /// <summary>
        /// Builds the debug project as the Debug menu does and waits for BuildDone.
        /// </summary>
        private static bool Build(CyProjectDebugData projectData)
        {
            // Null means the callback has not run yet, which keeps a build still in progress apart
            // from a build that failed.
            bool? result = null;
            // The returned bool says whether the build started; the callback later receives the
            // build's own success.
            Assert.True(projectData.BuildProject(success => result = success));
            DateTime end = DateTime.Now.AddSeconds(60);
            // Polls for up to 60 seconds, pumping messages so callbacks marshalled to the UI
            // thread can run. On timeout result stays null and the NotNull assertion below fails.
            while (result == null && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            // One more pump after completion handles messages queued around the callback before
            // the caller makes its assertions.
            Application.DoEvents();
            Assert.NotNull(result);
            return result.Value;
        }

        [Fact]
        public void AProjectFileOpensAsTheWorkspacesProjectAndBadOnesAreRefused()
        {
            // Disposing the framework at the end of the block tears down what Start loaded.
            using (NorleNoFramework fwk = Start())
            {
                CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
                string path = WriteProject(MAIN);
                CyErr err;
                // File > Open hands a project file to the project manager.
                fwk.DocumentManager.OpenFile(path, out err);
                Assert.True(err.IsOk, err.Message);
                // The cast throws if the opened project is of any other type.
                CyPrjMgmtProjectPrivoNoExe project = (CyPrjMgmtProjectPrivoNoExe)prjMgr.CurrentWrkspc.CurrentProject;
                Assert.Equal(path, project.VirtualName);
                TreeView tree = prjMgr.ExplorerWindow.Tree;
                // The root node is the project, and its children follow the order of the Sources
                // element.
                Assert.Equal(new[] { "main.c", "util.c" }, tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
                // A double-click on a file opens it in the editor.
                typeof(TreeView).GetMethod("OnNodeMouseDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(tree, new object[] { new TreeNodeMouseClickEventArgs(tree.Nodes[0].Nodes[1], MouseButtons.Left, 2, 0, 0) });
                // The protected handler is reached through reflection because no real mouse is
                // used. Child index 1 is util.c, so that file becomes the selected document.
                Assert.Equal(Path.Combine(Path.GetDirectoryName(path), "util.c"), fwk.GetSelectedFileName());

                // A malformed file is refused and the project stays open.
                string bad = Path.Combine(Path.GetDirectoryName(path), "bad.cyprj");
                // Elements left unclosed make the XML malformed.
                File.WriteAllText(bad, "<Project><Device>");
                fwk.DocumentManager.OpenFile(bad, out err);
                Assert.True(err.IsNotOk);
                // Same checks reference identity: the failed open left the earlier project
                // instance in place.
                Assert.Same(project, prjMgr.CurrentWrkspc.CurrentProject);

                // A dropped file that is missing is refused with a message.
                CyOutputWindowPane messages = new CyOutputWindowPane("messages");
                // Routes status messages into a pane whose lines can be searched for the drop
                // error.
                CyApp.CurrentMsgMgr.AddUnattenedDisplay(new CyStsMsgDispOutputLog(messages));
                string missing = Path.Combine(Path.GetDirectoryName(path), "missing.cyprj");
                // FileDrop data carries an array of paths, the form a drop from the desktop takes.
                DataObject data = new DataObject(DataFormats.FileDrop, new[] { missing });
                typeof(Control).GetMethod("OnDragDrop", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(fwk.Form, new object[] { new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) });
                // The message must name the missing path and say that it does not exist.
                Assert.Contains(messages.Pane.Lines, l => l.Contains(missing) && l.Contains("does not exist"));
                Assert.Same(project, prjMgr.CurrentWrkspc.CurrentProject);
            }
        }

        [Fact]
        public void TheDebugMenusProjectDataComeFromTheOpenProject()
        {
            using (NorleNoFramework fwk = Start())
            {
                string path = WriteProject(MAIN);
                string dir = Path.GetDirectoryName(path);
                CyProjectDebugData projectData = GarneZaPlugin.GetAppPlugin().ProjectData;
                // Before any project is open the path is the empty string, not null.
                Assert.Equal(string.Empty, projectData.ProjectPath);

                Assert.True(CyPrjMgr.GetAppPlugin().OpenItem(path));
                Assert.Equal(path, projectData.ProjectPath);
                Assert.Equal(Path.Combine(dir, "out", "prog.hex"), projectData.HexFile);
                Assert.Equal(Path.Combine(dir, "out", "prog.elf"), projectData.DebugFile);
                Assert.Equal("/usr/bin", projectData.ToolchainBinDirectory);
                // Both sources sit in one folder, so SourcePaths lists that folder once.
                Assert.Equal(new[] { dir }, projectData.SourcePaths);
                Assert.Equal(CyDcPlugin.GetAppPlugin().DeviceCatalog.GetDevices().First().PartNumber, projectData.SelectedDevice.PartNumber);
                // BuildFiles lists the debug file first, then the hex file.
                Assert.Equal(new[] { projectData.DebugFile, projectData.HexFile }, projectData.BuildFiles);
            }
        }

        [Fact]
        public void ATwoFileProjectBuildsToElfAndHexAndIsThenUpToDateUntilASourceChanges()
        {
            using (NorleNoFramework fwk = Start())
            {
                CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
                string path = WriteProject(MAIN);
                Assert.True(prjMgr.OpenItem(path));
                CyProjectDebugData projectData = GarneZaPlugin.GetAppPlugin().ProjectData;
                // Neither output exists yet, so the project counts as out of date.
                Assert.True(projectData.IsProjectOutOfDate);

                // On failure the assertion message is the whole build output, joined line by line.
                Assert.True(Build(projectData), string.Join("\n", prjMgr.BuildOutput.Pane.Lines));
                Assert.True(projectData.DoesBuildFileExist);
                // Intel HEX records begin with a colon.
                Assert.StartsWith(":", File.ReadAllText(projectData.HexFile));
                Assert.False(projectData.IsProjectOutOfDate);

                // Moving util.c's write time a minute past now makes it newer than the outputs
                // without changing its text, so the staleness check goes by timestamps.
                File.SetLastWriteTimeUtc(Path.Combine(Path.GetDirectoryName(path), "util.c"), DateTime.UtcNow.AddMinutes(1));
                Assert.True(projectData.IsProjectOutOfDate);
            }
        }

        [Fact]
        public void TheBuildButtonSaysAnUpToDateProjectIsUpToDateAndLeavesItsOutputs()
        {
            using (NorleNoFramework fwk = Start())
            {
                CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
                Assert.True(prjMgr.OpenItem(WriteProject(MAIN)));
                CyProjectDebugData projectData = GarneZaPlugin.GetAppPlugin().ProjectData;
                Assert.True(Build(projectData));
                // Kept so the second build can be shown not to rewrite the ELF.
                DateTime built = File.GetLastWriteTimeUtc(projectData.DebugFile);

                // Dispatches the Build command the way the toolbar button does; true means the
                // command was handled.
                Assert.True(fwk.RaiseCommand(CyCommandID.ObtainID("Build", "Build")));
                DateTime end = DateTime.Now.AddSeconds(60);
                // Waits on BuildInProgress without pumping messages. If no build ever starts, the
                // loop exits at once.
                while (projectData.BuildInProgress && DateTime.Now < end)
                {
                    System.Threading.Thread.Sleep(10);
                }
                Application.DoEvents();
                Assert.Contains(prjMgr.BuildOutput.Pane.Lines, l => l.Contains("up to date"));
                // An unchanged timestamp shows the up-to-date build left the ELF alone.
                Assert.Equal(built, File.GetLastWriteTimeUtc(projectData.DebugFile));
            }
        }

        [Fact]
        public void ASyntaxErrorFailsTheBuildWithTheCompilersMessageThatADoubleClickFollows()
        {
            using (NorleNoFramework fwk = Start())
            {
                CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
                string path = WriteProject("int main(void)\n{\n    return 1 +;\n}\n");
                Assert.True(prjMgr.OpenItem(path));
                CyProjectDebugData projectData = GarneZaPlugin.GetAppPlugin().ProjectData;
                Assert.False(Build(projectData));
                Assert.Contains(prjMgr.BuildOutput.Pane.Lines, l => l.Contains("main.c:3") && l.Contains("error"));
                // A failed build leaves no output file behind.
                Assert.False(projectData.DoesBuildFileExist);

                // A double-click on the message opens the file at its line.
                ActiproSoftware.SyntaxEditor.SyntaxEditor pane = prjMgr.BuildOutput.Pane;
                // Puts a zero-length selection at the start of the first line that mentions
                // main.c:3, so the double-click handler reads its location from that line.
                pane.Select(pane.GetFirstCharIndexFromLine(Array.FindIndex(pane.Lines, l => l.Contains("main.c:3"))), 0);
                typeof(Control).GetMethod("OnMouseDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(pane, new object[] { new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0) });
                Assert.Equal(Path.Combine(Path.GetDirectoryName(path), "main.c"), fwk.GetSelectedFileName());
                // The editor's current line matches the line number in the message.
                Assert.Equal(3, ((CyTextDocument)fwk.SelectedDocument).CurrentLine);
            }
        }
    }
}
