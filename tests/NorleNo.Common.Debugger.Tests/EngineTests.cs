/*
 * Runs the debugger plug-in as the program loads it, with the probe, the ARM target and the test
 * program copied next to a fresh project, and drives it through main-window commands, dialogs and
 * the backend. Each test gets its own framework, temp folder and open project from the
 * constructor, and Dispose stops any session, disposes the framework and deletes the folder.
 * RecordingDisp collects the output lines and message summaries that tests assert on. WaitFor
 * pumps the message loop while polling a condition, and RunWithDialogs raises a command and
 * answers the forms it opens from an Application.Idle handler, one step per idle turn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.ProjMgmt;
using NorleNo.Framework;
using NorleNo.JalneMex;
using Xunit;

namespace NorleNo.Common.Debugger.Tests
{
    /// <summary>
    /// The debugger plug-in as the program loads it, with the probe stand-in (part 009), the ARM
    /// target (part 003) and the Cortex-M0 test program of the ARM tests: Select Target,
    /// Program, breakpoints saved with the project, the breakpoint dialogs and the provider's
    /// memory access during a session on qemu.
    /// </summary>
    public class EngineTests : IDisposable
    {
        /// <summary>
        /// Commands are looked up by category and name; RaiseCommand returns false if the plug-in
        /// did not register that name.
        /// </summary>
        private static readonly CyCommandID SELECT_TARGET = CyCommandID.ObtainID("Debug", "Select Target");
        private static readonly CyCommandID PROGRAM = CyCommandID.ObtainID("Debug", "Programmer");
        private static readonly CyCommandID START = CyCommandID.ObtainID("Debug", "Start Debugging");
        private static readonly CyCommandID CONTINUE = CyCommandID.ObtainID("Debug", "Continue");
        private static readonly CyCommandID STOP = CyCommandID.ObtainID("Debug", "Stop Debugging");
        private static readonly CyCommandID TOGGLE = CyCommandID.ObtainID("Debug", "Bpt Toggle");
        private static readonly CyCommandID TOGGLE_ALL = CyCommandID.ObtainID("Debug", "Toggle All Bpts");

        private readonly NorleNoFramework m_fwk;
        private readonly string m_dir;
        /// <summary>
        /// Registered with the message manager by each constructor, so each test sees only its own
        /// output.
        /// </summary>
        private readonly RecordingDisp m_output = new RecordingDisp();

        // A display of the message manager that keeps the lines and messages that reach it.
        private class RecordingDisp : CyStsMsgDisp
        {
            /// <summary>
            /// Written from whatever thread reports, so both lists are locked when touched; Lines()
            /// copies under the same lock.
            /// </summary>
            public readonly List<string> Lines = new List<string>();
            public readonly List<string> Shown = new List<string>();
            /// <summary>
            /// No nested displays, so messages end here.
            /// </summary>
            public override IEnumerable<ICyStsMsgDisp> Displays { get { return new ICyStsMsgDisp[0]; } }
            /// <summary>
            /// Only the summary is kept, and NOT_DISPLAYED means no message box is ever shown for
            /// it.
            /// </summary>
            public override CyDialogResult DisplayMsg(CyStsMsgMgr msgMgr, string module, CyStsMsg msg, string msgSummary, string msgDesc)
            {
                lock (Shown) Shown.Add(msgSummary);
                return CyDialogResult.NOT_DISPLAYED;
            }
            public override void UpdateNotices(IEnumerable<CyStsMsg> add, IEnumerable<CyStsMsg> remove) { }
            public override void Write(string msg, CyStsMsgLevel level, IEnumerable<CyDocLoc> locs) { lock (Lines) Lines.Add(msg); }
        }

        static EngineTests()
        {
            // The settings files go to a folder of the tests, not the user's.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "NorleNo.Common.Debugger.Tests"));
        }

        public EngineTests()
        {
            // m_fwk is disposed in Dispose, after any session is stopped.
            m_fwk = ViewsTests.Start();
            // Unattended, so messages that would ask the user go to the recording display instead.
            CyApp.GetCurrentApp().MessageManager.AddUnattenedDisplay(m_output);
            // Sessions must stop at main, as the provider test expects; the options test can leave
            // another value saved in the shared settings folder.
            CyApp.AquireSettings<NorleNo.Common.Debugger.Properties.GarneZaSettings>().RunTo = NorleNo.Common.Debugger.Properties.CyRunDebugTill.MAIN;

            // A copy of the ARM tests' program and its project file, opened as the user does.
            m_dir = Path.Combine(Path.GetTempPath(), "eng-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_dir);
            foreach (string file in Directory.GetFiles(FindProgramFolder()))
            {
                File.Copy(file, Path.Combine(m_dir, Path.GetFileName(file)));
            }
            // Opened after the copy, as the project refers to the copied files.
            Assert.True(CyPrjMgr.GetAppPlugin().OpenProject(ProjectFile).IsOk);
        }

        public void Dispose()
        {
            // A session is stopped only in the three states that have one; UNINITIALIZED needs
            // nothing.
            if (Backend.RunStatus == CyAutoDbgRunState.HALTED || Backend.RunStatus == CyAutoDbgRunState.RUNNING ||
                Backend.RunStatus == CyAutoDbgRunState.INITIALIZED)
            {
                Backend.StopSession();
            }
            m_fwk.Dispose();
            try
            {
                // Deleted after the framework is disposed, so the files it held are closed first.
                Directory.Delete(m_dir, true);
            }
            catch (IOException)
            {
                // A file still in use stays in the temp folder.
            }
        }

        private static string FindProgramFolder()
        {
            // Walks up from the test binaries' folder to the first ancestor that has the program
            // folder of the ARM tests.
            for (DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string prog = Path.Combine(dir.FullName, "tests", "NorleNo.Common.Debugger.ARM.Tests", "prog");
                if (Directory.Exists(prog))
                {
                    return prog;
                }
            }
            // Reached only when even the root has no such folder.
            throw new DirectoryNotFoundException("prog");
        }

        private string ProjectFile
        {
            get { return Path.Combine(m_dir, "prog.cyprj"); }
        }

        private static GarneZaPlugin Plugin
        {
            get { return GarneZaPlugin.GetAppPlugin(); }
        }

        private static CyBackendWrapper Backend
        {
            get { return Plugin.BackendWrapper; }
        }

        /// <summary>
        /// Default 90 seconds; the programming and debug start waits below use it.
        /// </summary>
        private static void WaitFor(Func<bool> condition, int seconds = 90)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            // Application.DoEvents lets the dialogs, idle handlers and callbacks of the UI thread
            // run between checks, every 10 ms.
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            // One more pump and check, so a condition that came true at the last moment passes,
            // and a timeout fails the assert instead of hanging.
            Application.DoEvents();
            Assert.True(condition());
        }

        /// <summary>
        /// Runs a command of the main window while act handles the dialogs it opens (called on
        /// each idle turn with the topmost other form until it returns true); message boxes of
        /// the debugger are answered with their first button and their text is kept.
        /// </summary>
        private void RunWithDialogs(CyCommandID id, Func<Form, bool> act)
        {
            // With no act, done is true from the start: the handler does nothing and the wait
            // below returns at once, leaving the command to run on.
            bool done = act == null;
            EventHandler onIdle = delegate
            {
                // The last open form other than the main window is the one most recently opened,
                // the one waiting for input.
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f != m_fwk.Form && f.Visible);
                if (top == null || done)
                {
                    return;
                }
                // Message boxes are matched by their type name and answered with their first
                // button before act sees any form.
                if (top.GetType().Name.Contains("MessageBox"))
                {
                    top.Controls.OfType<Button>().First().PerformClick();
                    return;
                }
                // act returns true once its work is done, which ends the wait.
                done = act(top);
            };
            Application.Idle += onIdle;
            try
            {
                // id.FullName is the message shown if the command is not known or not run.
                Assert.True(m_fwk.RaiseCommand(id), id.FullName);
                // The form must be handled within 30 seconds or the assert fails.
                WaitFor(() => done, 30);
            }
            finally
            {
                // Removed even when an assert throws, so no later test runs this handler.
                Application.Idle -= onIdle;
            }
        }

        private string[] Lines()
        {
            lock (m_output.Lines)
            {
                return m_output.Lines.ToArray();
            }
        }

        private static Control Find(Form form, string name)
        {
            // Searches all nested controls; Single throws if the name is missing or found twice.
            return form.Controls.Find(name, true).Single();
        }

        [Fact]
        public void SelectTargetListsTheProbeAndItsChipConnectsAndDisconnects()
        {
            string[] rows = null;
            ICySupportedTarget connected = null;
            // Steps advance only on idle turns where the select form is on top, so each click is
            // done before the next step.
            int step = 0;
            RunWithDialogs(SELECT_TARGET, delegate(Form form)
            {
                // The probe settings dialog is closed with OK; returning false keeps the step
                // count and the wait going.
                if (!(form is CySelectDebugTargetForm))
                {
                    // The probe's settings dialog of Apply Settings.
                    form.DialogResult = DialogResult.OK;
                    return false;
                }
                CyTableView<CyTableViewRowSelector> tree = form.Controls.OfType<CyTableView<CyTableViewRowSelector>>().Single();
                CyTableViewRow probe = tree.Rows[0];
                // Steps: 0 notes the row texts and acquires the probe, 1 applies its settings, 2
                // connects to the chip, 3 disconnects and closes.
                switch (step++)
                {
                    case 0:
                        // The probe row's first cell and the first cell of its first child row,
                        // the chip.
                        rows = new[] { ((CyTableViewTextCell)probe.Cells[0]).Text, ((CyTableViewTextCell)probe.Rows[0].Cells[0]).Text };
                        tree.Selection.SelectedItem = probe;
                        ((Button)Find(form, "m_btnAcquire")).PerformClick();
                        return false;
                    case 1:
                        ((Button)Find(form, "m_btnApplySettings")).PerformClick();
                        return false;
                    case 2:
                        // The chip is the first row below the probe.
                        tree.Selection.SelectedItem = tree.Rows[0].Rows[0];
                        ((Button)Find(form, "m_btnConnect")).PerformClick();
                        // Read right after Connect, so connected holds the target the click
                        // selected.
                        connected = Plugin.HardwareManager.SelectedTarget;
                        return false;
                    case 3:
                        // After connecting the same button reads Disconnect, and clicking it again
                        // clears the selected target.
                        Assert.Equal("Disconnect", Find(form, "m_btnConnect").Text);
                        ((Button)Find(form, "m_btnConnect")).PerformClick();
                        Assert.Null(Plugin.HardwareManager.SelectedTarget);
                        form.DialogResult = DialogResult.OK;
                        return true;
                }
                // Any further idle call just ends the wait.
                return true;
            });
            Assert.StartsWith("PrivoNo3/", rows[0]);
            Assert.Contains("NN4B45AXI-483", rows[1]);
            Assert.NotNull(connected);
            Assert.Equal(0x04C81193u, connected.SiliconID);
        }

        [Fact]
        public void ProgramBuildsAndWritesTheHexFileWithProgressAndAbortStopsIt()
        {
            // output is the same list object as m_output.Lines, cleared further down under its
            // lock.
            List<string> output = m_output.Lines;
            // With no act the call returns as soon as the command is raised; the wait that follows
            // tracks the programming.
            RunWithDialogs(PROGRAM, null);
            WaitFor(() => !Plugin.DebugInterfaceMgr.IsProgramming && Lines().Any(l => l.StartsWith("Programming finished")));
            Assert.True(File.Exists(Path.Combine(m_dir, "out", "prog.hex")));
            Assert.Contains(Lines(), l => l.Contains("%)"));
            // Programming alone leaves no debug session, and no debug server runs on the program.
            Assert.Equal(CyAutoDbgRunState.UNINITIALIZED, Backend.RunStatus);
            // Reads each process's command line under /proc, as on Linux, and expects none naming
            // the temp folder, so no process started for the program is still running.
            Assert.DoesNotContain(Directory.GetDirectories("/proc"), delegate(string proc)
            {
                try
                {
                    // A process may end between the directory listing and this read.
                    return File.ReadAllText(Path.Combine(proc, "cmdline")).Contains(m_dir);
                }
                catch (IOException)
                {
                    // The process has ended.
                    return false;
                }
            });

            // Programming again, aborted at once: it ends with the programmer's error.
            lock (output) output.Clear();
            // The first raise starts programming, and IsProgramming is already true on return.
            RunWithDialogs(PROGRAM, null);
            Assert.True(Plugin.DebugInterfaceMgr.IsProgramming);
            // Raising the command again while it runs aborts it, so the run ends with a failure
            // line.
            RunWithDialogs(PROGRAM, null);
            WaitFor(() => !Plugin.DebugInterfaceMgr.IsProgramming);
            WaitFor(() => Lines().Any(l => l.StartsWith("Programming failed")));
        }

        [Fact]
        public void BreakpointsOfEveryKindAreEditedToggledAndSavedWithTheProject()
        {
            string main = Path.Combine(m_dir, "main.c");
            CyFileLineBreakpoint line;
            CyFunctionBreakpoint func;
            CyAddressBreakpoint addr;
            CyWatchpoint watch;
            CyMemoryWatchpoint mem;
            // One breakpoint of each of the five kinds is added, in this order.
            Assert.True(Backend.AddFileLineBreakpoint(new CyAutoDbgFileBrkPtInfo(main, 18, false, false, 0, string.Empty, true), null, out line).IsOk);
            Assert.True(Backend.AddFunctionBreakpoint(new CyAutoDbgFuncBrkPtInfo("add_step", true, false, 0, string.Empty, true), null, out func).IsOk);
            Assert.True(Backend.AddAddressBreakpoint(new CyAutoDbgAddrBrkPtInfo(0x70, true, false, 0, string.Empty, true), null, out addr).IsOk);
            Assert.True(Backend.AddWatchpoint(new CyAutoDbgWatchPtInfo("g_total", CyAutoDbgWatchType.Write, true, false, 0, string.Empty, true), null, out watch).IsOk);
            Assert.True(Backend.AddMemoryWatchpoint(new CyAutoDbgMemWatchPtInfo(0x20000000, 4, CyAutoDbgWatchType.Read, false, 0, string.Empty, true), null, out mem).IsOk);

            // Edited through the backend as the dialogs do, and from the breakpoint menu.
            Assert.True(Backend.UpdateBreakpointCondition(line, "i > 2").IsOk);
            // The function breakpoint gets hit count 3 and the file-line one the condition, which
            // are checked after reopening.
            Assert.True(Backend.UpdateBreakpointHitCount(func, 3).IsOk);
            CyBreakpointMenu menu = Plugin.DebugInterfaceMgr.AutoDbgBrkPtMgr.BrkPtMenu;
            // The menu commands act on the breakpoints in Selected.
            menu.Selected = new CyBreakpoint[] { addr };
            // The menu's Disable switches off only the address breakpoint.
            Assert.True(m_fwk.RaiseCommand(CyCommandID.ObtainID("Breakpoint", "Disable")));
            Assert.False(addr.Enabled);
            menu.Selected = new CyBreakpoint[] { line };
            Assert.True(m_fwk.RaiseCommand(CyCommandID.ObtainID("Breakpoint", "Temp")));
            // The menu's Temp makes the file-line breakpoint temporary.
            Assert.True(Backend.Breakpoints.OfType<CyFileLineBreakpoint>().Single().Temporary);

            // Debug > Enable/Disable All follows the first breakpoint: all off, then all on.
            Assert.True(m_fwk.RaiseCommand(TOGGLE_ALL));
            // The first breakpoint is enabled, so the first toggle turns every one off and the
            // second turns every one back on.
            Assert.True(Backend.Breakpoints.All(b => !b.Enabled));
            Assert.True(m_fwk.RaiseCommand(TOGGLE_ALL));
            Assert.True(Backend.Breakpoints.All(b => b.Enabled));

            // Debug > Toggle Breakpoint on the current line of the open file adds and removes one.
            CyErr err;
            // count.c is opened so the document's current line gives Toggle Breakpoint a place.
            ICyDocument doc = m_fwk.DocumentManager.OpenFile(Path.Combine(m_dir, "count.c"), out err);
            Assert.True(err.IsOk);
            Assert.True(m_fwk.RaiseCommand(TOGGLE));
            // The cast assumes the opened document implements the margin indicator interface.
            int current = ((ICyMarginIndicatorDocument)doc).CurrentLine;
            Assert.Contains(Backend.Breakpoints.OfType<CyFileLineBreakpoint>(), b => b.Line == current && b.Filename.EndsWith("count.c"));
            Assert.True(m_fwk.RaiseCommand(TOGGLE));
            // Back to the five from before: the second toggle removed the one the first added.
            Assert.Equal(5, Backend.Breakpoints.Count);

            // Saved in the project file as the program closes, and read back by the project opened
            // again.
            CyPrjMgr.GetAppPlugin().Closing();
            // Closing writes the breakpoints into the project file.
            Assert.Contains("<breakpoints>", File.ReadAllText(ProjectFile));
            // Reopening the project loads the breakpoints from that file into the project data.
            Assert.True(CyPrjMgr.GetAppPlugin().OpenProject(ProjectFile).IsOk);
            CyBreakpointList read = Plugin.ProjectData.Breakpoints;
            // The temporary one was put back at the end by the menu.
            Assert.Equal(new[] { "CyFunctionBreakpoint", "CyAddressBreakpoint", "CyWatchpoint", "CyMemoryWatchpoint", "CyFileLineBreakpoint" },
                         read.Select(b => b.GetType().Name));
            // The function breakpoint keeps hit count 3 and was never made temporary.
            Assert.Equal(3u, read[0].HitCount);
            Assert.False(read[0].Temporary);
            Assert.Equal("i > 2", read[4].Condition);
            Assert.True(read[4].Temporary);
            // A function breakpoint's location is its name; a file-line one's is path:line.
            Assert.Equal(new[] { "add_step", main + ":18" }, new[] { read[0].Location, read[4].Location });
            // The backend's list matches the one read from the project, in the same order.
            Assert.Equal(read.Select(b => b.Location), Backend.Breakpoints.Select(b => b.Location));
        }

        [Fact]
        public void BreakpointDialogsRefuseAnEmptyOrNonNumericAddress()
        {
            // An empty field, a 0x prefix with bad digits and a symbol name are all refused.
            foreach (string text in new[] { string.Empty, "0xZZ", "main" })
            {
                using (CyBreakpointAddressForm form = new CyBreakpointAddressForm(Backend))
                {
                    // Shown fires inside the ShowDialog modal loop, so the text is set and the
                    // accept button clicked once the form is up.
                    form.Shown += delegate
                    {
                        form.Controls.OfType<TextBox>().Single().Text = text;
                        ((Button)form.AcceptButton).PerformClick();
                        // Refused: the form stays open until cancelled.
                        Assert.Equal(DialogResult.None, form.DialogResult);
                        // Cancel is what closes the refused form and ends ShowDialog.
                        form.DialogResult = DialogResult.Cancel;
                    };
                    // Closes any other form that opens meanwhile, so it cannot block the modal
                    // loop.
                    EventHandler onIdle = delegate
                    {
                        Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f != m_fwk.Form && f != form && f.Visible);
                        if (top != null)
                        {
                            top.Close();
                        }
                    };
                    Application.Idle += onIdle;
                    Assert.Equal(DialogResult.Cancel, form.ShowDialog(m_fwk.Form));
                    // Removed before the next pass, which adds a fresh handler for its own form.
                    Application.Idle -= onIdle;
                }
            }
            // None of the three refused inputs added a breakpoint.
            Assert.Empty(Backend.Breakpoints);
            // The refusal's summary reached the recording display.
            Assert.Contains(m_output.Shown, m => m.StartsWith("Unable to create the breakpoint. The address is not a number."));

            using (CyBreakpointAddressForm form = new CyBreakpointAddressForm(Backend))
            {
                form.Shown += delegate
                {
                    form.Controls.OfType<TextBox>().Single().Text = "0x7a";
                    ((Button)form.AcceptButton).PerformClick();
                };
                // A valid hex address is accepted, and the form closes with OK.
                Assert.Equal(DialogResult.OK, form.ShowDialog(m_fwk.Form));
            }
            // 0x7a, 122, is stored as the address breakpoint's address.
            Assert.Equal(0x7aUL, Backend.Breakpoints.OfType<CyAddressBreakpoint>().Single().Address);
        }

        [Fact]
        public void ProviderReadsAndWritesMemoryWhileHaltedAndRefusesWhileRunning()
        {
            IGarneZaProvider provider = Plugin.DebuggerProvider;
            Assert.True(m_fwk.RaiseCommand(START));
            // The session stops at main, as the RunTo setting of the constructor asks, and WillRun
            // false means no run is pending.
            WaitFor(() => Backend.RunStatus == CyAutoDbgRunState.HALTED && !Backend.WillRun);
            Assert.Equal("main", Backend.StoppedLocation.FunctionName);

            // g_total's address comes from the program's symbols; 0 if the data cannot be read,
            // which fails the range check.
            ulong total = Backend.GetProgramData(Backend.DebugFile, out CyProgramCode code).IsOk
                ? code.Symbols.Single(s => s.Name == "g_total").Addr : 0;
            // 0x20000000 to 0x20003fff is 0x4000 bytes, the RAM range the symbol must fall in.
            Assert.InRange(total, 0x20000000UL, 0x20003fffUL);
            CyErr written = null;
            // The callback gives the error; the assert right after relies on it having run by the
            // time WriteMemory returns.
            provider.WriteMemory((uint)total, new byte[] { 0x2a, 0, 0, 0 }, e => written = e);
            Assert.True(written.IsOk);
            byte[] read = null;
            provider.ReadMemory((uint)total, 4, (e, a, data) => read = data);
            // 0x2a (42) written lowest byte first is read back as the same four bytes.
            Assert.Equal(new byte[] { 0x2a, 0, 0, 0 }, read);
            string value;
            // The same variable can be read by its name too.
            Assert.True(provider.GetValue("g_total", out value).IsOk);

            Assert.True(m_fwk.RaiseCommand(CONTINUE));
            WaitFor(() => Backend.RunStatus == CyAutoDbgRunState.RUNNING);
            CyErr refused = null;
            // While running the read is refused: the error is set and no data is passed.
            provider.ReadMemory((uint)total, 4, (e, a, data) => { refused = e; read = data; });
            Assert.True(refused.IsNotOk);
            Assert.Null(read);

            Assert.True(m_fwk.RaiseCommand(STOP));
            // After Stop the state is UNINITIALIZED, so Dispose has no session left to stop.
            WaitFor(() => Backend.RunStatus == CyAutoDbgRunState.UNINITIALIZED);
        }
    }
}
