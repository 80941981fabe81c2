/*
 * Builds and runs the main application window. The constructor creates the form, the docking and
 * bar managers, the status bar, and the framework's own commands, menus and toolbars, then
 * registers the framework as the handler for its own commands. Each bar command click is routed to
 * the handlers registered for that command ID, chosen by which window has focus, and the same
 * selection decides whether each command is enabled on idle passes. Perspectives form a stack:
 * pushing or popping one saves the outgoing tool window and toolbar layout into in-memory
 * dictionaries, then loads the incoming layout from memory, from settings, or from defaults. The
 * selected document's mode decides which mode menus are merged in and which tool windows are
 * shown. Closing the form notifies plugins in reverse order and copies the in-memory layouts into
 * settings.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Collections.Generic;
using System.Collections;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.Dock;
using ActiproSoftware.UIStudio.TabStrip;

using NorleNo.Common.Base;
using NorleNo.Framework.FindReplace;
using CyShared;

namespace NorleNo.Framework
{
    /// <summary>
    /// Hosts the framework of the NorleNo environment.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1001")]
    public class NorleNoFramework : ICyCommandTarget, IEnumerable<ICyEditorFactory>, IDisposable
    {
        #region Public Members

        /// <summary>
        /// The default name used for a perspective.
        /// </summary>
        public const string DefaultPerspectiveName = "";
        #endregion

        #region Private members
        /// <summary>
        /// CreatorRegPath returns the Wow6432Node form of this subkey when the process is 64-bit
        /// and the plain form otherwise.
        /// </summary>
        private const string CREATOR_REGPATH = @"SOFTWARE\Galdenia\PrivoNo Creator";
        private const string CREATOR_REGPATH64 = @"SOFTWARE\Wow6432Node\Galdenia\PrivoNo Creator";
        /// <summary>
        /// Every event accessor below takes this lock around its add or remove. OnClosing and
        /// OnClosed take it to copy the delegate before calling it.
        /// </summary>
        private readonly object m_lock = new object();
        private const string m_layoutExtension = ".layout";
        /// <summary>
        /// Forms the first part of every CyUniqueID the framework builds for its image strips and
        /// toolbars, together with m_guid and a label.
        /// </summary>
        private const string m_name = "Framework";
        private const int m_viewPropertiesImageIndex = 1;
        private const int m_newHorGroupImageIndex = 4;
        private const int m_newVerGroupImageIndex = 5;
        private const int m_closeAllDocsImageIndex = 0;
        private const int ZoomInImageIndex = 0;
        private const int ZoomOutImageIndex = 1;
        /// <summary>
        /// Read from the dock manager in the constructor right after it is configured and before
        /// any document exists. It therefore holds the layout of an empty document area, which
        /// DefaultDocumentLayoutData hands out.
        /// </summary>
        private readonly XmlDocument m_defaultDocumentLayoutData = null;
        private NorleNoForm m_form;
        private DockManager m_dockManager;
        private BarManager m_barManager;
        /// <summary>
        /// For each command ID, the handlers in registration order. GetIntersetedHandlers filters
        /// this list by focus and by the only-handler flag, and CommandClicked runs the survivors
        /// in the same order.
        /// </summary>
        private CyDictionary<CyCommandID, List<CyCommandHandlerData>> m_commandHandlers;
        private CyImageStripDirectory m_imagestripsDirectory;
        private CyPluginDirectory m_pluginsDirectory;
        /// <summary>
        /// Tool windows requested per mode through RequestVisible(mode, windows). UpdateToolWindows
        /// closes the previous mode's windows and shows the new mode's windows.
        /// </summary>
        private CyDictionary<string, List<CyToolWindow>> m_toolWindowsByMode;
        /// <summary>
        /// Menu bars per mode from RequestModalMenuMerge. UpdateMenuBar merges them into the main
        /// menu while that mode is selected and reverts the merge when the mode is left.
        /// </summary>
        private CyDictionary<string, List<CyMenuBar>> m_menubars;
        private CyEditorFactoryMaster m_masterFactory;
        private CyDocumentManager m_documentManager;
        private CyDocLocMgr m_docLocMgr;
        /// <summary>
        /// The framework's own menu tree, built in CreateCommandRelatedComponents and never shown
        /// itself. ResetMainMenu clones its links into the real main menu as the starting point
        /// before any merges.
        /// </summary>
        private CyMenuBar m_fmkMenu;
        /// <summary>
        /// Toolbars registered through RequestVisible(toolbars). They are active in every mode.
        /// They are also forced to Static creation style on each reset, so the removal of dynamic
        /// toolbars during a perspective load skips them.
        /// </summary>
        private List<CyDockableToolBar> m_globalToolbars = new List<CyDockableToolBar>();
        /// <summary>
        /// Menus merged into the main menu on every perspective load, whatever the perspective.
        /// </summary>
        private List<CyMenuBar> m_globalMenus;
        /// <summary>
        /// Menus merged into the main menu only when the perspective with that key is loaded.
        /// </summary>
        private CyDictionary<string, List<CyMenuBar>> m_perspectiveMenus;
        /// <summary>
        /// Tool windows activated when a perspective loads without a saved layout. With a saved
        /// layout, they are activated only if the layout does not mention them.
        /// </summary>
        private CyDictionary<string, List<CyToolWindow>> m_toolWindowsByPerspective;
        private readonly CyFindReplaceMgr m_findReplaceMgr;
        private CyStatusBar m_statusBar;
        /// <summary>
        /// Handed to the New File dialog in registration order each time the dialog opens.
        /// </summary>
        private List<ICyListViewItem> m_newFileTemplates = new List<ICyListViewItem>();
        /// <summary>
        /// Each provider is called again every time the Options dialog opens. A provider that
        /// returns null adds no node.
        /// </summary>
        private List<System.Func<NorleNoFramework, CyOptionsTreeNode>> m_toolsOptionsProviders =
            new List<Func<NorleNoFramework, CyOptionsTreeNode>>();
        /// <summary>
        /// The top entry is the current perspective. StartNewPerspective pushes, and
        /// EndCurrentPerspective pops and reloads the entry below. When the stack is empty no
        /// perspective is loaded, and the reload paths do nothing.
        /// </summary>
        private Stack<string> m_perspectiveStack;
        /// <summary>
        /// Layouts saved per perspective name. They take priority over the layouts stored in
        /// settings when loading. They are copied to settings in FormClosed and cleared by Reset
        /// Layout.
        /// </summary>
        private CyDictionary<string, XmlDocument> m_inMemoryToolWindowLayout;
        private CyDictionary<string, XmlDocument> m_inMemoryToolBarLayout;
        /// <summary>
        /// Captured once at construction. When it is false, the mode registration methods ignore
        /// every request.
        /// </summary>
        private bool m_isGraphical;
        /// <summary>
        /// The two flags throttle command refreshes together with the 100 ms timer. After an idle
        /// refresh, m_updateCommands stays false until the timer ticks. The tick sets both flags,
        /// so the next idle pass is skipped and clears m_ignoreNextIdle, and the idle pass after
        /// that refreshes.
        /// </summary>
        private bool m_updateCommands;
        private bool m_ignoreNextIdle;
        private System.Windows.Forms.Timer m_updateCommandsTimer;
        /// <summary>
        /// While true, CommandClicked ignores clicks and UpdateCommandValidity marks every command
        /// disabled. It is set through GuiProcessing for the length of a perspective load.
        /// </summary>
        internal bool m_guiProcessing;
        /// <summary>
        /// CommandClicked stores here whether any handler was interested in the clicked command.
        /// RaiseCommand returns this value after asking the bar manager to raise the command.
        /// </summary>
        private bool m_actiproBugWorkAround_commandHandled = false;
        /// <summary>
        /// The window focused before the current one. It is passed as the previous window in
        /// WindowFocusChange and used again by RefreshContextSensitiveStatusPanels.
        /// </summary>
        private TabbedMdiWindow m_lastFocusedWindow = null;
        /// <summary>
        /// Set at the end of pvt_Close so that later calls return at once.
        /// </summary>
        private bool m_fmkClosed = false;
        private readonly CyUniqueID m_fileImageID;
        /// <summary>
        /// The title text for the selected document. It is disposed and replaced on every selection
        /// change and every save.
        /// </summary>
        private NorleNoTitleBarText m_titleText;
        /// <summary>
        /// UpdateTitlebar uses only the most recently registered entry of each list. Removing that
        /// entry brings back the one registered before it.
        /// </summary>
        private List<NorleNoTitleBarText> m_primaryTitlebarText = new List<NorleNoTitleBarText>();
        private List<NorleNoTitleBarText> m_secondaryTitlebarText = new List<NorleNoTitleBarText>();
        /// <summary>
        /// PreFormDispose can be reached from FormClosed and again from Dispose. This flag makes
        /// its teardown run once.
        /// </summary>
        private bool m_preFormDisposeCalled = false;
        private CyShared.CyRegistration.LevelInfo m_collectionInfo = null;
        private CyLaunchDataReporter m_launchDataReporter = null;
        /// <summary>
        /// The tab whose context menu was opened last. It takes priority over focus in
        /// GetFocusedItem and GetRightClickCommandTarget so that menu commands act on that tab.
        /// CommandClicked clears it after each click.
        /// </summary>
        private TabbedMdiWindow m_rightClickedDoc = null;
        private CyAutoHost m_autoHost;
        private CyShared.CyDataTool.MonitorHandle m_queueMonitor;
        private CyAutoStsBarHelper m_stsBarHelper;
        #endregion Private members

        /// <summary>
        /// WhenIdle event implementation
        /// </summary>
        private event EventHandler m_idle;
        /// <summary>
        /// Mode Changed event implementation
        /// </summary>
        private event EventHandler<CyModeChangedEventArgs> m_modeChanged;

        /// <summary>
        /// Selected Document Changed event implementation
        /// </summary>
        private event EventHandler<CyDocumentChangedEventArgs> m_selectedDocumentChanged;

        /// <summary>
        /// Selected Window Changed event implementation
        /// </summary>
        private event EventHandler<TabbedMdiWindowEventArgs> m_selectedWindowChanged;

        /// <summary>
        /// ConfigFilePluginsLoaded event implementation
        /// </summary>
        private event EventHandler m_configFilePluginsLoaded;

        /// <summary>
        /// Event that indicates the form for the framework is being deactivated.
        /// </summary>
        private event EventHandler m_deactivate;

        /// <summary>
        /// Closing event implementation
        /// </summary>
        private event FormClosingEventHandler m_closing;

        /// <summary>
        /// Closed event implementation
        /// </summary>
        private event FormClosedEventHandler m_closed;

        /// <summary>
        /// Saved event implementation
        /// </summary>
        private event EventHandler m_saved;

        /// <summary>
        /// Ooccurs when a registered help provider the framework is aware of wants 
        /// to intercept displaying help files.
        /// </summary>
        public event EventHandler<HelpEventArgs> InterceptHelpRequested
        {
            // Subscribers are attached straight to the form's own event. This relies on m_form,
            // which the constructor creates first.
            add
            {
                lock (m_lock)
                {
                    m_form.InterceptHelpRequested += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_form.InterceptHelpRequested -= value;
                }
            }
        }

        /// <summary>
        /// Called when the contents of the clipboard have changed. Only detects that clipboard contents 
        /// have changed. Does not use the clipboard in any way.
        /// </summary>
        public event EventHandler ClipboardContentsChanged
        {
            // Like InterceptHelpRequested, this forwards the subscription to the form, which
            // detects the clipboard change.
            add
            {
                lock (m_lock)
                {
                    m_form.ClipboardContentsChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_form.ClipboardContentsChanged -= value;
                }
            }
        }

        /// <summary>
        /// Notifies the framework that it has become idle.
        /// </summary>
        public event EventHandler Idle
        {
            // ApplicationIdled raises this on every idle pass of the UI thread. It fires even when
            // the form is minimized or the command refresh is throttled.
            add
            {
                lock (m_lock)
                {
                    m_idle += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_idle -= value;
                }
            }
        }

        /// <summary>
        /// occurs when the mode of the framework has changed
        /// </summary>
        public event EventHandler<CyModeChangedEventArgs> ModeChanged
        {
            // Raised by OnModeChanged before the mode menus and tool windows are switched.
            // Subscribers therefore still see the previous mode's menus and windows.
            add
            {
                lock (m_lock)
                {
                    m_modeChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_modeChanged -= value;
                }
            }
        }

        /// <summary>
        /// occurs when the selected document has changed
        /// </summary>
        public event EventHandler<CyDocumentChangedEventArgs> SelectedDocumentChanged
        {
            // Raised through the suspend manager, so while SuspendSelectedDocumentChanged is in
            // effect the notification can be deferred.
            add
            {
                lock (m_lock)
                {
                    m_selectedDocumentChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_selectedDocumentChanged -= value;
                }
            }
        }

        /// <summary>
        /// occurs when the mdi window container has changed
        /// </summary>
        public event EventHandler<TabbedMdiWindowEventArgs> SelectedWindowChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_selectedWindowChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_selectedWindowChanged -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when the framework has loaded the user's configuration files and loaded the config file plugins.
        /// </summary>
        public event EventHandler ConfigFilePluginsLoaded
        {
            // Raised from OnConfigFilePluginsLoaded after LoadPlugins has loaded the plugins and
            // the framework help provider has been set.
            add
            {
                lock (m_lock)
                {
                    m_configFilePluginsLoaded += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_configFilePluginsLoaded -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when the framework's form is deactivated.
        /// </summary>
        public event EventHandler Deactivate
        {
            add
            {
                lock (m_lock)
                {
                    m_deactivate += value;
                }
            }

            remove
            {
                lock (m_lock)
                {
                    m_deactivate -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when the framework's form is closing.
        /// </summary>
        public event FormClosingEventHandler Closing
        {
            // Subscribers get the form's FormClosingEventArgs and can set Cancel before any plugin
            // is asked. If they cancel, no plugin is consulted.
            add
            {
                lock (m_lock)
                {
                    m_closing += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_closing -= value;
                }
            }
        }

        /// <summary>
        /// Occurs after the framework's form has been closed.
        /// </summary>
        public event FormClosedEventHandler Closed
        {
            // Raised from pvt_Close before each plugin's Closed is called. The first pvt_Close
            // call is the only one that raises it.
            add
            {
                lock (m_lock)
                {
                    m_closed += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_closed -= value;
                }
            }
        }

        /// <summary>
        /// Gets the image strip id used by the framework for file commands. Command creators
        /// can add their commands to this image strip.
        /// </summary>
        public CyUniqueID FileImageID
        {
            get { return m_fileImageID; }
        }

        /// <summary>
        /// Occurs when the user selects any of the save commands.
        /// </summary>
        public event EventHandler Saved
        {
            add
            {
                lock (m_lock)
                {
                    m_saved += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_saved -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when the menus and toolbars of the current mode/perspective has been loaded.
        /// </summary>
        public event EventHandler MenusAndToolbarsLoaded
        {
            // Raised at the end of LoadMenuAndToolbars, after the toolbar layout for the
            // perspective has been applied or the dynamic toolbars removed.
            add
            {
                lock (m_lock)
                {
                    m_menusAndToolbarsLoaded += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_menusAndToolbarsLoaded -= value;
                }
            }
        }

        /// <summary>
        /// Internal event notifying that the menu or toolbar has been loaded.
        /// </summary>
        private event EventHandler m_menusAndToolbarsLoaded;

        /// <summary>
        /// Raised from m_barManager_CommandPopup after the whole main menu's enabled state has been
        /// refreshed, so links added by listeners appear in the popup being opened.
        /// </summary>
        private event EventHandler<CyCommandPoppedUpEventArgs> m_commandPoppedUp;

        /// <summary>
        /// Event arg class that contains the BarCommand that is having it's popup shown and also the CyCommandID that is creating the pop up.
        /// </summary>
        public class CyCommandPoppedUpEventArgs : System.EventArgs
        {
            private BarCommand m_cmd;
            private CyCommandID m_id;

            /// <summary>
            /// The command that has the popup to be shown.
            /// </summary>
            public BarCommand Command { get { return m_cmd; } }

            /// <summary>
            /// The CyCommandID of the command
            /// </summary>
            public CyCommandID Id { get { return m_id; } }

            /// <summary>
            /// Stores the command and its ID unchanged; both properties are read-only afterwards.
            /// </summary>
            public CyCommandPoppedUpEventArgs(BarCommand cmd, CyCommandID id)
            {
                m_cmd = cmd;
                m_id = id;
            }
        }

        /// <summary>
        /// Event that is fired when a BarCommand is about to popup something. Useful for someone to add items to the menu before the menu is shown. Ex. adding command links to the Recent Projects menu.
        /// </summary>
        public event EventHandler<CyCommandPoppedUpEventArgs> CommandPoppedUp
        {
            add
            {
                lock (m_lock)
                {
                    m_commandPoppedUp += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_commandPoppedUp -= value;
                }
            }
        }

        /// <summary>
        /// Derived classes can override this to react before or instead of raising CommandPoppedUp.
        /// </summary>
        protected virtual void OnCommandPoppedUp(CyCommandPoppedUpEventArgs e)
        {
            CyBasic.RaiseEvent(m_commandPoppedUp, this, e);
        }


        #region Constructor

        /// <summary>
        /// Constructs an instance of the NorleNo framework.
        /// </summary>
        public NorleNoFramework()
        {
            // Drives the command refresh throttle. The tick handler stops the timer and re-arms
            // the refresh flags, and ApplicationIdled restarts it after each refresh.
            m_updateCommandsTimer = new System.Windows.Forms.Timer();
            m_updateCommandsTimer.Interval = 100;
            m_updateCommandsTimer.Tick += m_updateCommandsTimer_Tick;

            // Stamped with the UTC start time here. pvt_Close adds the close time and reports the
            // data.
            m_launchDataReporter = new CyLaunchDataReporter();
            m_launchDataReporter.LaunchStTime = DateTime.UtcNow;
            // Must exist before the image strip is added below and before
            // CreateCommandRelatedComponents, which puts the file command images on this strip.
            m_fileImageID = new CyUniqueID(m_name, m_guid, "File Commands");

            // Created before the dock and bar managers because both use it as their host
            // container.
            m_form = new NorleNoForm();

            m_globalMenus = new List<CyMenuBar>();
            m_perspectiveMenus = new CyDictionary<string, List<CyMenuBar>>();
            m_toolWindowsByPerspective = new CyDictionary<string, List<CyToolWindow>>();

            m_dockManager = new DockManager();
            m_dockManager.HostContainerControl = this.m_form;
            // Goes through SetDocumentMdiStyle rather than setting the property directly, so the
            // form keeps its location and window state.
            SetDocumentMdiStyle(DocumentMdiStyle.MdiTabGroups);

            m_dockManager.DockRenderer = new ActiproSoftware.UIStudio.Dock.VisualStudio2005DockRenderer();
            m_dockManager.TabbedMdiContainerTabStripRenderer = new ActiproSoftware.UIStudio.TabStrip.VisualStudio2005DocumentWindowTabStripRenderer();
            m_dockManager.ToolWindowContainerTabStripRenderer = new ActiproSoftware.UIStudio.TabStrip.VisualStudio2005ToolWindowTabStripRenderer();
            m_dockManager.TabbedMdiContainerButtonStyle = TabbedMdiContainerButtonStyle.ShowForSelectedTabbedMdiContainer;
            // Loading a layout does not create tool windows. The layout state of windows that are
            // named but not present is kept, which pvt_GetMissingToolWindowKeys and
            // UnknownToolWindowStatePreservationInfoExistsFor let callers inspect.
            m_dockManager.AutoCreateToolWindowsForLayoutLoad = false;
            m_dockManager.UnknownToolWindowStatePreservationEnabled = true;
            // Captured now, before any document is opened, so it describes the empty document
            // layout.
            m_defaultDocumentLayoutData = m_dockManager.DocumentLayoutData;

            m_barManager = new BarManager();
            m_barManager.HostContainerControl = this.m_form;
            // take the default bar renderer's ProtectedKeys (App and Document) are cleared
            m_barManager.Renderer = new CyBarRenderer();
            m_barManager.ProtectedKeys.Clear();
            m_barManager.AutoUpdateCheckGroups = true;
            // Switches the form's help topic while toolbar customization is on.
            m_barManager.CustomizeModeChanged += m_barManager_CustomizeModeChanged;

            m_commandHandlers = new CyDictionary<CyCommandID, List<CyCommandHandlerData>>();
            m_imagestripsDirectory = new CyImageStripDirectory();
            m_pluginsDirectory = new CyPluginDirectory();
            // Both managers share the one image list from the image strip directory. A strip
            // offset from pvt_GetOffset therefore means the same thing for menus, toolbars and
            // tool windows.
            m_barManager.ImageList = this.m_imagestripsDirectory.Images;
            m_dockManager.ImageList = this.m_imagestripsDirectory.Images;

            m_toolWindowsByMode = new CyDictionary<string, List<CyToolWindow>>();
            m_menubars = new CyDictionary<string, List<CyMenuBar>>();
            // The master factory must exist before the document manager, which is built on top of
            // it.
            m_masterFactory = new CyEditorFactoryMaster(this);

            // Created before CreateCommandRelatedComponents, which asks it for the Find/Replace
            // and Find Results menu links. Its toolbar is created only after the framework
            // commands exist.
            m_findReplaceMgr = new CyFindReplaceMgr(this);

            ImageStrips.Add(m_fileImageID, Resource1.bar2);

            m_documentManager = new CyDocumentManager(this, this.m_masterFactory);
            m_docLocMgr = new CyDocLocMgr(this);

            // Levels 1 to 3, each with a description and a title from resources, exposed through
            // DataCollectionInfo.
            m_collectionInfo = new CyShared.CyRegistration.LevelInfo();
            m_collectionInfo.AddLevel(1, Resource1.DataCollectionLvl1, Resource1.DataCollectionLvl1Title);
            m_collectionInfo.AddLevel(2, Resource1.DataCollectionLvl2, Resource1.DataCollectionLvl2Title);
            m_collectionInfo.AddLevel(3, Resource1.DataCollectionLvl3, Resource1.DataCollectionLvl3Title);

            // OnSelectedDocumentChanged sends its work through this manager, so it runs now or is
            // deferred while a SuspendSelectedDocumentChanged handle is open.
            m_suspendMgr = new NorleNo.Common.Base.CySuspendResumeMethod();

            // set initial flag values
            this.m_updateCommands = true;
            // With updates pending and no idle pass to skip, the first idle pass refreshes every
            // command's enabled state.
            this.m_ignoreNextIdle = false;

            m_perspectiveStack = new Stack<string>();

            m_inMemoryToolWindowLayout = new CyDictionary<string, XmlDocument>();
            m_inMemoryToolBarLayout = new CyDictionary<string, XmlDocument>();

            // Decides whether RequestVisible and RequestModalMenuMerge keep anything, and is not
            // read again later.
            m_isGraphical = CyApp.GetCurrentApp().IsGraphical;

            m_fmkClosed = false;
            // Stays false until FormClosing, and goes back to false if the close is cancelled.
            this.IsClosing = false;

            // The status bar must be on the form before the commands are built, and both before
            // the handlers below refer to them.
            CreateStatusBar();
            CreateCommandRelatedComponents();

            m_findReplaceMgr.CreateToolbar();

            // The framework registers itself as the target, so its own IsValid decides whether
            // these commands are enabled.
            RegisterCommandHandler(CyCommandIDs.FileNew, this, NewFileClicked);

            RegisterCommandHandler(CyCommandIDs.FileExit, this, FileExitClicked);
            RegisterCommandHandler(CyCommandIDs.WindowNewHorizontalTabGroup, this, HorizontalTabClicked);
            RegisterCommandHandler(CyCommandIDs.WindowNewVerticalTabGroup, this, VerticalTabClicked);
            RegisterCommandHandler(CyCommandIDs.WindowAutoHideAll, this, AutoHideAllClicked);
            RegisterCommandHandler(CyCommandIDs.WindowMoveToNextTabGroup, this, MoveToNextClicked);
            RegisterCommandHandler(CyCommandIDs.WindowMoveToPreviousTabGroup, this, MoveToPreviousClicked);
            RegisterCommandHandler(CyCommandIDs.FileClose, this, FileCloseClicked);
            RegisterCommandHandler(CyCommandIDs.WindowCloseAllButThis, this, FileCloseAllButThisClicked);
            RegisterCommandHandler(CyCommandIDs.ToolsOptions, this, OptionsClicked);
            RegisterCommandHandler(ResetLayoutId, this, this.ResetLayoutClicked);

            // register generic handlers for menu that are handled internally
            RegisterCommandHandler(MenuEditId, this, null);
            // A null handler still counts as an interested handler, so these menu headings stay
            // enabled because IsValid returns true for them. CommandClicked skips null handlers,
            // so clicking a heading runs nothing.
            RegisterCommandHandler(MenuFileId, this, null);
            RegisterCommandHandler(MenuNewId, this, null);
            RegisterCommandHandler(MenuOpenId, this, null);
            RegisterCommandHandler(MenuOtherWindowsId, this, null);
            RegisterCommandHandler(MenuToolsId, this, null);
            RegisterCommandHandler(MenuViewId, this, null);
            RegisterCommandHandler(MenuWindowId, this, null);
            RegisterCommandHandler(HelpId, this, null);
            RegisterCommandHandler(DocumentationsId, this, null);
            RegisterCommandHandler(RegisterId, this, null);
            RegisterCommandHandler(SupportId, this, null);

            // The Application-wide handlers hooked here are unhooked in ApplicationExited and
            // again in Dispose. The bar and dock manager handlers are removed in PreFormDispose.
            m_barManager.CommandClick += new BarCommandLinkEventHandler(CommandClicked);
            m_barManager.CommandPopup += new ActiproSoftware.UIStudio.Bar.BarCommandLinkEventHandler(m_barManager_CommandPopup);
            Application.Idle += new EventHandler(ApplicationIdled);
            Application.ApplicationExit += new EventHandler(ApplicationExited);
            m_form.FormClosing += new FormClosingEventHandler(FormClosing);
            m_form.FormClosed += new FormClosedEventHandler(FormClosed);
            m_form.Resize += new System.EventHandler(m_form_Resize);
            m_dockManager.WindowContextMenu += new TabbedMdiWindowContextMenuEventHandler(DockManager_WindowContextMenu);
            m_dockManager.SelectedDocumentChanged += new TabbedMdiWindowEventHandler(DockManager_SelectedDocumentChanged);
            m_form.Activated += new System.EventHandler(FormActivated);
            m_form.Deactivate += new System.EventHandler(FormDeactivate);
            m_dockManager.WindowFocused += new TabbedMdiWindowEventHandler(m_dockManager_WindowFocused);

            // Drops are accepted, but the drag handlers offer Copy only when file-drop data is
            // present.
            m_form.AllowDrop = true;
            m_form.DragDrop += new DragEventHandler(m_form_DragDrop);
            m_form.DragEnter += new DragEventHandler(m_form_DragEnter);
            m_form.DragOver += new DragEventHandler(m_form_DragOver);

            // The handler picks up later changes to RightClickSelectPage. The current value is
            // applied immediately.
            NorleNo.Framework.Properties.CyDocumentManagerSettings s = CyApp.AquireSettings<NorleNo.Framework.Properties.CyDocumentManagerSettings>();
            s.PropertyChanged += documentSettings_PropertyChanged;
            m_dockManager.TabbedMdiRightClickSelectsTab = s.RightClickSelectPage;

            // Shows the application text in the title bar before any document or title text is
            // registered.
            UpdateTitlebar();

            // Create and initialize the host.
            m_autoHost = new CyAutoHost(this);
            m_stsBarHelper = new CyAutoStsBarHelper();
        }
        #endregion

        /// <summary>
        /// Reacts only to RightClickSelectPage and reads the value from freshly acquired settings
        /// rather than from the sender.
        /// </summary>
        private void documentSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "RightClickSelectPage")
            {
                m_dockManager.TabbedMdiRightClickSelectsTab = CyApp.AquireSettings<NorleNo.Framework.Properties.CyDocumentManagerSettings>().RightClickSelectPage;
            }
        }

        /// <summary>
        /// Toolbar customization switches to the customize help page, and leaving it returns to the
        /// welcome page. Other customize modes leave the topic unchanged.
        /// </summary>
        void m_barManager_CustomizeModeChanged(object sender, EventArgs e)
        {
            switch (m_barManager.CustomizeMode)
            {
                case BarCustomizeMode.Toolbar:
                    m_form.HelpProvider.ChangeHelpTopic("understanding_norleno/framework/Customize.htm");
                    break;
                case BarCustomizeMode.Off:
                    m_form.HelpProvider.ChangeHelpTopic("Welcome.htm");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Reloads the top perspective without saving it first, so restored settings take effect.
        /// Does nothing when the stack is empty.
        /// </summary>
        private void Default_SettingsReset(object sender, EventArgs e)
        {
            ReloadCurrentPerspective();
        }

        /// <summary>
        /// Refreshes the enabled state of the entire main menu tree, not only the popup being
        /// opened, and then lets CommandPoppedUp listeners add links.
        /// </summary>
        void m_barManager_CommandPopup(object sender, BarCommandLinkEventArgs e)
        {
            CyCommandID id = CyCommandID.ObtainID(e.Command.Category, e.Command.Name);
            UpdateCommandLinks(m_barManager.MenuBar.CommandLinks);
            OnCommandPoppedUp(new CyCommandPoppedUpEventArgs(e.Command, id));
        }

        /// <summary>
        /// The size grip is hidden only while the window is maximized.
        /// </summary>
        void m_form_Resize(object sender, System.EventArgs e)
        {
            m_statusBar.GripperVisible = (m_form.WindowState != FormWindowState.Maximized);
        }

        ///<summary>
        ///Returns the layout information for newly created documents.
        ///</summary>
        public XmlDocument DefaultDocumentLayoutData
        {
            get { return m_defaultDocumentLayoutData; }
        }


        /// <summary>
        /// If the data tool queue monitoring is running this object represents the data that the queue monitor
        /// is operating on. If queue monitoring is not running the value will be null.
        /// </summary>
        public CyShared.CyDataTool.MonitorHandle DataToolQueueMonitor
        {
            get
            {
                return m_queueMonitor;
            }
        }

        /// <summary>
        /// Returns the Framework's auto status bar helper.
        /// </summary>
        internal CyAutoStsBarHelper AutoStsBarHelper
        {
            get
            {
                return m_stsBarHelper;
            }
        }
        /// <summary>
        /// Returns the framework's automation host.
        /// </summary>
        public CyAutoHost AutomationHost
        {
            get
            {
                return this.m_autoHost;
            }
        }

        /// <summary>
        /// Returns the framework's automation application.
        /// </summary>
        public CyAutoApp AutomationApp
        {
            get
            {
                return AutomationHost.AutomationApp;
            }
        }
        /// <summary>
        /// Returns the Actipro DockManager used by the framwork.
        /// </summary>
        public IDockObject DockManager
        {
            get
            {
                return this.m_dockManager;
            }
        }

        /// <summary>
        /// Gets the document manager used by the framework.
        /// </summary>
        public CyDocumentManager DocumentManager
        {
            get
            {
                return this.m_documentManager;
            }
        }

        /// <summary>
        /// Gets the Find Replace Manager.
        /// </summary>
        public CyFindReplaceMgr FindReplaceManager
        {
            get
            {
                return m_findReplaceMgr;
            }
        }

        ///<summary>
        /// A convenient manager which links documents to projects, projects to documents 
        /// and provides other such services.
        ///</summary>
        public CyDocLocMgr DocLocMgr
        {
            get
            {
                return m_docLocMgr;
            }
        }

        /// <summary>
        /// Gets or sets the default editor of the framework. The default editor gets called to open
        /// a file with it's filters internal behavior is not used.
        /// </summary>
        /// <remarks>
        /// Even if a default editor is set by the framework the editor overrides will not be called
        /// to perform an open file action.
        /// </remarks>
        public ICyEditorFactory DefaultEditor
        {
            get { return this.m_masterFactory.DefaultEditor; }
            set { this.m_masterFactory.DefaultEditor = value; }
        }

        ///<summary>
        ///Returns the form that the NorleNoFramework is running on.
        ///</summary>
        public System.Windows.Forms.Form Form
        {
            get
            {
                return this.m_form;
            }
        }

        /// <summary>
        /// Gets or sets the instance of NorleNoFramework to be shared by all instances
        /// of plugins while the environment is running.
        /// </summary>
        public static NorleNoFramework MainFramework
        {
            get { return m_mainFramework; }
            set { m_mainFramework = value; }
        }

        /// <summary>
        /// Looks up the toolbar by its ID in the bar manager. Returns null if the toolbar has been
        /// removed or is not a CyDockableToolBar.
        /// </summary>
        public CyDockableToolBar StandardToolbar
        {
            get
            {
                if (m_barManager.DockableToolBars.Contains(m_standardToolbarID.Id))
                {
                    return m_barManager.DockableToolBars[m_standardToolbarID.Id] as CyDockableToolBar;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Same lookup as StandardToolbar, for the View toolbar with the zoom combo box.
        /// </summary>
        public CyDockableToolBar ViewToolbar
        {
            get
            {
                if (m_barManager.DockableToolBars.Contains(m_viewToolbarID.Id))
                {
                    return m_barManager.DockableToolBars[m_viewToolbarID.Id] as CyDockableToolBar;
                }
                else
                {
                    return null;
                }
            }
        }

        ///<summary>
        ///Returns the BarCommandCollection for the NorleNoFramework.
        ///</summary>
        public BarCommandCollection Commands
        {
            get
            {
                return this.m_barManager.Commands;
            }
        }

        ///<summary>
        ///Returns the ToolWindowCollection for the NorleNoFramework.
        ///</summary>
        public ToolWindowCollection ToolWindows
        {
            get
            {
                return this.m_dockManager.ToolWindows;
            }
        }

        /// <summary>
        /// Returns the BarManagerDockableToolBarCollection for the NorleNoFramework.
        /// </summary>
        public BarManagerDockableToolBarCollection ToolBars
        {
            get
            {
                return this.m_barManager.DockableToolBars;
            }
        }

        ///<summary>
        ///Returns the CyImageStripDirectory for the NorleNoFramework.
        ///</summary>
        public CyImageStripDirectory ImageStrips
        {
            get
            {
                return this.m_imagestripsDirectory;
            }
        }

        ///<summary>
        ///Returns the CyPluginDirectory for the NorleNoFramework.
        ///</summary>
        public CyPluginDirectory Plugins
        {
            get
            {
                return this.m_pluginsDirectory;
            }
        }

        public PopupMenuCollection PopupMenus
        {
            get
            {
                return this.m_barManager.PopupMenus;
            }
        }

        /// <summary>
        /// Every assignment, including setting it back to false, triggers a full
        /// UpdateCommandValidity pass.
        /// </summary>
        internal bool GuiProcessing
        {
            get { return m_guiProcessing; }
            set
            {
                m_guiProcessing = value;
                UpdateCommandValidity();
            }
        }

        /// <summary>
        /// Acquired anew on each access, so changes to the shared settings object are always seen.
        /// </summary>
        private NorleNo.Framework.Properties.BrisaTorSettings FrameworkSettings
        {
            get
            {
                return CyApp.AquireSettings<NorleNo.Framework.Properties.BrisaTorSettings>();
            }
        }

        /// <summary>
        /// A struct of info about the collection levels.
        /// </summary>
        public CyShared.CyRegistration.LevelInfo DataCollectionInfo
        {
            get
            {
                return m_collectionInfo;
            }
        }

        /// <summary>
        /// Class instance used to report metrics
        /// </summary>
        public CyLaunchDataReporter DataReporter
        {
            get { return m_launchDataReporter; }
        }

        /// <summary>
        /// If this property is true the status bar section will not try to get hardware derived resources.
        /// </summary>
        public bool IgnoreResources { get; set; }

        /// <summary>
        /// Gets the registry path the installer used for components and registry for Creator.
        /// </summary>
        public static string CreatorRegPath
        {
            get
            {
                // Chooses by the bitness of the running process, not of the operating system.
                return Environment.Is64BitProcess ? CREATOR_REGPATH64 : CREATOR_REGPATH;
            }
        }

        /// <summary>
        /// Returns a bool that will be true if the environment is in the process of closing.
        /// </summary>
        public bool IsClosing
        {
            get;
            private set;
        }

        /// <summary>
        /// Counts every document window the dock manager holds, not only those that are
        /// ICyDocument.
        /// </summary>
        public int TabbedDocumentCount
        {
            get
            {
                return m_dockManager.DocumentWindows.Count;
            }
        }

        /// <summary>
        /// Lets StartNewPerspective marshal itself onto the UI thread and return its result from
        /// there.
        /// </summary>
        private delegate CyPerspectiveStartedData PerspectiveMethodInvoker(string text);

        /// <summary>
        /// Reports the tool window keys that the loaded layout names but no registered tool window
        /// has. The set is empty when the perspective was loaded from defaults.
        /// </summary>
        public class CyPerspectiveStartedData
        {
            private ICyEnumerable<string> m_missingToolWindowKeys;

            public ICyEnumerable<string> MissingToolWindowKeys { get { return m_missingToolWindowKeys; } }

            public CyPerspectiveStartedData(ICyEnumerable<string> missingToolWindowKeys)
            {
                m_missingToolWindowKeys = missingToolWindowKeys;
            }
        }

        /// <summary>
        /// Marshals to the UI thread first. Example: with stack [A], StartNewPerspective("B") saves
        /// A's layout, loads B, then pushes, giving [A, B]. The push comes after Load, so during
        /// the load the stack top is still A.
        /// </summary>
        public CyPerspectiveStartedData StartNewPerspective(string perspectiveName)
        {
            if (CyApp.GetCurrentApp().InvokeRequired)
            {
                return (CyPerspectiveStartedData)(CyApp.GetCurrentApp().Invoke(new PerspectiveMethodInvoker(StartNewPerspective), new object[] { perspectiveName }));
            }

            // Layout is suspended so that the many toolbar and tool window changes lay out once at
            // ResumeLayout.
            m_form.SuspendLayout();

            if (m_perspectiveStack.Count > 0)
            {
                Save(m_perspectiveStack.Peek());
            }

            ICyEnumerable<string> missingToolWindowKeys;

            Load(perspectiveName, out missingToolWindowKeys);

            m_perspectiveStack.Push(perspectiveName);

            m_form.ResumeLayout();

            return new CyPerspectiveStartedData(missingToolWindowKeys);
        }

        /// <summary>
        /// Example: with stack [A, B], B's layout is saved, B is popped, and A is loaded, giving
        /// [A]. With one entry it is saved and popped, and nothing is loaded. With an empty stack
        /// only the layout suspend and resume happen.
        /// </summary>
        public void EndCurrentPerspective()
        {
            if (CyApp.GetCurrentApp().InvokeRequired)
            {
                CyApp.GetCurrentApp().Invoke(new MethodInvoker(EndCurrentPerspective), new object[0]);
                return;
            }

            m_form.SuspendLayout();

            if (m_perspectiveStack.Count > 0)
            {
                Save(m_perspectiveStack.Peek());
            }

            if (m_perspectiveStack.Count > 0)
            {
                m_perspectiveStack.Pop();
            }

            if (m_perspectiveStack.Count > 0)
            {
                ICyEnumerable<string> missingWindowKeys;
                Load(m_perspectiveStack.Peek(), out missingWindowKeys);
            }

            m_form.ResumeLayout();
        }

        /// <summary>
        /// First closes the current mode's tool windows, except those the user opened, so the saved
        /// dock layout holds only what belongs to the perspective. It then captures the layout and
        /// reopens the mode's windows. Finally it captures the toolbar layout.
        /// </summary>
        private void Save(string perspectiveName)
        {
            UpdateToolWindows(this.m_barManager.SelectedMode, null);
            XmlDocument windowLayoutData = this.m_dockManager.GetToolWindowLayoutData(false);

            // A second save of the same perspective replaces the first.
            if (!m_inMemoryToolWindowLayout.ContainsKey(perspectiveName))
            {
                m_inMemoryToolWindowLayout.Add(perspectiveName, windowLayoutData);
            }
            else
            {
                m_inMemoryToolWindowLayout[perspectiveName] = windowLayoutData;
            }

            UpdateToolWindows(null, this.m_barManager.SelectedMode);

            // Collected first and removed in a second loop, because the command collection cannot
            // be changed while it is being enumerated.
            List<BarCommand> nonSerializedCommands = new List<BarCommand>();
            foreach (BarCommand command in this.m_barManager.Commands)
            {
                if (command is CyNonSerializedButtonCommand)
                {
                    nonSerializedCommands.Add(command);
                }
            }
            foreach (BarCommand command in nonSerializedCommands)
            {
                this.m_barManager.Commands.Remove(command);
            }
            // Non-serialized commands are out of the collection while the differential layout is
            // taken, so they do not appear in it. They are added back straight after.
            XmlDocument barLayoutData = (XmlDocument)this.m_barManager.DifferentialBarLayoutData;
            m_inMemoryToolBarLayout[perspectiveName] = barLayoutData;
            foreach (BarCommand command in nonSerializedCommands)
            {
                this.m_barManager.Commands.Add(command);
            }
        }

        /// <summary>
        /// When the application is not graphical it loads nothing and reports no missing keys.
        /// Otherwise GuiProcessing is held true across both loads, so clicks are ignored and
        /// commands disabled. Clearing it at the end refreshes every command.
        /// </summary>
        private void Load(string perspectiveName, out ICyEnumerable<string> missingToolWindowKeys)
        {
            CyApp app = CyApp.GetCurrentApp();
            missingToolWindowKeys = new CyVector<string>();
            if (app.IsGraphical)
            {
                GuiProcessing = true;
                LoadMenuAndToolbars(perspectiveName);
                LoadToolWindows(perspectiveName, out missingToolWindowKeys);
                GuiProcessing = false;
            }
        }

        private void SetDocumentMdiStyle(DocumentMdiStyle style)
        {
            // Jira-262: The framework indirectly moves itself as a result of this
            // call, save it's position and restore it afterwards. This is a work
            // around for an Actipro bug.
            Point location = m_form.Location;
            FormWindowState state = m_form.WindowState;

            m_dockManager.DocumentMdiStyle = style;
            m_form.Location = location;
            m_form.WindowState = state;
        }

        /// <summary>
        /// Reloads the current perspective, if one is loaded.
        /// </summary>
        private void ReloadCurrentPerspective()
        {
            if (m_perspectiveStack.Count > 0) // something like SOS with no perspective loaded!
            {
                ICyEnumerable<string> missingWindowKeys;
                Load(m_perspectiveStack.Peek(), out missingWindowKeys);
            }
        }

        /// <summary>
        /// Rebuilds the main menu from scratch, in this order: clones of the framework menu, then
        /// every global menu, then the menus for the given perspective. The default links are then
        /// set to that merged result.
        /// </summary>
        private void ResetMainMenu(string perspective)
        {
            // clear existing menu items
            m_barManager.MenuBar.CommandLinks.Clear();
            // and default ones
            m_barManager.MenuBar.DefaultCommandLinks.Clear();

            // reset to default main menu
            m_barManager.MenuBar.CommandLinks.AddRange(m_fmkMenu.CommandLinks.CloneToArray());

            // then add any merged ones
            foreach (CyMenuBar menu in m_globalMenus)
            {
                BarManager.Merge(menu, m_barManager.MenuBar, false);
            }

            // also do the perspective specific ones
            if (m_perspectiveMenus.ContainsKey(perspective))
            {
                foreach (CyMenuBar menu in m_perspectiveMenus[perspective])
                {
                    BarManager.Merge(menu, m_barManager.MenuBar, false);
                }
            }

            // don't ask me why this has to be done twice but it needs to be or the default main menu 
            // doesn't get back to the state it was before the merges
            m_barManager.MenuBar.DefaultCommandLinks.Clear();
            m_barManager.MenuBar.DefaultCommandLinks.AddRange(m_barManager.MenuBar.CommandLinks.CloneToArray());

            // Resets the menu bar to the default links just assigned, so it matches the merged
            // menu exactly.
            m_barManager.MenuBar.Reset();
        }


        /// <summary>
        /// The main menu is rebuilt and the toolbar baseline set before any stored layout is
        /// applied. A stored layout is looked for first in memory, then in settings. With neither,
        /// only the dynamic toolbars are removed.
        /// </summary>
        private void LoadMenuAndToolbars(string perspectiveName)
        {
            ResetMainMenu(perspectiveName);

            ResetMenuAndToolbarsAndSetBaseLine();

            if (m_inMemoryToolBarLayout.ContainsKey(perspectiveName))
            {
                LoadToolBarLayout(m_inMemoryToolBarLayout[perspectiveName], perspectiveName);
            }
            else
            {
                int index;
                // The settings hold parallel arrays, and a key's index selects its layout.
                // Example: keys ["Main", "Debug"] and perspective "Debug" give index 1, so
                // BarLayoutValues[1] is loaded. Array.IndexOf returns -1 for an absent name, which
                // takes the else branch.
                if (FrameworkSettings.BarLayoutKeys != null && FrameworkSettings.BarLayoutValues != null &&
                    (index = Array.IndexOf(FrameworkSettings.BarLayoutKeys, perspectiveName)) >= 0)
                {
                    LoadToolBarLayout(FrameworkSettings.BarLayoutValues[index], perspectiveName);
                }
                else
                {
                    // remove the dynamic toolbars
                    List<DockableToolBar> remove = new List<DockableToolBar>();
                    // Collected first, then removed in a second loop, because the toolbar
                    // collection cannot be changed while it is enumerated.
                    foreach (DockableToolBar toolBar in this.m_barManager.DockableToolBars)
                    {
                        if (toolBar.CreationStyle == DockableToolBarCreationStyle.Dynamic)
                        {
                            remove.Add(toolBar);
                        }
                    }
                    foreach (DockableToolBar toolBar in remove)
                    {
                        this.m_barManager.DockableToolBars.Remove(toolBar);
                    }
                }
            }

            // Raised whichever source the toolbar layout came from, including none.
            OnMenusAndToolbarsLoaded(EventArgs.Empty);
        }

        /// <summary>
        /// Sorter helper method used to sort the list of CyDockableToolBars when loading prior to setting the base line.
        /// </summary>
        private int DefaultDockedSorter(CyDockableToolBar toolbar1, CyDockableToolBar toolbar2)
        {
            if (toolbar1 == null && toolbar2 == null)
            {
                return 0;
            }

            if (toolbar1 == null)
            {
                return -1;
            }

            if (toolbar2 == null)
            {
                return 1;
            }

            if (toolbar1.DefaultRow < toolbar2.DefaultRow)
            {
                return -1;
            }
            else if (toolbar1.DefaultRow == toolbar2.DefaultRow)
            {
                if (toolbar1.DefaultColumn < toolbar2.DefaultColumn)
                {
                    return -1;
                }
                else if (toolbar1.DefaultColumn == toolbar2.DefaultColumn)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            // Reached only when the first toolbar's DefaultRow is greater, so it sorts after the
            // second.
            return 1;
        }

        /// <summary>
        /// Resets every CyDockableToolBar in sorted default order so that rows and columns are
        /// filled in a predictable sequence. Global toolbars are forced to Static so a later
        /// removal of dynamic toolbars skips them. Each toolbar is then activated for the current
        /// mode, and the result is recorded as the bar manager's baseline layout.
        /// </summary>
        private void ResetMenuAndToolbarsAndSetBaseLine()
        {
            List<CyDockableToolBar> toolBars = new List<CyDockableToolBar>();

            foreach (DockableToolBar bar in m_barManager.DockableToolBars)
            {
                if (bar is CyDockableToolBar)
                {
                    toolBars.Add((CyDockableToolBar)bar);
                }
            }

            //Sorting the final set to fix issue JIRA FMK-606 JIRA FMK-893
            toolBars.Sort(DefaultDockedSorter);
            ((CyMenuBar)this.m_barManager.MenuBar).ResetLayout();
            foreach (CyDockableToolBar toolBar in toolBars)
            {
                toolBar.ResetLayout();
                if (m_globalToolbars.Contains(toolBar))
                {
                    toolBar.CreationStyle = DockableToolBarCreationStyle.Static;
                }
            }

            // Runs after the layout reset because resetting a toolbar can change whether it is
            // active.
            UpdateVisibilityBasedOnMode(toolBars);

            foreach (CyDockableToolBar toolBar in toolBars)
            {
                toolBar.AutoShowForMode = true;
            }

            // Records this freshly reset state as the baseline. The differential bar layout saved
            // and loaded per perspective is taken and applied against it.
            m_barManager.SetAsBaselineLayout();

            m_barManager.MenuBar.Reset();
        }

        /// <summary>
        /// With no mode selected, only global toolbars are active. With a mode, a toolbar is active
        /// if its Modes list contains the mode or it is global. Example: a toolbar with Modes
        /// {"Design"} is active in Design and inactive with no mode.
        /// </summary>
        private void UpdateVisibilityBasedOnMode(IEnumerable<CyDockableToolBar> toolbars)
        {
            if (m_barManager.SelectedMode == null)
            {
                foreach (CyDockableToolBar bar in toolbars)
                {
                    bar.Active = m_globalToolbars.Contains(bar);
                }
            }
            else
            {
                foreach (CyDockableToolBar bar in toolbars)
                {
                    bar.Active = bar.Modes.Contains(m_barManager.SelectedMode) || m_globalToolbars.Contains(bar);
                }
            }
        }

        protected virtual void OnMenusAndToolbarsLoaded(EventArgs e)
        {
            CyBasic.RaiseEvent(m_menusAndToolbarsLoaded, this, e);
        }

        /// <summary>
        /// An exception while applying a stored layout is swallowed, leaving the baseline in place.
        /// Toolbars flagged ResetCommandLinksOnLoad then get their default links back whatever the
        /// stored layout held.
        /// </summary>
        private void LoadToolBarLayout(XmlDocument doc, string perspectiveName)
        {
            try
            {
                m_barManager.DifferentialBarLayoutData = doc;
            }
            catch (Exception)
            {
            }
            foreach (DockableToolBar dockToolbar in this.m_barManager.DockableToolBars)
            {
                CyDockableToolBar toolbar = dockToolbar as CyDockableToolBar;
                if (toolbar != null && toolbar.ResetCommandLinksOnLoad)
                {
                    toolbar.Reset();
                }
            }
        }

        /// <summary>
        /// Every tool window in the dock manager is expected to be a CyToolWindow, because the
        /// foreach cast throws InvalidCastException for any other kind.
        /// </summary>
        private IEnumerable<CyToolWindow> AllToolWindows
        {
            get
            {
                foreach (CyToolWindow window in m_dockManager.ToolWindows)
                {
                    yield return window;
                }
            }
        }

        /// <summary>
        /// Looks for a layout in memory, then in settings, and otherwise falls back to defaults. In
        /// every case the current mode's tool windows are shown afterwards.
        /// </summary>
        private void LoadToolWindows(string perspectiveName, out ICyEnumerable<string> missingToolWindowKeys)
        {
            if (m_inMemoryToolWindowLayout.ContainsKey(perspectiveName))
            {
                LoadToolWindowLayout(m_inMemoryToolWindowLayout[perspectiveName], perspectiveName);
                // The missing keys are those the saved layout names that have no registered tool
                // window right now.
                missingToolWindowKeys = pvt_GetMissingToolWindowKeys(m_inMemoryToolWindowLayout[perspectiveName]);
            }
            else
            {
                int index;
                if (FrameworkSettings.DockLayoutKeys != null && FrameworkSettings.DockLayoutValues != null &&
                    (index = Array.IndexOf(FrameworkSettings.DockLayoutKeys, perspectiveName)) >= 0)
                {
                    LoadToolWindowLayout(FrameworkSettings.DockLayoutValues[index], perspectiveName);
                    missingToolWindowKeys = pvt_GetMissingToolWindowKeys(FrameworkSettings.DockLayoutValues[index]);
                }
                else
                {
                    // plugin should otherwise be responsible for making its tool windows visible

                    CyToolWindow.ResetDock(AllToolWindows, perspectiveName);
                    // Every docked window is reset for this perspective and closed before only the
                    // requested ones are reactivated.
                    m_dockManager.CloseAllActiveToolWindows(true);
                    // by default only activate the tools that the plugin has asked to be seen
                    if (m_toolWindowsByPerspective.ContainsKey(perspectiveName))
                    {
                        foreach (CyToolWindow window in m_toolWindowsByPerspective[perspectiveName])
                        {
                            window.Activate(false);
                        }
                    }

                    missingToolWindowKeys = new CyVector<string>();
                }
            }
            // Mode windows are shown on top of whatever layout was loaded, so a mode's windows
            // reappear even if the perspective layout closed them.
            UpdateToolWindows(null, this.m_barManager.SelectedMode);
        }

        /// <summary>
        /// Windows the layout does not mention are gathered before it is applied, and their docking
        /// is reset. After the layout is applied, only those the perspective asked for are
        /// activated again.
        /// </summary>
        private void LoadToolWindowLayout(XmlDocument doc, string perspectiveName)
        {
            // GetUnknownToolWindows is lazy, so it is copied into a vector here to fix the set
            // before the layout changes the windows.
            CyVector<CyToolWindow> windowsBeingPreserved = new CyVector<CyToolWindow>(GetUnknownToolWindows(doc));
            CyToolWindow.ResetDock(windowsBeingPreserved, perspectiveName);
            #region Actipro Bug Workaround: not resetting the docked toolwindows' docking info even when calling Dispose() on the windows.
            try
            {
                // This will fire WindowClosed event for all the active tool windows, but we should not be listening when loading a perspective
                this.m_dockManager.ToolWindowLayoutData = doc;
                // Actipro Bug Workaround: Actipro does not reset the collected layout information between calls to ToolWindowLayoutData
                // when we attempt to load one layout, close all the toolwindows, then load another layout these additional layouts get applied 
                // to the new layout when it is loaded, so we need to make sure that we reset before adding new layouts.
                // SEE: PSA-2551, PSA-2549, PSA-2538, PSA-2537, PSA-2529, PSA-2523
                this.m_dockManager.ToolWindowLayoutData = doc;
            }
            catch (Exception)
            {
                //Silently consumes any exceptions since we don't want a crash to occur during framework load.
            }
            #endregion
            // Windows named in the layout are placed by the layout itself. Only the preserved
            // windows that this perspective requested are activated.
            foreach (CyToolWindow window in windowsBeingPreserved)
            {
                if (m_toolWindowsByPerspective.ContainsKey(perspectiveName))
                {
                    if (m_toolWindowsByPerspective[perspectiveName].Contains(window))
                    {
                        window.Activate(false);
                    }
                }
            }
        }

        /// <summary>
        /// A key counts as known if its text appears anywhere in the layout's XML, since this is a
        /// plain substring test over InnerXml. Results are produced lazily, when enumerated.
        /// </summary>
        private IEnumerable<CyToolWindow> GetUnknownToolWindows(XmlDocument doc)
        {
            string xml = doc.InnerXml;
            foreach (CyToolWindow window in m_dockManager.ToolWindows)
            {
                if (!xml.Contains(window.Key))
                {
                    yield return window;
                }
            }
        }

        /// <summary>
        /// Every ToolWindow element must carry a Key attribute, since a missing one makes
        /// Attributes["Key"] null and the Value read throws. Keys under a Hidden parent, keys of
        /// existing tool windows, and repeats are left out.
        /// </summary>
        public ICyEnumerable<string> pvt_GetMissingToolWindowKeys(XmlDocument doc)
        {
            CyVector<string> result = new CyVector<string>();
            XmlNodeList nodeList = doc.GetElementsByTagName("ToolWindow");
            string key;
            foreach (XmlNode node in nodeList)
            {
                key = node.Attributes["Key"].Value;
                if (node.ParentNode.LocalName != "Hidden" && !this.m_dockManager.ToolWindows.Contains(key) && !result.Contains(key))
                {
                    result.Add(key);
                }
            }
            return result;
        }

        /// <summary>
        /// Passes the key's Id string to the dock manager's record of state kept for tool windows
        /// not yet created.
        /// </summary>
        public bool UnknownToolWindowStatePreservationInfoExistsFor(CyUniqueID key)
        {
            return m_dockManager.UnknownToolWindowStatePreservationInfoExistsFor(key.Id);
        }

        /// <summary>
        /// Handles the event that occurs when the focused document or tool window has changed.
        /// Replaces the contents of the context-sensitive area of the status bar with the 
        /// context-sensitive items from the focused object.
        /// </summary>
        private void m_dockManager_WindowFocused(object sender, TabbedMdiWindowEventArgs e)
        {
            if (e.TabbedMdiWindow is CyToolWindow)
            {
                CyToolWindow window = (CyToolWindow)(e.TabbedMdiWindow);
                m_statusBar.ShowInContextSensitiveArea(window.StatusPanels);
            }

            if (e.TabbedMdiWindow is CyDocumentWindow)
            {
                CyDocumentWindow window = (CyDocumentWindow)(e.TabbedMdiWindow);
                m_statusBar.ShowInContextSensitiveArea(window.StatusPanels);
            }

            OnWindowFocusChange(new CyWindowFocusChangeEventArgs(m_lastFocusedWindow, e.TabbedMdiWindow));
            m_lastFocusedWindow = e.TabbedMdiWindow;
        }

        /// <summary>
        /// Refreshes the context sensitive status panels in case they've been changed without a window
        /// focus change. 
        /// </summary>
        public void RefreshContextSensitiveStatusPanels()
        {
            if (m_lastFocusedWindow != null)
            {
                if (m_lastFocusedWindow is CyToolWindow)
                {
                    CyToolWindow window = (CyToolWindow)(m_lastFocusedWindow);
                    m_statusBar.ShowInContextSensitiveArea(window.StatusPanels);
                }

                if (m_lastFocusedWindow is CyDocumentWindow)
                {
                    CyDocumentWindow window = (CyDocumentWindow)(m_lastFocusedWindow);
                    m_statusBar.ShowInContextSensitiveArea(window.StatusPanels);
                }
            }
        }

        private void FormActivated(object sender, System.EventArgs e)
        {
            // trigger analysis of the project
            CyRfrMgr rfrMgr = CyApp.GetCurrentApp().RfrMgr;
            // The event carries no data.
            rfrMgr.RaiseEvent(CyRfrMgrAction.new_flag, null);
        }

        private void FormDeactivate(object sender, System.EventArgs e)
        {
            OnDeactivate(e);
        }

        /// <summary>
        /// Trace.Assert reports a key that is already registered. The dock manager is returned
        /// whether or not the assertion holds.
        /// </summary>
        internal DockManager pvt_CanCreateToolWindow(CyUniqueID key)
        {
            Trace.Assert(!m_dockManager.ToolWindows.Contains(key.Id), "Cannot create CyToolWindow. A CyToolWindow with the key " + key.ToString() + " has already been registered with the framework.");
            return m_dockManager;
        }

        internal BarManager pvt_GetBarManager()
        {
            return m_barManager;
        }

        internal DockManager pvt_GetDockManager()
        {
            return m_dockManager;
        }

        /// <summary>
        /// True when an image strip with this ID has been added to the directory, which
        /// pvt_GetOffset looks up.
        /// </summary>
        public bool pvt_ContainsImageKey(CyUniqueID imageID)
        {
            return this.m_imagestripsDirectory.Offset.ContainsKey(imageID);
        }

        public void pvt_Close()
        {
            // Runs the same shutdown as a form close, reporting the close reason as
            // ApplicationExitCall.
            pvt_Close(new System.Windows.Forms.FormClosedEventArgs(CloseReason.ApplicationExitCall));
        }

        /// <summary>
        /// Returns the position recorded for the strip in the shared image list.
        /// pvt_ContainsImageKey tells whether one is recorded.
        /// </summary>
        public int pvt_GetOffset(CyUniqueID imageID)
        {
            return this.m_imagestripsDirectory.Offset[imageID];
        }

        /// <summary>
        /// Virtual and called from the base constructor, so an override runs before the derived
        /// class's constructor body and cannot rely on its fields.
        /// </summary>
        protected virtual void CreateStatusBar()
        {
            m_statusBar = new CyStatusBar();
            m_form.Controls.Add(m_statusBar);
        }

        /// <summary>
        /// Provides a method to create commands. The image strips used by the framework's commands are
        /// added here so the images can be shown on the commands after this method processes.
        /// </summary>
        protected virtual void CreateCommandRelatedComponents()
        {
            CyUniqueID m_editUniqueID = new CyUniqueID(m_name, m_guid, "Edit Commands");
            CyUniqueID m_viewUniqueID = new CyUniqueID(m_name, m_guid, "View Commands");
            CyUniqueID m_documentUniqueID = new CyUniqueID(m_name, m_guid, "Document Commands");
            ImageStrips.Add(m_editUniqueID, Resource1.bar1);
            ImageStrips.Add(m_viewUniqueID, Resource1.ViewImages);
            ImageStrips.Add(m_documentUniqueID, Resource1.DocumentImages);

            #region file commands
            // The number is the image's index within the strip named last. For example, New File
            // uses image 1 of the file command strip.
            CyButtonCommand b_fileNewFile = CyButtonCommand.Obtain(this, CyCommandIDs.FileNew, "&New File", 1, m_fileImageID);
            CyButtonCommand b_fileOpen = CyButtonCommand.Obtain(this, CyCommandIDs.FileOpen, "&Open File", 0, m_fileImageID);
            CyButtonCommand b_fileExit = CyButtonCommand.Obtain(this, CyCommandIDs.FileExit, "E&xit");
            // Save and Save As are looked up in the bar manager rather than created here, so they
            // must already exist when this runs. A null result would make the later shortcut setup
            // on b_fileSave throw.
            CySaveButtonCmd b_fileSave = (CySaveButtonCmd)GetCommand(CyCommandIDs.FileSave);
            CySaveButtonCmd b_fileSaveAs = (CySaveButtonCmd)GetCommand(CyCommandIDs.FileSaveAs);
            CyButtonCommand b_fileSaveAll = CyButtonCommand.Obtain(this, CyCommandIDs.FileSaveAll, "Save A&ll", 5, m_fileImageID);
            CyButtonCommand b_filePrint = CyButtonCommand.Obtain(this, CyCommandIDs.FilePrint, "&Print", 3, m_fileImageID);
            CyButtonCommand b_filePrintPreview = CyButtonCommand.Obtain(this, CyCommandIDs.FilePrintPreview, "Print Pre&view", 7, m_fileImageID);
            CyButtonCommand b_pageSetup = CyButtonCommand.Obtain(this, CyCommandIDs.PrintPageSetup, "Pa&ge Setup...");
            CyButtonCommand b_fileClose = CyButtonCommand.Obtain(this, CyCommandIDs.FileClose, "&Close");
            // Close has two shortcuts, Ctrl+F4 and Ctrl+W.
            b_fileClose.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, Keys.None, Keys.F4 | Keys.Control));
            b_fileClose.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, Keys.None, Keys.W | Keys.Control));

            // Like the other commands marked this way, Save As cannot be created anew while the
            // user customizes toolbars.
            b_fileSaveAs.CanCustomizeCreate = false;
            #endregion

            #region edit commands
            CyButtonCommand b_editUndo = CyButtonCommand.Obtain(this, CyCommandIDs.EditUndo, "&Undo", 4, m_editUniqueID);
            CyButtonCommand b_editRedo = CyButtonCommand.Obtain(this, CyCommandIDs.EditRedo, "&Redo", 5, m_editUniqueID);
            CyButtonCommand b_editCut = CyButtonCommand.Obtain(this, CyCommandIDs.EditCut, "Cu&t", 0, m_editUniqueID);
            CyButtonCommand b_editCopy = CyButtonCommand.Obtain(this, CyCommandIDs.EditCopy, "&Copy", 1, m_editUniqueID);
            CyButtonCommand b_editPaste = CyButtonCommand.Obtain(this, CyCommandIDs.EditPaste, "&Paste", 2, m_editUniqueID);
            CyButtonCommand b_editDelete = CyButtonCommand.Obtain(this, CyCommandIDs.EditDelete, "&Delete", 3, m_editUniqueID);
            CyButtonCommand b_editSelectAll = CyButtonCommand.Obtain(this, CyCommandIDs.EditSelectAll, "Select &All");
            CyButtonCommand b_gotoLine = CyButtonCommand.Obtain(this, CyCommandIDs.EditGoTo, "&Go To");
            CyButtonCommand b_unTabify = CyButtonCommand.Obtain(this, CyCommandIDs.EditAdvUnTabifySelection, "U&nTabify Selected Text");
            CyButtonCommand b_tabify = CyButtonCommand.Obtain(this, CyCommandIDs.EditAdvTabifySelection, "&Tabify Selected Text");
            CyButtonCommand b_increaseLine = CyButtonCommand.Obtain(this, CyCommandIDs.EditAdvIncreaseLineIndent, "Inc&rease Line Indent");
            CyButtonCommand b_decreaseLine = CyButtonCommand.Obtain(this, CyCommandIDs.EditAdvDecreaseLineIndent, "D&ecrease Line Indent");
            CyButtonCommand b_makeUpper = CyButtonCommand.Obtain(this, CyCommandIDs.EditAdvMakeUpperCase, "Make &Uppercase");
            CyButtonCommand b_makeLower = CyButtonCommand.Obtain(this, CyCommandIDs.EditAdvMakeLowerCase, "Make &Lowercase");
            CyButtonCommand b_viewWhiteSpace = CyButtonCommand.Obtain(this, CyCommandIDs.EditAdvViewWhiteSpace, "View &White Space");
            CyButtonCommand b_incrementalSearch = CyButtonCommand.Obtain(this, CyCommandIDs.EditAdvIncrementalSearch, "&Incremental Search");
            CyButtonCommand b_commentSelected = CyButtonCommand.Obtain(this, CyCommandIDs.EditAdvCommentSelection, "&Comment Selection");
            CyButtonCommand b_unCommentSelected = CyButtonCommand.Obtain(this, CyCommandIDs.EditAdvUncommentSelection, "Unc&omment Selection");
            CyButtonCommand b_insertSnippet = CyButtonCommand.Obtain(this, CyCommandIDs.EditAdvInsertSnippetID, "&Insert Snippet...");
            CyButtonCommand b_surroundWith = CyButtonCommand.Obtain(this, CyCommandIDs.EditAdvSurroundSnippetID, "&Surround With...");
            CyButtonCommand b_outlineToggle = CyButtonCommand.Obtain(this, CyCommandIDs.EditOutToggleOutlining, "T&oggle Outlining Expansion");
            CyButtonCommand b_outlineToggleAll = CyButtonCommand.Obtain(this, CyCommandIDs.EditOutToggleAllOutlining, "Toggle &All Outlining");
            CyButtonCommand b_outlineStop = CyButtonCommand.Obtain(this, CyCommandIDs.EditOutStopOutling, "&Stop Automatic Outlining");
            CyButtonCommand b_outlineStart = CyButtonCommand.Obtain(this, CyCommandIDs.EditOutStartOutlining, "S&tart Automatic Outlining");
            CyButtonCommand b_toggleBookmark = CyButtonCommand.Obtain(this, CyCommandIDs.EditToggleBookmarkId, "To&ggle Bookmark");

            #endregion

            #region view commands
            CyUniqueID m_zoomUniqueID = new CyUniqueID(m_name, m_guid, "Zoom Images");
            // Zoom In and Zoom Out take images 0 and 1 of this strip.
            ImageStrips.Add(m_zoomUniqueID, Resource1.ZoomImages);

            CyButtonCommand b_viewZoomIn = CyButtonCommand.Obtain(this, CyCommandIDs.ViewZoomIn, Resource1.ZoomInCmdText, 0, m_zoomUniqueID);
            CyButtonCommand b_viewZoomOut = CyButtonCommand.Obtain(this, CyCommandIDs.ViewZoomOut, Resource1.ZoomOutCmdText, 1, m_zoomUniqueID);
            #endregion

            #region window commands
            CyButtonCommand b_winNewHorizontalTabGroup = CyButtonCommand.Obtain(this, CyCommandIDs.WindowNewHorizontalTabGroup, "New Hori&zontal Tab Group", 4, m_viewUniqueID);
            CyButtonCommand b_winNewVerticalTabGroup = CyButtonCommand.Obtain(this, CyCommandIDs.WindowNewVerticalTabGroup, "New &Vertical Tab Group", 5, m_viewUniqueID);
            CyButtonCommand b_winMoveToNextTabGroup = CyButtonCommand.Obtain(this, CyCommandIDs.WindowMoveToNextTabGroup, "Move to Ne&xt Tab Group");
            CyButtonCommand b_winMoveToPreviousTabGroup = CyButtonCommand.Obtain(this, CyCommandIDs.WindowMoveToPreviousTabGroup, "Move to &Previous Tab Group");
            CyButtonCommand b_winAutoHideAll = CyButtonCommand.Obtain(this, CyCommandIDs.WindowAutoHideAll, "A&uto Hide All");

            CyButtonCommand b_winCloseAllDocuments = CyButtonCommand.Obtain(this, CyCommandIDs.WindowCloseAllDocuments, "&Close All Documents", 0, m_documentUniqueID);
            CyButtonCommand b_resetDockedLayout = CyButtonCommand.Obtain(this, ResetLayoutId, "&Reset Layout");
            #endregion

            #region tools commands
            CyButtonCommand b_toolsOptions = CyButtonCommand.Obtain(this, CyCommandIDs.ToolsOptions, "&Options...");
            b_toolsOptions.CanCustomizeCreate = false;
            #endregion

            #region Keyboard shortcuts
            b_viewZoomIn.KeyboardShortcuts.Add(new CyBarKeyBoardShortcut(null, Keys.None, Keys.Oemplus | Keys.Control));
            b_viewZoomOut.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, Keys.None, Keys.OemMinus | Keys.Control));
            b_fileOpen.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, Keys.None, Keys.O | Keys.Control));
            b_fileSave.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, Keys.None, Keys.S | Keys.Control));
            b_fileSaveAll.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, Keys.None, Keys.S | Keys.Shift | Keys.Control));
            b_filePrint.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, Keys.None, Keys.P | Keys.Control));
            b_editUndo.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, Keys.None, Keys.Z | Keys.Control));
            b_editRedo.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, Keys.None, Keys.Y | Keys.Control));
            b_editCut.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, Keys.None, Keys.X | Keys.Control));
            b_editCopy.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, Keys.None, Keys.C | Keys.Control));
            b_editPaste.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, Keys.None, Keys.V | Keys.Control));
            b_editDelete.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, Keys.None, Keys.Delete));
            b_editSelectAll.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, Keys.None, Keys.A | Keys.Control));
            b_gotoLine.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, Keys.None, Keys.G | Keys.Control));
            b_makeUpper.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, Keys.None, Keys.U | Keys.Shift | Keys.Control));
            b_makeLower.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, Keys.None, Keys.U | Keys.Control));
            // A shortcut whose first key argument is not None is a two-step chord. For example,
            // Ctrl+E followed by S toggles the white space view.
            b_viewWhiteSpace.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, Keys.E | Keys.Control, Keys.S));
            b_incrementalSearch.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, Keys.None, Keys.I | Keys.Control));
            b_commentSelected.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, Keys.E | Keys.Control, Keys.C));
            b_unCommentSelected.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, Keys.E | Keys.Control, Keys.U));
            b_insertSnippet.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, Keys.K | Keys.Control, Keys.X));
            b_surroundWith.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, Keys.K | Keys.Control, Keys.S));
            b_outlineToggle.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, Keys.M | Keys.Control, Keys.M));
            b_outlineToggleAll.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, Keys.M | Keys.Control, Keys.L));
            b_outlineStop.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, Keys.M | Keys.Control, Keys.P));
            b_outlineStart.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, Keys.M | Keys.Control, Keys.O));

            #endregion

            #region Construct Main Menu

            // top level menu main menus
            CyMenuBar mainMenuBar = new CyMenuBar(Resource1.MainMenuText);
            // The main menu is added as a dockable toolbar. ResetMainMenu later casts
            // m_barManager.MenuBar to CyMenuBar, which only works if the bar manager's menu bar is
            // this object.
            m_barManager.DockableToolBars.Add(mainMenuBar);
            m_barManager.MenuBar.Active = true;
            // This bar is never added to the bar manager. It only holds the framework's menu tree
            // that ResetMainMenu copies.
            m_fmkMenu = new CyMenuBar("Framework Menu");

            // menu links (main menu items)
            #region File Menu
            CyPopupButtonCommand p_fileNew = CyPopupButtonCommand.Obtain(this, NorleNoFramework.MenuNewId, "&New");
            p_fileNew.CanCustomizeCreate = false;
            BarPopupButtonLink l_fileNew = new BarPopupButtonLink(p_fileNew);
            l_fileNew.CommandLinks.Add(b_fileNewFile.CreateCommandLink("&File..."));
            // Setting the default links to clones of the links just added lets Reset rebuild this
            // popup later.
            p_fileNew.DefaultCommandLinks.AddRange(l_fileNew.CommandLinks.CloneToArray());

            CyPopupButtonCommand p_fileOpen = CyPopupButtonCommand.Obtain(this, NorleNoFramework.MenuOpenId, "&Open");
            p_fileOpen.CanCustomizeCreate = false;
            BarPopupButtonLink l_fileOpen = new BarPopupButtonLink(p_fileOpen);
            l_fileOpen.CommandLinks.Add(b_fileOpen.CreateCommandLink("&File..."));
            p_fileOpen.DefaultCommandLinks.AddRange(l_fileOpen.CommandLinks.CloneToArray());

            CyPopupButtonCommand p_file = CyPopupButtonCommand.Obtain(this, NorleNoFramework.MenuFileId, "&File");
            p_file.CanCustomizeCreate = false;
            BarPopupButtonLink l_file = new BarPopupButtonLink(p_file);
            // The File menu lists the New and Open submenus, then Close, the save commands, page
            // setup and printing, and Exit.
            l_file.CommandLinks.AddRange(new BarCommandLink[] { 
			l_fileNew, 
			l_fileOpen,
			b_fileClose.CreateCommandLink(true), 
			b_fileSave.CreateCommandLink(true),
			b_fileSaveAs.CreateCommandLink(), 
			b_fileSaveAll.CreateCommandLink(), 
			b_pageSetup.CreateCommandLink(true),
			b_filePrint.CreateCommandLink(false),
			b_filePrintPreview.CreateCommandLink(false),
			b_fileExit.CreateCommandLink(true)});
            p_file.DefaultCommandLinks.AddRange(l_file.CommandLinks.CloneToArray());

            m_fmkMenu.CommandLinks.Add(l_file);
            #endregion

            #region Edit Menu
            CyPopupButtonCommand p_edit = CyPopupButtonCommand.Obtain(this, NorleNoFramework.MenuEditId, "&Edit");
            p_edit.CanCustomizeCreate = false;
            BarPopupButtonLink l_edit = new BarPopupButtonLink(p_edit);

            // advanced menu items
            CyPopupButtonCommand p_editAdvanced = CyPopupButtonCommand.Obtain(this, NorleNoFramework.EditAdvancedId, "Ad&vanced");
            p_editAdvanced.CanCustomizeCreate = false;
            BarPopupButtonLink l_editAdvanced = new BarPopupButtonLink(p_editAdvanced);
            // Starts a new group before the Advanced submenu in the Edit menu.
            l_editAdvanced.BeginAGroup = true;

            CyPopupButtonCommand p_editOutlining = CyPopupButtonCommand.Obtain(this, NorleNoFramework.EditOutliningId, "&Outlining");
            p_editOutlining.CanCustomizeCreate = false;
            BarPopupButtonLink l_editOutlining = new BarPopupButtonLink(p_editOutlining);

            CyPopupButtonCommand p_editIntellisense = CyPopupButtonCommand.Obtain(this, NorleNoFramework.EditIntellisenseId, "&Snippets");
			p_editIntellisense.CanCustomizeCreate = false;
            BarPopupButtonLink l_editIntellisense = new BarPopupButtonLink(p_editIntellisense);

            l_editAdvanced.CommandLinks.AddRange(new BarCommandLink[] { 
			b_tabify.CreateCommandLink(), 
			b_unTabify.CreateCommandLink(), 
			b_makeUpper.CreateCommandLink(), 
			b_makeLower.CreateCommandLink(), 
			b_viewWhiteSpace.CreateCommandLink(), 
			b_incrementalSearch.CreateCommandLink(),
			b_commentSelected.CreateCommandLink(),
			b_unCommentSelected.CreateCommandLink(),
			b_increaseLine.CreateCommandLink(),
			b_decreaseLine.CreateCommandLink(),
			b_toggleBookmark.CreateCommandLink()
		    });

            l_editOutlining.CommandLinks.AddRange(new BarCommandLink[] {
							b_outlineToggle.CreateCommandLink(),
							b_outlineToggleAll.CreateCommandLink(),
							b_outlineStop.CreateCommandLink(),
							b_outlineStart.CreateCommandLink()
						});

            // snippets
            l_editIntellisense.CommandLinks.AddRange(new BarCommandLink[] {
							b_insertSnippet.CreateCommandLink(),
							b_surroundWith.CreateCommandLink()
						});

            // The Find/Replace submenu comes from the find/replace manager and sits between Select
            // All and Go To.
            l_edit.CommandLinks.AddRange(new BarCommandLink[] { 
			b_editUndo.CreateCommandLink(), 
			b_editRedo.CreateCommandLink(), 
			b_editCut.CreateCommandLink(true),
			b_editCopy.CreateCommandLink(), 
			b_editPaste.CreateCommandLink(), 
			b_editDelete.CreateCommandLink(), 
			b_editSelectAll.CreateCommandLink(true), 
			m_findReplaceMgr.CreateFindReplaceMenu(), 
			b_gotoLine.CreateCommandLink(),
			l_editAdvanced,
			l_editOutlining,
			l_editIntellisense});
            p_edit.DefaultCommandLinks.AddRange(l_edit.CommandLinks.CloneToArray());

            m_fmkMenu.CommandLinks.Add(l_edit);
            #endregion

            #region View Menu
            CyPopupButtonCommand p_view = CyPopupButtonCommand.Obtain(this, NorleNoFramework.MenuViewId, "&View");
            p_view.CanCustomizeCreate = false;
            BarPopupButtonLink l_view = new BarPopupButtonLink(p_view);

            CyPopupButtonCommand p_otherWindows = CyPopupButtonCommand.Obtain(this, NorleNoFramework.MenuOtherWindowsId, "Oth&er Windows");
            p_otherWindows.CanCustomizeCreate = false;
            BarPopupButtonLink l_otherWindows = new BarPopupButtonLink(p_otherWindows);
            l_otherWindows.BeginAGroup = true;

            CyPopupButtonCommand p_viewZoomTo = CyPopupButtonCommand.Obtain(this, CyCommandIDs.ViewZoomTo, "Zoom &To");
            p_viewZoomTo.CanCustomizeCreate = false;
            BarPopupButtonLink l_viewZoomTo = new BarPopupButtonLink(p_viewZoomTo);
            // These zoom-to commands use IDs from this class, so handlers can register against
            // them through the public ViewZoomTo properties.
            CyButtonCommand zoomTo400 = CyButtonCommand.Obtain(this, ViewZoomTo400, "&400%");
            CyButtonCommand zoomTo200 = CyButtonCommand.Obtain(this, ViewZoomTo200, "&200%");
            CyButtonCommand zoomTo150 = CyButtonCommand.Obtain(this, ViewZoomTo150, "&150%");
            CyButtonCommand zoomTo100 = CyButtonCommand.Obtain(this, ViewZoomTo100, "1&00%");
            CyButtonCommand zoomTo75 = CyButtonCommand.Obtain(this, ViewZoomTo75, "&75%");
            CyButtonCommand zoomTo50 = CyButtonCommand.Obtain(this, ViewZoomTo50, "&50%");
            CyButtonCommand zoomToPage = CyButtonCommand.Obtain(this, ViewZoomToPage, Resource1.ZoomToPageCmdText);
            CyButtonCommand zoomToSelection = CyButtonCommand.Obtain(this, ViewZoomToSelection, Resource1.ZoomToSelectionCmdText);
            zoomTo400.CanCustomizeCreate = false;
            zoomTo200.CanCustomizeCreate = false;
            zoomTo150.CanCustomizeCreate = false;
            zoomTo100.CanCustomizeCreate = false;
            zoomTo75.CanCustomizeCreate = false;
            zoomTo50.CanCustomizeCreate = false;
            zoomToPage.CanCustomizeCreate = false;
            zoomToSelection.CanCustomizeCreate = false;

            l_viewZoomTo.CommandLinks.AddRange(new BarCommandLink[] {
			zoomTo400.CreateCommandLink(),
			zoomTo200.CreateCommandLink(),
			zoomTo150.CreateCommandLink(),
			zoomTo100.CreateCommandLink(),
			zoomTo75.CreateCommandLink(),
			zoomTo50.CreateCommandLink(),
			zoomToPage.CreateCommandLink(),
			zoomToSelection.CreateCommandLink()});

            // The View menu starts with Other Windows and the find results menu, followed by the
            // zoom commands.
            l_view.CommandLinks.AddRange(new BarCommandLink[]{
            l_otherWindows,
            m_findReplaceMgr.CreateFindResultsMenu(),
            b_viewZoomIn.CreateCommandLink(true),
			b_viewZoomOut.CreateCommandLink(),
            l_viewZoomTo});
            p_view.DefaultCommandLinks.AddRange(l_view.CommandLinks.CloneToArray());

            m_fmkMenu.CommandLinks.Add(l_view);
            #endregion

            #region Tools menu
            CyPopupButtonCommand p_tools = CyPopupButtonCommand.Obtain(this, NorleNoFramework.MenuToolsId, "&Tools");
            p_tools.CanCustomizeCreate = false;
            BarPopupButtonLink l_tools = new BarPopupButtonLink(p_tools);

            l_tools.CommandLinks.AddRange(new BarCommandLink[] { 
			b_toolsOptions.CreateCommandLink(true)
		    });
            p_tools.DefaultCommandLinks.AddRange(l_tools.CommandLinks.CloneToArray());

            m_fmkMenu.CommandLinks.Add(l_tools);
            #endregion

            #region Window menu
            CyPopupButtonCommand p_windows = CyPopupButtonCommand.Obtain(this, NorleNoFramework.MenuWindowId, "&Window");
            p_windows.CanCustomizeCreate = false;
            BarPopupButtonLink l_windows = new BarPopupButtonLink(p_windows);

            // Reset Layout sits in the Window menu. Its handler, ResetLayoutClicked, is registered
            // in the constructor.
            l_windows.CommandLinks.AddRange(new BarCommandLink[] { 
			b_winNewHorizontalTabGroup.CreateCommandLink(), 
			b_winNewVerticalTabGroup.CreateCommandLink(), 
			b_winMoveToPreviousTabGroup.CreateCommandLink(),
			b_winMoveToNextTabGroup.CreateCommandLink(), 
			b_resetDockedLayout.CreateCommandLink(),
			b_winAutoHideAll.CreateCommandLink(true),
			b_winCloseAllDocuments.CreateCommandLink()});

            p_windows.DefaultCommandLinks.AddRange(l_windows.CommandLinks.CloneToArray());

            m_fmkMenu.CommandLinks.Add(l_windows);
            #endregion

            #region Help menu
            CyPopupButtonCommand p_systemref = CyPopupButtonCommand.Obtain(this, NorleNoFramework.SystemRefId, "System Reference");
            p_systemref.CanCustomizeCreate = false;
            BarPopupButtonLink l_systemref = new BarPopupButtonLink(p_systemref);
            l_systemref.BeginAGroup = true;
			
			CyPopupButtonCommand p_languageJapan = CyPopupButtonCommand.Obtain(this, NorleNoFramework.JapaneseLanguageId, Resource1.JapaneseLanguageTranslationsCmdText);
			p_languageJapan.CanCustomizeCreate = false;
			BarPopupButtonLink l_languageJapan = new BarPopupButtonLink(p_languageJapan);
			l_languageJapan.BeginAGroup = true;
			
			CyPopupButtonCommand p_languageChina = CyPopupButtonCommand.Obtain(this, NorleNoFramework.ChineseLanguageId, Resource1.ChineseLanguageTranslationCmdText);
			p_languageChina.CanCustomizeCreate = false;
			BarPopupButtonLink l_languageChina = new BarPopupButtonLink(p_languageChina);

            CyPopupButtonCommand p_gccDocumentation = CyPopupButtonCommand.Obtain(this, NorleNoFramework.GccDocumentationId, Resource1.GccMainHelpCmdTxt);
            p_gccDocumentation.CanCustomizeCreate = false;
            BarPopupButtonLink l_gccDocumentaton = new BarPopupButtonLink(p_gccDocumentation);
            l_gccDocumentaton.BeginAGroup = true;

            CyPopupButtonCommand p_documentations = CyPopupButtonCommand.Obtain(this, NorleNoFramework.DocumentationsId, "Docum&entation");
            p_documentations.CanCustomizeCreate = false;
            BarPopupButtonLink l_documentations = new BarPopupButtonLink(p_documentations);

            CyPopupButtonCommand p_register = CyPopupButtonCommand.Obtain(this, NorleNoFramework.RegisterId, "Re&gister");
            p_register.CanCustomizeCreate = false;
            BarPopupButtonLink l_register = new BarPopupButtonLink(p_register);

            CyPopupButtonCommand p_support = CyPopupButtonCommand.Obtain(this, NorleNoFramework.SupportId, Resource1.SupportText);
            p_support.CanCustomizeCreate = false;
            BarPopupButtonLink l_support = new BarPopupButtonLink(p_support);

            CyPopupButtonCommand p_help = CyPopupButtonCommand.Obtain(this, NorleNoFramework.HelpId, "&Help");
            p_help.CanCustomizeCreate = false;
            BarPopupButtonLink l_help = new BarPopupButtonLink(p_help);
            // The Help menu holds Documentation, Register and Support, in that order.
            l_help.CommandLinks.Add(l_documentations);
            l_help.CommandLinks.Add(l_register);
            l_help.CommandLinks.Add(l_support);
            p_help.DefaultCommandLinks.AddRange(l_help.CommandLinks.CloneToArray());

            m_fmkMenu.CommandLinks.Add(l_help);

            #endregion

            // the baseline that the user can reset
            m_fmkMenu.DefaultCommandLinks.AddRange(m_fmkMenu.CommandLinks.CloneToArray());
            #endregion

            #region ConstructToolbar
            // main framework toolbars
            CyDockableToolBar standardToolbar = new CyDockableToolBar(this, m_standardToolbarID, 1);
            RequestVisible(standardToolbar);
            standardToolbar.CommandLinks.AddRange(new BarCommandLink[] { 
			b_fileNewFile.CreateCommandLink(), 
			b_fileOpen.CreateCommandLink(),
			b_fileSave.CreateCommandLink(),
			b_fileSaveAll.CreateCommandLink(),
			b_filePrint.CreateCommandLink(),
			b_filePrintPreview.CreateCommandLink(),
			b_editCut.CreateCommandLink(true),
			b_editCopy.CreateCommandLink(), 
			b_editPaste.CreateCommandLink(), 
			b_editDelete.CreateCommandLink(),
			b_editUndo.CreateCommandLink(true),
			b_editRedo.CreateCommandLink()});
            standardToolbar.DefaultCommandLinks.AddRange(standardToolbar.CommandLinks.CloneToArray());

            CyDockableToolBar viewToolbar = new CyDockableToolBar(this, m_viewToolbarID, 1);
            // The combo box lists preset percentages plus page and selection entries.
            // UpdateZoomOptions adds and removes the selection entry as Zoom To Selection is
            // enabled or disabled.
            CyComboBoxCommand p_viewZoom = CyComboBoxCommand.Obtain(this, CyCommandIDs.ViewZoom, Resource1.ZoomCmdText);
            p_viewZoom.CanCustomizeCreate = false;
            int width = 60;
            p_viewZoom.Width = width;
            p_viewZoom.Items.AddRange(new string[]{
            "400%",
            "200%",
            "150%",
            "100%",
            "75%",
            "50%",
            Resource1.ZoomToPageText,
            Resource1.ZoomToSelectionText});
            viewToolbar.CommandLinks.AddRange(new BarCommandLink[] { 
			p_viewZoom.CreateCommandLink(false),
			b_viewZoomIn.CreateCommandLink(false),
			b_viewZoomOut.CreateCommandLink(false)
		    });
            viewToolbar.DefaultCommandLinks.AddRange(viewToolbar.CommandLinks.CloneToArray());
            #endregion
        }

        /// <summary>
        /// The mode is updated first, so ModeChanged subscribers run before the window-changed and
        /// document-changed events.
        /// </summary>
        protected virtual void DockManager_SelectedDocumentChanged(object sender, TabbedMdiWindowEventArgs e)
        {
            UpdateCurrentMode();
            OnSelectedWindowChanged(e);
            OnSelectedDocumentChanged(new CyDocumentChangedEventArgs(m_dockManager.SelectedDocument as ICyDocument));
        }

        /// <summary>
        /// The mode is the selected document's Mode if it is an ICyDocument, and null otherwise.
        /// Example: switching from a "Design" document to a window that is not an ICyDocument
        /// changes "Design" to null and raises the event. Null to null raises nothing.
        /// </summary>
        public void UpdateCurrentMode()
        {
            string currentMode = (this.m_dockManager.SelectedDocument is ICyDocument) ? (this.m_dockManager.SelectedDocument as ICyDocument).Mode : null;
            if ((m_barManager.SelectedMode != null && currentMode == null) ||
                (m_barManager.SelectedMode == null && currentMode != null) ||
                (m_barManager.SelectedMode != null && !m_barManager.SelectedMode.Equals(currentMode)))
            {
                // The arguments are built before SelectedMode is overwritten, so they still hold
                // the previous mode.
                CyModeChangedEventArgs e = new CyModeChangedEventArgs(currentMode, m_barManager.SelectedMode);
                this.m_barManager.SelectedMode = currentMode;
                OnModeChanged(e);
            }
        }

        /// <summary>
        /// Returns the handle from the suspend manager. OnSelectedDocumentChanged work goes through
        /// CallOrDeferMethod until the handle is disposed.
        /// </summary>
        internal IDisposable SuspendSelectedDocumentChanged(string source)
        {
            return m_suspendMgr.Suspend(source);
        }

        protected virtual void OnSelectedDocumentChanged(CyDocumentChangedEventArgs e)
        {
            // The title is updated before subscribers run, so they see the new title. The delayed
            // active-project update is requested after them.
            m_suspendMgr.CallOrDeferMethod(new Action(() =>
            {
                UpdateSelectedDocTitle();
                CyBasic.RaiseEvent(m_selectedDocumentChanged, this, e);

                CyApp.GetCurrentApp().RfrMgr.RaiseEvent(CyRfrMgrAction.delayedActiveProject_update, null);
            }));
        }

        protected virtual void OnSelectedWindowChanged(TabbedMdiWindowEventArgs e)
        {
            CyBasic.RaiseEvent(m_selectedWindowChanged, this, e);
        }

        /// <summary>
        /// Subscribers run first. Then the mode's menus are merged or reverted, and then its tool
        /// windows are switched.
        /// </summary>
        protected virtual void OnModeChanged(CyModeChangedEventArgs e)
        {
            CyBasic.RaiseEvent(m_modeChanged, this, e);
            UpdateMenuBar(e.OldMode, e.NewMode);
            UpdateToolWindows(e.OldMode, e.NewMode);
        }

        /// <summary>
        /// Example: old mode windows {A, B} and new mode windows {B, C}. A is closed unless the
        /// user opened it, B is left alone, and C is shown. Save calls this with (mode, null) to
        /// close the mode's windows and (null, mode) to bring them back.
        /// </summary>
        protected virtual void UpdateToolWindows(string previousMode, string currentMode)
        {
            List<CyToolWindow> overlappingCase = new List<CyToolWindow>();
            if (previousMode != null && m_toolWindowsByMode.ContainsKey(previousMode))
            {
                if (currentMode != null && m_toolWindowsByMode.ContainsKey(currentMode))
                {
                    foreach (CyToolWindow oldToolWindow in m_toolWindowsByMode[previousMode])
                    {
                        if (m_toolWindowsByMode[currentMode].Contains(oldToolWindow))
                        {
                            overlappingCase.Add(oldToolWindow);
                        }
                        else
                        {
                            // only close if user didn't show the window
                            if (!oldToolWindow.UserActivated)
                            {
                                oldToolWindow.Close();
                            }
                        }
                    }
                }
                else
                {
                    foreach (CyToolWindow oldToolWindow in m_toolWindowsByMode[previousMode])
                    {
                        // only close if user didn't show the window
                        if (!oldToolWindow.UserActivated)
                        {
                            oldToolWindow.Close();
                        }
                    }
                }
            }

            if (currentMode != null && m_toolWindowsByMode.ContainsKey(currentMode))
            {
                foreach (CyToolWindow toolWindow in m_toolWindowsByMode[currentMode])
                {
                    if ((!overlappingCase.Contains(toolWindow)))
                    {
                        MakeToolWindowVisible(toolWindow);
                    }
                }
            }
        }

        /// <summary>
        /// Same scheme as UpdateToolWindows for menus. Menus shared by both modes stay merged, the
        /// old mode's other menus are reverted, and the new mode's other menus are merged in.
        /// </summary>
        protected virtual void UpdateMenuBar(string previousMode, string currentMode)
        {
            List<CyMenuBar> overlappingCase = new List<CyMenuBar>();
            if (previousMode != null && m_menubars.ContainsKey(previousMode))
            {
                if (currentMode != null && m_menubars.ContainsKey(currentMode))
                {
                    foreach (CyMenuBar oldMenuBar in m_menubars[previousMode])
                    {
                        if (m_menubars[currentMode].Contains(oldMenuBar))
                        {
                            overlappingCase.Add(oldMenuBar);
                        }
                        else
                        {
                            BarManager.RevertMerge(oldMenuBar, m_barManager.MenuBar);
                        }
                    }
                }
                else
                {
                    foreach (CyMenuBar oldMenuBar in m_menubars[previousMode])
                    {
                        BarManager.RevertMerge(oldMenuBar, m_barManager.MenuBar);
                    }
                }
            }

            if (currentMode != null && m_menubars.ContainsKey(currentMode))
            {
                foreach (CyMenuBar menuBar in m_menubars[currentMode])
                {
                    if (!overlappingCase.Contains(menuBar))
                    {
                        BarManager.Merge(menuBar, m_barManager.MenuBar, false);
                    }
                }
                // Runs only when the new mode has menus. It makes the merged menu the default, so
                // a later Reset keeps the mode menus.
                m_barManager.MenuBar.DefaultCommandLinks.Clear();
                m_barManager.MenuBar.DefaultCommandLinks.AddRange((m_barManager.MenuBar).CommandLinks.CloneToArray());
            }
        }

        protected virtual void OnConfigFilePluginsLoaded(EventArgs e)
        {
            // The framework help provider is set before subscribers run, so they can replace or
            // extend it.
            HookupFrameworkDocumentation();
            CyBasic.RaiseEvent(m_configFilePluginsLoaded, this, e);
        }

        protected virtual void OnDeactivate(EventArgs e)
        {
            CyBasic.RaiseEvent(m_deactivate, this, e);
        }

        private void m_updateCommandsTimer_Tick(object sender, System.EventArgs e)
        {
            // Stops the timer, so each refresh arms it for a single tick.
            m_updateCommandsTimer.Stop();
            this.m_updateCommands = true;
            this.m_ignoreNextIdle = true;
        }

        protected virtual void ApplicationIdled(object sender, EventArgs e)
        {
            // Application.Idle is raised for every thread's message loop (the splash screen has
            // one); only the main window's thread updates the commands and owns their timer.
            if (Form != null && Form.InvokeRequired)
            {
                return;
            }
            // Subscribers are called on every idle pass of the UI thread, before the throttle
            // checks.
            CyBasic.RaiseEvent(m_idle, this, e);

            if (this.Form != null && Form.WindowState != FormWindowState.Minimized)
            {
                // A refresh needs pending updates and no skip request. After it, updates stay off
                // until the timer ticks.
                if (!this.m_ignoreNextIdle && this.m_updateCommands)
                {
                    this.UpdateCommandValidity();
                    this.m_updateCommands = false;
                    // Restarting the timer makes the 100 ms wait count from this refresh.
                    this.m_updateCommandsTimer.Stop(); // just in case
                    this.m_updateCommandsTimer.Start();
                }
            }
            // The skip request is cleared on every pass, so it suppresses at most one idle pass,
            // even while minimized.
            this.m_ignoreNextIdle = false;
        }

        protected virtual void ApplicationExited(object sender, EventArgs e)
        {
            // Removes the static Application subscriptions, which would otherwise still point at
            // this framework.
            Application.Idle -= new EventHandler(this.ApplicationIdled);
            Application.ApplicationExit -= new EventHandler(this.ApplicationExited);
        }

        /// <summary>
        /// The refresh manager is suspended, and the code waits for that, before anything closes.
        /// Ticket distribution is suspended while the plugins close and the layouts are copied. The
        /// managers are disposed only after that block.
        /// </summary>
        protected internal virtual void FormClosed(object sender, FormClosedEventArgs e)
        {
            CyRfrMgr rfrMgr = CyApp.GetCurrentApp().RfrMgr;
            rfrMgr.HandShake.RequestSuspend(this);
            rfrMgr.HandShake.WaitUntilSuspendRequestProcessed();
            using (rfrMgr.SuspendDistributeTkts("NorleNoFramework.FormClosed"))
            {
                pvt_Close(e);
                SaveInMemoryLayoutsToSettings();
                rfrMgr.HandShake.RequestResume(this);
                rfrMgr.UnRegisterAllClients();
            }
            PreFormDispose();
        }

        /// <summary>
        /// Keys and values come from the same dictionary's Keys and Values, and the loaders pair
        /// them by index. Only the settings object is updated here; it is not saved.
        /// </summary>
        private void SaveInMemoryLayoutsToSettings()
        {
            CyVector<string> keys;
            CyVector<XmlDocument> docs;

            keys = new CyVector<string>(this.m_inMemoryToolWindowLayout.Keys);
            docs = new CyVector<XmlDocument>(this.m_inMemoryToolWindowLayout.Values);

            FrameworkSettings.DockLayoutKeys = keys.ToArray();
            FrameworkSettings.DockLayoutValues = docs.ToArray();

            keys = new CyVector<string>(this.m_inMemoryToolBarLayout.Keys);
            docs = new CyVector<XmlDocument>(this.m_inMemoryToolBarLayout.Values);

            FrameworkSettings.BarLayoutKeys = keys.ToArray();
            FrameworkSettings.BarLayoutValues = docs.ToArray();
        }

        /// <summary>
        /// Works only in unit-test mode. It saves the top perspective, copies every layout to
        /// settings, and saves the settings.
        /// </summary>
        public void UnitTestForceSaveOfLayoutInfo()
        {
            if (CyApp.Current.IsUnitTest)
            {
                Save(m_perspectiveStack.Peek());
                SaveInMemoryLayoutsToSettings();
                FrameworkSettings.Save();
            }
        }

        /// <summary>
        /// The Closed subscribers are notified first. Then plugins close in reverse load order, and
        /// an exception in one is reported and the loop moves on. The launch report is sent last.
        /// </summary>
        protected void pvt_Close(FormClosedEventArgs e)
        {
            // not sure why this gets closed twice, but I'll leave the guard in place
            if (m_fmkClosed)
            {
                return;
            }

            OnClosed(e);
            for (int i = this.m_pluginsDirectory.Count - 1; i >= 0; i--)
            {
                try
                {
                    this.m_pluginsDirectory[i].Closed();
                }
                catch (System.Exception ex)
                {
                    fmk.PluginClosedException(CyApp.GetCurrentApp().MessageManager, m_pluginsDirectory[i].PluginInfo.Name, m_pluginsDirectory[i].PluginInfo.Guid.ToString(), ex.Message);
                    CyApp.CurrentMsgMgr.WriteLine(ex.ToString());
                }
            }

            m_fmkClosed = true;

            m_launchDataReporter.CloseTime = DateTime.UtcNow;
            m_launchDataReporter.ReportCollectedData();
        }

        /// <summary>
        /// IsClosing is set first so Closing subscribers and plugins see it. Plugins are asked in
        /// reverse load order. A plugin that answers DialogResult.None cancels the close and the
        /// remaining plugins are not asked. A plugin that throws is reported and does not cancel.
        /// </summary>
        protected internal virtual void FormClosing(object sender, FormClosingEventArgs e)
        {
            this.IsClosing = true;
            OnClosing(e);

            if (!e.Cancel)
            {
                for (int i = this.m_pluginsDirectory.Count - 1; i >= 0; i--)
                {
                    try
                    {
                        if (this.m_pluginsDirectory[i].Closing() == System.Windows.Forms.DialogResult.None)
                        {
                            e.Cancel = true;
                            break;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        fmk.PluginClosingException(CyApp.GetCurrentApp().MessageManager, m_pluginsDirectory[i].PluginInfo.Name, m_pluginsDirectory[i].PluginInfo.Guid.ToString(), ex.Message);
                        CyApp.CurrentMsgMgr.WriteLine(ex.ToString());
                    }
                }
            }
            if (e.Cancel)
            {
                // A cancelled close leaves the framework fully open again.
                this.IsClosing = false;
            }
        }

        /// <summary>
        /// Each manager's event handlers are removed before it is disposed. The renderers are
        /// disposed first.
        /// </summary>
        private void PreFormDispose()
        {
            if (!m_preFormDisposeCalled)
            {
                m_preFormDisposeCalled = true;
                ((StatusBarRenderer)m_statusBar.Renderer).Dispose();
                ((CyBarRenderer)m_barManager.Renderer).Dispose();
                m_barManager.CommandClick -= new BarCommandLinkEventHandler(CommandClicked);
                m_barManager.CommandPopup -= new ActiproSoftware.UIStudio.Bar.BarCommandLinkEventHandler(m_barManager_CommandPopup);
                m_barManager.CustomizeModeChanged -= m_barManager_CustomizeModeChanged;
                m_barManager.Dispose();
                ((DockRenderer)m_dockManager.DockRenderer).Dispose();
                ((TabStripRenderer)m_dockManager.TabbedMdiContainerTabStripRenderer).Dispose();
                ((TabStripRenderer)m_dockManager.ToolWindowContainerTabStripRenderer).Dispose();
                m_dockManager.WindowContextMenu -= new TabbedMdiWindowContextMenuEventHandler(DockManager_WindowContextMenu);
                m_dockManager.SelectedDocumentChanged -= new TabbedMdiWindowEventHandler(DockManager_SelectedDocumentChanged);
                m_dockManager.Dispose();

            }
        }

        /// <summary>
        /// Raises the Closing event
        /// </summary>
        protected virtual void OnClosing(FormClosingEventArgs e)
        {
            FormClosingEventHandler eventHandler;
            lock (m_lock)
            {
                eventHandler = m_closing;
            }
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }

        /// <summary>
        /// Raises the Closed event
        /// </summary>
        protected internal virtual void OnClosed(FormClosedEventArgs e)
        {
            FormClosedEventHandler eventHandler;
            lock (m_lock)
            {
                eventHandler = m_closed;
            }
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }


        /// <summary>
        /// Clicks during a perspective load are ignored. Otherwise the interested handlers are
        /// selected against the current focus, and those whose target is valid and whose handler is
        /// not null run in order until one sets args.Handled.
        /// </summary>
        protected virtual void CommandClicked(object sender, BarCommandLinkEventArgs e)
        {
            if (GuiProcessing)
                return;

            CyCommandID id = CyCommandID.ObtainID(e.Command.Category, e.Command.Name);
            CyCommandClickedEventArgs args = new CyCommandClickedEventArgs(e.Command, e.CommandLink, this.m_dockManager.SelectedDocument, id);
            List<CyCommandHandlerData> intersetedHandlers = GetIntersetedHandlers(id, GetFocusedItem());
            // Handled is reported as true whenever any handler is interested, even if none of them
            // is valid or has a delegate.
            e.Handled = intersetedHandlers.Count > 0;
            m_actiproBugWorkAround_commandHandled = intersetedHandlers.Count > 0;
            List<CyCommandHandlerData> ival = new List<CyCommandHandlerData>();
            foreach (CyCommandHandlerData interestedHandler in intersetedHandlers)
            {
                if (interestedHandler.Target.IsValid(id))
                {
                    if (interestedHandler.Handler != null)
                    {
                        ival.Add(interestedHandler);
                    }
                }
            }
            foreach (CyCommandHandlerData fData in ival)
            {
                fData.Target.Execute(fData.Handler, this, args);
                if (args.Handled)
                {
                    break;
                }
            }

            // Saved is raised after any save command, whatever the handlers did.
            if (id == CyCommandIDs.FileSave || id == CyCommandIDs.FileSaveAll || id == CyCommandIDs.FileSaveAs)
            {
                OnSaved(EventArgs.Empty);
            }

            // Cleared after every click, so a right-clicked tab only targets the command chosen
            // from its own context menu.
            m_rightClickedDoc = null;
        }

        protected virtual void OnSaved(EventArgs e)
        {
            UpdateSelectedDocTitle();
            CyBasic.RaiseEvent(m_saved, this, e);
        }

        /// <summary>
        /// Priority order: the right-clicked tab, then the focused tool window, then the selected
        /// document. The result can be null.
        /// </summary>
        private Control GetFocusedItem()
        {
            Control focusedItem = null;
            if (m_rightClickedDoc != null)
            {
                focusedItem = m_rightClickedDoc;
            }
            else if (this.m_dockManager.FocusedToolWindow != null)
            {
                focusedItem = this.m_dockManager.FocusedToolWindow;
            }
            else
            {
                focusedItem = this.m_dockManager.SelectedDocument;
            }
            return focusedItem;
        }

        /// <summary>
        /// Normal handlers are those without the focus requirement, plus focus-bound ones whose
        /// target is the focused item. If any exist, all of them are returned. Otherwise the first
        /// only-handler whose target is valid is returned alone. Example: X is bound to document D,
        /// and Z1 and Z2 are only-handlers with only Z2 valid. With focus on D the result is [X];
        /// elsewhere it is [Z2].
        /// </summary>
        protected virtual List<CyCommandHandlerData> GetIntersetedHandlers(CyCommandID id, Control focusedItem)
        {
            List<CyCommandHandlerData> whenHasFocusHandlers = new List<CyCommandHandlerData>();
            List<CyCommandHandlerData> whenNotHasFocusHandlers = new List<CyCommandHandlerData>();
            if (m_commandHandlers.ContainsKey(id))
            {
                foreach (CyCommandHandlerData data in m_commandHandlers[id])
                {
                    if (data.WhenHasFocus)
                    {
                        // Focus is matched by reference, so the target must be the focused control
                        // itself.
                        if (focusedItem != null && Object.ReferenceEquals(focusedItem, data.Target))
                        {
                            if (data.WhenOnlyHandler)
                            {
                                whenNotHasFocusHandlers.Add(data);
                            }
                            else
                            {
                                whenHasFocusHandlers.Add(data);
                            }
                        }
                    }
                    else
                    {
                        if (data.WhenOnlyHandler)
                        {
                            whenNotHasFocusHandlers.Add(data);
                        }
                        else
                        {
                            whenHasFocusHandlers.Add(data);
                        }
                    }
                }
            }

            if (whenHasFocusHandlers.Count > 0)
            {
                return whenHasFocusHandlers;
            }
            else
            {
                bool onlyHandlerOverwrites = true;
                for (int i = 0; i < whenNotHasFocusHandlers.Count; i++)
                {
                    CyCommandHandlerData data = whenNotHasFocusHandlers[i];
                    if (data.Target.IsValid(id))
                    {
                        onlyHandlerOverwrites = false;
                        whenNotHasFocusHandlers.Clear();
                        whenNotHasFocusHandlers.Add(data);
                        break;
                    }
                }

                // No only-handler was valid, so nothing is returned and the command reads as
                // having no interested handler.
                if (onlyHandlerOverwrites)
                {
                    whenNotHasFocusHandlers.Clear();
                }

                return whenNotHasFocusHandlers;
            }
        }

        internal void pvt_RegisterStatusBarSection(ICyStatusBarSection section)
        {
            this.m_statusBar.RegisterStatusBarSection(section);
        }

        internal void pvt_UnRegisterStatusBarSection(ICyStatusBarSection section)
        {
            this.m_statusBar.UnregisterStatusBarSection(section);
        }

        /// <summary>
        /// Windows that are already active are left alone, so they keep their position and tab
        /// order.
        /// </summary>
        private static void MakeToolWindowVisible(CyToolWindow window)
        {

            if (!window.Active)
            {

                window.Activate(false);
            }
        }

        //---------- Drag and Drop

        void m_form_DragOver(object sender, DragEventArgs e)
        {
            // Only file-drop data gets the Copy effect; anything else shows that it cannot be
            // dropped.
            e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        void m_form_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        /// <summary>
        /// Each dropped file is opened through the document manager, except files with the .cyprj
        /// or .cywrk extension, compared case-insensitively. A file that fails to open is reported
        /// and the rest are still tried.
        /// </summary>
        void m_form_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] strArray = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (strArray != null)
                {
                    CyErr err;
                    foreach (string s in strArray)
                    {
                        string extension = Path.GetExtension(s);
                        if (!".cyprj".Equals(extension, StringComparison.OrdinalIgnoreCase) &&
                            !".cywrk".Equals(extension, StringComparison.OrdinalIgnoreCase))
                        {
                            this.DocumentManager.OpenFile(s, out err);
                            if (err.IsNotOk)
                            {
                                fmk.ErrorOpeningFile(CyApp.CurrentMsgMgr, s, err.Message);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both methods pass the file name straight to the master factory, which picks the matching
        /// editor factory.
        /// </summary>
        public bool IsSearchableDocument(string fileName)
        {
            return m_masterFactory.IsSearchable(fileName);
        }

        public ICyFindReplaceDoc GetFRDocFromFactory(string fileName)
        {
            return m_masterFactory.CreateFindReplaceProxy(fileName);
        }

        /// <summary>
        /// Raises the command through the Bar Manager.
        /// </summary>
        /// <param name="command">The command to raise</param>
        /// <returns>true if the command was Handled, false otherwise</returns>
        public bool RaiseCommand(BarCommand command)
        {
            // The validity is refreshed first, so the command's Enabled state matches the current
            // focus before the bar manager raises it.
            UpdateCommandValidity(command);
            m_barManager.RaiseCommand(command);
            return m_actiproBugWorkAround_commandHandled;
        }

        public bool RaiseCommand(CyCommandID id)
        {
            // The id must name an existing command, because a null command is passed on to the
            // validity update.
            BarCommand command = GetCommand(id);
            return RaiseCommand(command);
        }

        /// <summary>
        /// Yielded lazily from the bar manager's command collection, one ID per command from its
        /// category and name.
        /// </summary>
        public IEnumerable<CyCommandID> GetCommandIds()
        {
            foreach (BarCommand command in m_barManager.Commands)
            {
                yield return CyCommandID.ObtainID(command.Category, command.Name);
            }
        }

        /// <summary>
        /// Updates the command validity for all the commands available based on the
        /// currently focused item.
        /// </summary>
        public virtual void UpdateCommandValidity()
        {
            // Commands are copied to an array so a handler's IsValid can add or remove commands
            // without breaking the loop. Focus is read once for the whole pass.
            BarCommand[] copyOfCommands = new BarCommand[m_barManager.Commands.Count];
            m_barManager.Commands.CopyTo(copyOfCommands, 0);
            Control focusedItem = GetFocusedItem();
            foreach (BarCommand command in copyOfCommands)
            {
                UpdateCommandValidity(command, focusedItem);
            }
        }

        /// <summary>
        /// Updates the command validity of the given command for all the commands available based on the
        /// currently focused item.
        /// </summary>
        public virtual void UpdateCommandValidity(ActiproSoftware.UIStudio.Bar.BarCommand command)
        {
            UpdateCommandValidity(command, GetFocusedItem());
        }

        /// <summary>
        /// While GuiProcessing is set, every command is disabled. Otherwise a command is enabled if
        /// any interested handler's target reports it valid. The keyboard shortcuts follow the same
        /// state.
        /// </summary>
        protected virtual void UpdateCommandValidity(ActiproSoftware.UIStudio.Bar.BarCommand command, Control focusedItem)
        {
            CyCommandID id = CyCommandID.ObtainID(command.Category, command.Name);
            List<CyCommandHandlerData> interestedHandlers = GetIntersetedHandlers(id, focusedItem);
            bool isValid = false;
            if (!GuiProcessing)
            {
                foreach (CyCommandHandlerData data in interestedHandlers)
                {
                    // `|=` does not short-circuit, so every handler's IsCurrentlyValid is updated
                    // even after one reports valid.
                    isValid |= data.IsCurrentlyValid = data.Target.IsValid(id);
                }
            }
            // Computed before Enabled is assigned, so UpdateZoomOptions sees whether this pass
            // changed the state.
            bool changed = (command.Enabled != isValid);
            command.Enabled = isValid;
            UpdateZoomOptions(id, isValid, changed);
            foreach (BarKeyboardShortcut shortcut in command.KeyboardShortcuts)
            {
                shortcut.Enabled = interestedHandlers.Count == 0 ? false : isValid;
            }
        }

        private void UpdateZoomOptions(CyCommandID commandID, bool commandEnabled, bool changed)
        {
            // Acts only on the Zoom To Selection command, and only when its enabled state changed.
            // Example: going from disabled to enabled adds the entry once, and staying enabled
            // adds nothing more.
            if (commandID == ViewZoomToSelection)
            {
                if (changed)
                {
                    // the zoom to selection entry of the zoom combo box is only present
                    // while the zoom to selection command is enabled
                    CyComboBoxCommand zoomCommand = (CyComboBoxCommand)GetCommand(CyCommandIDs.ViewZoom);

                    if (commandEnabled)
                    {
                        zoomCommand.Items.Add(Resource1.ZoomToSelectionText);
                    }
                    else
                    {
                        zoomCommand.Items.Remove(Resource1.ZoomToSelectionText);
                    }
                }
            }
        }

        /// <summary>
        /// The factory's filter is added to the open dialog's filters, and also to the default
        /// filters if the factory provides one.
        /// </summary>
        public void RegisterEditorFactory(ICyEditorFactory factory)
        {
            this.m_masterFactory.Add(factory);
            this.m_documentManager.pvt_AddOpenFileFilter(factory.Filter);
            if (factory.ProvidesDefaultFilter)
            {
                this.m_documentManager.pvt_AddDefaultOpenFilter(factory.Filter);
            }
        }

        public void CloseAllToolWindows()
        {
            this.m_dockManager.CloseAllActiveToolWindows(false);
        }

        #region Perspective Registration Methods
        /// <summary>
        /// Adds each toolbar to the global set once and activates it at once. The global set keeps
        /// it active in every mode from then on.
        /// </summary>
        public void RequestVisible(params CyDockableToolBar[] toolbars)
        {
            foreach (CyDockableToolBar toolbar in toolbars)
            {
                if (!m_globalToolbars.Contains(toolbar))
                {
                    m_globalToolbars.Add(toolbar);
                }
                toolbar.Active = true;
            }
        }

        /// <summary>
        /// Called by Plugins to make a CyMenuBar visible at all time.
        /// </summary>
        /// <param name="menu">The CyMenuBar to be shown.</param>
        public void RequestMenuMerge(CyMenuBar menu)
        {
            // Global menus are merged only by ResetMainMenu, so a new request shows on the next
            // perspective load.
            if (!m_globalMenus.Contains(menu))
            {
                m_globalMenus.Add(menu);
            }
        }

        /// <summary>
        /// Requests the specified menu to have its menu items merged into the main menu 
        /// when the specified perspective is loaded.
        /// </summary>
        public void RequestMenuMerge(string perspective, CyMenuBar menu)
        {
            // Takes effect when that perspective is next loaded. The same menu is listed at most
            // once per perspective.
            if (!m_perspectiveMenus.ContainsKey(perspective))
            {
                m_perspectiveMenus.Add(perspective, new List<CyMenuBar>());
            }
            if (!m_perspectiveMenus[perspective].Contains(menu))
            {
                m_perspectiveMenus[perspective].Add(menu);
            }
        }

        /// <summary>
        /// Asks the framework to reload the current perspective if the description for 
        /// the perspective has been changed by the host program. If only some of the 
        /// perspectives are changed the parameter should only include those perspectives 
        /// in the parameter.
        /// </summary>
        public void ReloadPerspectiveIfCurrent(List<String> perspectives)
        {
            // Only the top perspective is compared, by string equality. Lower entries on the stack
            // reload when they become current.
            if (m_perspectiveStack.Count > 0)
            {
                String p = m_perspectiveStack.Peek();
                if (perspectives.Contains(p))
                {
                    ReloadCurrentPerspective();
                }
            }
        }

        /// <summary>
        /// Registers the window under DefaultPerspectiveName, so it is activated when that
        /// perspective loads without a saved layout.
        /// </summary>
        public void RequestVisible(CyToolWindow window)
        {
            RequestVisibleInPerspective(NorleNoFramework.DefaultPerspectiveName, window);
        }

        public void RemoveVisibleRequest(CyToolWindow window)
        {
            RemoveVisibleRequestInPerspective(NorleNoFramework.DefaultPerspectiveName, window);
        }

        public void RemoveVisibleRequestInPerspective(string perspectiveName, CyToolWindow window)
        {
            // An unknown perspective or window is ignored.
            if (m_toolWindowsByPerspective.ContainsKey(perspectiveName))
            {
                m_toolWindowsByPerspective[perspectiveName].Remove(window);
            }
        }

        /// <summary>
        /// The request matters on the next load of that perspective, through either the default
        /// path or the handling of preserved windows.
        /// </summary>
        public void RequestVisibleInPerspective(string perspectiveName, CyToolWindow window)
        {
            if (!m_toolWindowsByPerspective.ContainsKey(perspectiveName))
            {
                m_toolWindowsByPerspective.Add(perspectiveName, new List<CyToolWindow>());
            }
            if (!m_toolWindowsByPerspective[perspectiveName].Contains(window))
            {
                m_toolWindowsByPerspective[perspectiveName].Add(window);
            }
        }

        /// <summary>
        /// Ignored when the application is not graphical. Windows are appended without checking for
        /// an existing entry.
        /// </summary>
        public void RequestVisible(string mode, params CyToolWindow[] windows)
        {
            if (m_isGraphical)
            {
                foreach (CyToolWindow window in windows)
                {
                    if (!m_toolWindowsByMode.ContainsKey(mode))
                    {
                        m_toolWindowsByMode.Add(mode, new List<CyToolWindow>());
                    }
                    m_toolWindowsByMode[mode].Add(window);
                }
            }
        }

        /// <summary>
        /// Records the mode on each toolbar, so UpdateVisibilityBasedOnMode activates it when the
        /// mode is selected. Null entries are skipped.
        /// </summary>
        public void RequestVisible(string mode, params CyDockableToolBar[] toolbars)
        {
            if (m_isGraphical)
            {
                foreach (CyDockableToolBar toolbar in toolbars)
                {
                    if (toolbar != null)
                    {
                        if (!toolbar.Modes.Contains(mode))
                        {
                            toolbar.Modes.Add(mode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ignored when the application is not graphical. Merged by UpdateMenuBar when the mode
        /// becomes selected.
        /// </summary>
        public void RequestModalMenuMerge(string mode, params CyMenuBar[] menus)
        {
            if (m_isGraphical)
            {
                foreach (CyMenuBar menu in menus)
                {
                    if (!m_menubars.ContainsKey(mode))
                    {
                        m_menubars.Add(mode, new List<CyMenuBar>());
                    }
                    m_menubars[mode].Add(menu);
                }
            }
        }

        /// <summary>
        /// Starts the data tool queue monitoring. Only one queue monitor is created per instance
        /// of the Framework; if one already exists it is started again.
        /// </summary>
        /// <returns>true if a queue monitor is started (old or new), false if the queue monitor is stopped already</returns>
        public bool StartDataToolQueueMonitor()
        {
            // The monitor is created on the first call and reused by later starts.
            if (m_queueMonitor == null)
            {
                m_queueMonitor = CyShared.CyDataTool.CreateQueueMonitor();
            }
            return CyShared.CyDataTool.StartQueueMonitor(m_queueMonitor);
        }

        /// <summary>
        /// Stops any queue moniotring associated with the framework.
        /// </summary>
        /// <returns>true if the stop was successfull, false if it was not or if no queue monitor was created.</returns>
        public bool StopDataToolQueueMonitor()
        {
            // Returns false when no monitor was ever created. Otherwise the result of Stop with a
            // timeout argument of 10000.
            if (m_queueMonitor != null)
            {
                return m_queueMonitor.Stop(10000);
            }
            else
            {
                return false;
            }
        }
        #endregion

        public void LoadPlugins()
        {
            // Replaces the plugin directory created in the constructor with the loaded plugins.
            m_pluginsDirectory = CyPlugin.LoadGraphicPlugins(this);

            OnConfigFilePluginsLoaded(EventArgs.Empty);

            // Registered after the plugins-loaded event, so the Environment options node follows
            // the providers registered up to that point.
            RegisterOptionsPage(CreateOptionsNode);

            //Automation - If -.automator appears in the command line, then after the plugins are loaded,
            //we need to tell Creator to begin automation
            string[] args = CyApp.GetCurrentApp().CommandLineArgs;
            string dataFilePath = null;
            // Example: arguments ["x", "-.automator", "run.xml"] give the data path "run.xml". If
            // the flag is the last argument, there is no path and no automation is processed.
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "-.automator")
                {
                    //look for the file and end the search
                    ++i;
                    if (i < args.Length)
                    {
                        dataFilePath = args[i];
                        break;
                    }
                }
            }

            //Tell the data collection manager to report new entries!
            Guid registrationID = CyApp.UserRegistrationID;
            // The product entry is created before automation is told that the application is
            // ready.
            CyShared.CyRegistration.CreateProductEntry(registrationID.ToString(), CyApp.GetCurrentApp().ProductName);

            //Notify the Automator that we're ready via the AutoApp instance.
            AutomationHost.AutomationApp.CreatorReadyForAutomation();

            //Command line requested on start
            if (dataFilePath != null)
            {
                //Start processing automation and exit that command mode.
                AutomationHost.ProcessAutomationArgument(dataFilePath);
            }
        }

        /// <summary>
        /// The Environment node points at its help page and has one General child backed by the
        /// document manager settings.
        /// </summary>
        private static CyOptionsTreeNode CreateOptionsNode(NorleNoFramework fwk)
        {
            // define tree node and implying the help file too.

            return new CyOptionsTreeNode(Resource1.Environment, "understanding_norleno/framework/environment_options.htm")
            {
                Nodes = {
				// each child node is directly linked to the Windows form that manages the options 
				//tabs, through ICyOptionsControl interface
				new CyOptionsTreeNode(Resource1.General,new CyDocumentOptions(CyApp.AquireSettings<NorleNo.Framework.Properties.CyDocumentManagerSettings>()),"understanding_norleno/framework/environment_options.htm")
			    }
            };
        }

        /// <summary>
        /// Provides a method to make a document window visible and active. Mimics the user clicking on the
        /// tab for a file (usually).
        /// </summary>
        /// <param name="canonicalName"></param>
        public void SetSelectedDocument(string canonicalName)
        {
            // The first document whose canonical name matches exactly, compared ordinally and
            // case-sensitively, is activated. If none matches, nothing happens. A null name
            // throws.
            foreach (DocumentWindow docWindow in this.m_dockManager.DocumentWindows)
            {
                ICyDocument doc = docWindow as ICyDocument;
                if (doc != null && canonicalName.Equals(doc.CanonicalName))
                {
                    docWindow.Activate(true);
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the canonical name of the underlying file of the selected document. If
        /// the selected item is not representing a file null is returned.
        /// </summary>
        /// <returns>returns null if the selected document is not associated with a file</returns>
        public string GetSelectedFileName()
        {
            // Falls back to the short name when the document has no canonical name, such as a
            // document never saved to a file.
            if (this.m_dockManager.SelectedDocument is DocumentWindow &&
                this.m_dockManager.SelectedDocument is ICyDocument)
            {
                ICyDocument doc = this.m_dockManager.SelectedDocument as ICyDocument;
                if (!String.IsNullOrEmpty(doc.CanonicalName))
                {
                    return doc.CanonicalName;
                }
                else
                {
                    return doc.ShortName;
                }
            }
            else
            {
                return null;
            }
        }

        public ICyDocument FocusedDocument
        {
            get
            {
                // The selected document counts as focused if it holds focus itself or if the dock
                // manager reports any focused tabbed MDI window.
                if (this.m_dockManager.SelectedDocument != null && (this.m_dockManager.SelectedDocument.Focused || this.m_dockManager.FocusedTabbedMdiWindow != null))
                {
                    if (this.m_dockManager.SelectedDocument is ICyDocument)
                    {
                        return this.m_dockManager.SelectedDocument as ICyDocument;
                    }
                }
                return null;
            }
        }

        public ICyDocument SelectedDocument
        {
            get
            {
                return this.m_dockManager.SelectedDocument as ICyDocument;
            }
        }

        public CyToolWindow SelectedToolWindow
        {
            get
            {
                return this.m_dockManager.FocusedToolWindow as CyToolWindow;
            }
        }

        public string[] GetOpenFileNames()
        {
            List<string> output = new List<string>();
            // Documents with a null canonical name are skipped. The names follow the order of the
            // dock manager's active documents.
            foreach (TabbedMdiWindow window in this.m_dockManager.ActiveDocuments)
            {
                if (window is DocumentWindow && window is ICyDocument)
                {
                    ICyDocument doc = window as ICyDocument;
                    if (doc.CanonicalName != null)
                    {
                        output.Add(doc.CanonicalName);
                    }
                }
            }

            return output.ToArray();
        }

        #region Command registration methods
        public void RegisterCommandHandler(CyCommandID commandId, ICyCommandTarget target, EventHandler<CyCommandClickedEventArgs> handler)
        {
            // The shorter overloads fill in false for whenHasFocus, false for whenOnlyHandler, and
            // null for the command data.
            RegisterCommandHandler(commandId, target, handler, false);
        }

        public void RegisterCommandHandler(CyCommandID commandId, ICyCommandTarget target, EventHandler<CyCommandClickedEventArgs> handler, bool whenHasFocus)
        {
            RegisterCommandHandler(commandId, target, handler, whenHasFocus, false);
        }

        public void RegisterCommandHandler(CyCommandID commandId, ICyCommandTarget target, EventHandler<CyCommandClickedEventArgs> handler, bool whenHasFocus, bool whenOnlyHandler)
        {
            RegisterCommandHandler(commandId, target, handler, whenHasFocus, whenOnlyHandler, null);
        }

        public void RegisterCommandHandler(CyCommandID commandId, ICyCommandTarget target, EventHandler<CyCommandClickedEventArgs> handler, bool whenHasFocus, bool whenOnlyHandler, object commandData)
        {
            // A null target is only reported by Trace.Assert. The registration still goes ahead.
            Trace.Assert(!(target == null), "Cannot Register a CommandHandler with the framework with ICyCommandTarget equal to null.");

            CyCommandHandlerData data = new CyCommandHandlerData(target, handler, whenHasFocus, whenOnlyHandler, commandData);
            // The same target can be registered more than once for a command, and each
            // registration counts on its own.
            if (!m_commandHandlers.ContainsKey(commandId))
            {
                m_commandHandlers.Add(commandId, new List<CyCommandHandlerData>());
            }
            m_commandHandlers[commandId].Add(data);
        }

        public void UnregisterCommandHandler(CyCommandID commandID, ICyCommandTarget target)
        {
            // Removes every registration of this exact target instance for the command. An emptied
            // list stays in the dictionary.
            List<CyCommandHandlerData> removeList = new List<CyCommandHandlerData>();
            if (m_commandHandlers.ContainsKey(commandID))
            {
                foreach (CyCommandHandlerData data in m_commandHandlers[commandID])
                {
                    if (Object.ReferenceEquals(data.Target, target))
                    {
                        removeList.Add(data);
                    }
                }
                foreach (CyCommandHandlerData data in removeList)
                {
                    m_commandHandlers[commandID].Remove(data);
                }
                removeList.Clear();
            }
        }

        /// <summary>
        /// Registers mode in this <see cref="NorleNoFramework"/> to make it
        /// available in user interface.
        /// </summary>
        /// <param name="mode">Mode string.</param>
        /// <returns>True, if new mode was added.</returns>
        public bool RegisterNewMode(string mode)
        {
            // Returns false without changes when the mode is already known to the bar manager.
            if (!m_barManager.Modes.Contains(mode))
            {
                m_barManager.Modes.Add(mode);
                return true;
            }
            else
            {
                return false;
            }
        }

        ///<summary>
        /// Method for allowing a plugin (such as a language/toolset plugin) to contribute file type
        /// templates in the Add New File dialog.
        ///</summary>
        ///<param name="template"> the CyListViewItem to be added </param>
        public void RegisterFileListViewItem(ICyListViewItem template)
        {
            m_newFileTemplates.Add(template);
        }

        /// <summary>
        /// Returns collection of modes available currently in this <see cref="NorleNoFramework"/>.
        /// </summary>
        /// <returns>
        /// Non-modifiable collectino of mode strings.
        /// </returns>
        public ICollection<string> GetRegisteredModes()
        {
            // Returns an array copy, so later mode registrations do not change what the caller
            // holds.
            return m_barManager.Modes.ToArray();
        }

        #endregion

        /// <summary>
        /// Unregisters all command handler with the framework. This is typically called
        /// when preparing to close.
        /// </summary>
        /// <param name="target"></param>
        public void UnregisterAllCommandHandlers(ICyCommandTarget target)
        {
            // Walks every command's handler list and removes this target's entries. Removal waits
            // until each list has been enumerated.
            List<CyCommandHandlerData> removeList = new List<CyCommandHandlerData>();
            foreach (KeyValuePair<CyCommandID, List<CyCommandHandlerData>> pair in m_commandHandlers)
            {
                foreach (CyCommandHandlerData data in pair.Value)
                {
                    if (Object.ReferenceEquals(data.Target, target))
                    {
                        removeList.Add(data);
                    }
                }
                foreach (CyCommandHandlerData data in removeList)
                {
                    pair.Value.Remove(data);
                }
                removeList.Clear();
            }

        }

        public void RegisterOptionsPage(Func<NorleNoFramework, CyOptionsTreeNode> nodeCreator)
        {
            // Providers are called in registration order each time the Options dialog opens.
            m_toolsOptionsProviders.Add(nodeCreator);
        }

        public void AddPermanentStatusBarPanel(ActiproSoftware.UIStudio.Bar.StatusBarPanel panel)
        {
            m_statusBar.ShowInPermanentArea(panel);
        }

        /// <summary>
        /// Gets the Font that the default status bar panel uses.
        /// </summary>
        public Font StatusBarFont
        {
            get
            {
                return m_statusBar.Renderer.StatusBarPanelDefaultFont;
            }
        }

        public void UpdateCommandLinks(BarCommandLinkCollection links)
        {
            // Recurses into popup links, so every command reachable through the menu tree gets its
            // enabled state refreshed.
            foreach (BarCommandLink link in links)
            {
                UpdateCommandValidity(link.CommandCore);
                if (link is IBarPopupCommandLink)
                {
                    UpdateCommandLinks(((IBarPopupCommandLink)link).CommandLinks);
                }
            }
        }

        /// <summary>
        /// Gets the BarCommand specified by the given CyCommandID
        /// </summary>
        /// <param name="id"></param>
        /// <returns>null if no command exists in the framework's bar manager. BarCommand if one is found.</returns>
        public BarCommand GetCommand(CyCommandID id)
        {
            // Commands are keyed by the ID's full name. An unknown ID returns null.
            if (this.m_barManager.Commands.Contains(id.FullName))
            {
                return this.m_barManager.Commands[id.FullName];
            }

            return null;
        }

        /// <summary>
        /// Returns an IEnumerable of all BarCommandLinks with the specified CyCommandID. If none are found an empty enumerable is returned.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public IEnumerable<BarCommandLink> pvt_GetCommandLinks(CyCommandID id)
        {
            // Searches the whole main menu tree. A popup whose own command matches is included,
            // and its children are searched too.
            List<BarCommandLink> list = new List<BarCommandLink>();
            if (this.m_barManager.MenuBar != null)
            {
                foreach (BarCommandLink link in this.m_barManager.MenuBar.CommandLinks)
                {
                    if (link.CommandCore.FullName == id.FullName)
                    {
                        list.Add(link);
                    }
                    if (link is BarPopupButtonLink)
                    {
                        list.AddRange(GetLinks((BarPopupButtonLink)link, id));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Helper function that searches through popup menu links to find matching id's that exist under
        /// this popupLink's hierarchy.
        /// </summary>
        /// <param name="popupLink"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        IEnumerable<BarCommandLink> GetLinks(BarPopupButtonLink popupLink, CyCommandID id)
        {
            // Recursive depth-first search. Matches are listed in menu order, with each popup's
            // matches right after it.
            List<BarCommandLink> list = new List<BarCommandLink>();
            foreach (BarCommandLink link in popupLink.CommandLinks)
            {
                if (link.CommandCore.FullName == id.FullName)
                {
                    list.Add(link);
                }
                if (link is BarPopupButtonLink)
                {
                    list.AddRange(GetLinks((BarPopupButtonLink)link, id));
                }
            }
            return list;
        }

        /// <summary>
        /// Fired when the focus to a new window has changed. Includes documents and tool windows. 
        /// </summary>
        private event EventHandler<CyWindowFocusChangeEventArgs> m_windowFocusChange;
        /// <summary>
        /// Fired when the focus to a new window has changed. Includes documents and tool windows. 
        /// </summary>
        public event EventHandler<CyWindowFocusChangeEventArgs> WindowFocusChange
        {
            add
            {
                lock (m_lock)
                {
                    m_windowFocusChange += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_windowFocusChange -= value;
                }
            }
        }

        protected virtual void OnWindowFocusChange(CyWindowFocusChangeEventArgs e)
        {
            CyBasic.RaiseEvent(m_windowFocusChange, this, e);
        }

        #region Help Methods
        /// <summary>
        /// Called from OnConfigFilePluginsLoaded, after plugins have loaded.
        /// </summary>
        private void HookupFrameworkDocumentation()
        {
            AddHelp("Welcome.htm");
        }

        protected void AddHelp(string helpTopic)
        {
            CyApp app = CyApp.GetCurrentApp();
            if (app != null)
            {
                // Each call replaces the form's help provider, so the last topic added wins.
                m_form.HelpProvider = CyApp.CreateHelpProvider(m_form, helpTopic, null);
            }
        }
        #endregion // Help methods

        #region Command handlers
        protected virtual void NewFileClicked(object sender, CyCommandClickedEventArgs e)
        {
            // Every registered template is offered. OpenChosenTemplate is called whatever
            // ShowDialog returns, and the dialog decides what to open.
            using (CyNewFileDialog dialog = new CyNewFileDialog(this))
            {
                foreach (ICyListViewItem template in m_newFileTemplates)
                {
                    dialog.AddFileTemplate(template);
                }
                dialog.ShowDialog();
                dialog.OpenChosenTemplate();
            }
        }

        /// <summary>
        /// The dock manager's own context menu is cancelled for framework windows and the window's
        /// menu is shown instead. That window becomes the right-click target, so the validity
        /// refresh and later commands apply to it rather than to the focused window.
        /// </summary>
        protected virtual void DockManager_WindowContextMenu(object sender, TabbedMdiWindowContextMenuEventArgs e)
        {
            CyPopupMenu menu = null;
            if (e.TabbedMdiWindow is CyDocumentWindow)
            {
                CyDocumentWindow docWindow = (CyDocumentWindow)e.TabbedMdiWindow;
                m_rightClickedDoc = docWindow;
                e.Cancel = true;
                menu = docWindow.TabContextMenu;
            }
            else if (e.TabbedMdiWindow is CyToolWindow)
            {
                CyToolWindow toolWindow = (CyToolWindow)e.TabbedMdiWindow;
                m_rightClickedDoc = toolWindow;
                e.Cancel = true;
                menu = toolWindow.CreateContextMenu();
            }

            if (menu != null)
            {
                foreach (BarCommandLink link in menu.CommandLinks)
                {
                    UpdateCommandValidity(link.CommandCore);
                }
                menu.Show(Control.MousePosition);
            }
        }

        protected virtual void MoveToPreviousClicked(object sender, CyCommandClickedEventArgs e)
        {
            if (m_dockManager != null && m_dockManager.SelectedDocument != null)
            {
                m_dockManager.SelectedDocument.MoveToPreviousTabbedMdiContainer();
            }
        }

        protected virtual void MoveToNextClicked(object sender, CyCommandClickedEventArgs e)
        {
            if (m_dockManager != null && m_dockManager.SelectedDocument != null)
            {
                m_dockManager.SelectedDocument.MoveToNextTabbedMdiContainer();
            }
        }

        protected virtual void FileCloseClicked(object sender, CyCommandClickedEventArgs e)
        {
            // A document is closed only if the user agrees to the prompt. A tool window is closed
            // straight away.
            TabbedMdiWindow target = GetRightClickCommandTarget();
            if (target != null)
            {
                if (target is ICyDocument)
                {
                    ICyDocument doc = (ICyDocument)target;
                    bool shouldClose = this.DocumentManager.PromptShouldClose(new ICyLoadedFile[] { doc });
                    if (shouldClose)
                    {
                        this.DocumentManager.Close(new ICyLoadedFile[] { doc });
                    }
                }
                else if (target is ToolWindow)
                {
                    ((ToolWindow)target).Close();
                }
            }
        }

        protected virtual void FileCloseAllButThisClicked(object sender, CyCommandClickedEventArgs e)
        {
            TabbedMdiWindow target = GetRightClickCommandTarget();
            CloseAllExcept(target);
        }

        internal CyErr CloseAllExcept(ICyDocument doc)
        {
            return CloseAllExcept((TabbedMdiWindow)doc);
        }

        /// <summary>
        /// Example: with A, B and C open and B kept, A and C are prompted for and closed by
        /// canonical name. Any other active document windows except B are then closed
        /// programmatically. If the user declines, nothing is closed. When the kept item is not a
        /// document, every open document is closed.
        /// </summary>
        private CyErr CloseAllExcept(TabbedMdiWindow itemToNotClose)
        {
            List<ICyLoadedFile> filesToClose = new List<ICyLoadedFile>();
            ICyDocument[] openDocuments = m_documentManager.GetOpenDocuments();
            ICyDocument docToKeep = itemToNotClose as ICyDocument;
            if (docToKeep != null)
            {
                foreach (ICyDocument doc in openDocuments)
                {
                    if (docToKeep.CanonicalName != doc.CanonicalName)
                    {
                        filesToClose.Add(doc);
                    }
                }
            }
            else
            {
                filesToClose.AddRange(openDocuments);
            }

            if (m_documentManager.PromptShouldClose(filesToClose))
            {
                m_documentManager.Close(filesToClose);
                List<TabbedMdiWindow> windowsToClose = new List<TabbedMdiWindow>();
                foreach (TabbedMdiWindow window in m_dockManager.ActiveDocuments)
                {
                    if (window != itemToNotClose)
                    {
                        windowsToClose.Add(window);
                    }
                }
                foreach (TabbedMdiWindow window in windowsToClose)
                {
                    window.Close(TabbedMdiWindowCloseReason.Programmatic);
                }
            }
            return CyErr.OK;
        }

        protected virtual void FileExitClicked(object sender, CyCommandClickedEventArgs e)
        {
            // Goes through the form's Close, so the FormClosing handling and plugin checks apply
            // to Exit too.
            m_form.Close();
        }

        protected virtual void AutoHideAllClicked(object sender, CyCommandClickedEventArgs e)
        {
            m_dockManager.AutoHideAllToolWindowsDockedInHost();
        }

        protected virtual void HorizontalTabClicked(object sender, CyCommandClickedEventArgs e)
        {
            TabbedMdiWindow target = GetRightClickCommandTarget();
            if (target != null)
            {
                target.MoveToNewHorizontalTabbedMdiContainer();
            }
        }

        protected virtual void VerticalTabClicked(object sender, CyCommandClickedEventArgs e)
        {
            TabbedMdiWindow target = GetRightClickCommandTarget();
            if (target != null)
            {
                target.MoveToNewVerticalTabbedMdiContainer();
            }
        }

        private TabbedMdiWindow GetRightClickCommandTarget()
        {
            // The right-clicked tab comes first, and the selected document is used otherwise. The
            // result is null when neither exists.
            TabbedMdiWindow target = m_rightClickedDoc;
            if (target == null && m_dockManager != null)
            {
                target = m_dockManager.SelectedDocument;
            }
            return target;
        }

        protected virtual void OptionsClicked(object sender, CyCommandClickedEventArgs e)
        {
            // Providers are asked for fresh nodes each time the dialog opens, and null nodes are
            // skipped.
            using (CyOptionsDialog dialog = new CyOptionsDialog())
            {
                foreach (Func<NorleNoFramework, CyOptionsTreeNode> provider in m_toolsOptionsProviders)
                {
                    CyOptionsTreeNode node = provider(this);
                    if (node != null)
                    {
                        dialog.AddNode(node);
                    }
                }
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Discards every stored layout in memory and in settings, then reloads. The reload takes
        /// the default path, and the current layout is not saved first.
        /// </summary>
        protected virtual void ResetLayoutClicked(object sender, CyCommandClickedEventArgs e)
        {
            m_inMemoryToolWindowLayout.Clear();
            m_inMemoryToolBarLayout.Clear();
            FrameworkSettings.DockLayoutKeys = null;
            FrameworkSettings.DockLayoutValues = null;
            FrameworkSettings.BarLayoutKeys = null;
            FrameworkSettings.BarLayoutValues = null;
            ReloadCurrentPerspective();
        }
        #endregion

        #region ICyCommandTarget
        public void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e)
        {
            // Calls the handler directly on the calling thread.
            handler(sender, e);
        }

        public bool IsValid(CyCommandID commandId)
        {
            // Menu headings and the commands the framework always supports are valid in every
            // state.
            if (commandId == MenuEditId || commandId == MenuFileId || commandId == MenuNewId ||
                commandId == MenuOpenId || commandId == MenuOtherWindowsId || commandId == MenuToolsId ||
                commandId == MenuViewId || commandId == MenuWindowId || commandId == HelpId ||
                commandId == DocumentationsId || commandId == RegisterId || commandId == SupportId ||
                commandId == CyCommandIDs.FileExit || commandId == CyCommandIDs.ToolsOptions ||
                commandId == CyCommandIDs.FileNew || commandId == ResetLayoutId)
            {
                return true;
            }
            if (commandId == CyCommandIDs.FileClose)
            {
                return GetRightClickCommandTarget() != null;
            }
            if (commandId == CyCommandIDs.WindowCloseAllButThis)
            {
                // Needs more than one active document and a target, because otherwise there is
                // nothing else to close.
                return m_dockManager.ActiveDocuments.Count > 1 && GetRightClickCommandTarget() != null;
            }
            if (commandId == CyCommandIDs.WindowNewVerticalTabGroup)
            {
                return IsMenuItemEnabled(TabbedMdiWindowContextMenuItemType.NewVerticalTabGroup);
            }
            if (commandId == CyCommandIDs.WindowMoveToNextTabGroup)
            {
                return IsMenuItemEnabled(TabbedMdiWindowContextMenuItemType.MoveToNextTabGroup);
            }
            if (commandId == CyCommandIDs.WindowMoveToPreviousTabGroup)
            {
                return IsMenuItemEnabled(TabbedMdiWindowContextMenuItemType.MoveToPreviousTabGroup);
            }
            if (commandId == CyCommandIDs.WindowNewHorizontalTabGroup)
            {
                return IsMenuItemEnabled(TabbedMdiWindowContextMenuItemType.NewHorizontalTabGroup);
            }
            if (commandId == CyCommandIDs.WindowAutoHideAll)
            {
                // Valid when at least one tool window is dockable, inside or outside the host, and
                // could therefore be auto-hidden.
                foreach (ToolWindow window in m_dockManager.ToolWindows)
                {
                    if (window.State == ToolWindowState.DockableInsideHost || window.State == ToolWindowState.DockableOutsideHost)
                    {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        private bool IsMenuItemEnabled(TabbedMdiWindowContextMenuItemType item)
        {
            // Asks the target tab itself whether the context menu item would be enabled.
            TabbedMdiWindow target = GetRightClickCommandTarget();
            return target != null && target.IsMenuItemEnabled(item);
        }
        #endregion

        #region IEnumerable
        public IEnumerator<ICyEditorFactory> GetEnumerator()
        {
            // Enumerating the framework yields the editor factories registered with the master
            // factory.
            return m_masterFactory.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_masterFactory.GetEnumerator();
        }
        #endregion

        #region IDisposable
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only an explicit Dispose releases anything. The timer and handlers are released before
        /// the form is disposed, and the editor factories after it. The finalizer path does
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                // Resets a static counter shared by all CyDockableToolBar instances.
                CyDockableToolBar.pvt_resetCount();
                m_findReplaceMgr.Dispose();
                m_updateCommandsTimer.Stop();
                m_updateCommandsTimer.Tick -= m_updateCommandsTimer_Tick;
                m_updateCommandsTimer.Dispose();
                PreFormDispose();
                m_form.DragDrop -= new DragEventHandler(m_form_DragDrop);
                m_form.DragEnter -= new DragEventHandler(m_form_DragEnter);
                m_form.DragOver -= new DragEventHandler(m_form_DragOver);
                m_form.FormClosing -= new FormClosingEventHandler(FormClosing);
                m_form.FormClosed -= new FormClosedEventHandler(FormClosed);
                m_form.Resize -= new System.EventHandler(m_form_Resize);
                m_form.Activated -= new System.EventHandler(FormActivated);
                m_form.Deactivate -= new System.EventHandler(FormDeactivate);
                m_form.Dispose();
                Application.Idle -= new EventHandler(ApplicationIdled);
                Application.ApplicationExit -= new EventHandler(ApplicationExited);
                foreach (ICyEditorFactory factory in m_masterFactory)
                {
                    factory.Dispose();
                }
                m_commandHandlers.Clear();
            }
        }

        ~NorleNoFramework()
        {
            Dispose(false);
        }
        #endregion

        #region Title bar
        /// <summary>
        /// The text goes into the list for its priority, and the title is rebuilt at once. Other
        /// priorities are not stored.
        /// </summary>
        internal void pvt_RegisterTitlebarText(NorleNoTitleBarText text)
        {
            switch (text.TextPriority)
            {
                case NorleNoTitleBarText.CyTextPriority.Primary:
                    m_primaryTitlebarText.Add(text);
                    break;
                case NorleNoTitleBarText.CyTextPriority.Secondary:
                    m_secondaryTitlebarText.Add(text);
                    break;
            }
            UpdateTitlebar();
        }

        internal void pvt_UnregisterTitlebarText(NorleNoTitleBarText text)
        {
            switch (text.TextPriority)
            {
                case NorleNoTitleBarText.CyTextPriority.Primary:
                    m_primaryTitlebarText.Remove(text);
                    break;
                case NorleNoTitleBarText.CyTextPriority.Secondary:
                    m_secondaryTitlebarText.Remove(text);
                    break;
            }
            UpdateTitlebar();
        }

        /// <summary>
        /// Example: primary text "Proj", application text "Tool" and secondary text " [a.c]" give
        /// "Proj - Tool  [a.c]". Without primary text the title starts with the application text.
        /// Calls from other threads are marshalled to the UI thread.
        /// </summary>
        private void UpdateTitlebar()
        {
            CyApp app = CyApp.GetCurrentApp();
            if (app.IsGraphical)
            {
                if (app.InvokeRequired)
                {
                    app.Invoke(new MethodInvoker(UpdateTitlebar), new object[0]);
                    return;
                }

                string primaryText = m_primaryTitlebarText.Count > 0 ? m_primaryTitlebarText[m_primaryTitlebarText.Count - 1].Text : string.Empty;
                string secondaryText = m_secondaryTitlebarText.Count > 0 ? m_secondaryTitlebarText[m_secondaryTitlebarText.Count - 1].Text : string.Empty;
                string title = primaryText != string.Empty ? string.Format("{0} - ", primaryText) : string.Empty;
                title += string.Format("{0} {1}", app.AppText, secondaryText);
                Form.Text = title;
            }
        }

        /// <summary>
        /// The previous document title is disposed first. A canonical name is shortened with a
        /// limit of 75 before it goes in brackets; otherwise the short name is used.
        /// </summary>
        private void UpdateSelectedDocTitle()
        {
            if (m_titleText != null && !m_titleText.IsDisposed)
            {
                m_titleText.Dispose();
            }

            string docText = string.Empty;
            ICyDocument doc = SelectedDocument;
            if (doc != null)
            {
                if (!string.IsNullOrEmpty(doc.CanonicalName))
                {
                    docText = " [" + CyPathUtil.ShortenPath(doc.CanonicalName, 75) + "]";
                }
                else
                {
                    docText = " [" + doc.ShortName + "]";
                }
            }
            m_titleText = new NorleNoTitleBarText(this, docText, NorleNoTitleBarText.CyTextPriority.Secondary);
        }
        #endregion

        /// <summary>
        /// Finds the menu link reached by following the given path of command ids from the main menu.
        /// </summary>
        /// <returns>null if the path does not lead to a menu link</returns>
        public BarCommandLink GetMenuLink(List<CyCommandID> idPath)
        {
            // Follows the command IDs' full names from the main menu down through popup links. The
            // result is null if a step is missing or an intermediate link is not a popup.
            BarCommandLink link = null;
            int index = 0;
            if (m_barManager.MenuBar.CommandLinks.Contains(idPath[index].FullName))
            {
                link = m_barManager.MenuBar.CommandLinks[idPath[index].FullName];
                for (index++; index < idPath.Count; index++)
                {
                    BarPopupButtonLink popupLink = link as BarPopupButtonLink;
                    if (popupLink == null || !popupLink.CommandLinks.Contains(idPath[index].FullName))
                    {
                        return null;
                    }
                    link = popupLink.CommandLinks[idPath[index].FullName];
                }
            }
            return link;
        }

        /// <summary>
        /// Shows a color dialog that keeps the user's custom colors between uses.
        /// </summary>
        public CyRsltOrErr<Color> PromptForCustomColor(IWin32Window owner, Color currentColor)
        {
            // Custom colors are read from settings and written back only when the user presses OK.
            // An empty current color leaves the dialog's default, and a null owner falls back to
            // the form.
            using (ColorDialog dialog = new ColorDialog())
            {
                dialog.AllowFullOpen = true;
                dialog.FullOpen = true;
                if (!currentColor.IsEmpty)
                {
                    dialog.Color = currentColor;
                }
                if (FrameworkSettings.CustomColors != null)
                {
                    dialog.CustomColors = FrameworkSettings.CustomColors;
                }
                if (dialog.ShowDialog(owner ?? m_form) == DialogResult.OK)
                {
                    FrameworkSettings.CustomColors = dialog.CustomColors;
                    return new CyRsltOrErr<Color>(dialog.Color);
                }
                return new CyRsltOrErr<Color>(new CyErr("User canceled."));
            }
        }

        public void SetAchievementSupporter(ICyAchievementSupport achievement)
        {
            // Stored on this instance. LogAchievement only uses the supporter of the framework
            // assigned to MainFramework.
            m_achievement = achievement;
        }

        /// <summary>
        /// Returns false when there is no main framework or it has no supporter, so callers can
        /// tell whether the achievement was logged.
        /// </summary>
        public static bool LogAchievement(CyAchievements ac)
        {
            if (MainFramework != null && MainFramework.m_achievement != null)
            {
                MainFramework.m_achievement.LogAchievement(ac);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shared by every CyUniqueID the framework creates, combined with m_name and a label.
        /// </summary>
        private static readonly System.Guid m_guid = new Guid("{69BFC5E4-83EF-49b5-B614-3D799808627D}");
        public static readonly CyUniqueID FindReplaceToolbarID = new CyUniqueID(NorleNoFramework.m_name, m_guid, "Find Replace");
        private static readonly CyUniqueID m_standardToolbarID = new CyUniqueID(NorleNoFramework.m_name, m_guid, "Standard");
        private static readonly CyUniqueID m_viewToolbarID = new CyUniqueID(NorleNoFramework.m_name, m_guid, "View");

        // menu command ids
        private static readonly CyCommandID m_menuNewId = CyCommandID.ObtainID("Menu", "New");
        /// <summary>
        /// Each ID combines a category and a name. Its full name is the key used to find the
        /// command in the bar manager.
        /// </summary>
        private static readonly CyCommandID m_menuOpenId = CyCommandID.ObtainID("Menu", "Open");
        private static readonly CyCommandID m_menuProjectCopyAsId = CyCommandID.ObtainID("Menu", "Copy Project As");
        private static readonly CyCommandID m_menuFileId = CyCommandID.ObtainID("Menu", "File");
        private static readonly CyCommandID m_menuEditId = CyCommandID.ObtainID("Menu", "Edit");
        private static readonly CyCommandID m_menuViewId = CyCommandID.ObtainID("Menu", "View");
        private static readonly CyCommandID m_menuToolsId = CyCommandID.ObtainID("Menu", "Tools");
        private static readonly CyCommandID m_menuWindowId = CyCommandID.ObtainID("Menu", "Window");

        private static readonly CyCommandID m_viewZoomTo400 = CyCommandID.ObtainID("Zoom To", "Zoom To 400");
        private static readonly CyCommandID m_viewZoomTo200 = CyCommandID.ObtainID("Zoom To", "Zoom To 200");
        private static readonly CyCommandID m_viewZoomTo150 = CyCommandID.ObtainID("Zoom To", "Zoom To 150");
        private static readonly CyCommandID m_viewZoomTo100 = CyCommandID.ObtainID("Zoom To", "Zoom To 100");
        private static readonly CyCommandID m_viewZoomTo75 = CyCommandID.ObtainID("Zoom To", "Zoom To 75");
        private static readonly CyCommandID m_viewZoomTo50 = CyCommandID.ObtainID("Zoom TO", "Zoom To 50");
        private static readonly CyCommandID m_viewZoomToPage = CyCommandID.ObtainID("Zoom To", "Page");
        private static readonly CyCommandID m_viewZoomToSelection = CyCommandID.ObtainID("Zoom To", "Selection");

        private static readonly CyCommandID m_menuOtherWindowsId = CyCommandID.ObtainID("Menu", "Other Windows");

        private static readonly CyCommandID m_editAdvancedId = CyCommandID.ObtainID("Edit", "Advanced");
        private static readonly CyCommandID m_editOutliningId = CyCommandID.ObtainID("Edit", "Outlining");
        private static readonly CyCommandID m_editIntellisenseId = CyCommandID.ObtainID("Edit", "Snippets");

        /// <summary>
        /// Public so other code can raise or handle Reset Layout. The framework registers
        /// ResetLayoutClicked for it in its constructor.
        /// </summary>
        public static readonly CyCommandID ResetLayoutId = CyCommandID.ObtainID("Window", "Reset Layout");

        private static readonly CyCommandID m_helpHelpID = CyCommandID.ObtainID("Help", "Help");
        private static readonly CyCommandID m_helpJapaneseTranslations = CyCommandID.ObtainID("Help", "Japanese Translations");
        private static readonly CyCommandID m_helpChineseTranslations = CyCommandID.ObtainID("Help", "Chinese Translations");
        private static readonly CyCommandID m_helpGccDocumentation = CyCommandID.ObtainID("Help", "GCC Documentation");
        private static readonly CyCommandID m_systemRefID = CyCommandID.ObtainID("Help", "System Reference");
        private static readonly CyCommandID m_menuDocumentationsID = CyCommandID.ObtainID("Help", "Documentation");
        private static readonly CyCommandID m_registerID = CyCommandID.ObtainID("Help", "Register");
        private static readonly CyCommandID m_supportID = CyCommandID.ObtainID("Help", "Support");

        public static CyCommandID MenuNewId { get { return m_menuNewId; } }
        public static CyCommandID MenuOpenId { get { return m_menuOpenId; } }
        public static CyCommandID MenuProjectCopyAs { get { return m_menuProjectCopyAsId; } }
        public static CyCommandID MenuFileId { get { return m_menuFileId; } }
        public static CyCommandID MenuEditId { get { return m_menuEditId; } }
        public static CyCommandID MenuViewId { get { return m_menuViewId; } }
        public static CyCommandID MenuToolsId { get { return m_menuToolsId; } }
        public static CyCommandID MenuWindowId { get { return m_menuWindowId; } }
        public static CyCommandID ViewZoomTo400 { get { return m_viewZoomTo400; } }
        public static CyCommandID ViewZoomTo200 { get { return m_viewZoomTo200; } }
        public static CyCommandID ViewZoomTo150 { get { return m_viewZoomTo150; } }
        public static CyCommandID ViewZoomTo100 { get { return m_viewZoomTo100; } }
        public static CyCommandID ViewZoomTo75 { get { return m_viewZoomTo75; } }
        public static CyCommandID ViewZoomTo50 { get { return m_viewZoomTo50; } }
        public static CyCommandID ViewZoomToPage { get { return m_viewZoomToPage; } }
        public static CyCommandID ViewZoomToSelection { get { return m_viewZoomToSelection; } }
        public static CyCommandID MenuOtherWindowsId { get { return m_menuOtherWindowsId; } }
        public static CyCommandID EditAdvancedId { get { return m_editAdvancedId; } }
        public static CyCommandID EditOutliningId { get { return m_editOutliningId; } }
        public static CyCommandID EditIntellisenseId { get { return m_editIntellisenseId; } }
        public static CyCommandID HelpId { get { return m_helpHelpID; } }
        public static CyCommandID JapaneseLanguageId { get { return m_helpJapaneseTranslations; } }
        public static CyCommandID ChineseLanguageId { get { return m_helpChineseTranslations; } }
        public static CyCommandID GccDocumentationId { get { return m_helpGccDocumentation; } }
        public static CyCommandID SystemRefId { get { return m_systemRefID; } }
        public static CyCommandID DocumentationsId { get { return m_menuDocumentationsID; } }
        public static CyCommandID RegisterId { get { return m_registerID; } }
        public static CyCommandID SupportId { get { return m_supportID; } }

        /// <summary>
        /// Set through MainFramework, and read by LogAchievement and by plugins that need the
        /// running framework.
        /// </summary>
        private static NorleNoFramework m_mainFramework = null;

        /// <summary>
        /// Created in the constructor. It defers OnSelectedDocumentChanged work while a suspension
        /// is open.
        /// </summary>
        private CySuspendResumeMethod m_suspendMgr;

        private ICyAchievementSupport m_achievement;
    }
}
