/*
 * Drives the whole IDE end to end. Each test builds the framework with its plugins and main
 * window, copies the test program into a fresh temporary folder, and then works through menu
 * commands, the debug backend and the tool windows as a user would. The UI runs on the test
 * thread, so every wait pumps messages through WaitFor. Modal dialogs and prompts are answered
 * from a WinForms timer started before the command that opens them. ProcessesOn checks that one
 * debug server runs per session and that it ends with the session. Settings a test changes are
 * restored in finally blocks because they are stored in the shared settings folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.Dock;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Controls;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Debugger.Properties;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.Transport;
using NorleNo.Common.Transport.PPDeviceIO;
using NorleNo.Framework;
using NorleNo.JalneMex;
using Xunit;

namespace NorleNo.Common.Debugger.ARM.Tests
{
    /// <summary>
    /// Debugging the Cortex-M0 test program from the IDE: the probe stand-in's chip becomes the
    /// ARM target, the IDE builds the program with the toolchain stand-in, the debug server
    /// stand-in runs it on qemu and gdb-multiarch debugs it.
    /// </summary>
    public class ArmDebugSessionTests : IDisposable
    {
        /// <summary>
        /// Commands are looked up by category and name, the same IDs the menus raise.
        /// </summary>
        private static readonly CyCommandID START = CyCommandID.ObtainID("Debug", "Start Debugging");
        private static readonly CyCommandID STOP = CyCommandID.ObtainID("Debug", "Stop Debugging");
        private static readonly CyCommandID CONTINUE = CyCommandID.ObtainID("Debug", "Continue");

        private readonly NorleNoFramework m_fwk;
        private readonly string m_dir;

        /// <summary>
        /// Runs once before any test, so every framework instance reads and writes the same
        /// settings folder.
        /// </summary>
        static ArmDebugSessionTests()
        {
            // The settings files go to a folder of the tests, not the user's.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "NorleNo.Common.Debugger.ARM.Tests"));
        }

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own framework and
        /// program folder.
        /// </summary>
        public ArmDebugSessionTests()
        {
            CyApp app = new CyApp(new string[0]) { IsGraphical = true };
            m_fwk = new NorleNoFramework();
            app.AppForm = m_fwk.Form;
            NorleNoFramework.MainFramework = m_fwk;
            m_fwk.LoadPlugins();
            m_fwk.StartNewPerspective(NorleNoFramework.DefaultPerspectiveName);
            m_fwk.Form.Show();
            // Handles pending window messages once so the window has finished appearing before the
            // test uses it.
            Application.DoEvents();

            // A copy of the test program and its project file.
            m_dir = Path.Combine(Path.GetTempPath(), "arm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_dir);
            // The test program's files are shipped in a prog folder beside the test assembly.
            foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "prog")))
            {
                File.Copy(file, Path.Combine(m_dir, Path.GetFileName(file)));
            }
        }

        /// <summary>
        /// Read from the plugin on every access, never cached.
        /// </summary>
        private CyBackendWrapper Backend
        {
            get { return GarneZaPlugin.GetAppPlugin().BackendWrapper; }
        }

        private string Elf
        {
            // The build output of the project, and the place where CompileElf writes its output.
            get { return Path.Combine(m_dir, "out", "prog.elf"); }
        }

        public void Dispose()
        {
            // NONE and UNINITIALIZED both mean no session, so only a live session is stopped
            // before the framework goes away.
            if (Backend.RunStatus != CyAutoDbgRunState.NONE && Backend.RunStatus != CyAutoDbgRunState.UNINITIALIZED)
            {
                Backend.StopSession();
            }
            m_fwk.Dispose();
            Directory.Delete(m_dir, true);
        }

        /// <summary>
        /// Polls every 10 ms while pumping messages, so UI and backend events keep arriving. After
        /// the deadline the condition is checked once more and a false result fails the test.
        /// </summary>
        private static void WaitFor(Func<bool> condition, int seconds = 60)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Application.DoEvents();
            Assert.True(condition());
        }

        private void Command(CyCommandID id)
        {
            // RaiseCommand gives false when the command was not run, and the command's full name
            // becomes the failure message.
            Assert.True(m_fwk.RaiseCommand(id), id.FullName);
        }

        private void Command(string name)
        {
            Command(CyCommandID.ObtainID("Debug", name));
        }

        private void WaitHalted()
        {
            // A halted state with a run still pending does not count as halted.
            WaitFor(() => Backend.RunStatus == CyAutoDbgRunState.HALTED && !Backend.WillRun);
        }

        private static IBrinoVexChannel Probe()
        {
            // Expects exactly one channel manager of this type with exactly one channel. Single
            // throws otherwise.
            return BrinoVexPlugin.GetAppPlugin().TransportManager.ChannelManagers.OfType<CyPPIOChannelMgr>().Single().Channels.Single();
        }

        /// <summary>
        /// Connects the probe over SWD, as the Select Target dialog does, and gives its target.
        /// </summary>
        private static ICySupportedTarget ConnectProbe()
        {
            IBrinoVexChannel channel = Probe();
            Assert.True(channel.AcquireChannel().IsOk);
            // The transfer type is chosen before enumeration, so the target is found over SWD.
            Assert.True(channel.SetActiveTransferType(CyAutoDbgProtocol.SWD).IsOk);
            bool changed;
            Assert.True(channel.EnumerateDevices(false, out changed).IsOk);
            // IsType both checks the target's class and returns it cast.
            return Assert.IsType<CyArmCortexM0Target>(channel.Targets.Single());
        }

        /// <summary>
        /// Opens the test project and starts debugging: the session halts in main.
        /// </summary>
        private void StartSession()
        {
            // The project must be open before Start, since Start builds it.
            Assert.True(CyPrjMgr.GetAppPlugin().OpenProject(Path.Combine(m_dir, "prog.cyprj")).IsOk);
            ConnectProbe();
            Command(START);
            WaitHalted();
            Assert.Equal("main", Backend.StoppedLocation.FunctionName);
        }

        private void BreakAt(string file, int line)
        {
            // Toggling adds the breakpoint and leaves it set, so a later Continue can stop at the
            // same line again.
            Assert.True(Backend.ToggleBreakpoint(Path.Combine(m_dir, file), line, false).IsOk);
            Command(CONTINUE);
            WaitHalted();
            Assert.Equal(file, Path.GetFileName(Backend.StoppedLocation.FileName));
            Assert.Equal(line, Backend.StoppedLocation.LineNumber);
        }

        private T Window<T>() where T : UserControl
        {
            // Returns the control inside the first tool window of that type. The command that
            // opens the window has to run first.
            return ((DockManager)m_fwk.DockManager).ToolWindows.OfType<CyDebugToolWindow<T>>().First().CoreControl;
        }

        private static string Value(ListView list, string name, int column = 1)
        {
            // Gives null while no row has that name, which lets WaitFor conditions poll a list
            // that is still filling.
            ListViewItem row = list.Items.Cast<ListViewItem>().FirstOrDefault(r => r.Text == name);
            return row == null ? null : row.SubItems[column].Text;
        }

        private string Evaluate(string expression)
        {
            string value = null;
            // The result is read as soon as the call returns, so it relies on the callback having
            // run by then. If it has not, null is returned.
            Assert.True(Backend.EvaluateExpression<object>(expression, st => value = st.Data.Data, null).IsOk);
            return value;
        }

        /// <summary>
        /// The processes whose command line names the file (the debug server runs on it).
        /// </summary>
        private static int ProcessesOn(string file)
        {
            int count = 0;
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                try
                {
                    // The cmdline file holds the process's arguments, so a substring match on the
                    // full path finds the server started on that file.
                    if (File.ReadAllText(Path.Combine(dir, "cmdline")).Contains(file))
                    {
                        count++;
                    }
                }
                catch (Exception)
                {
                    // The process has ended.
                }
            }
            return count;
        }

        /// <summary>
        /// All the text the Output window shows (the build and debug panes).
        /// </summary>
        private string OutputText()
        {
            // Collects text from two places: every text box reachable under the Output window, and
            // the panes listed for the message displays. Callers only check for substrings, so
            // text that appears twice does no harm.
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            Action<Control> walk = null;
            walk = delegate(Control c)
            {
                if (c is TextBoxBase)
                {
                    text.AppendLine(c.Text);
                }
                foreach (Control child in c.Controls)
                {
                    walk(child);
                }
            };
            CyOutputToolWindow output = CyOutputPlugin.GetAppPlugin().OutputWindow;
            walk(output);
            foreach (CyOutputWindowPane pane in output.GetMyOutputLogs(CyApp.GetCurrentApp().MessageManager.Displays))
            {
                text.AppendLine(pane.Pane.Text);
            }
            return text.ToString();
        }

        /// <summary>
        /// The test program built with Debian's ARM compiler, for attaching without the project.
        /// </summary>
        private void CompileElf()
        {
            // The output folder is created first.
            Directory.CreateDirectory(Path.GetDirectoryName(Elf));
            // Cortex-M0 Thumb code with debug info and no optimisation, so lines map to code. It
            // links without the standard library, using the program's own linker script.
            ProcessStartInfo info = new ProcessStartInfo("arm-none-eabi-gcc",
                "-mcpu=cortex-m0 -mthumb -g -O0 -nostdlib -T prog.ld main.c count.c -o out/prog.elf")
            {
                WorkingDirectory = m_dir,
                UseShellExecute = false,
            };
            using (Process gcc = Process.Start(info))
            {
                gcc.WaitForExit();
                // A failed compile fails the test at once instead of in the attach.
                Assert.Equal(0, gcc.ExitCode);
            }
        }

        /// <summary>
        /// Debug > Attach Target: the dialog gets the debug file, the probe's target (as the
        /// dialog lists it) and halt, then OK.
        /// </summary>
        private void Attach(string debugFile, bool halt = true)
        {
            // Counts the ticks on which the dialog is visible, so it is filled in on the third
            // such tick, about 200 ms after it first shows.
            int seen = 0;
            // The timer is started before the command because Command does not return while the
            // modal dialog is open. Its ticks still run inside the dialog's message loop.
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += delegate
                {
                    CyAttachDebugForm form = Application.OpenForms.OfType<CyAttachDebugForm>().FirstOrDefault();
                    // Once shown, the dialog lists the targets; then the user fills it in.
                    if (form != null && form.Visible && ++seen == 3)
                    {
                        form.DebugFile = debugFile;
                        // The target is read fresh from the probe, the same object the dialog
                        // lists.
                        form.SelectedTarget = (ICySupportedTarget)Probe().Targets.Single();
                        form.HaltExecution = halt;
                        ((Button)form.AcceptButton).PerformClick();
                    }
                };
                timer.Start();
                // Returns once OK has closed the dialog.
                Command("Attach Target");
            }
        }

        [Fact]
        public void StartBuildsProgramsAndRunsToMain()
        {
            // The states reach their handlers on the main window's thread, in the order they came.
            List<string> states = new List<string>();
            Thread main = Thread.CurrentThread;
            // Any state raised on another thread carries a suffix, so the sequence check below
            // also checks the thread.
            Backend.OnDebugStateChanged += (sender, e) => states.Add(e.State + (Thread.CurrentThread == main ? "" : " off the main thread"));
            StartSession();
            // States can arrive after the halt, so the test waits for all three before comparing.
            WaitFor(() => states.Count >= 3);
            Assert.Equal(new[] { "START", "DEBUG_CONTINUE", "DEBUG_STOP" }, states);
            Assert.True(File.Exists(Elf));
            Assert.True(File.Exists(Path.Combine(m_dir, "out", "prog.hex")));
            // Exactly one debug server process has the built ELF on its command line.
            Assert.Equal(1, ProcessesOn(Elf));
        }

        [Fact]
        public void AFileLineBreakpointIsHit()
        {
            StartSession();
            // A disabled breakpoint is neither hit nor warned of; the first enabled one is warned of.
            CyFileLineBreakpoint disabled = new CyFileLineBreakpoint(Path.Combine(m_dir, "main.c"), 18, false, false, 0, String.Empty) { Enabled = false };
            Assert.True(Backend.AddBreakpoint(disabled, true).IsOk);
            BreakAt("count.c", 6);
            Assert.Equal("add_step", Backend.StoppedLocation.FunctionName);
            // The Output window names the file and line of the enabled breakpoint.
            Assert.Contains("A software breakpoint was inserted at " + Path.Combine(m_dir, "count.c") + ":6", OutputText());
            Assert.DoesNotContain(disabled.Location, OutputText());
        }

        [Fact]
        public void RestartRunsFromTheResetHandlerAndHaltsAtMain()
        {
            StartSession();
            // The breakpoint at count.c:6 stays set, so each Continue stops at the next call of
            // add_step. By the stop at the start of the third call, g_total is 1.
            BreakAt("count.c", 6);
            Command(CONTINUE);
            WaitHalted();
            Command(CONTINUE);
            WaitHalted();
            Assert.Equal("1", Evaluate("g_total"));
            // Reset runs the program again from its reset handler and halts at main.
            Command("Reset");
            WaitHalted();
            Assert.Equal("main", Backend.StoppedLocation.FunctionName);
            // The reset handler cleared the RAM again.
            Assert.Equal("0", Evaluate("g_total"));
        }

        [Fact]
        public void StepIntoOverAndOutMoveTheCurrentLine()
        {
            StartSession();
            BreakAt("main.c", 18);
            Command("Step Into");
            WaitHalted();
            Assert.Equal("add_step", Backend.StoppedLocation.FunctionName);
            Assert.Equal(6, Backend.StoppedLocation.LineNumber);
            Command("Step Over");
            WaitHalted();
            Assert.Equal(7, Backend.StoppedLocation.LineNumber);
            Command("Step Out");
            WaitHalted();
            Assert.Equal("main", Backend.StoppedLocation.FunctionName);
            Assert.Equal(18, Backend.StoppedLocation.LineNumber);
        }

        [Fact]
        public void LocalsAndAWatchShowAValueThatAStepChanges()
        {
            StartSession();
            // The commands open the Locals and Watch 1 windows, which the test needs before
            // reading them.
            Command("Locals");
            Command(CyCommandID.ObtainID("WatchMenu", "1"));
            Window<CyWatchView>().AddWatch("sum");
            // The second call: total 0, step 1; sum still holds the first call's 0.
            BreakAt("count.c", 6);
            Command(CONTINUE);
            WaitHalted();
            ListView locals = Window<CyLocalsView>().List;
            DataGridView watch = Window<CyWatchView>().Grid;
            // The views update after the halt, so the test waits for both to show sum in
            // eight-digit hex.
            WaitFor(() => Value(locals, "sum") == "0x00000000" && Convert.ToString(watch.Rows[0].Cells[1].Value) == "0x00000000");

            Command("Step Over");
            WaitHalted();
            WaitFor(() => Value(locals, "sum") == "0x00000001" && Convert.ToString(watch.Rows[0].Cells[1].Value) == "0x00000001");
        }

        [Fact]
        public void MemoryShowsRamAtATypedAddressAndWritesAnEdit()
        {
            StartSession();
            Command(CyCommandID.ObtainID("MemoryMenu", "1"));
            CyMemoryView memory = Window<CyMemoryView>();
            // 0x20000000 is the start of RAM, where the first row's first byte is 00 after the
            // reset handler.
            Assert.True(memory.SetAddress("0x20000000").IsOk);
            DataGridView grid = memory.Grid;
            WaitFor(() => Convert.ToString(grid.Rows[0].Cells[0].Value).Contains("20000000") && Convert.ToString(grid.Rows[0].Cells[1].Value) == "00");

            // The first byte of g_total becomes 0x2A on the chip.
            grid.CurrentCell = grid.Rows[0].Cells[1];
            Assert.True(grid.BeginEdit(true));
            grid.EditingControl.Text = "2A";
            Assert.True(grid.EndEdit());
            // An empty message means the edit was written without error.
            Assert.Equal("", memory.Message);
            // 0x2A is 42.
            Assert.Equal("42", Evaluate("g_total"));
        }

        [Fact]
        public void RegistersShowTheCoreRegisters()
        {
            StartSession();
            Command("Registers");
            ListView registers = Window<CyRegistersView>().List;
            // Waits for the list to fill before checking the other rows.
            WaitFor(() => Value(registers, "pc") != null);
            foreach (string name in new[] { "r0", "r7", "sp", "lr", "xpsr" })
            {
                Assert.NotNull(Value(registers, name));
            }
            // The pc column is hex text and must match the halted address.
            Assert.Equal(Backend.StoppedLocation.Address, Convert.ToUInt64(Value(registers, "pc"), 16));
        }

        [Fact]
        public void CallStackListsBothFramesInsideTheCalledFunction()
        {
            StartSession();
            Command("CallStack");
            BreakAt("count.c", 6);
            ListView stack = Window<CyCallStackView>().List;
            // Inside add_step the stack has two frames: add_step innermost, then main.
            WaitFor(() => stack.Items.Count == 2);
            // Each row's text is joined across all its columns, so the name is found whichever
            // column shows it.
            Assert.Contains("add_step", stack.Items[0].Text + stack.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Aggregate("", (s, i) => s + i.Text));
            Assert.Contains("main", stack.Items[1].Text + stack.Items[1].SubItems.Cast<ListViewItem.ListViewSubItem>().Aggregate("", (s, i) => s + i.Text));
        }

        [Fact]
        public void DisassemblyShowsTheInstructionsAtThePc()
        {
            StartSession();
            Command("Disassembly");
            ListView code = Window<CyDisassemblyView>().List;
            string pc = String.Format("0x{0:X8}", Backend.StoppedLocation.Address);
            // The current row is marked ">", with the PC formatted as 0x followed by eight hex
            // digits and some instruction text beside it.
            WaitFor(() => code.Items.Cast<ListViewItem>().Any(r => r.Text == ">" && r.SubItems[1].Text == pc && r.SubItems[2].Text.Length > 0));
            Assert.True(code.Items.Count > 1);
        }

        [Fact]
        public void BreakHaltsARunningProgramAndContinueResumesIt()
        {
            StartSession();
            Command(CONTINUE);
            WaitFor(() => Backend.RunStatus == CyAutoDbgRunState.RUNNING);
            // Lets the program run for a while before it is broken into.
            Thread.Sleep(200);
            Command("Break");
            WaitHalted();
            // The program loops between main and add_step, so a break can land in either.
            Assert.Contains(Backend.StoppedLocation.FunctionName, new[] { "main", "add_step" });
            Command(CONTINUE);
            WaitFor(() => Backend.RunStatus == CyAutoDbgRunState.RUNNING);
        }

        [Fact]
        public void StopEndsTheSessionAndTheDebugServer()
        {
            StartSession();
            // GDB's notice of the run waits for this thread, which stops the session first: it
            // reaches no handler after STOP.
            List<string> states = new List<string>();
            Backend.OnDebugStateChanged += (sender, e) => states.Add(e.State.ToString());
            Command(CONTINUE);
            Thread.Sleep(500);
            Command(STOP);
            // After Stop, the backend is back in the uninitialised state.
            WaitFor(() => Backend.RunStatus == CyAutoDbgRunState.UNINITIALIZED);
            // The debug server process must exit within 10 seconds.
            WaitFor(() => ProcessesOn(Elf) == 0, 10);
            Assert.Equal(new[] { "STOP" }, states);
        }
        [Fact]
        public void AttachToARunningTargetWithItsElf()
        {
            // Attaching uses a separately compiled ELF and opens no project.
            CompileElf();
            ConnectProbe();
            Attach(Elf);
            WaitHalted();
            Assert.Equal(Elf, Backend.DebugFile);
            Assert.NotNull(Backend.StoppedLocation.FunctionName);
            // Attaching starts exactly one debug server on the ELF.
            Assert.Equal(1, ProcessesOn(Elf));
        }

        [Fact]
        public void AnAttachWithoutHaltLeavesTheProgramRunningUntilBreak()
        {
            CompileElf();
            ConnectProbe();
            Attach(Elf, false);
            WaitFor(() => Backend.RunStatus == CyAutoDbgRunState.RUNNING);
            Command("Break");
            WaitHalted();
            // Stopped in the program's loop, which has counted since the chip started.
            Assert.Contains(Backend.StoppedLocation.FunctionName, new[] { "main", "add_step" });
            // A nonzero total shows the program had been running before the break.
            Assert.NotEqual("0", Evaluate("g_total"));
        }

        [Fact]
        public void AnElfOfAnotherMachineIsRefused()
        {
            string elf = Path.Combine(m_dir, "host.elf");
            // A host executable stands in as an ELF the target cannot run.
            File.Copy("/bin/true", elf);
            ConnectProbe();
            Attach(elf);
            // Waits for the refusal text in the Output window.
            WaitFor(() => OutputText().Contains("not 40"), 20);
            Assert.NotEqual(CyAutoDbgRunState.HALTED, Backend.RunStatus);
            // The server started for the attach must also exit.
            WaitFor(() => ProcessesOn(elf) == 0, 10);
        }

        [Fact]
        public void AMissingDebugServerIsReportedWithoutHanging()
        {
            // The server executable is moved aside so it cannot be started, and the finally block
            // puts it back so later tests find it.
            string server = Path.Combine(CyApp.GetCurrentApp().InstallLocation, "bin", CyArmCortexM0GdbBackend.STUB_EXE);
            File.Move(server, server + ".away");
            try
            {
                Assert.True(CyPrjMgr.GetAppPlugin().OpenProject(Path.Combine(m_dir, "prog.cyprj")).IsOk);
                ConnectProbe();
                Command(START);
                // The failure is reported in the Output window, naming the missing executable.
                WaitFor(() => OutputText().Contains("Unable to start the debug session") && OutputText().Contains(CyArmCortexM0GdbBackend.STUB_EXE), 30);
                // The session never began, so the backend stays uninitialised.
                Assert.Equal(CyAutoDbgRunState.UNINITIALIZED, Backend.RunStatus);
            }
            finally
            {
                File.Move(server + ".away", server);
            }
        }

        private static GarneZaSettings Options
        {
            // Fetched on every access. Changes are stored in the settings folder and outlast the
            // test, so tests reset them in finally blocks.
            get { return CyApp.AquireSettings<GarneZaSettings>(); }
        }

        private static string Cell(DataGridView grid, int row, int column)
        {
            // Gives null while the grid has fewer rows, so WaitFor conditions can poll before it
            // fills.
            return grid.Rows.Count > row ? Convert.ToString(grid.Rows[row].Cells[column].Value) : null;
        }

        private CyTextDocument OpenDocument(string file)
        {
            CyErr err;
            // IsType checks that the opened document is a text document and returns it cast.
            return Assert.IsType<CyTextDocument>(m_fwk.DocumentManager.OpenFile(Path.Combine(m_dir, file), out err));
        }

        [Fact]
        public void AWatchShowsAnIntegerInTheChosenRadixAndFollowsAChange()
        {
            StartSession();
            Command(CyCommandID.ObtainID("WatchMenu", "1"));
            DataGridView watch = Window<CyWatchView>().Grid;
            Window<CyWatchView>().AddWatch("g_origin.y");
            // g_origin.y holds -3, shown as the 32-bit word 0xfffffffd in the default hex radix.
            WaitFor(() => Cell(watch, 0, 1) == "0xfffffffd");
            try
            {
                ((ICyRadixPreference)Options).DefaultRadix = CyAutoDbgRadix.Oct;
                // The same word in octal is 037777777775. The watch redraws when the setting
                // changes.
                WaitFor(() => Cell(watch, 0, 1) == "037777777775");
            }
            finally
            {
                Options.DefaultRadix = CyAutoDbgRadix.Hex;
            }
        }

        [Fact]
        public void AWatchedStructShowsItsMembersAsChildRowsUpToTheOption()
        {
            StartSession();
            Command(CyCommandID.ObtainID("WatchMenu", "1"));
            DataGridView watch = Window<CyWatchView>().Grid;
            Window<CyWatchView>().AddWatch("g_origin");
            // Members appear as rows indented by four spaces: x is 7 and y is -3.
            WaitFor(() => Cell(watch, 1, 0) == "    x" && Cell(watch, 1, 1) == "0x00000007" && Cell(watch, 2, 0) == "    y" && Cell(watch, 2, 1) == "0xfffffffd");
            try
            {
                Options.ExpandChildren = 1;
                // With ExpandChildren at 1, only the first member row is shown.
                WaitFor(() => Cell(watch, 1, 0) == "    x" && Cell(watch, 2, 0) != "    y");
            }
            finally
            {
                Options.ExpandChildren = 100;
            }
        }

        [Fact]
        public void SourcesAreReadOnlyDuringASessionWhenTheOptionSaysSo()
        {
            // SourceMatch makes open sources read-only while a session runs.
            Options.SourceMatch = true;
            try
            {
                CyTextDocument main = OpenDocument("main.c");
                Assert.False(main.Editor.ReadOnly);
                StartSession();
                Assert.True(main.Editor.ReadOnly);
                Command(STOP);
                WaitFor(() => Backend.RunStatus == CyAutoDbgRunState.UNINITIALIZED);
                Assert.False(main.Editor.ReadOnly);
            }
            finally
            {
                Options.SourceMatch = false;
            }
        }

        /// <summary>
        /// Run To Cursor from the editor's menu, with the caret at the start of line 6 of count.c.
        /// </summary>
        private void RunToCountLine6()
        {
            CyTextDocument count = OpenDocument("count.c");
            count.Editor.Select(count.Editor.GetFirstCharIndexFromLine(5), 0);
            ContextMenuStrip menu = count.Editor.ContextMenuStrip;
            // The menu is opened on the editor before its item is clicked, as a user would do.
            menu.Show(count.Editor, new System.Drawing.Point(1, 1));
            menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == "Run To Cursor").PerformClick();
            menu.Close();
            WaitHalted();
        }

        [Fact]
        public void RunToCursorFromTheEditorsMenuHaltsAtTheCaretLineInACalledFunction()
        {
            StartSession();
            RunToCountLine6();
            Assert.Equal("count.c", Path.GetFileName(Backend.StoppedLocation.FileName));
            Assert.Equal(6, Backend.StoppedLocation.LineNumber);

            // A breakpoint reached first stops the run, and the line no longer stops the target.
            Assert.True(Backend.ToggleBreakpoint(Path.Combine(m_dir, "main.c"), 18, false).IsOk);
            RunToCountLine6();
            Assert.Equal(18, Backend.StoppedLocation.LineNumber);
            // Toggling the same line again removes the breakpoint.
            Assert.True(Backend.ToggleBreakpoint(Path.Combine(m_dir, "main.c"), 18, false).IsOk);
            Command(CONTINUE);
            Thread.Sleep(500);
            // 500 ms later the target is still running, so the earlier cursor line left no stop
            // behind.
            Assert.Equal(CyAutoDbgRunState.RUNNING, Backend.RunStatus);
        }

        [Fact]
        public void ExitCancelledAtTheSavePromptKeepsTheEditAndTheHaltedSession()
        {
            StartSession();
            CyTextDocument main = OpenDocument("main.c");
            // Typing at the caret makes the document modified, so Exit asks whether to save.
            main.Editor.SelectedText = "// ";
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += delegate
                {
                    // The prompt is the visible modal form other than the main window, and the
                    // timer answers it with Cancel.
                    Form prompt = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != m_fwk.Form && f.Visible && f.Modal);
                    if (prompt != null)
                    {
                        prompt.Controls.OfType<Button>().Single(b => b.Text == "Cancel").PerformClick();
                    }
                };
                timer.Start();
                // Cancelling at the prompt stops the exit.
                Command(CyCommandIDs.FileExit);
            }
            Assert.True(m_fwk.Form.Visible);
            Assert.True(main.IsModified);
            // The session is still halted after the cancelled exit.
            Assert.Equal(CyAutoDbgRunState.HALTED, Backend.RunStatus);
        }
    }
}
