/*
 * Drives the debugger's user interface. It builds the Debug menus, the debugger toolbar and their
 * keyboard shortcuts, sends each command to the backend wrapper, hardware manager or programmer,
 * and creates tool windows the first time they are asked for. A debug request runs SelectDevice,
 * then Startup, then the programmer, then ProgramDoneCb, then StartSession. After that,
 * OnDebugStateChanged events from the backend switch the perspective, the toolbars, the status bar
 * and the title bar. IsValid tells the framework whether each command ID is enabled, caching one
 * rule per ID that reads the backend's live run state. Handlers called from other threads re-post
 * themselves before touching controls, and Dispose takes apart what the constructor set up.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Extensions;
using NorleNo.Common.Debugger.Extensions.Components;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Debugger.Controls;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Common.Transport;
using NorleNo.Framework;

using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using ActiproSoftware.UIStudio;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.Dock;
using System.Drawing;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.JalneMex;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Implements ICyCommandTarget so the framework can run this class's handlers through Execute
    /// and ask IsValid whether a command is enabled. Dispose must be called to remove the
    /// registered handlers, the toolbar links, the status messages, the output log display and the
    /// backend event subscription.
    /// </summary>
    public class CyInterfaceMgr : IDisposable, ICyCommandTarget
    {
        /// <summary>
        /// Signature used to re-post UpdateIsrEnableState to the UI thread with BeginInvoke.
        /// </summary>
        private delegate void UpdateIsrDelegate(bool enabled);

        #region Private Members

        /// <summary>
        /// Sets the sizes of m_memory_ids and m_memoryWindows and the number of numbered items in
        /// the Memory menu. Window i from 2 upward gets the key (Keys)48 + i, which is Keys.D2 to
        /// Keys.D9 for i from 2 to 9, so counts above 9 go past the digit keys. OpenMissingWindows
        /// also assumes single-digit numbers.
        /// </summary>
        private const int NUM_MEMORY_WINDOWS = 4;
        /// <summary>
        /// Watch windows follow the same limits as memory windows. WatchWindowCount reports this
        /// value to other classes.
        /// </summary>
        private const int NUM_WATCH_WINDOWS = 4;
        /// <summary>
        /// Category for every command ID in this class and for the two top-level Debug popup links
        /// built in CreateDebugMenus.
        /// </summary>
        private const string CMD_CATEGORY = "Debug";

        /// <summary>
        /// Fixed GUID combined into the unique ID that the dockable debugger toolbar is created
        /// with.
        /// </summary>
        private static readonly Guid m_toolbar_guid = new Guid("5F190449-8501-4260-9E83-D8D2E454F15B");
        private static readonly CyUniqueID m_debug_toolbar_id = new CyUniqueID("Debugger", m_toolbar_guid, "Debugger");

        /// <summary>
        /// Name of the debug perspective. It is started on the START state, used as the merge
        /// target of the session Debug menu, and returned by GetPerspective for the session links.
        /// </summary>
        private static readonly string PERSPECTIVE_NAME = cydebugmsg.interfacemgr_title_debug;
        /// <summary>
        /// Each ObtainID pair of category and name yields the ID that RegisterCommandHandlers binds
        /// to a handler, that CreateButtonLinks turns into a button, and that IsValid uses as its
        /// cache key.
        /// </summary>
        private static readonly CyCommandID m_selectTarget = CyCommandID.ObtainID(CMD_CATEGORY, "Select Target");
        private static readonly CyCommandID m_attachTarget = CyCommandID.ObtainID(CMD_CATEGORY, "Attach Target");
        private static readonly CyCommandID m_showCurrentLine = CyCommandID.ObtainID(CMD_CATEGORY, "Show Current Line");
        private static readonly CyCommandID m_dbgStart = CyCommandID.ObtainID(CMD_CATEGORY, "Start Debugging");
        private static readonly CyCommandID m_dbgStartNoProg = CyCommandID.ObtainID(CMD_CATEGORY, "Start Debug wo Prog");
        private static readonly CyCommandID m_debugStop = CyCommandID.ObtainID(CMD_CATEGORY, "Stop Debugging");
        private static readonly CyCommandID m_debugContinue = CyCommandID.ObtainID(CMD_CATEGORY, "Continue");
        private static readonly CyCommandID m_StepInto = CyCommandID.ObtainID(CMD_CATEGORY, "Step Into");
        private static readonly CyCommandID m_stepOver = CyCommandID.ObtainID(CMD_CATEGORY, "Step Over");
        private static readonly CyCommandID m_stepOut = CyCommandID.ObtainID(CMD_CATEGORY, "Step Out");
        private static readonly CyCommandID m_debugBreak = CyCommandID.ObtainID(CMD_CATEGORY, "Break");
        private static readonly CyCommandID m_debugRebuildRun = CyCommandID.ObtainID(CMD_CATEGORY, "Rebuild Run");
        private static readonly CyCommandID m_debugRestart = CyCommandID.ObtainID(CMD_CATEGORY, "Reset");
        private static readonly CyCommandID m_bptToggle = CyCommandID.ObtainID(CMD_CATEGORY, "Bpt Toggle");
        private static readonly CyCommandID m_bptTempToggle = CyCommandID.ObtainID(CMD_CATEGORY, "Bpt Temp Toggle");
        private static readonly CyCommandID m_bptDeleteAll = CyCommandID.ObtainID(CMD_CATEGORY, "Bpt Delete All");
        private static readonly CyCommandID m_bptEnDisAll = CyCommandID.ObtainID(CMD_CATEGORY, "Toggle All Bpts");
        private static readonly CyCommandID m_bptFileLine = CyCommandID.ObtainID(CMD_CATEGORY, "Bpt File Line");
        private static readonly CyCommandID m_intEnDis = CyCommandID.ObtainID(CMD_CATEGORY, "Toggle Global Interrupt");
        private static readonly CyCommandID m_bptVarWatchpoint = CyCommandID.ObtainID(CMD_CATEGORY, "Bpt Watchpoint");
        private static readonly CyCommandID m_bptMemWatchpoint = CyCommandID.ObtainID(CMD_CATEGORY, "Bpt MemWatchpoint");
        private static readonly CyCommandID m_bptFunction = CyCommandID.ObtainID(CMD_CATEGORY, "Bpt Function");
        private static readonly CyCommandID m_bptAddress = CyCommandID.ObtainID(CMD_CATEGORY, "Bpt Address");
        /// <summary>
        /// IDs for the popup menus and Windows submenus. Most have no click handler and are always
        /// enabled in IsValid. The New Breakpoint popup is the exception: it follows the breakpoint
        /// rule.
        /// </summary>
        private static readonly CyCommandID m_bptTypeMenuId = CyCommandID.ObtainID(CMD_CATEGORY, "New Bpt");
        private static readonly CyCommandID m_noSessionWindowsId = CyCommandID.ObtainID(CMD_CATEGORY, "NoSessionWindow");
        private static readonly CyCommandID m_sessionWindowsId = CyCommandID.ObtainID(CMD_CATEGORY, "SessionWindow");
        private static readonly CyCommandID m_noSessionMenuId = CyCommandID.ObtainID(CMD_CATEGORY, "NoSessionMenu");
        private static readonly CyCommandID m_sessionMenuId = CyCommandID.ObtainID(CMD_CATEGORY, "SessionMenu");
        private static readonly CyCommandID m_bptMenuId = CyCommandID.ObtainID(CMD_CATEGORY, "Breakpoints");
        private static readonly CyCommandID m_componentMenuId = CyCommandID.ObtainID(CMD_CATEGORY, "Components");
        private static readonly CyCommandID m_watchMenuId = CyCommandID.ObtainID(CMD_CATEGORY, "Watch");
        private static readonly CyCommandID m_memoryMenuId = CyCommandID.ObtainID(CMD_CATEGORY, "Memory");
        private static readonly CyCommandID m_registersMenuId = CyCommandID.ObtainID(CMD_CATEGORY, "Registers");
        private static readonly CyCommandID m_callstackMenuId = CyCommandID.ObtainID(CMD_CATEGORY, "CallStack");
        private static readonly CyCommandID m_localsMenuId = CyCommandID.ObtainID(CMD_CATEGORY, "Locals");
        private static readonly CyCommandID m_disassemblyMenuId = CyCommandID.ObtainID(CMD_CATEGORY, "Disassembly");
        private static readonly CyCommandID m_outputMenuId = CyCommandID.ObtainID(CMD_CATEGORY, "Output");
        private static readonly CyCommandID m_programmerMenuId = CyCommandID.ObtainID(CMD_CATEGORY, "Programmer");
        /// <summary>
        /// Public so other classes can refer to the same Refresh command. IsValid enables it only
        /// while the target is halted.
        /// </summary>
        public static readonly CyCommandID RefreshMenuId = CyCommandID.ObtainID(CMD_CATEGORY, "Refresh");

        /// <summary>
        /// Log manager of the running app. Starting and Finished calls bracket the debug session,
        /// the hardware programming and the debugger start.
        /// </summary>
        private CyLogMgr m_logMgr;
        private NorleNoFramework m_framework;

        /// <summary>
        /// Source of run state, breakpoints, call stack and stopped location. Its Sync member backs
        /// the *Sync methods, which pass the same requests through that member.
        /// </summary>
        private CyBackendWrapper m_backendWrapper;
        /// <summary>
        /// One breakpoint context menu, shared by the indicator manager, the disassembly view and
        /// the breakpoint manager view.
        /// </summary>
        private CyBreakpointMenu m_breakpointMenu;
        private CyDebugHardwareMgr m_hardwareMgr;
        /// <summary>
        /// Manages the editor margin indicators. Its ActiveDocument is read by DisassemblyActive.
        /// </summary>
        private CyIndicatorManager m_indicatorMgr;
        private CyComponentDebugMgr m_compMgr;
        private CyStsMsgMgr m_msgMgr;
        /// <summary>
        /// Performs device programming. Its IsProgramming flag gates the start, rebuild and
        /// programmer commands in IsValid.
        /// </summary>
        private CyProgrammer m_programmer;

        /// <summary>
        /// Routes status messages into the Debug pane of the output window. It is registered as an
        /// unattended display in the constructor and removed again in Dispose.
        /// </summary>
        private CyStsMsgDispOutputLog m_debugStsMsgLog;

        /// <summary>
        /// For each button added through AddCommandItem, holds the pairs of target menu and created
        /// link, so RemoveCommandItem can remove exactly those links.
        /// </summary>
        private CyDictionary<CyButtonCommand, CyPair<BarPopupButtonLink, BarCommandLink>[]> m_addedButtons;

        /// <summary>
        /// Debugger toolbar. It is made Active on START and inactive on STOP; the project toolbar
        /// is switched the opposite way at both points.
        /// </summary>
        private CyDockableToolBar m_toolbar;
        /// <summary>
        /// Status bar section shown from START until STOP.
        /// </summary>
        private CyStatusBarMessageSection m_statusbarRun;
        /// <summary>
        /// Status bar section shown each time the target halts. It is replaced on the next halt and
        /// disposed on continue, step or STOP.
        /// </summary>
        private CyStatusBarMessageSection m_statusbarHalt;
        /// <summary>
        /// Status bar section shown from a debug request until the session starts or the request
        /// fails. StartDebug, StartDebugSync and StartDebugWithoutProgram dispose any earlier one
        /// before creating a new one.
        /// </summary>
        private CyStatusBarMessageSection m_statusbarDebug;
        /// <summary>
        /// High-priority title bar text created on START and disposed on STOP.
        /// </summary>
        private NorleNoTitleBarText m_titlebar;
        private object m_cacheLock;

        /// <summary>
        /// Tool window icons. CreateToolWindow picks an icon from it by a GarneZaImage index.
        /// </summary>
        private ImageList m_toolWindowImages;

        /// <summary>
        /// Set when the START state is first handled. Dispose checks it to decide whether the debug
        /// perspective still has to be started and ended once.
        /// </summary>
        private bool m_debuggerOpened;

        /// <summary>
        /// Index i holds the command for window number i + 1. RegisterCommandHandlers,
        /// CreateDebugMenus and the Open* handlers all depend on this mapping.
        /// </summary>
        private CyCommandID[] m_memory_ids;
        private CyCommandID[] m_watch_ids;

        /// <summary>
        /// Windows are created the first time they are asked for. A null slot means that window has
        /// not been opened yet.
        /// </summary>
        private CyDebugToolWindow<CyMemoryView>[] m_memoryWindows;
        private CyDebugToolWindow<CyWatchView>[] m_watchWindows;
        private CyDebugToolWindow<CyRegistersView> m_registersWindow;
        private CyDebugToolWindow<CyBreakpointMgrView> m_breakpointsWindow;
        private CyDebugToolWindow<CyCallStackView> m_callstackWindow;
        private CyDebugToolWindow<CyLocalsView> m_localsWindow;
        private CyDebugToolWindow<CyDisassemblyView> m_disassemblyWindow;
        /// <summary>
        /// Taken from the output plugin in the constructor. Dispose only drops this reference and
        /// does not dispose the window.
        /// </summary>
        private CyOutputToolWindow m_output_window;

        /// <summary>
        /// Created the first time SelectDebugTargetDialog runs, then reused.
        /// </summary>
        private CySelectDebugTargetForm m_selectTargetForm;

        /// <summary>
        /// Filled by IsValid with one dispatch rule per command ID the first time that ID is asked
        /// about.
        /// </summary>
        private CyDictionary<CyCommandID, CyIsValidDispatch> m_dispatchMap;
        /// <summary>
        /// UTC time of the last START. On STOP it is reported to the data reporter together with
        /// the stop time.
        /// </summary>
        private DateTime m_debuggerStartTime;

        /// <summary>
        /// Created once by CreateButtonLinks. CreateDebugMenus and CreateDefaultToolbar treat a
        /// null m_btnStart as meaning these have not been built yet.
        /// </summary>
        private CyButtonCommand m_btnProgrammer, m_btnSelectTarget, m_btnAttachTarget, m_btnShowCurrentLine,
                m_btnStart, m_btnStartNoProg, m_btnStop, m_btnStepInto, m_btnStepOver, m_btnStepOut, m_btnBreak, m_btnContinue,
                m_btnRebuildRun, m_btnRestart, m_btnFileLineBpt, m_btnVarWatchpoint, m_btnMemWatchpoint, m_btnFuncBpt,
                m_btnAddrBpt, m_btnToggleBpt, m_btnToggleTempBpt, m_btnDeleteAllBpt, m_btnBptEnableDisable, m_btnManageBpt,
                m_btnRefreshCmd, m_btnIntEnableDisable;

        /// <summary>
        /// Serialized form of the last chosen target, cut just after its last '-'. DoAcquireChannel
        /// looks for channels whose serialized form is a prefix of it. It is null until
        /// SelectDevice has seen a selected target.
        /// </summary>
        private string m_lastSelectedTarget;

        /// <summary>
        /// The four public links are set once in CreateDebugMenus. Callers of AddCommandItem pass
        /// them as target menus, and GetPerspective recognises them by reference.
        /// </summary>
        public BarPopupButtonLink SessionCmdLink { get; private set; }
        public BarPopupButtonLink NoSessionCmdLink { get; private set; }
        public BarPopupButtonLink SessionWindowsCmdLink { get; private set; }
        public BarPopupButtonLink NoSessionWindowsCmdLink { get; private set; }

        /// <summary>
        /// New Breakpoint popup. The same link object is added to both the no-session and the
        /// session Debug menus.
        /// </summary>
        private BarPopupButtonLink BreakpointsMenu
        {
            get;
            set;
        }

        /// <summary>
        /// Memory popup, added only to the session Windows submenu.
        /// </summary>
        private BarPopupButtonLink MemoryMenu
        {
            get;
            set;
        }

        /// <summary>
        /// Watch popup, added only to the session Windows submenu.
        /// </summary>
        private BarPopupButtonLink WatchMenu
        {
            get;
            set;
        }

        /// <summary>
        /// The locals window is the anchor that the watch, registers and memory windows open beside
        /// as tabs. The constructor creates it, so the value is set before any of those windows is
        /// opened.
        /// </summary>
        public IDockObject DataDock
        {
            get
            {
                return m_localsWindow;
            }
        }

        /// <summary>
        /// The output window is the anchor that the call stack and breakpoints windows open beside
        /// as tabs.
        /// </summary>
        public IDockObject InfoDock
        {
            get
            {
                return m_output_window;
            }
        }

        /// <summary>
        /// True if we are in a programming operation. If we are, we don't want the ISSP or JTAG
        /// threads to try to access the acquired device at the same time.
        /// </summary>
        internal bool IsProgramming
        {
            get
            {
                return m_programmer.IsProgramming;
            }
        }

        /// <summary>
        /// Gives other classes the indicator manager that shows breakpoint and current-line
        /// markers.
        /// </summary>
        internal CyIndicatorManager AutoDbgBrkPtMgr
        {
            get
            {
                return m_indicatorMgr;
            }
        }

        /// <summary>
        /// The backend's live breakpoint list, not a snapshot.
        /// </summary>
        internal IEnumerable<CyBreakpoint> AutoDbgBreakPoints
        {
            get
            {
                return m_backendWrapper.Breakpoints;
            }
        }

        /// <summary>
        /// Null until the call stack window has been opened at least once.
        /// </summary>
        internal CyCallStackView CallStackWindow
        {
            get
            {
                if (m_callstackWindow == null)
                {
                    return null;
                }

                return m_callstackWindow.CoreControl;
            }
        }

        /// <summary>
        /// Fixed at NUM_WATCH_WINDOWS, so valid indexes for GetWatchWindow are 0 to 3.
        /// </summary>
        internal int WatchWindowCount
        {
            get
            {
                return NUM_WATCH_WINDOWS;
            }
        }

        /// <summary>
        /// Null until the disassembly window has been opened at least once.
        /// </summary>
        internal CyDisassemblyView DisassemblyWindow
        {
            get
            {
                if (m_disassemblyWindow == null)
                {
                    return null;
                }

                return m_disassemblyWindow.CoreControl;
            }
        }

        /// <summary>
        /// AquireSettings is called on every read, so each read returns whatever settings object it
        /// gives at that moment.
        /// </summary>
        private Properties.GarneZaSettings GeneralSettings
        {
            get
            {
                return CyApp.AquireSettings<Properties.GarneZaSettings>();
            }
        }

        /// <summary>
        /// True when the disassembly window has focus or is the indicator manager's active
        /// document. The step methods then step by machine instruction instead of by source line.
        /// </summary>
        private bool DisassemblyActive
        {
            get
            {
                return (m_disassemblyWindow != null && (m_disassemblyWindow.ContainsFocus || m_indicatorMgr.ActiveDocument is CyDebugToolWindow<CyDisassemblyView>));
            }
        }
        #endregion

        /// <summary>
        /// The order below matters. The backend, breakpoint menu and indicator manager must exist
        /// before the programmer and the views are built. Handlers are registered before menus and
        /// toolbars, and the output window must be fetched before the locals window, which docks to
        /// its left.
        /// </summary>
        public CyInterfaceMgr(CyDebugHardwareMgr hwMgr, CyBackendWrapper backendWrapper, NorleNoFramework framework, CyStsMsgMgr messageMgr, object cacheLock)
        {
            m_logMgr = CyApp.GetCurrentApp().LogMgr;
            m_dispatchMap = new CyDictionary<CyCommandID, CyIsValidDispatch>();
            m_framework = framework;

            m_backendWrapper = backendWrapper;
            m_breakpointMenu = new CyBreakpointMenu(m_framework, m_backendWrapper);

            m_hardwareMgr = hwMgr;
            m_cacheLock = cacheLock;

            m_indicatorMgr = new CyIndicatorManager(m_framework, m_backendWrapper, m_breakpointMenu);

            m_msgMgr = messageMgr;

            m_debuggerOpened = false;

            // Adds this plugin's image strips to the framework so button commands can resolve
            // their images by strip ID.
            GarneZaImage.AddImageStrips(m_framework.ImageStrips);

            m_toolWindowImages = new ImageList();
            // The tool window icon list is loaded from one image strip. CreateToolWindow indexes
            // it with GarneZaImage indexes.
            m_toolWindowImages.Images.AddStrip(GarneZaImage.BreakpointWindow.ImageList);

            m_addedButtons = new CyDictionary<CyButtonCommand, CyPair<BarPopupButtonLink, BarCommandLink>[]>();

            m_programmer = new CyProgrammer(m_framework, m_backendWrapper, m_hardwareMgr, m_msgMgr);

            m_watch_ids = new CyCommandID[NUM_WATCH_WINDOWS];

            // Watch IDs are named "1" to "4" in the "WatchMenu" category, and window n is stored
            // at n - 1.
            for (int i = 1; i <= NUM_WATCH_WINDOWS; ++i)
            {
                m_watch_ids[i - 1] = CyCommandID.ObtainID("WatchMenu", i.ToString());
            }

            m_memory_ids = new CyCommandID[NUM_MEMORY_WINDOWS];
            for (int i = 1; i <= NUM_MEMORY_WINDOWS; ++i)
            {
                m_memory_ids[i - 1] = CyCommandID.ObtainID("MemoryMenu", i.ToString());
            }

            m_memoryWindows = new CyDebugToolWindow<CyMemoryView>[NUM_MEMORY_WINDOWS];
            m_watchWindows = new CyDebugToolWindow<CyWatchView>[NUM_WATCH_WINDOWS];

            // HandleDebugStateChanged re-posts itself to the owning thread, so raising this event
            // from a worker thread is allowed. Dispose removes the subscription.
            m_backendWrapper.OnDebugStateChanged += new EventHandler<CyDebugStateEventArgs>(HandleDebugStateChanged);

            m_compMgr = new CyComponentDebugMgr(m_backendWrapper, m_framework, m_msgMgr);

            // CreateDebugMenus builds the button commands through CreateButtonLinks, so
            // CreateDefaultToolbar, which runs next, skips rebuilding them.
            RegisterCommandHandlers();
            CreateDebugMenus();
            CreateDefaultToolbar();

            // Output window
            m_output_window = CyOutputPlugin.GetAppPlugin().OutputWindow;

            // Locals window
            m_localsWindow = CreateToolWindow(new CyLocalsView(m_backendWrapper, m_msgMgr), 
                                                    cydebugmsg.interfacemgr_window_locals, 
                                                    GarneZaImage.LocalWindow.Index, 
                                                    new CyDefaultDockInfo(m_output_window, DockOperationType.Left),
                                                    "Debugger/Locals_Window.htm");

            // we only want the locals window to take the left half of the area used by the output window
            //the local window is created with WindowState = Floating, so we need to update its size
            m_localsWindow.GlobalDefaultDockInfo.DockedSize = new Size(m_framework.Form.Width/2, m_output_window.Height);

            // Output pane
            CyOutputWindowPane debug_outputpane = new CyOutputWindowPane(cydebugmsg.debugplugin_output_debug);
            // Adds a Debug pane to the shared output window. m_debugStsMsgLog then writes status
            // messages into that pane once it is registered as an unattended display.
            m_output_window.AddOutputLog(CyAutoFwkOutputDisplay.CyAutoFwkOutputDisplay_Debug, debug_outputpane, false);
            m_debugStsMsgLog = new CyStsMsgDispOutputLog(debug_outputpane);

            m_msgMgr.AddUnattenedDisplay(m_debugStsMsgLog);
        }
        /// <summary>
        /// Opens or creates watch window 1 through the same handler the menu uses, giving it fake
        /// click arguments that carry m_watch_ids[0], and then adds the expression to that window.
        /// The window therefore always exists by the time AddWatch is called on it.
        /// </summary>
        public void AddWatch(string watch)
        {
            OpenWatchWindowCommand(null, new CyCommandClickedEventArgs(null, null, null, m_watch_ids[0]));
            m_watchWindows[0].CoreControl.AddWatch(watch);
        }
        /// <summary>
        /// Registers handler for the button's command ID with the given target, then adds a
        /// separate command link for that button to each menu in menus. Each perspective touched is
        /// reloaded if it is the current one, and the links are recorded in m_addedButtons for
        /// RemoveCommandItem.
        /// </summary>
        public void AddCommandItem(CyButtonCommand button, BarPopupButtonLink[] menus,
                                           ICyCommandTarget target, EventHandler<CyCommandClickedEventArgs> handler,
                                           bool newGroup)
        {
            m_framework.RegisterCommandHandler(button.CommandID, target, handler);

            // One pair per menu. An empty menus array still registers the handler and records an
            // empty entry.
            CyPair<BarPopupButtonLink, BarCommandLink>[] buttonLinks = new CyPair<BarPopupButtonLink, BarCommandLink>[menus.Length];
            List<string> perspectives = new List<string>();
            for (int i = 0; i < menus.Length; ++i)
            {
                // Each ends up with their own object.
                buttonLinks[i] = new CyPair<BarPopupButtonLink, BarCommandLink>(menus[i], button.CreateCommandLink(newGroup));

                menus[i].CommandLinks.Add(buttonLinks[i].Second);

                // Collects each affected perspective once. Menus that are not one of the four
                // known links give null and do not trigger a reload.
                string perspective = GetPerspective(menus[i]);
                if (perspective != null && !perspectives.Contains(perspective))
                {
                    perspectives.Add(perspective);
                }
            }
            // Reloading makes a link added to the perspective now on screen show up without a
            // perspective switch.
            m_framework.ReloadPerspectiveIfCurrent(perspectives);
            m_addedButtons.Add(button, buttonLinks);
        }

        /// <summary>
        /// Maps a Debug link to the perspective it was merged into. The no-session links give
        /// string.Empty, the same name CreateDebugMenus merges the no-session menu under. The
        /// session links give PERSPECTIVE_NAME. Any other link gives null.
        /// </summary>
        private string GetPerspective(BarPopupButtonLink link)
        {
            if (link == NoSessionCmdLink || link == NoSessionWindowsCmdLink)
            {
                return string.Empty;
            }
            else if (link == SessionCmdLink || link == SessionWindowsCmdLink)
            {
                return PERSPECTIVE_NAME;
            }
            return null;
        }
        /// <summary>
        /// Reverses AddCommandItem. It unregisters the handler, removes every link recorded for the
        /// button, reloads the affected perspectives if current, and drops the record. The button
        /// must have been added before, because its entry in m_addedButtons is read directly.
        /// </summary>
        public void RemoveCommandItem(CyButtonCommand button, ICyCommandTarget target)
        {
            List<string> perspectives = new List<string>();
            m_framework.UnregisterCommandHandler(button.CommandID, target);

            foreach (CyPair<BarPopupButtonLink, BarCommandLink> pair in m_addedButtons[button])
            {
                pair.First.CommandLinks.Remove(pair.Second);
                // Refreshes the menu after the link is removed.
                pair.First.UpdateLayout();

                string perspective = GetPerspective(pair.First);
                if (perspective != null && !perspectives.Contains(perspective))
                {
                    perspectives.Add(perspective);
                }
            }
            m_framework.ReloadPerspectiveIfCurrent(perspectives);
            m_addedButtons.Remove(button);
        }

        #region Command Handling
        /// <summary>
        /// Any exception from Clipboard.SetText, such as when the clipboard cannot be opened, is
        /// caught and reported through the app's message manager instead of being rethrown.
        /// </summary>
        public static void ClipboardSetText(string txt)
        {
            try
            {
                Clipboard.SetText(txt);
            }
            catch (Exception e)
            {
                CyStsMsgMgr messageMgr = CyApp.GetCurrentApp().MessageManager;
                dbg.CopyToClipboardFailed(messageMgr, e.Message);
            }
        }

        /// <summary>
        /// Returns string.Empty if Clipboard.GetText throws, so callers never receive an exception
        /// or null from this method.
        /// </summary>
        public static string ClipboardGetText()
        {
            string text = string.Empty;

            try
            {
                text = Clipboard.GetText();
            }
            catch (Exception)
            {
                return text;
            }
            return text;
        }

        /// <summary>
        /// The numbered watch and memory IDs share one handler per kind. That handler finds the
        /// window from args.ID.
        /// </summary>
        private void RegisterCommandHandlers()
        {
            for (int i = 0; i < m_watch_ids.GetLength(0); ++i)
            {
                m_framework.RegisterCommandHandler(m_watch_ids[i], this, new EventHandler<CyCommandClickedEventArgs>(OpenWatchWindowCommand));
            }

            for (int i = 0; i < m_memory_ids.GetLength(0); ++i)
            {
                m_framework.RegisterCommandHandler(m_memory_ids[i], this, new EventHandler<CyCommandClickedEventArgs>(OpenMemoryWindowCommand));
            }

            m_framework.RegisterCommandHandler(RefreshMenuId, this, RefreshCommand);
            m_framework.RegisterCommandHandler(m_intEnDis, this, new EventHandler<CyCommandClickedEventArgs>(GlobalInterruptToggleCommand));
            m_framework.RegisterCommandHandler(m_programmerMenuId, this, ProgrammerCommand);
            m_framework.RegisterCommandHandler(m_selectTarget, this, SelectTargetCommand);
            m_framework.RegisterCommandHandler(m_attachTarget, this, AttachTargetCommand);
            m_framework.RegisterCommandHandler(m_showCurrentLine, this, ShowCurrentLineCommand);
            m_framework.RegisterCommandHandler(m_dbgStart, this, StartCommand);
            m_framework.RegisterCommandHandler(m_dbgStartNoProg, this, StartNoProgramCommand);
            m_framework.RegisterCommandHandler(m_debugStop, this, StopCommand);
            m_framework.RegisterCommandHandler(m_debugContinue, this, ContinueCommand);
            m_framework.RegisterCommandHandler(m_StepInto, this, StepIntoCommand);
            m_framework.RegisterCommandHandler(m_stepOver, this, StepOverCommand);
            m_framework.RegisterCommandHandler(m_stepOut, this, StepOutCommand);
            m_framework.RegisterCommandHandler(m_debugBreak, this, BreakCommand);
            m_framework.RegisterCommandHandler(m_debugRebuildRun, this, RebuildRunCommand);
            m_framework.RegisterCommandHandler(m_debugRestart, this, RestartCommand);
            m_framework.RegisterCommandHandler(m_bptToggle, this, BreakpointToggleCommand);
            m_framework.RegisterCommandHandler(m_bptTempToggle, this, BreakpointTempToggleCommand);
            m_framework.RegisterCommandHandler(m_bptDeleteAll, this, BreakpointDeleteAllCommand);
            m_framework.RegisterCommandHandler(m_bptEnDisAll, this, BreakpointToggleAllCommand);
            m_framework.RegisterCommandHandler(m_bptFileLine, this, BreakpointFilelineCommand);
            m_framework.RegisterCommandHandler(m_bptVarWatchpoint, this, BreakpointVarWatchpointCommand);
            m_framework.RegisterCommandHandler(m_bptMemWatchpoint, this, BreakpointMemWatchpointCommand);
            m_framework.RegisterCommandHandler(m_bptFunction, this, BreakpointFunctionCommand);
            m_framework.RegisterCommandHandler(m_bptAddress, this, BreakpointAddressCommand);
            m_framework.RegisterCommandHandler(m_bptMenuId, this, OpenBreakpointsWindowCommand);
            m_framework.RegisterCommandHandler(m_componentMenuId, this, SelectComponentsCommand);

            // Popup menu containers are registered with no handler. Whether they are enabled is
            // still decided by IsValid.
            m_framework.RegisterCommandHandler(m_memoryMenuId, this, null);
            m_framework.RegisterCommandHandler(m_watchMenuId, this, null);
            m_framework.RegisterCommandHandler(m_bptTypeMenuId, this, null);
            m_framework.RegisterCommandHandler(m_noSessionWindowsId, this, null);
            m_framework.RegisterCommandHandler(m_sessionWindowsId, this, null);
            m_framework.RegisterCommandHandler(m_noSessionMenuId, this, null);
            m_framework.RegisterCommandHandler(m_sessionMenuId, this, null);

            m_framework.RegisterCommandHandler(m_registersMenuId, this, OpenRegistersWindowCommand);
            m_framework.RegisterCommandHandler(m_callstackMenuId, this, OpenCallstackWindowCommand);
            m_framework.RegisterCommandHandler(m_localsMenuId, this, OpenLocalsWindowCommand);
            m_framework.RegisterCommandHandler(m_disassemblyMenuId, this, OpenDisassemblyWindowCommand);
            m_framework.RegisterCommandHandler(m_outputMenuId, this, OpenOutputWindowCommand);
        }

        /// <summary>
        /// Removes every handler registered with this instance as the target, including the ones
        /// from RegisterCommandHandlers.
        /// </summary>
        private void UnregisterCommandHandlers()
        {
            m_framework.UnregisterAllCommandHandlers(this);
        }

        /// <summary>
        /// Builds the debugger toolbar and adds Programmer and Start to the project toolbar's
        /// default links. Passing true to CreateCommandLink starts a new group in the toolbar.
        /// </summary>
        private void CreateDefaultToolbar()
        {
            if (m_btnStart == null)
            {
                CreateButtonLinks();
            }

            m_toolbar = new CyDockableToolBar(m_framework, m_debug_toolbar_id);

            m_toolbar.CommandLinks.Add(m_btnStart.CreateCommandLink());
            m_toolbar.CommandLinks.Add(m_btnBreak.CreateCommandLink());
            m_toolbar.CommandLinks.Add(m_btnStop.CreateCommandLink());
            m_toolbar.CommandLinks.Add(m_btnStepInto.CreateCommandLink(true));
            m_toolbar.CommandLinks.Add(m_btnStepOver.CreateCommandLink());
            m_toolbar.CommandLinks.Add(m_btnStepOut.CreateCommandLink());
            m_toolbar.CommandLinks.Add(m_btnRebuildRun.CreateCommandLink(true));
            m_toolbar.CommandLinks.Add(m_btnRestart.CreateCommandLink());
            m_toolbar.CommandLinks.Add(m_btnBptEnableDisable.CreateCommandLink());
            m_toolbar.CommandLinks.Add(m_btnIntEnableDisable.CreateCommandLink());

            // The current links become the toolbar's defaults, so a later Reset brings back this
            // same set.
            m_toolbar.DefaultCommandLinks.AddRange(m_toolbar.CommandLinks.ToArray());

            //there are commands related to Debug in project toolbar
            DockableToolBar projectToolBar = m_framework.ToolBars[CyProjectDebugData.ProjectToolBar];
            // The project toolbar may be absent. Then only the debugger toolbar gets the debug
            // commands.
            if (projectToolBar != null)
            {
                projectToolBar.DefaultCommandLinks.Add(m_btnProgrammer.CreateCommandLink(true));
                projectToolBar.DefaultCommandLinks.Add(m_btnStart.CreateCommandLink());
                projectToolBar.Reset();
            }
        }

        /// <summary>
        /// Empties and deactivates the debugger toolbar, then removes the start-or-continue link
        /// and the programmer link from the project toolbar's defaults.
        /// </summary>
        private void DestroyDefaultToolbar()
        {
            m_toolbar.Active = false;
            m_toolbar.CommandLinks.Clear();
            m_toolbar.DefaultCommandLinks.Clear();

            // If the backend is UNINITIALIZED or INITIALIZED, the link looked for is Continue;
            // otherwise it is Start.
            bool running = (m_backendWrapper.RunStatus == CyAutoDbgRunState.UNINITIALIZED ||
                m_backendWrapper.RunStatus == CyAutoDbgRunState.INITIALIZED);

            CyButtonCommand prevButton = running ? m_btnContinue : m_btnStart;

            //there are commands related to Debug in project toolbar
            DockableToolBar projectToolBar = m_framework.ToolBars[CyProjectDebugData.ProjectToolBar];
            // Links are removed only when the project toolbar lists the chosen button by name, so
            // a toolbar without it is left unchanged.
            if ((projectToolBar != null) && (projectToolBar.CommandLinks.Contains(prevButton.FullName)))
            {
                projectToolBar.DefaultCommandLinks.RemoveAt(projectToolBar.DefaultCommandLinks.IndexOf(prevButton.FullName, false));
                projectToolBar.DefaultCommandLinks.RemoveAt(projectToolBar.DefaultCommandLinks.IndexOf(m_btnProgrammer.FullName, false));
                projectToolBar.Reset();
            }
        }

        /// <summary>
        /// Builds two Debug menus from the same button commands. The no-session menu is merged into
        /// the perspective named by string.Empty and holds programming, target selection and start
        /// commands. The session menu is merged into PERSPECTIVE_NAME and holds run control,
        /// stepping and the tool windows. Both merge beside the Tools menu.
        /// </summary>
        private void CreateDebugMenus()
        {
            if (m_btnStart == null)
            {
                CreateButtonLinks();
            }
            BarPopupButtonCommand popupCommand = CyPopupButtonCommand.Obtain(m_framework, m_watchMenuId, cymenunames.watch);
            popupCommand.CanCustomizeCreate = false;
            WatchMenu = new BarPopupButtonLink(popupCommand);
            WatchMenu.BeginAGroup = true;

            // Watch window 1 gets Ctrl+D followed by W. Window i from 2 upward gets Ctrl+Alt+W
            // followed by the digit (Keys)48 + i. For example, i = 3 gives Keys.D3.
            for (int i = 1; i <= m_watch_ids.GetLength(0); i++)
            {
                CyButtonCommand cmd = CreateBtnCmd(m_watch_ids[i - 1], i.ToString(), GarneZaImage.WatchWindow);
                if (i == 1)
                {
                    cmd.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.D | Keys.Control, Keys.W));
                }
                else
                {
                    cmd.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.W | Keys.Control | Keys.Alt, (Keys)48 + i));
                }
                WatchMenu.CommandLinks.Add(cmd.CreateCommandLink());
                cmd.CanCustomizeCreate = false;
            }

            WatchMenu.MergeAction = BarMergeAction.Reset;

            popupCommand = CyPopupButtonCommand.Obtain(m_framework, m_memoryMenuId, cymenunames.memory);
            popupCommand.CanCustomizeCreate = false;
            MemoryMenu = new BarPopupButtonLink(popupCommand);
            MemoryMenu.BeginAGroup = true;

            // Memory windows follow the watch pattern with M: Ctrl+D then M for window 1, and
            // Ctrl+Alt+M then the digit for the others.
            for (int i = 1; i <= m_memory_ids.GetLength(0); i++)
            {
                CyButtonCommand cmd = CreateBtnCmd(m_memory_ids[i - 1], i.ToString(), GarneZaImage.MemoryWindow);
                if (i == 1)
                {
                    cmd.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.D | Keys.Control, Keys.M));
                }
                else
                {
                    cmd.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.M | Keys.Control | Keys.Alt, (Keys)48 + i));
                }
                MemoryMenu.CommandLinks.Add(cmd.CreateCommandLink());
                cmd.CanCustomizeCreate = false;
            }

            MemoryMenu.MergeAction = BarMergeAction.Reset;

            popupCommand = CyPopupButtonCommand.Obtain(m_framework, m_bptTypeMenuId, cymenunames.new_breakpoint);
            popupCommand.CanCustomizeCreate = false;
            BreakpointsMenu = new BarPopupButtonLink(popupCommand);
            // Each kind of new breakpoint gets Ctrl+D followed by a letter, added to the same
            // command that the popup link is made from.
            m_btnAddrBpt.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.D | Keys.Control, Keys.A));
            BreakpointsMenu.CommandLinks.Add(m_btnAddrBpt.CreateCommandLink());
            m_btnFileLineBpt.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.D | Keys.Control, Keys.F));
            BreakpointsMenu.CommandLinks.Add(m_btnFileLineBpt.CreateCommandLink());
            m_btnFuncBpt.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.D | Keys.Control, Keys.U));
            BreakpointsMenu.CommandLinks.Add(m_btnFuncBpt.CreateCommandLink());
            m_btnVarWatchpoint.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.D | Keys.Control, Keys.V));
            BreakpointsMenu.CommandLinks.Add(m_btnVarWatchpoint.CreateCommandLink());
            m_btnMemWatchpoint.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.D | Keys.Control, Keys.E));
            BreakpointsMenu.CommandLinks.Add(m_btnMemWatchpoint.CreateCommandLink());

            BreakpointsMenu.MergeAction = BarMergeAction.Reset;

            // The Windows submenu outside a session offers only the breakpoint manager and the
            // output window, because the other views need a live session.
            popupCommand = CyPopupButtonCommand.Obtain(m_framework, m_noSessionWindowsId, cymenunames.windows);
            popupCommand.CanCustomizeCreate = false;
            NoSessionWindowsCmdLink = new BarPopupButtonLink(popupCommand);

            NoSessionWindowsCmdLink.CommandLinks.Add(m_btnManageBpt.CreateCommandLink());

            CyButtonCommand cmdOutput = CreateBtnCmd(m_outputMenuId, cymenunames.output, GarneZaImage.OutputWindow);
            cmdOutput.CanCustomizeCreate = false;
            NoSessionWindowsCmdLink.CommandLinks.Add(cmdOutput.CreateCommandLink());

            NoSessionWindowsCmdLink.MergeAction = BarMergeAction.Add;

            // The Windows submenu inside a session also holds the Watch and Memory popups and the
            // locals, components, call stack, disassembly and registers windows.
            popupCommand = CyPopupButtonCommand.Obtain(m_framework, m_sessionWindowsId, cymenunames.windows);
            popupCommand.CanCustomizeCreate = false;
            SessionWindowsCmdLink = new BarPopupButtonLink(popupCommand);
            SessionWindowsCmdLink.MergeAction = BarMergeAction.Add;

            SessionWindowsCmdLink.CommandLinks.Add(m_btnManageBpt.CreateCommandLink());

            m_btnManageBpt.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.D | Keys.Control, Keys.B));

            cmdOutput = CreateBtnCmd(m_outputMenuId, cymenunames.output, GarneZaImage.OutputWindow);
            cmdOutput.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.D | Keys.Control, Keys.O));
            cmdOutput.CanCustomizeCreate = false;
            SessionWindowsCmdLink.CommandLinks.Add(cmdOutput.CreateCommandLink());

            SessionWindowsCmdLink.CommandLinks.Add(WatchMenu);

            CyButtonCommand cmdLocals = CreateBtnCmd(m_localsMenuId, cymenunames.locals, GarneZaImage.LocalWindow);
            cmdLocals.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.D | Keys.Control, Keys.L));
            cmdLocals.CanCustomizeCreate = false;
            SessionWindowsCmdLink.CommandLinks.Add(cmdLocals.CreateCommandLink());

            CyButtonCommand cmdComponents = CreateBtnCmd(m_componentMenuId, cymenunames.components, GarneZaImage.ComponentWindow);
            cmdComponents.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.D | Keys.Control, Keys.P));
            cmdComponents.CanCustomizeCreate = false;
            SessionWindowsCmdLink.CommandLinks.Add(cmdComponents.CreateCommandLink(true));

            CyButtonCommand cmdCallStack = CreateBtnCmd(m_callstackMenuId, cymenunames.callstack, GarneZaImage.CallstackWindow);
            cmdCallStack.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.D | Keys.Control, Keys.C));
            cmdCallStack.CanCustomizeCreate = false;
            SessionWindowsCmdLink.CommandLinks.Add(cmdCallStack.CreateCommandLink());

            SessionWindowsCmdLink.CommandLinks.Add(MemoryMenu);

            CyButtonCommand cmdDisassembly = CreateBtnCmd(m_disassemblyMenuId, cymenunames.disassembly, GarneZaImage.DisassemblyWindow);
            // Unlike the other window commands, disassembly uses a single Ctrl+Alt+D combination,
            // with Keys.None as the first part.
            cmdDisassembly.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.None, Keys.D | Keys.Control | Keys.Alt));
            cmdDisassembly.CanCustomizeCreate = false;
            SessionWindowsCmdLink.CommandLinks.Add(cmdDisassembly.CreateCommandLink());

            CyButtonCommand cmdRegisters = CreateBtnCmd(m_registersMenuId, cymenunames.registers, GarneZaImage.RegisterWindow);
            cmdRegisters.KeyboardShortcuts.Add(new BarKeyboardShortcut(null, Keys.D | Keys.Control, Keys.R));
            cmdRegisters.CanCustomizeCreate = false;
            SessionWindowsCmdLink.CommandLinks.Add(cmdRegisters.CreateCommandLink());

            // No session version of the debug menu
            CyMenuBar noSessionMenu = new CyMenuBar("Debug No Session Menu");
            // The popups are created with CMD_CATEGORY and the names "NoSessionMenu" and
            // "SessionMenu", the same pairs as m_noSessionMenuId and m_sessionMenuId, so IsValid's
            // Always rule for those IDs applies to them.
            NoSessionCmdLink = new BarPopupButtonLink(CMD_CATEGORY, "NoSessionMenu", cymenunames.debug, -1, true, false);
            // Merges next to the Tools menu of the main menu bar.
            NoSessionCmdLink.MergeKey = NorleNoFramework.MenuToolsId.FullName;
            NoSessionCmdLink.MergeAction = BarMergeAction.Add;

            NoSessionCmdLink.CommandLinks.Add(NoSessionWindowsCmdLink);
            NoSessionCmdLink.CommandLinks.Add(m_btnProgrammer.CreateCommandLink());
            NoSessionCmdLink.CommandLinks.Add(m_btnSelectTarget.CreateCommandLink());
            NoSessionCmdLink.CommandLinks.Add(m_btnStart.CreateCommandLink());
            NoSessionCmdLink.CommandLinks.Add(m_btnStartNoProg.CreateCommandLink());
            NoSessionCmdLink.CommandLinks.Add(m_btnAttachTarget.CreateCommandLink());
            NoSessionCmdLink.CommandLinks.Add(m_btnToggleBpt.CreateCommandLink(true));
            NoSessionCmdLink.CommandLinks.Add(BreakpointsMenu);
            NoSessionCmdLink.CommandLinks.Add(m_btnDeleteAllBpt.CreateCommandLink());
            NoSessionCmdLink.CommandLinks.Add(m_btnBptEnableDisable.CreateCommandLink());

            noSessionMenu.CommandLinks.Add(NoSessionCmdLink);
            // Merged under string.Empty, the name GetPerspective returns for the no-session links.
            m_framework.RequestMenuMerge(string.Empty, noSessionMenu);

            // Session version of the debug menu
            CyMenuBar sessionMenu = new CyMenuBar("Debug Session Menu");
            SessionCmdLink = new BarPopupButtonLink(CMD_CATEGORY, "SessionMenu", cymenunames.debug, -1, true, false);
            SessionCmdLink.MergeKey = NorleNoFramework.MenuToolsId.FullName;
            SessionCmdLink.MergeAction = BarMergeAction.Add;

            SessionCmdLink.CommandLinks.Add(SessionWindowsCmdLink);
            SessionCmdLink.CommandLinks.Add(m_btnShowCurrentLine.CreateCommandLink());
            SessionCmdLink.CommandLinks.Add(m_btnContinue.CreateCommandLink(true));
            SessionCmdLink.CommandLinks.Add(m_btnBreak.CreateCommandLink());
            SessionCmdLink.CommandLinks.Add(m_btnStop.CreateCommandLink());
            SessionCmdLink.CommandLinks.Add(m_btnRebuildRun.CreateCommandLink());
            SessionCmdLink.CommandLinks.Add(m_btnRestart.CreateCommandLink());
            SessionCmdLink.CommandLinks.Add(m_btnStepInto.CreateCommandLink(true));
            SessionCmdLink.CommandLinks.Add(m_btnStepOver.CreateCommandLink());
            SessionCmdLink.CommandLinks.Add(m_btnStepOut.CreateCommandLink());
            SessionCmdLink.CommandLinks.Add(m_btnToggleBpt.CreateCommandLink(true));
            SessionCmdLink.CommandLinks.Add(BreakpointsMenu);
            SessionCmdLink.CommandLinks.Add(m_btnDeleteAllBpt.CreateCommandLink());
            SessionCmdLink.CommandLinks.Add(m_btnBptEnableDisable.CreateCommandLink());
            SessionCmdLink.CommandLinks.Add(m_btnRefreshCmd.CreateCommandLink(true));
            SessionCmdLink.CommandLinks.Add(m_btnIntEnableDisable.CreateCommandLink());
     
            sessionMenu.CommandLinks.Add(SessionCmdLink);
            // Merged under PERSPECTIVE_NAME, so this menu appears only while the debug perspective
            // started on START is active.
            m_framework.RequestMenuMerge(PERSPECTIVE_NAME, sessionMenu);
        }

        /// <summary>
        /// Swaps Start and Continue in both toolbars and moves the F5 shortcut to the button now
        /// shown. The value true is passed on START and false on STOP.
        /// </summary>
        private void UpdateToolbar(bool running)
        {
            CyButtonCommand newButton, oldButton;
            CyAutoDbgRunState state = m_backendWrapper.RunStatus;

            if (running)
            {
                newButton = m_btnContinue;
                oldButton = m_btnStart;
            }
            else
            {
                newButton = m_btnStart;
                oldButton = m_btnContinue;
            }

            string old_text = oldButton.FullName;
            BarCommandLink new_link = newButton.CreateCommandLink();

            // Clearing drops all of the old button's shortcuts before the new button gets F5, so
            // only the visible button answers F5.
            oldButton.KeyboardShortcuts.Clear();
            newButton.KeyboardShortcuts.Add(CreateKeyCmd(Keys.F5));

            // now the link to the debug menu only exists in the debug toolbar
            int i = m_toolbar.CommandLinks.IndexOf(old_text, false);

            // The debugger toolbar is changed only if it shows the old button. Its defaults are
            // then rebuilt from the current links so a Reset keeps the swap.
            if (i >= 0)
            {
                m_toolbar.CommandLinks.RemoveAt(i);
                m_toolbar.CommandLinks.Insert(i, new_link);
                m_toolbar.DefaultCommandLinks.Clear();
                m_toolbar.DefaultCommandLinks.AddRange(m_toolbar.CommandLinks.CloneToArray());
                m_toolbar.Reset();
            }

            //there are commands related to Debug in project toolbar
            DockableToolBar projectToolBar = m_framework.ToolBars[CyProjectDebugData.ProjectToolBar];
            // In the project toolbar, the position of the old link among CommandLinks is used to
            // replace the entry at that position in DefaultCommandLinks, and Reset is then called.
            if (projectToolBar != null)
            {
                i = projectToolBar.CommandLinks.IndexOf(old_text, false);
                if (i >= 0)
                {
                    projectToolBar.DefaultCommandLinks.RemoveAt(i);
                    projectToolBar.DefaultCommandLinks.Insert(i, new_link);
                    projectToolBar.Reset();
                }
            }
        }

        /// <summary>
        /// Obtains the button command for id, with its image given as an index within a strip plus
        /// that strip's ID.
        /// </summary>
        private CyButtonCommand CreateBtnCmd(CyCommandID id, string name, GarneZaImage img)
        {
            return CyButtonCommand.Obtain(m_framework, id, name, img.Index, img.Id);
        }

        /// <summary>
        /// Single key combination with no first part, unlike the two-part Ctrl+D shortcuts built in
        /// CreateDebugMenus.
        /// </summary>
        private BarKeyboardShortcut CreateKeyCmd(Keys key)
        {
            return new BarKeyboardShortcut(null, Keys.None, key);
        }

        /// <summary>
        /// Creates every button command once, then adds the F-key shortcuts. F5 plus modifiers
        /// selects between starting, programming, stopping and restarting; F9 plus modifiers
        /// handles breakpoints; F10 and F11 handle stepping.
        /// </summary>
        private void CreateButtonLinks()
        {
            m_btnProgrammer = CreateBtnCmd(m_programmerMenuId, cymenunames.programmer, GarneZaImage.Programmer); 
            m_btnSelectTarget = CreateBtnCmd(m_selectTarget, cymenunames.select_target, GarneZaImage.SelectDebugTarget);
            m_btnAttachTarget = CreateBtnCmd(m_attachTarget, cymenunames.attach_target, GarneZaImage.AttachDebugTarget);
            m_btnShowCurrentLine = CreateBtnCmd(m_showCurrentLine, cymenunames.show_line, GarneZaImage.CurrentLine);
            m_btnStart = CreateBtnCmd(m_dbgStart, cymenunames.debug, GarneZaImage.Start);
            m_btnStartNoProg = CreateBtnCmd(m_dbgStartNoProg, cymenunames.debug_no_program, GarneZaImage.StartNoProg);
            m_btnStop = CreateBtnCmd(m_debugStop, cymenunames.stop, GarneZaImage.Stop);
            m_btnStepInto = CreateBtnCmd(m_StepInto, cymenunames.step_into, GarneZaImage.StepIn);
            m_btnStepOver = CreateBtnCmd(m_stepOver, cymenunames.step_over, GarneZaImage.StepOver);
            m_btnStepOut = CreateBtnCmd(m_stepOut, cymenunames.step_out, GarneZaImage.StepOut);
            m_btnBreak = CreateBtnCmd(m_debugBreak, cymenunames.break_debug, GarneZaImage.Break);
            m_btnContinue = CreateBtnCmd(m_debugContinue, cymenunames.continue_debug, GarneZaImage.Continue);
            m_btnRebuildRun = CreateBtnCmd(m_debugRebuildRun, cymenunames.rebuild_run, GarneZaImage.RebuildRun);
            m_btnRestart = CreateBtnCmd(m_debugRestart, cymenunames.restart, GarneZaImage.Restart);
            m_btnFileLineBpt = CreateBtnCmd(m_bptFileLine, cymenunames.fileline_breakpoint, GarneZaImage.BreakpointFile);
            m_btnVarWatchpoint = CreateBtnCmd(m_bptVarWatchpoint, cymenunames.watchpoint_breakpoint, GarneZaImage.BreakpointWatch);
            m_btnMemWatchpoint = CreateBtnCmd(m_bptMemWatchpoint, cymenunames.mem_watchpoint_breakpoint, GarneZaImage.BreakpointWatchMem);
            m_btnFuncBpt = CreateBtnCmd(m_bptFunction, cymenunames.function_breakpoint, GarneZaImage.BreakpointFunction);
            m_btnAddrBpt = CreateBtnCmd(m_bptAddress, cymenunames.address_breakpoint, GarneZaImage.BreakpointAddress);
            m_btnToggleBpt = CreateBtnCmd(m_bptToggle, cymenunames.toggle_breakpoint, GarneZaImage.BreakpointToggle);
            m_btnToggleTempBpt = CreateBtnCmd(m_bptTempToggle, cymenunames.toggle_temp_breakpoint, GarneZaImage.BreakpointToggle);
            m_btnDeleteAllBpt = CreateBtnCmd(m_bptDeleteAll, cymenunames.delete_breakpoints, GarneZaImage.BreakpointDeleteAll);
            m_btnBptEnableDisable = CreateBtnCmd(m_bptEnDisAll, cymenunames.enable_breakpoints, GarneZaImage.BreakpointEnableAll);
            m_btnManageBpt = CreateBtnCmd(m_bptMenuId, cymenunames.manage_breakpoints, GarneZaImage.BreakpointWindow);
            m_btnManageBpt.CanCustomizeCreate = false;
            // Refresh is the only command here obtained without an image.
            m_btnRefreshCmd = CyButtonCommand.Obtain(m_framework, RefreshMenuId, cymenunames.refresh);
            m_btnRefreshCmd.CanCustomizeCreate = false;
            m_btnIntEnableDisable = CreateBtnCmd(m_intEnDis, cymenunames.interrupt_disable, GarneZaImage.InterruptDisable);

            m_btnProgrammer.KeyboardShortcuts.Add(CreateKeyCmd(Keys.F5 | Keys.Control));
            m_btnStart.KeyboardShortcuts.Add(CreateKeyCmd(Keys.F5));
            m_btnStartNoProg.KeyboardShortcuts.Add(CreateKeyCmd(Keys.F5 | Keys.Alt));
            m_btnStop.KeyboardShortcuts.Add(CreateKeyCmd(Keys.F5 | Keys.Shift));
            m_btnStepInto.KeyboardShortcuts.Add(CreateKeyCmd(Keys.F11));
            m_btnStepOver.KeyboardShortcuts.Add(CreateKeyCmd(Keys.F10));
            m_btnStepOut.KeyboardShortcuts.Add(CreateKeyCmd(Keys.F11 | Keys.Shift));
            // Break has two bindings, Ctrl+Alt with the Pause key code and Ctrl+Alt with the
            // Cancel key code.
            m_btnBreak.KeyboardShortcuts.Add(CreateKeyCmd(Keys.Pause | Keys.Control | Keys.Alt));
            m_btnBreak.KeyboardShortcuts.Add(CreateKeyCmd(Keys.Cancel | Keys.Control | Keys.Alt));
            m_btnRebuildRun.KeyboardShortcuts.Add(CreateKeyCmd(Keys.F5 | Keys.Shift | Keys.Control));
            m_btnRestart.KeyboardShortcuts.Add(CreateKeyCmd(Keys.F5 | Keys.Shift | Keys.Alt));
            m_btnToggleBpt.KeyboardShortcuts.Add(CreateKeyCmd(Keys.F9));
            m_btnToggleTempBpt.KeyboardShortcuts.Add(CreateKeyCmd(Keys.F9 | Keys.Shift));
            m_btnDeleteAllBpt.KeyboardShortcuts.Add(CreateKeyCmd(Keys.F9 | Keys.Shift | Keys.Control));
        }

        /// <summary>
        /// Wraps a view in a dockable tool window identified by the plugin GUID and the title.
        /// Because each title such as "Watch 2" gets its own ID, each window keeps its own saved
        /// layout.
        /// </summary>
        private CyDebugToolWindow<T> CreateToolWindow<T>(T view, 
                                                            string title, 
                                                            int imageIndex, 
                                                            CyDefaultDockInfo dock,
                                                            string helpTopic)
            where T : UserControl
        {
            GarneZaPlugin plugin = GarneZaPlugin.GetAppPlugin();
            CyUniqueID id = new CyUniqueID("CyGenericFrontend", plugin.PluginInfo.Guid, title);
            // If the framework already has saved state for this ID, the default dock is not
            // applied, so the user's last layout is kept.
            bool preserveState = m_framework.UnknownToolWindowStatePreservationInfoExistsFor(id);
            CyDebugToolWindow<T> window = new CyDebugToolWindow<T>(view, m_framework, id, title, dock, helpTopic);
            window.Image = m_toolWindowImages.Images[imageIndex];
            if (!preserveState)
            {
                window.InitializeDefaultGlobalDock();
            }

            return window;
        }

        /// <summary>
        /// Uses ProgramDoneCb as the completion callback, so a finished programming run leads into
        /// StartSession or the release of the target.
        /// </summary>
        private CyErr Startup(bool run)
        {
            return Startup(ProgramDoneCb, run);
        }

        /// <summary>
        /// Picks a target, refuses to continue if the design is locked, and starts programming. cb
        /// receives run and the result. If no target ends up selected, the debug status message
        /// created by the caller is removed, because programming never starts.
        /// </summary>
        private CyErr Startup(CyProgrammer.ActionDoneCallback<bool> cb, bool run)
        {
            CyErr err = CyErr.Ok;
            // The return value of SelectDevice is not used. Whether to go on depends only on
            // SelectedTarget afterwards.
            SelectDevice();

            ICySupportedTarget selectedTarget = m_hardwareMgr.SelectedTarget;
            if (selectedTarget != null)
            {
                CyProjectDebugData projData = GarneZaPlugin.GetAppPlugin().ProjectData;
                ICyResourceModel res = projData.GetResourceModel(CyResourceType.DEBUG_CONFIGURATION);
                if (res != null)
                {
                    // The silicon ID is masked with one constant and compared with another. On a
                    // match a message about an outdated device revision is shown, and execution
                    // continues.
                    if ((selectedTarget.CypressSiliconID & 0xFF00FFFF) == 0x190011A9)
                    {
                        dbg.OutdatedDeviceRev(CyApp.CurrentMsgMgr);
                    }
                    ICyDebugConfigurationQuery query = (ICyDebugConfigurationQuery)res;
                    bool isLocked;
                    // If the lock query itself fails, its error falls through to the programming
                    // failure message below.
                    err = query.GetIsDesignLocked(out isLocked);
                    if (err.IsOk)
                    {
                        if (isLocked)
                        {
                            dbg.DesignLocked(m_msgMgr, Application.ProductName, cydebugmsg.interfacemgr_programmer);
                            // Here err is still Ok from the query, so callers see success even
                            // though nothing was programmed. The locked message is the only result
                            // the user sees.
                            return err;
                        }
                    }
                }

                if (err.IsOk)
                {
                    // Programming runs with the callback, so its outcome arrives through cb rather
                    // than through this return value.
                    err = m_programmer.Program(cb, run);
                }
            }
            else if (m_statusbarDebug != null)
            {
                m_statusbarDebug.Dispose();
                m_statusbarDebug = null;
            }

            // Covers errors from both the lock query and Program. A failure inside the callback is
            // reported by the callback.
            if (err.IsNotOk)
            {
                dbg.ProgrammingDeviceFailed(m_msgMgr, err.Message);
            }
            return err;
        }

        /// <summary>
        /// Enumerate the targets, and remove ones that don't even match CYID
        /// </summary>
        /// <returns></returns>
        private bool SelectDevice()
        {
            // true of we can proceed
            bool ret = true;

            // The "select target" status message is shown for the whole of this method and removed
            // when the using block ends.
            using (CyStatusBarMessageSection statusBarHold = new CyStatusBarMessageSection(m_framework, cydebugmsg.interfacemgr_selectTarget))
            {
                CyVector<ICySupportedTarget> targets = new CyVector<ICySupportedTarget>();
                bool alreadySelected = false;
                ICySupportedTarget prevTarget = null;
                bool fail;
                // Refreshes the channel list before the scan. The fail output is not checked.
                m_hardwareMgr.EnumerateAllChannels(false, out fail);
                foreach (ICyChannelMgr manager in m_hardwareMgr.ChannelManagers)
                {
                    foreach (IBrinoVexChannel channel in manager.Channels)
                    {
                        // Only channels that are already acquired are scanned, so targets on other
                        // channels are not offered here.
                        if (channel.IsAcquired)
                        {
                            foreach (IBrinoVexTarget target in channel.Targets)
                            {
                                // A target is kept only if it is a supported target and its ID
                                // matches the selected device in some way other than NoMatch.
                                if ((target is ICySupportedTarget) && (m_hardwareMgr.IdMatch(m_hardwareMgr.SelectedDevice, target) != CyIdMatchType.NoMatch))
                                {
                                    targets.Add((ICySupportedTarget)target);

                                    if (target == m_hardwareMgr.SelectedTarget)
                                    {
                                        alreadySelected = true;
                                    }
                                    else if (target.Serialize == m_lastSelectedTarget)
                                    {
                                        prevTarget = (ICySupportedTarget)target;
                                    }
                                }
                            }
                        }
                    }
                }

                // If the current selection is not among the matching targets, it is released so a
                // new choice can be made.
                if (!alreadySelected)
                {
                    m_hardwareMgr.ReleaseTarget();
                }

                // With exactly one candidate it is chosen without asking. Otherwise the target
                // that matches the remembered serialized form is chosen, if there is one.
                if (m_hardwareMgr.SelectedTarget == null)
                {
                    if (targets.Count == 1)
                    {
                        m_hardwareMgr.SelectTarget(targets[0]);
                    }
                    else if (prevTarget != null)
                    {
                        m_hardwareMgr.SelectTarget(prevTarget);
                    }
                }

                // Only when nothing could be chosen automatically is the user asked. Any result
                // other than OK makes this method return false.
                if (m_hardwareMgr.SelectedTarget == null)
                {
                    DialogResult result = SelectDebugTargetDialog();

                    if (result != DialogResult.OK)
                    {
                        ret = false;
                    }
                }

                // Keeps the serialized form up to and including its last '-'. For example "A-B-C"
                // is stored as "A-B-", which DoAcquireChannel later matches against channel
                // serializations.
                if (m_hardwareMgr.SelectedTarget != null)
                {
                    m_lastSelectedTarget = m_hardwareMgr.SelectedTarget.Serialize;
                    int index = m_lastSelectedTarget.LastIndexOf("-");

                    if (index != -1)
                    {
                        m_lastSelectedTarget = m_lastSelectedTarget.Substring(0,index+1);
                    }
                }

                // Because we popped up a dialog we need to cache it again. Just unacquire, and we'll acquire later after the device is programmed.
                BrinoVexUtils.UnAcquireChannels(m_hardwareMgr.SelectedTarget == null ? null : m_hardwareMgr.SelectedTarget.Channel);
            }
            // True only if the dialog, if shown, was confirmed and a target is selected now.
            return ret && m_hardwareMgr.SelectedTarget != null;
        }

        /// <summary>
        /// Completion callback for programming, also called directly by StartDebugWithoutProgram.
        /// With run set it starts the session. Without run it can reset the device to let it run.
        /// On any failure it releases the target and channel, reports the error and removes the
        /// debug status message.
        /// </summary>
        internal void ProgramDoneCb(bool run, CyErr err)
        {
            // Re-posts itself to the backend's thread and does no UI work in the calling thread.
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new CyProgrammer.ActionDoneCallback<bool>(ProgramDoneCb), run, err);
            }
            else
            {
                // Stays true unless a session start or device reset reports failure, so a
                // run=false call without auto reset counts as success.
                bool sessionstarted = true;

                ICySupportedTarget selectedTarget = m_hardwareMgr.SelectedTarget;

                if (selectedTarget != null)
                {
                    if (err.IsOk)
                    {
                        // reprogrammed is passed as true because this path follows a programming
                        // step or the device reset in StartDebugWithoutProgram.
                        if (run)
                        {
                            sessionstarted = StartSession(true, true);
                        }
                        else
                        {
                            // The channel is kept before the release so its devices can still be
                            // reset afterwards. sessionstarted then holds the reset result.
                            if (GeneralSettings.AutoResetAfterProgram)
                            {
                                // If set, we need to issue a run command before we release the target.
                                if (selectedTarget.ExitDebugStateAfterProgram)
                                {
                                    selectedTarget.SetRunState(CyDeviceState.RUN);
                                }

                                // we may have released it above to set run state,
                                // but if we didn't, this will release the JTAG chain.
                                IBrinoVexChannel chan = selectedTarget.Channel;
                                err = m_hardwareMgr.ReleaseTarget();
                                if (err.IsOk)
                                {
                                    sessionstarted = chan.ResetDevices().IsOk;
                                }
                            }
                        }
                    }

                    // if the run state fails, don't call ReleaseTarget(), because we didn't get the target to acquire it.
                    if (!run || (!sessionstarted) || err.IsNotOk)
                    {
                        // A successful run keeps the target acquired for the session. Every other
                        // outcome gives it back.
                        m_hardwareMgr.ReleaseTarget();
                        // we always need to unacquire the physical port, so the ISSP thread can continue
                        selectedTarget.Channel.UnacquireChannel();
                    }
                }

                // The debug status message is removed only for run requests, since only those
                // reach START, where it is otherwise removed.
                if (err.IsNotOk || !sessionstarted)
                {
                    if (err.IsNotOk)
                    {
                        dbg.ProgrammingDeviceFailed(m_msgMgr, err.Message);
                    }
                    if (run && m_statusbarDebug != null)
                    {
                        m_statusbarDebug.Dispose();
                        m_statusbarDebug = null;
                    }
                }
            }

            // These last two steps sit outside the if/else, so they also run in the pass that only
            // re-posted the call.
            if (err.IsOk)
            {
                NorleNoFramework.LogAchievement(CyAchievements.CY_ACHIEVEMENTS_PROGRAMMED_DEVICE);
            }

            m_logMgr.Finished(CyLogAction.LOG_ACTION_PROGRAM_HARDWARE);
        }

        /// <summary>
        /// Starts the backend session if needed and, when run is true, asks it to run. On failure
        /// it restores the cursor and removes the edit restriction. On success the START handler
        /// later restores the cursor.
        /// </summary>
        private bool StartSession(bool run, bool reprogrammed)
        {
            Cursor.Current = Cursors.WaitCursor;

            if (GeneralSettings.SourceMatch)
            {
                // after this point, the only way we will leave this state is to stop the backend and clear restrictions
                m_framework.DocumentManager.AddGlobalRestriction(CyDocRestrictions.CANNOT_EDIT);
            }

            CyErr err = CyErr.Ok;

            // don't need to do this if user clicked 'Continue'
            if (CyAutoDbgRunState.UNINITIALIZED == m_backendWrapper.RunStatus)
            {
                // A backend that is not UNINITIALIZED already has a session, and the existing one
                // is used.
                err = m_backendWrapper.StartSession(m_hardwareMgr.SelectedTarget, reprogrammed);
            }

            if (err.IsOk)
            {
                if (run)
                {
                    // Running needs an INITIALIZED backend and an existing debug file. Otherwise a
                    // fixed start-session error is created and reported.
                    if (CyAutoDbgRunState.INITIALIZED == m_backendWrapper.RunStatus && 
                        GarneZaPlugin.GetAppPlugin().ProjectData.DoesDebugFileExist())
                    {
                        err = m_backendWrapper.Run();

                        // The Run state machine doesn't lock a mutex or change the state
                        // when the request is first made. It's a regular asynchronous request.
                        if (err.IsNotOK)
                        {
                            dbg.RunRequestFailed(m_msgMgr, err.Message);
                        }
                    }
                    else
                    {
                        err = new CyErr(cydebugmsg.interfacemgr_error_startsession);
                        dbg.StartRequestFailed(m_msgMgr, err.Message);
                    }
                }
            }
            else
            {
                dbg.StartRequestFailed(m_msgMgr, err.Message);
            }

            // The restriction is removed even when SourceMatch was off. That is harmless only if
            // removing a missing restriction is allowed.
            if (err.IsNotOk)
            {
                Cursor.Current = Cursors.Arrow;
                m_framework.DocumentManager.RemoveGlobalRestriction(CyDocRestrictions.CANNOT_EDIT);
            }

            // A true result means the request was accepted. The session itself is confirmed later
            // by the START state event.
            return err.IsOk;
        }

        /// <summary>
        /// OpenDisassemblyWindowCommand ignores its arguments, so nulls are passed. It also
        /// guarantees that the window exists before GoToAddress.
        /// </summary>
        private void ShowDisassembly(ulong address)
        {
            OpenDisassemblyWindowCommand(null, null);
            m_disassemblyWindow.CoreControl.GoToAddress(address);
        }
        #endregion

        #region Commands

        #region Toolbar
        /// <summary>
        /// The same command starts programming or cancels the one in progress. IsValid relabels the
        /// button to match.
        /// </summary>
        private void ProgrammerCommand(object sender, CyCommandClickedEventArgs args)
        {
            StartOrCancelProgram();
        }

        private void SelectTargetCommand(object sender, CyCommandClickedEventArgs args)
        {
            SelectDebugTargetDialog();
        }

        /// <summary>
        /// Shows the shared target-selection form owned by the main window and returns the dialog
        /// result.
        /// </summary>
        private DialogResult SelectDebugTargetDialog()
        {
            if (m_selectTargetForm == null)
            {
                m_selectTargetForm = new CySelectDebugTargetForm(m_hardwareMgr, m_msgMgr, m_backendWrapper);
            }

            return m_selectTargetForm.SelectDebugTarget(m_framework.Form);
        }

        /// <summary>
        /// Asks the user which target and debug file to attach to. Without an open project the user
        /// may pick any .elf file. With a project, the project path is the debug file.
        /// </summary>
        private void AttachTargetCommand(object sender, CyCommandClickedEventArgs args)
        {
            CyAttachDebugForm form = new CyAttachDebugForm(m_hardwareMgr, m_msgMgr);
            GarneZaPlugin plugin = GarneZaPlugin.GetAppPlugin();
            string proj = plugin.ProjectData.ProjectPath;

            if (String.IsNullOrEmpty(proj))
            {
                form.DebugFile = plugin.ProjectData.DebugFile;
                form.AllowChangeDebugFile = true;
                // The file type filter is built as a description and a pattern joined by '|'.
                form.ValidExtensions = String.Format(cydebugmsg.interfacemgr_elf_desc, ".elf") + "|*.elf";
            }
            else
            {
                form.DebugFile = proj;
                // proj is not empty in this branch, so changing the debug file is not allowed
                // here.
                form.AllowChangeDebugFile = String.IsNullOrEmpty(form.DebugFile);
            }

            DialogResult result = form.ShowDialog(m_framework.Form);

            if (result == DialogResult.OK)
            {
                string debugFile = form.DebugFile;
                bool halt = form.HaltExecution;
                ICySupportedTarget target = form.SelectedTarget;

                // The target is wrapped in an automation proxy, so this path and
                // AttachToRunningTarget share FinishAttachTarget.
                CyAutoDbgAttachToTargetInfo info = new CyAutoDbgAttachToTargetInfo(debugFile, halt, target.CreateAutomationProxy());

                FinishAttachTarget(info);
            }
        }

        /// <summary>
        /// Attaches to a target that may already be running. It initialises the target, opens the
        /// project or uses a temporary debug file, loads the debugger for the device, optionally
        /// halts it, and starts a session. Each step runs only if the previous ones succeeded. Any
        /// failure releases the target.
        /// </summary>
        private void FinishAttachTarget(CyAutoDbgAttachToTargetInfo info)
        {
            GarneZaPlugin plugin = GarneZaPlugin.GetAppPlugin();
            string debugFile = info.DebugFile;
            bool halt = info.HaltTargetOnAttach;
            // The proxy in info must be a CyAutoDbgTarget. Any other type makes the as cast give
            // null.
            ICySupportedTarget target = (info.Target as CyAutoDbgTarget).GetTarget();

            CyErr error = target.Initialize(target.Handle);
            bool success = error.IsOk;

            if (success)
            {
                // Workspace or project files are opened as the project only when no project is
                // open. Any other file is used as a temporary debug file.
                if (String.IsNullOrEmpty(plugin.ProjectData.ProjectPath) &&
                    !string.IsNullOrEmpty(debugFile) &&
                    (debugFile.EndsWith(".cywrk") || debugFile.EndsWith(".cyprj")))
                {
                    success = plugin.ProjectData.OpenItem(debugFile);

                    if (!success)
                    {
                        // If the project fails to load, the user may choose YES to continue
                        // without it.
                        success = (CyStsMsgDisp.CyDialogResult.YES == dbg.LoadProjectFailed(m_msgMgr, debugFile));
                    }
                }
                else
                {
                    plugin.ProjectData.TempDebugFile = debugFile;
                }
            }

            CyDcSiliconRev rev;
            if (success)
            {
                // The device is looked up in the catalog by silicon ID and revision, and
                // LoadDebugger decides whether it is supported.
                error = target.GetSiliconRevision(out rev);
                CyDcPlugin dcPlugin = CyDcPlugin.GetAppPlugin();
                ICyDcDevice device = dcPlugin.DeviceCatalog.GetDevice(target.CypressSiliconID, rev);
                success = plugin.LoadDebugger(device);
            }

            // Read even after a failure, because its Value is also checked in the later steps.
            CyRsltOrErr<bool> isRunning = target.IsRunning;
            if (success)
            {
                success = isRunning.IsOk;
            }

            // set the run state to HALT if the device is running and we are supposed to halt it when attaching
            if (success && isRunning.Value)
            {
                // A running target is halted only on request. Otherwise it is left running.
                if (halt)
                {
                    error = target.SetRunState(CyDeviceState.HALT);
                    success = error.IsOk;
                }
            }

            if (success)
            {
                // The run argument is true only for a target that was running and was not halted.
                // For example, running with halt set gives false, so the session starts halted.
                success = StartSession((isRunning.Value && !halt), false);
            }
           
            if (success)
            {
                // Halted and stopped targets need SetupAttachDebugger. A target left running does
                // not.
                if (!isRunning.Value || halt)
                {
                    success = m_backendWrapper.SetupAttachDebugger();
                }
            }

            if (!success)
            {
                m_hardwareMgr.ReleaseTarget();
            }
        }

        private void ShowCurrentLineCommand(object sender, CyCommandClickedEventArgs args)
        {
            ShowCurrentLine();
        }

        /// <summary>
        /// Passing null asks the component manager to show its window selection without a
        /// preselected component.
        /// </summary>
        private void SelectComponentsCommand(object sender, CyCommandClickedEventArgs args)
        {
            ((ICyComponentDebugAPI)m_compMgr).SelectComponentWindows(null);
        }

        private void StartCommand(object sender, CyCommandClickedEventArgs args)
        {
            StartDebug();
        }

        private void StartNoProgramCommand(object sender, CyCommandClickedEventArgs args)
        {
            StartDebugWithoutProgram();
        }

        /// <summary>
        /// Stop, Continue, Step and Break all report a failed request through RunRequestFailed. The
        /// resulting state changes arrive through HandleDebugStateChanged.
        /// </summary>
        private void StopCommand(object sender, CyCommandClickedEventArgs args)
        {
            CyErr err = StopDebug();
            if (err.IsNotOK)
            {
                dbg.RunRequestFailed(m_msgMgr, err.Message);
            }
        }

        private void ContinueCommand(object sender, CyCommandClickedEventArgs args)
        {
            CyErr err = Continue();
            if (err.IsNotOK)
            {
                dbg.RunRequestFailed(m_msgMgr, err.Message);
            }
        }

        private void StepIntoCommand(object sender, CyCommandClickedEventArgs args)
        {
            CyErr err = StepInto();
            if (err.IsNotOK)
            {
                dbg.RunRequestFailed(m_msgMgr, err.Message);
            }
        }
        /// <summary>
        /// Re-reads target memory through the backend.
        /// </summary>
        private void RefreshCommand(object sender, CyCommandClickedEventArgs args)
        {
            Refresh();
        }

        private void StepOverCommand(object sender, CyCommandClickedEventArgs args)
        {
            CyErr err = StepOver();
            if (err.IsNotOK)
            {
                dbg.RunRequestFailed(m_msgMgr, err.Message);
            }
        }

        private void StepOutCommand(object sender, CyCommandClickedEventArgs args)
        {
            CyErr err = StepOut();
            if (err.IsNotOK)
            {
                dbg.RunRequestFailed(m_msgMgr, err.Message);
            }
        }

        private void BreakCommand(object sender, CyCommandClickedEventArgs args)
        {
            CyErr err = HaltDebug();
            if (err.IsNotOK)
            {
                dbg.RunRequestFailed(m_msgMgr, err.Message);
            }
        }

        /// <summary>
        /// RebuildRun's return value is ignored here. Errors from Startup are reported by Startup
        /// itself.
        /// </summary>
        private void RebuildRunCommand(object sender, CyCommandClickedEventArgs args)
        {
            RebuildRun();
        }

        private void RestartCommand(object sender, CyCommandClickedEventArgs args)
        {
            CyErr err = Restart();
            if (err.IsNotOK)
            {
                dbg.RunRequestFailed(m_msgMgr, err.Message);
            }
        }

        private void BreakpointToggleCommand(object sender, CyCommandClickedEventArgs args)
        {
            ToggleBreakpoint();
        }

        private void BreakpointTempToggleCommand(object sender, CyCommandClickedEventArgs args)
        {
            ToggleTempBreakpoint();
        }

        private void BreakpointDeleteAllCommand(object sender, CyCommandClickedEventArgs args)
        {
            // The menu command asks for confirmation. The internal DeleteAllBreakpoints() does
            // not.
            DeleteAllBreakpoints(true);
        }

        private void BreakpointToggleAllCommand(object sender, CyCommandClickedEventArgs args)
        {
            // The first breakpoint's state decides the direction: if it is enabled, all are
            // disabled. IsValid enables this command only when at least one breakpoint exists, and
            // labels it from the same first breakpoint.
            ToggleAllBreakpoints(!m_backendWrapper.Breakpoints[0].Enabled);
        }
        private void GlobalInterruptToggleCommand(object sender, CyCommandClickedEventArgs args)
        {
            // The current state is read from the button text set by UpdateIsrEnableState. An
            // "enable" label means interrupts are off, so enable becomes true.
            bool enable = (m_btnIntEnableDisable.Text == cymenunames.interrupt_enable);
            // The completion result is not used. The button is corrected the next time IsValid
            // queries the interrupt state for this command.
            m_backendWrapper.ToggleGlobalInterruptEnable(enable, delegate(CyCompletedCommandStatus<object> st)
            {
                // nothing to do here really
                bool fail = st.Error.IsNotOk; 
            },  sender);
        }

        private void BreakpointFilelineCommand(object sender, CyCommandClickedEventArgs args)
        {
            // Each breakpoint kind opens its own modal form, which adds the breakpoint through the
            // backend wrapper.
            CyBreakpointFileLineForm form = new CyBreakpointFileLineForm(m_backendWrapper);
            form.ShowDialog();
        }

        private void BreakpointVarWatchpointCommand(object sender, CyCommandClickedEventArgs args)
        {
            CyBreakpointWatchForm form = new CyBreakpointWatchForm(m_backendWrapper);
            form.ShowDialog();
        }

        private void BreakpointMemWatchpointCommand(object sender, CyCommandClickedEventArgs args)
        {
            CyBreakpointWatchMemForm form = new CyBreakpointWatchMemForm(m_backendWrapper);
            form.ShowDialog();
        }

        private void BreakpointFunctionCommand(object sender, CyCommandClickedEventArgs args)
        {
            CyBreakpointFunctionForm form = new CyBreakpointFunctionForm(m_backendWrapper);
            form.ShowDialog();
        }

        private void BreakpointAddressCommand(object sender, CyCommandClickedEventArgs args)
        {
            CyBreakpointAddressForm form = new CyBreakpointAddressForm(m_backendWrapper);
            form.ShowDialog();
        }
        #endregion

        #region Tool Windows
        /// <summary>
        /// The locals window is created in the constructor, so the null branch only matters if the
        /// reference was cleared. UserActivate brings the window to the front.
        /// </summary>
        private void OpenLocalsWindowCommand(object sender, CyCommandClickedEventArgs args)
        {
            if (m_localsWindow == null)
            {
                m_localsWindow = CreateToolWindow(new CyLocalsView(m_backendWrapper, m_msgMgr), 
                                                         cydebugmsg.interfacemgr_window_locals,
                                                         GarneZaImage.LocalWindow.Index,
                                                         new CyDefaultDockInfo(m_output_window, DockOperationType.Left),
                                                         "Debugger/Locals_Window.htm");
            }

            m_localsWindow.UserActivate(true);
        }

        /// <summary>
        /// Only the window whose ID equals args.ID is opened. It is numbered i + 1 in its title and
        /// gets i as its index in the view.
        /// </summary>
        private void OpenWatchWindowCommand(object sender, CyCommandClickedEventArgs args)
        {
            for (int i = 0; i < m_watch_ids.Length; ++i)
            {
                if (args.ID == m_watch_ids[i])
                {
                    if (m_watchWindows[i] == null)
                    {
                        m_watchWindows[i] = CreateToolWindow(new CyWatchView(m_backendWrapper, m_msgMgr, i),
                                                                    string.Format(cydebugmsg.interfacemgr_window_watch, i + 1),
                                                                    GarneZaImage.WatchWindow.Index,
                                                                    new CyDefaultDockInfo(DataDock, DockOperationType.NewTabSibling),
                                                                    "Debugger/Watch_Window.htm");
                    }

                    m_watchWindows[i].UserActivate(true);
                }
            }
        }

        /// <summary>
        /// Opens beside the output window as a tab.
        /// </summary>
        private void OpenCallstackWindowCommand(object sender, CyCommandClickedEventArgs args)
        {
            if (m_callstackWindow == null)
            {
                m_callstackWindow = CreateToolWindow(new CyCallStackView(m_backendWrapper), 
                                                            cydebugmsg.interfacemgr_window_callstack,
                                                            GarneZaImage.CallstackWindow.Index,
                                                            new CyDefaultDockInfo(InfoDock, DockOperationType.NewTabSibling),
                                                            "Debugger/Call_Stack_Window.htm");
            }
            
            m_callstackWindow.UserActivate(true);
        }

        /// <summary>
        /// Docks on its own instead of as a tab next to another window.
        /// </summary>
        private void OpenDisassemblyWindowCommand(object sender, CyCommandClickedEventArgs args)
        {
            if (m_disassemblyWindow == null)
            {
                m_disassemblyWindow = CreateToolWindow(new CyDisassemblyView(m_framework, m_backendWrapper, m_breakpointMenu), 
                                                              cydebugmsg.interfacemgr_window_disassembly,
                                                              GarneZaImage.DisassemblyWindow.Index,
                                                              new CyDefaultDockInfo(ToolWindowState.Docked),
                                                              "Debugger/Disassembly_Window.htm");
            }

            m_disassemblyWindow.UserActivate(true);
        }

        private void OpenRegistersWindowCommand(object sender, CyCommandClickedEventArgs args)
        {
            if (m_registersWindow == null)
            {
                // The registers view reads core registers through a CoreRegisterProvider built on
                // the same backend wrapper.
                m_registersWindow = CreateToolWindow(new CyRegistersView(m_backendWrapper, new CoreRegisterProvider(m_backendWrapper), m_msgMgr), 
                                                            cydebugmsg.interfacemgr_window_register,
                                                            GarneZaImage.RegisterWindow.Index,
                                                            new CyDefaultDockInfo(DataDock, DockOperationType.NewTabSibling),
                                                            "Debugger/Registers_Window.htm");
            }
            
            m_registersWindow.UserActivate(true);
        }

        /// <summary>
        /// Works like OpenWatchWindowCommand. args must not be null, because its ID picks the
        /// window.
        /// </summary>
        private void OpenMemoryWindowCommand(object sender, CyCommandClickedEventArgs args)
        {
            for (int i = 0; i < m_memory_ids.Length; ++i)
            {
                if (args.ID == m_memory_ids[i])
                {
                    if (m_memoryWindows[i] == null)
                    {
                        m_memoryWindows[i] = CreateToolWindow(new CyMemoryView(m_backendWrapper), 
                                                                     string.Format(cydebugmsg.interfacemgr_window_memory, i + 1),
                                                                     GarneZaImage.MemoryWindow.Index,
                                                                     new CyDefaultDockInfo(DataDock, DockOperationType.NewTabSibling),
                                                                     "Debugger/Memory_Window.htm");
                    }

                    m_memoryWindows[i].UserActivate(true);
                }
            }
        }

        /// <summary>
        /// The breakpoint manager shares the indicator manager and breakpoint menu, so edits show
        /// in the editor margins.
        /// </summary>
        private void OpenBreakpointsWindowCommand(object sender, CyCommandClickedEventArgs args)
        {
            if (m_breakpointsWindow == null)
            {
                m_breakpointsWindow = CreateToolWindow(new CyBreakpointMgrView(m_framework, m_backendWrapper, m_indicatorMgr, m_breakpointMenu),
                                                              cydebugmsg.interfacemgr_window_breakpoint,
                                                              GarneZaImage.BreakpointWindow.Index,
                                                              new CyDefaultDockInfo(InfoDock, DockOperationType.NewTabSibling),
                                                              "Debugger/Breakpoints_Window.htm");
            }
            
            m_breakpointsWindow.UserActivate(true);
        }

        private void OpenOutputWindowCommand(object sender, CyCommandClickedEventArgs args)
        {
            m_output_window.UserActivate(true);
        }
        #endregion

        /// <summary>
        /// Reopens the windows a saved perspective expected but did not find, matching each key by
        /// the title after its last ':'. Anything not matched as a debugger window is passed to the
        /// component manager if it recognises the key.
        /// </summary>
        private void OpenMissingWindows(NorleNoFramework.CyPerspectiveStartedData data)
        {
            foreach (string str in data.MissingToolWindowKeys)
            {
                string title = str.Substring(str.LastIndexOf(":") + 1);

                // This test stands apart from the else-if chain below, so a title that matches the
                // breakpoints title is also checked against the others.
                if (title.StartsWith(cydebugmsg.interfacemgr_window_breakpoint))
                {
                    OpenBreakpointsWindowCommand(null, null);
                }

                if (title.StartsWith(cydebugmsg.interfacemgr_window_callstack))
                {
                   OpenCallstackWindowCommand(null, null);
                }
                else if (title.Equals(cydebugmsg.interfacemgr_window_disassembly))
                {
                    OpenDisassemblyWindowCommand(null, null);
                }
                else if (title.Equals(cydebugmsg.interfacemgr_window_locals))
                {
                    OpenLocalsWindowCommand(null, null);
                }
                else if (title.Equals(cydebugmsg.interfacemgr_window_register))
                {
                    OpenRegistersWindowCommand(null, null);
                }
                else if (cydebugmsg.interfacemgr_window_memory.StartsWith(title.Substring(0, title.Length - 2)))
                {
                    // The number after the last space is made zero-based. For example, a title
                    // ending in " 2" gives index 1, which selects m_memory_ids[1].
                    int index = int.Parse(title.Substring(title.LastIndexOf(' ') + 1)) - 1;
                    OpenMemoryWindowCommand(null, new CyCommandClickedEventArgs(null, null, null, m_memory_ids[index]));
                }
                else if (cydebugmsg.interfacemgr_window_watch.StartsWith(title.Substring(0, title.Length - 2)))
                {
                    int index = int.Parse(title.Substring(title.LastIndexOf(' ') + 1)) - 1;
                    OpenWatchWindowCommand(null, new CyCommandClickedEventArgs(null, null, null, m_watch_ids[index]));
                }
                else if (m_compMgr.IsComponentWindow(str))
                {
                    m_compMgr.OpenWindow(str);
                }
            }
        }

        /// <summary>
        /// Reacts to backend state changes on the owning thread. START switches to the debug
        /// perspective and UI. STOP restores the normal UI and releases the target. DEBUG_CONTINUE
        /// and DEBUG_STEP clear the halt state. DEBUG_STOP reports where execution stopped.
        /// </summary>
        private void HandleDebugStateChanged(object sender, CyDebugStateEventArgs args)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new EventHandler<CyDebugStateEventArgs>(HandleDebugStateChanged), sender, args);
                return;
            }

            switch (args.State)
            {
                #region START
                case CyDebugState.START:
                    {
                        m_logMgr.Starting(CyLogAction.LOG_ACTION_START_DEBUGGER);
                        m_debuggerStartTime = DateTime.UtcNow;
                        // The data returned tells which saved tool windows are missing and must be
                        // reopened.
                        NorleNoFramework.CyPerspectiveStartedData data = m_framework.StartNewPerspective(PERSPECTIVE_NAME);
                        m_logMgr.Finished(CyLogAction.LOG_ACTION_START_DEBUGGER);

                        m_debuggerOpened = true;
                        m_toolbar.Active = true;

                        //there are commands related to Debug in project toolbar
                        DockableToolBar projectToolBar = m_framework.ToolBars[CyProjectDebugData.ProjectToolBar];
                        if (projectToolBar != null)
                            projectToolBar.Active = false;

                        // With no missing windows and no registers window yet, the default set of
                        // windows is opened. Otherwise only the missing ones are restored.
                        if ((data.MissingToolWindowKeys.Count == 0) && (m_registersWindow == null))
                        {
                            OpenOutputWindowCommand(null, null);
                            OpenLocalsWindowCommand(null, null);
                            OpenCallstackWindowCommand(null, null);
                            OpenMemoryWindowCommand(null, new CyCommandClickedEventArgs(null, null, null, m_memory_ids[0]));
                            OpenRegistersWindowCommand(null, null);
                            CyProjectDebugData.ShowWorkspaceExplorer();
                        }
                        else
                        {
                            OpenMissingWindows(data);
                        }

                        // Puts Continue where Start was and gives it the F5 key.
                        UpdateToolbar(true);

                        if (m_statusbarRun != null)
                        {
                            m_statusbarRun.Dispose();
                        }
                        // Any run message from an earlier session is disposed first so only one is
                        // shown.
                        m_statusbarRun = new CyStatusBarMessageSection(m_framework, cydebugmsg.interfacemgr_status_run);

                        m_titlebar = new NorleNoTitleBarText(m_framework,
                                                                    cydebugmsg.interfacemgr_titlebar_debugging,
                                                                    NorleNoTitleBarText.CyTextPriority.HIGH);

                        // if the program was done successfully, we don't need this anymore.
                        if (m_statusbarDebug != null)
                        {
                            m_statusbarDebug.Dispose();
                            m_statusbarDebug = null;
                        }

                        // Ends the wait cursor set by StartSession.
                        Cursor.Current = Cursors.Arrow;
                        break;
                    }
                #endregion

                #region STOP
                // Records the debugging time, puts Start back and reactivates the project toolbar,
                // ends the debug perspective, lifts the edit restriction and removes the session's
                // messages, then releases the target.
                case CyDebugState.STOP:
                    {
                        Guid debuggingProjID = GarneZaPlugin.GetAppPlugin().ProjectData.ActiveDataReporterProjectID;
                        m_framework.DataReporter.AddToDebuggerTimes(m_debuggerStartTime, DateTime.UtcNow, debuggingProjID);
                        UpdateToolbar(false);
                        m_toolbar.Active = false;

                        //there are commands related to Debug in project toolbar
                        DockableToolBar projectToolBar = m_framework.ToolBars[CyProjectDebugData.ProjectToolBar];
                        if (projectToolBar != null)
                            projectToolBar.Active = true;

                        m_framework.EndCurrentPerspective();
                        m_framework.DocumentManager.RemoveGlobalRestriction(CyDocRestrictions.CANNOT_EDIT);

                        if (m_statusbarRun != null)
                        {
                            m_statusbarRun.Dispose();
                        }
                        if (m_titlebar != null && !m_titlebar.IsDisposed)
                        {
                            m_titlebar.Dispose();
                        }

                        if (m_statusbarHalt != null)
                        {
                            m_statusbarHalt.Dispose();
                        }

                        // Releasing here means the next request has to choose a target again in
                        // SelectDevice.
                        m_hardwareMgr.ReleaseTarget();

                        NorleNoFramework.LogAchievement(CyAchievements.CY_ACHIEVEMENTS_DEBUGGING);
                        m_logMgr.Finished(CyLogAction.LOG_ACTION_DEBUG_SESSION);
                        break;
                    }
                #endregion

                #region DEBUG CONTINUE
                // Continue and step share this handling: the halt message goes and a running line
                // is written to the debug output.
                case CyDebugState.DEBUG_CONTINUE:
                case CyDebugState.DEBUG_STEP:
                    {
                        if (m_statusbarHalt != null)
                        {
                            m_statusbarHalt.Dispose();
                        }
                        string str = cydebugmsg.interfacemgr_running_continue;
                        m_msgMgr.WriteLine(str);
                        break;
                    }
                #endregion

                #region DEBUG STOP
                // A new halt message replaces any previous one.
                case CyDebugState.DEBUG_STOP:
                    {
                        if (m_statusbarHalt != null)
                        {
                            m_statusbarHalt.Dispose();
                        }

                        m_statusbarHalt = new CyStatusBarMessageSection(m_framework, cydebugmsg.interfacemgr_status_halt);

                        CyReturnedBreakPoint breakpoint = m_backendWrapper.StoppedLocation;
                        CyCallStack[] stack = m_backendWrapper.Stack;
                        // The location line is written only when both the stopped location and the
                        // stack are known.
                        if (breakpoint != null && stack != null)
                        {
                            m_msgMgr.WriteLine(String.Format(cydebugmsg.interfacemgr_stopped_location, Path.GetFileName(breakpoint.FileName), breakpoint.LineNumber, breakpoint.FunctionName, CyRadixConverter.SetRadix((long)breakpoint.Address, CyAutoDbgRadix.RADIX_HEX, CyIntegerSize.INT, CyVariableType.BaseType.UNSIGNED_INTEGER)));

                            // An empty file name in the top frame means there is no source for
                            // that code.
                            if (stack[0].FileName == string.Empty)
                            {
                                // The no-source prompt is shown only when the disassembly window
                                // is not active and auto-opening is off, because || stops at the
                                // first true operand.
                                if (((m_disassemblyWindow != null) && m_disassemblyWindow.Active) || (GeneralSettings.AutoOpenDisassembly || (CyStsMsgDisp.CyDialogResult.YES == dbg.NoSourceAvailable(m_msgMgr))))
                                {
                                    ShowDisassembly(breakpoint.Address);
                                }
                            }
                        }
                        break;
                    }
                #endregion
            }
        }

        #endregion

        #region ICyCommandTarget Members

        /// <summary>
        /// Runs the handler synchronously on the caller's thread with no extra checks.
        /// </summary>
        public void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs args)
        {
            handler(sender, args);
        }

        /// <summary>
        /// Sets the interrupt button to offer the opposite of the current state. With interrupts
        /// enabled it offers disabling, and the reverse. It re-posts itself to the app's UI thread
        /// when called from another thread, such as the backend's completion callback.
        /// </summary>
        private void UpdateIsrEnableState(bool enabled)
        {
            if (CyApp.GetCurrentApp().InvokeRequired)
            {
                CyApp.GetCurrentApp().BeginInvoke(new UpdateIsrDelegate(UpdateIsrEnableState), enabled);
                return;
            }

            int index;
            if (enabled)
            {
                m_btnIntEnableDisable.Text = cymenunames.interrupt_disable;
                index = GarneZaImage.InterruptDisable.Index;
            }
            else
            {
                m_btnIntEnableDisable.Text = cymenunames.interrupt_enable;
                index = GarneZaImage.InterruptEnable.Index;
            }
            m_btnIntEnableDisable.ImageIndex = m_btnIntEnableDisable.ConvertToGlobalImageIndex(m_framework, index, GarneZaImage.InterruptEnable.Id);
        }

        /// <summary>
        /// Returns whether command id is enabled now. The first call for an ID chooses a rule and
        /// caches it in m_dispatchMap. Later calls only evaluate it. Delegate rules read the
        /// backend's current state every time, so caching does not freeze the result.
        /// </summary>
        public bool IsValid(CyCommandID id)
        {
            CyIsValidDispatch disp = null;
            bool ret;
            if (!m_dispatchMap.TryGetValue(id, out disp))
            {
                // These containers and the Output command are always enabled.
                if ((id == m_memoryMenuId) ||
                     (id == m_watchMenuId) ||
                     (id == m_noSessionWindowsId) ||
                     (id == m_sessionWindowsId) ||
                     (id == m_noSessionMenuId) ||
                     (id == m_sessionMenuId) ||
                     (id == m_outputMenuId))
                {
                    disp = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Always);
                }

                // Break is enabled only while the target is running.
                if (id == m_debugBreak)
                {
                    disp = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Delegate,
                        delegate()
                        {
                            return CyAutoDbgRunState.RUNNING == m_backendWrapper.RunStatus;
                        }
                    );
                }

                // Stop is enabled in every state except UNINITIALIZED and NONE.
                if (id == m_debugStop)
                {
                    disp = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Delegate,
                        delegate()
                        {
                            return CyAutoDbgRunState.UNINITIALIZED != m_backendWrapper.RunStatus &&
                                    !(CyAutoDbgRunState.NONE == m_backendWrapper.RunStatus);
                        }
                    );
                }

                // Attach is enabled only when no session exists, meaning UNINITIALIZED or NONE.
                if (id == m_attachTarget)
                {
                    disp = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Delegate,
                        delegate()
                        {
                            return CyAutoDbgRunState.UNINITIALIZED == m_backendWrapper.RunStatus ||
                                CyAutoDbgRunState.NONE == m_backendWrapper.RunStatus;
                        }
                    );
                }

                // note that this is a superset of what the Stop command is concerned with, since the project is built if we are debugging
                if ((id == m_debugRebuildRun) || (id == m_debugRestart))
                {
                    disp = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Delegate,
                        delegate()
                        {
                            GarneZaPlugin plugin = GarneZaPlugin.GetAppPlugin();
                            if (plugin == null || plugin.ProjectData == null)
                            {
                                return false;
                            }

                            bool hasProj = !String.IsNullOrEmpty(plugin.ProjectData.ProjectPath);

                            if (CyAutoDbgRunState.RUNNING == m_backendWrapper.RunStatus ||
                                CyAutoDbgRunState.HALTED == m_backendWrapper.RunStatus)
                            {
                                if (hasProj)
                                {
                                    return !(m_backendWrapper.WillRun || m_programmer.IsProgramming);
                                }
                            }

                            return false;
                        }
                    );
                }

                // Start, with or without programming, needs a project, no build or programming in
                // progress, and an UNINITIALIZED or INITIALIZED backend. The project decides the
                // rest through CanDebugToMain.
                if ((id == m_dbgStart) || (id == m_dbgStartNoProg))
                {
                    disp = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Delegate,
                        delegate()
                        {
                            GarneZaPlugin plugin = GarneZaPlugin.GetAppPlugin();
                            if (plugin == null || plugin.ProjectData == null)
                            {
                                return false;
                            }

                            bool hasProj = !String.IsNullOrEmpty(plugin.ProjectData.ProjectPath);

                            if (CyAutoDbgRunState.UNINITIALIZED == m_backendWrapper.RunStatus ||
                                CyAutoDbgRunState.INITIALIZED == m_backendWrapper.RunStatus)
                            {
                                if (hasProj &&
                                    !plugin.ProjectData.BuildInProgress &&
                                    !m_programmer.IsProgramming)
                                {
                                    return plugin.ProjectData.CanDebugToMain;
                                }
                            }

                            return false;
                        }
                    );
                }

                // This rule does not check IsProgramming, so the command stays enabled while
                // programming. It then shows the cancel text and image, so the same button
                // cancels.
                if (id == m_programmerMenuId)
                {
                    disp = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Delegate,
                        delegate()
                        {
                            GarneZaPlugin plugin = GarneZaPlugin.GetAppPlugin();
                            if (plugin == null || plugin.ProjectData == null)
                            {
                                return false;
                            }

                            bool hasProj = !String.IsNullOrEmpty(plugin.ProjectData.ProjectPath);

                            bool valid = (CyAutoDbgRunState.UNINITIALIZED == m_backendWrapper.RunStatus ||
                                CyAutoDbgRunState.INITIALIZED == m_backendWrapper.RunStatus) &&
                                    hasProj &&
                                    !plugin.ProjectData.BuildInProgress;

                            if (valid)
                            {
                                m_btnProgrammer.Text = m_programmer.IsProgramming ? cymenunames.programmer_cancel : cymenunames.programmer;
                                int index = m_programmer.IsProgramming ?  GarneZaImage.ProgrammerCancel.Index : GarneZaImage.Programmer.Index;
                                m_btnProgrammer.ImageIndex = m_btnProgrammer.ConvertToGlobalImageIndex(m_framework,index, GarneZaImage.Programmer.Id);
                            }
                            return valid;
                        }
                    );
                }

                // These commands need a halted target that is not about to resume. WillRun marks a
                // pending run request.
                if ((id == m_showCurrentLine) ||
                    (id == m_debugContinue) ||
                    (id == m_StepInto) ||
                    (id == m_stepOver) ||
                    (id == m_registersMenuId) ||
                    (id == m_callstackMenuId) ||
                    (id == m_localsMenuId) ||
                    (id == m_disassemblyMenuId) ||
                    (id == m_componentMenuId) ||
                    (id == RefreshMenuId))
                {
                    disp = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Delegate,
                        delegate()
                        {
                            return CyAutoDbgRunState.HALTED == m_backendWrapper.RunStatus &&
                                    !m_backendWrapper.WillRun;
                        }
                    );
                }

                // Step out also needs more than one stack frame. For example, with Stack.Length
                // equal to 1 there is no caller to return to, so it is disabled.
                if (id == m_stepOut)
                {
                    disp = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Delegate,
                        delegate()
                        {
                            return CyAutoDbgRunState.HALTED == m_backendWrapper.RunStatus &&
                                    !m_backendWrapper.WillRun && m_backendWrapper.Stack.Length > 1;
                        }
                    );
                }

                // Delete all is enabled only when at least one breakpoint exists.
                if (id == m_bptDeleteAll)
                {
                    disp = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Delegate,
                        delegate()
                        {
                            return m_backendWrapper.Breakpoints.Count > 0;
                        }
                    );
                }

                // Besides enabling the command, this rule relabels it from the first breakpoint:
                // "disable" if that one is enabled, otherwise "enable".
                if (id == m_bptEnDisAll)
                {
                    disp = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Delegate,
                        delegate()
                        {
                            CyBreakpointList list = m_backendWrapper.Breakpoints;
                            if (list.Count > 0)
                            {
                                m_btnBptEnableDisable.Text = (list[0].Enabled ? cymenunames.disable_breakpoints : cymenunames.enable_breakpoints);
                                int index = list[0].Enabled ? GarneZaImage.BreakpointDisableAll.Index : GarneZaImage.BreakpointEnableAll.Index;
                                m_btnBptEnableDisable.ImageIndex = m_btnBptEnableDisable.ConvertToGlobalImageIndex(m_framework,index, GarneZaImage.BreakpointDeleteAll.Id);
                            }
                            return list.Count > 0;
                        }
                    );
                }

                // Each check while halted starts an asynchronous query of the interrupt state and
                // returns true at once. The button label is corrected when the answer arrives
                // through UpdateIsrEnableState.
                if (id == m_intEnDis)
                {
                    disp = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Delegate,
                        delegate()
                        {
                            if (m_backendWrapper.RunStatus != CyAutoDbgRunState.HALTED || m_backendWrapper.WillRun)
                            {
                                return false;
                            }

                            m_backendWrapper.AreGlobalInterruptsEnabled<object>(delegate(CyCompletedCommandStatus<bool, object> status)
                            {
                                UpdateIsrEnableState(status.Data);
                            }, null);

                            return true;
                        }
                    );
                }

                // Breakpoint and target-selection commands need a backend state other than NONE
                // and an open project.
                if ((id == m_bptTypeMenuId) ||
                    (id == m_bptAddress) ||
                    (id == m_bptFileLine) ||
                    (id == m_bptFunction) ||
                    (id == m_bptMenuId) ||
                    (id == m_selectTarget) ||
                    (id == m_bptToggle) ||
                    (id == m_bptTempToggle))
                {
                    disp = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Delegate,
                        delegate()
                        {
                            return m_backendWrapper.RunStatus != CyAutoDbgRunState.NONE &&
                                    !String.IsNullOrEmpty(GarneZaPlugin.GetAppPlugin().ProjectData.ProjectPath);
                        }
                    );
                }

                // Watchpoints also need at least one free hardware watchpoint.
                if ((id == m_bptVarWatchpoint) ||
                    (id == m_bptMemWatchpoint))
                {
                    disp = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Delegate,
                        delegate()
                        {
                            GarneZaPlugin plugin = GarneZaPlugin.GetAppPlugin();
                            if (plugin == null || plugin.ProjectData == null)
                            {
                                return false;
                            }

                            return m_backendWrapper.RunStatus != CyAutoDbgRunState.NONE &&
                                    !String.IsNullOrEmpty(GarneZaPlugin.GetAppPlugin().ProjectData.ProjectPath) &&
                                    m_backendWrapper.FreeHardwareWatchpoints != 0;
                        }
                    );
                }

                // The numbered watch and memory window commands are always enabled.
                foreach (CyCommandID cmd in m_memory_ids)
                {
                    if (cmd == id)
                    {
                        disp = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Always);
                    }
                }

                foreach (CyCommandID cmd in m_watch_ids)
                {
                    if (cmd == id)
                    {
                        disp = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Always);
                    }
                }

                // IDs that match no rule get Predicate, which the switch below turns into false,
                // so unknown commands are disabled.
                if (null == disp)
                {
                    disp = new CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption.Predicate);
                }

                // Each ID is added once. Later calls go through TryGetValue.
                m_dispatchMap.Add(id, disp);
            }

            ret = false;
            // Negate and Predicate both give false here. Only Always and Delegate can enable a
            // command.
            switch (disp.Option)
            {
                case CyIsValidDispatch.CyDispatchOption.Always:
                    ret = true;
                    break;
                case CyIsValidDispatch.CyDispatchOption.Negate:
                    ret = false;
                    break;
                case CyIsValidDispatch.CyDispatchOption.Predicate:
                    ret = false;
                    break;
                case CyIsValidDispatch.CyDispatchOption.Delegate:
                    ret = disp.Delegate();
                    break;
            }
            
            return ret;
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Public dispose path. It suppresses finalization because all cleanup is done here.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Cleanup runs only for an explicit Dispose. The finalizer path passes false and does
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                if (m_statusbarRun != null)
                    m_statusbarRun.Dispose();
                if (m_statusbarHalt != null)
                    m_statusbarHalt.Dispose();
                if (m_statusbarDebug != null)
                    m_statusbarDebug.Dispose();

                //Debug-related commands can be invoked from project toolbar even before UI starts
                if (!m_debuggerOpened)
                {
                    // One start and end of the debug perspective, when the debugger UI never
                    // opened.
                    m_framework.StartNewPerspective(PERSPECTIVE_NAME);
                    m_framework.EndCurrentPerspective();
                }

                // Handlers are unregistered first, so no command can reach this instance while its
                // toolbar and windows are taken down.
                UnregisterCommandHandlers();

                DestroyDefaultToolbar();

                for (int i = 0; i < NUM_MEMORY_WINDOWS; ++i)
                {
                    if (m_memoryWindows[i] != null)
                        m_memoryWindows[i].Dispose();
                }

                for (int i = 0; i < NUM_WATCH_WINDOWS; ++i)
                {
                    if (m_watchWindows[i] != null)
                        m_watchWindows[i].Dispose();
                }

                if (m_registersWindow != null)
                    m_registersWindow.Dispose();

                if (m_breakpointsWindow != null)
                    m_breakpointsWindow.Dispose();

                if (m_callstackWindow != null)
                    m_callstackWindow.Dispose();

                if (m_localsWindow != null)
                    m_localsWindow.Dispose();

                if (m_disassemblyWindow != null)
                    m_disassemblyWindow.Dispose();

                // The output window belongs to the output plugin, so only the reference is
                // dropped.
                if (m_output_window != null)
                    m_output_window = null;

                if (m_selectTargetForm != null)
                    m_selectTargetForm.Dispose();

                // The indicator manager, component manager, status log and breakpoint menu are
                // created or held by this class and are disposed here.
                m_indicatorMgr.Dispose();

                m_compMgr.Dispose();
                m_debugStsMsgLog.Dispose();
                m_breakpointMenu.Dispose();
                m_breakpointMenu = null;

                // The status log is removed from the message manager after being disposed, the
                // reverse of the constructor's order.
                m_msgMgr.RemoveUnattendedDisplay(m_debugStsMsgLog);

                // A new delegate for the same instance and method equals the subscribed one, so
                // the subscription from the constructor is removed.
                m_backendWrapper.OnDebugStateChanged -= new EventHandler<CyDebugStateEventArgs>(HandleDebugStateChanged);
            }
        }

        /// <summary>
        /// Calls Dispose(false), which skips all cleanup.
        /// </summary>
        ~CyInterfaceMgr()
        {
            Dispose(false);
        }
        #endregion

        #region Methods Available to CydComp Via CyComponentDebugMgr
        /// <summary>
        /// Asks the backend to re-read target memory for the views.
        /// </summary>
        internal void Refresh()
        {
            m_backendWrapper.RefreshMemory();
        }
        #endregion

        #region Methods Available to CydFw Via CyDebugMgr
        /// <summary>
        /// True whenever the backend reference is set, which the constructor does. It does not
        /// reflect the run state.
        /// </summary>
        internal bool IsBackendInitialized
        {
            get
            {
                if (m_backendWrapper == null)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Opens the session and programming log actions and shows the debug message. It then
        /// programs and runs through Startup with ProgramDoneCb, which finishes the programming
        /// action. The session action finishes on STOP.
        /// </summary>
        internal void StartDebug()
        {
            m_logMgr.Starting(CyLogAction.LOG_ACTION_DEBUG_SESSION);
            m_logMgr.Starting(CyLogAction.LOG_ACTION_PROGRAM_HARDWARE);

            if (m_statusbarDebug != null)
            {
                m_statusbarDebug.Dispose();
            }
            m_statusbarDebug = new CyStatusBarMessageSection(m_framework, cydebugmsg.interfacemgr_status_debug);

            Startup(true);
        }

        /// <summary>
        /// Same as StartDebug, except the caller's callback receives the programming result instead
        /// of ProgramDoneCb.
        /// </summary>
        internal void StartDebugSync(CyProgrammer.ActionDoneCallback<bool> cb)
        {
            m_logMgr.Starting(CyLogAction.LOG_ACTION_DEBUG_SESSION);
            m_logMgr.Starting(CyLogAction.LOG_ACTION_PROGRAM_HARDWARE);

            if (m_statusbarDebug != null)
            {
                m_statusbarDebug.Dispose();
            }
            m_statusbarDebug = new CyStatusBarMessageSection(m_framework, cydebugmsg.interfacemgr_status_debug);

            Startup(cb, true);
        }

        /// <summary>
        /// Skips programming: selects a target, resets the acquired device and passes the result to
        /// ProgramDoneCb with run set, so the session starts as it would after programming. If no
        /// target is chosen, err stays Ok and ProgramDoneCb finds no selected target.
        /// </summary>
        internal void StartDebugWithoutProgram()
        {
            m_logMgr.Starting(CyLogAction.LOG_ACTION_DEBUG_SESSION);
            m_logMgr.Starting(CyLogAction.LOG_ACTION_PROGRAM_HARDWARE);

            bool ret = SelectDevice();
            CyErr err = CyErr.Ok;

            if (ret)
            {
                ICySupportedTarget target = m_hardwareMgr.SelectedTarget;
                err = m_hardwareMgr.ResetAcquiredDevice(target.Hardware.PortAcquireData);
            }

            if (m_statusbarDebug != null)
            {
                m_statusbarDebug.Dispose();
            }
            m_statusbarDebug = new CyStatusBarMessageSection(m_framework, cydebugmsg.interfacemgr_status_debug);

            ProgramDoneCb(true, err);
        }

        /// <summary>
        /// Requests the stop. The UI switches back when the STOP state arrives.
        /// </summary>
        internal CyErr StopDebug()
        {
            return m_backendWrapper.StopSession();
        }

        /// <summary>
        /// Continue returns right after the request. ContinueSync goes through the backend's Sync
        /// member.
        /// </summary>
        internal CyErr Continue()
        {
            return m_backendWrapper.Continue();
        }

        internal CyErr ContinueSync()
        {
            return m_backendWrapper.Sync.Continue();
        }

        /// <summary>
        /// Steps one instruction when the disassembly view is active, otherwise one source line.
        /// The step-over methods below choose the same way.
        /// </summary>
        internal CyErr StepInto()
        {
            CyErr ret = DisassemblyActive ? m_backendWrapper.StepIntoInstr() : m_backendWrapper.StepInto();
            return ret;
        }

        internal CyErr StepIntoSync()
        {
            CyErr ret = DisassemblyActive ? m_backendWrapper.Sync.StepIntoInstr() : m_backendWrapper.Sync.StepInto();
            return ret;
        }

        internal CyErr StepOver()
        {
            CyErr ret = DisassemblyActive ? m_backendWrapper.StepOverInstr() : m_backendWrapper.StepOver();
            return ret;
        }

        internal CyErr StepOverSync()
        {
            CyErr ret = DisassemblyActive ? m_backendWrapper.Sync.StepOverInstr() : m_backendWrapper.Sync.StepOver();
            return ret;
        }

        /// <summary>
        /// Step out has no instruction-level variant, so disassembly focus does not change it.
        /// </summary>
        internal CyErr StepOut()
        {
            return m_backendWrapper.StepOut();
        }

        internal CyErr StepOutSync()
        {
            return m_backendWrapper.Sync.StepOut();
        }

        /// <summary>
        /// Asks the backend to break into a running target.
        /// </summary>
        internal CyErr HaltDebug()
        {
            return m_backendWrapper.Break();
        }

        /// <summary>
        /// Stops the session, reacquires the last target's channel and then programs and runs
        /// again. The return value is the stop or acquire result. Startup reports its own errors.
        /// </summary>
        internal CyErr RebuildRun()
        {
            CyErr ret = m_backendWrapper.StopSession();
            if (ret.IsOk)
            {
                ret = DoAcquireChannel();
                Startup(true);
            }
            return ret;
        }

        /// <summary>
        /// Same steps as RebuildRun, except the caller's callback follows programming.
        /// </summary>
        internal CyErr RebuildRunSync(CyProgrammer.ActionDoneCallback<bool> cb)
        {
            CyErr err = m_backendWrapper.StopSession();
            if (err.IsOk)
            {
                err = DoAcquireChannel();
                Startup(cb, true);
            }
            return err;
        }

        /// <summary>
        /// Acquires every channel whose serialized form begins m_lastSelectedTarget, and applies
        /// its properties after each success. Each channel is tried until it succeeds or
        /// retriesLeft runs out: 100 counts down and the test 100 &gt; 0 through 0 &gt; 0 allows
        /// 101 attempts. With no remembered target it returns Ok without acquiring.
        /// </summary>
        private CyErr DoAcquireChannel()
        {
            CyErr err = CyErr.Ok;
            if (m_lastSelectedTarget == null)
            {
                return err;
            }

            foreach (ICyChannelMgr cm in m_hardwareMgr.ChannelManagers)
            {
                foreach (IBrinoVexChannel chan in cm.Channels)
                {
                    // Several channels can match the same prefix. The result returned is that of
                    // the last channel tried.
                    if (m_lastSelectedTarget.StartsWith(chan.Serialize))
                    {
                        int retriesLeft = 100;
                        do
                        {
                            err = chan.AcquireChannel();
                            if (err.IsOk)
                                chan.ApplyAllProperties();
                            if (!err.IsNotOk)
                                break;
                        } while (retriesLeft-- > 0);
                    }
                }
            }
            return err;
        }

        /// <summary>
        /// Asks the backend to restart the debugged program.
        /// </summary>
        internal CyErr Restart()
        {
            return m_backendWrapper.Restart();
        }

        /// <summary>
        /// Works only on a document that supports margin indicators and has a canonical name. The
        /// breakpoint is toggled at the current line as a normal, not temporary, breakpoint.
        /// </summary>
        internal void ToggleBreakpoint()
        {
            ICyDocument doc = m_framework.DocumentManager.GetSelectedDocument();
            if ((doc is ICyMarginIndicatorDocument) && doc.CanonicalName != null)
            {
                string filename = doc.CanonicalName;
                int line = ((ICyMarginIndicatorDocument)doc).CurrentLine;
                m_backendWrapper.ToggleBreakpoint(filename, line, false);
            }
        }

        /// <summary>
        /// Same as ToggleBreakpoint, but the flag true makes the backend toggle a temporary
        /// breakpoint.
        /// </summary>
        internal void ToggleTempBreakpoint()
        {
            ICyDocument doc = m_framework.DocumentManager.GetSelectedDocument();
            if ((doc is ICyMarginIndicatorDocument) && doc.CanonicalName != null)
            {
                string filename = doc.CanonicalName;
                int line = ((ICyMarginIndicatorDocument)doc).CurrentLine;
                m_backendWrapper.ToggleBreakpoint(filename, line, true);
            }
        }

        /// <summary>
        /// prompt decides whether the backend asks before clearing.
        /// </summary>
        private void DeleteAllBreakpoints(bool prompt)
        {
            m_backendWrapper.ClearAllBreakpoints(prompt);
        }

        /// <summary>
        /// Clears without asking, for callers outside the menu.
        /// </summary>
        internal void DeleteAllBreakpoints()
        {
            DeleteAllBreakpoints(false);
        }

        /// <summary>
        /// Enables or disables every breakpoint at once.
        /// </summary>
        internal void ToggleAllBreakpoints(bool enable)
        {
            m_backendWrapper.BreakpointToggleAll(enable);
        }

        /// <summary>
        /// Cancels programming if it is in progress and reports a failed cancel. Otherwise it
        /// programs without running, so ProgramDoneCb takes the run=false path.
        /// </summary>
        internal CyErr StartOrCancelProgram()
        {
            m_logMgr.Starting(CyLogAction.LOG_ACTION_PROGRAM_HARDWARE);

            CyErr ret = CyErr.OK;

            if (m_programmer.IsProgramming)
            {
                ret = m_programmer.Abort();
                if (ret.IsNotOk)
                {
                    dbg.ProgramCancelError(m_msgMgr, ret.Message);
                }
            }
            else
            {
                ret = Startup(false);
            }

            return ret;
        }

        /// <summary>
        /// Each Add* method passes its info straight to the backend with null as the second
        /// argument and returns the new breakpoint through the out parameter.
        /// </summary>
        internal CyErr AddFuncBrkPt(CyAutoDbgFuncBrkPtInfo info, out CyFunctionBreakpoint brkPt)
        {
            return m_backendWrapper.AddFunctionBreakpoint(info, null, out brkPt);
        }

        internal CyErr AddFileBrkpt(CyAutoDbgFileBrkPtInfo info, out CyFileLineBreakpoint brkpt)
        {
            return m_backendWrapper.AddFileLineBreakpoint(info, null, out brkpt);
        }

        internal CyErr AddAddrBrkpt(CyAutoDbgAddrBrkPtInfo info, out CyAddressBreakpoint brkpt)
        {
            return m_backendWrapper.AddAddressBreakpoint(info, null, out brkpt);
        }

        internal CyErr AddWatchpt(CyAutoDbgWatchPtInfo info, out CyWatchpoint watchpt)
        {
            return m_backendWrapper.AddWatchpoint(info, null, out watchpt);
        }

        internal CyErr AddMemWatchpt(CyAutoDbgMemWatchPtInfo info, out CyMemoryWatchpoint watchpt)
        {
            return m_backendWrapper.AddMemoryWatchpoint(info, null, out watchpt);
        }

        /// <summary>
        /// Moves the editor to the current-line indicator.
        /// </summary>
        internal void ShowCurrentLine()
        {
            CyCurrentLineIndicator.GoToIndicator(m_framework.DocumentManager);
        }

        /// <summary>
        /// Selects the target from info only if it differs from the current one, then runs
        /// FinishAttachTarget. The returned error covers only the selection step, because
        /// FinishAttachTarget reports nothing back and releases the target itself on failure.
        /// </summary>
        internal CyErr AttachToRunningTarget(CyAutoDbgAttachToTargetInfo info)
        {
            CyErr ret = CyErr.OK;

            CyAutoDbgTarget target = info.Target as CyAutoDbgTarget;
            ICySupportedTarget st = target.GetTarget();

            if (st != m_hardwareMgr.SelectedTarget)
            {
                ret = m_hardwareMgr.SelectTarget(st);
                if (ret.IsNotOK)
                {
                    return ret;
                }
            }

            FinishAttachTarget(info);
            return ret;
        }

        /// <summary>
        /// Returns null for a window not yet opened. i must be between 0 and NUM_WATCH_WINDOWS - 1,
        /// or the array index throws.
        /// </summary>
        internal CyWatchView GetWatchWindow(int i)
        {
            if (m_watchWindows == null || m_watchWindows[i] == null)
            {
                return null;
            }

            return m_watchWindows[i].CoreControl;
        }

        /// <summary>
        /// Returns null for a window not yet opened. i must be between 0 and NUM_MEMORY_WINDOWS -
        /// 1.
        /// </summary>
        internal CyMemoryView GetMemoryWindow(int i)
        {
            if (m_memoryWindows == null || m_memoryWindows[i] == null)
            {
                return null;
            }

            return m_memoryWindows[i].CoreControl;
        }

        /// <summary>
        /// Gives other classes the component debug manager created in the constructor.
        /// </summary>
        internal CyComponentDebugMgr GetCompDbgMgr
        {
            get
            {
                return m_compMgr;
            }
        }
        #endregion
    }
}
