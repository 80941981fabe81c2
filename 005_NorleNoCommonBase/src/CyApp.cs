using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// The application object: one per process, created at program start; holds the install
    /// location, command line, message manager, settings and the shared data repository.
    /// </summary>
    public class CyApp
    {
        private static CyApp m_current;
        private static readonly Dictionary<Type, ApplicationSettingsBase> m_settings = new Dictionary<Type, ApplicationSettingsBase>();

        private readonly string[] m_args;
        private readonly Dictionary<string, object> m_dataRepository = new Dictionary<string, object>();
        private CyStsMsgMgr m_msgMgr = new CyStsMsgMgr();
        private readonly CyPathUtil m_pathUtil = new CyPathUtil();

        public CyApp(string[] args)
        {
            m_args = args ?? new string[0];
            m_current = this;
        }

        public static CyApp GetCurrentApp()
        {
            return m_current;
        }

        public static CyApp Current
        {
            get { return m_current; }
        }

        /// <summary>
        /// The message manager of the current app.
        /// </summary>
        public static CyStsMsgMgr CurrentMsgMgr
        {
            get { return m_current != null ? m_current.MessageManager : null; }
        }

        /// <summary>
        /// Level of the usage data reported at exit; below 1 nothing is reported.
        /// </summary>
        public static int ReportingLevel { get; set; }

        /// <summary>
        /// Folder of the user's application data (where the settings files are kept).
        /// </summary>
        public static string AppDataPath
        {
            get { return CyLocalFileSettingsProvider.SettingsFolder; }
        }

        /// <summary>
        /// Registry key (under HKLM) below which the installed companion programs record their versions.
        /// </summary>
        public const string LiveUpdateClientsRegPath = @"SOFTWARE\NorleNo\LiveUpdate\Clients";

        /// <summary>
        /// Folder of the installed program (the folder this assembly was loaded from, also when
        /// the runtime runs a shadow copy).
        /// </summary>
        public string InstallLocation
        {
            get { return Path.GetDirectoryName(new Uri(typeof(CyApp).Assembly.CodeBase).LocalPath); }
        }

        public string ExecutableName
        {
            get
            {
                Assembly entry = Assembly.GetEntryAssembly();
                return entry != null ? Path.GetFileNameWithoutExtension(entry.Location) : AppDomain.CurrentDomain.FriendlyName;
            }
        }

        public Version AppVersion
        {
            get { return typeof(CyApp).Assembly.GetName().Version; }
        }

        public string AppVersionText { get; set; } = "";

        public string ProductName { get; set; } = "NorleNo";

        public string AppMarketingProductNameWithVersion
        {
            get { return ProductName + " " + AppVersion.ToString(2); }
        }

        public CyStsMsgMgr MessageManager
        {
            get { return m_msgMgr; }
            set { m_msgMgr = value; }
        }

        public string[] CommandLineArgs
        {
            get { return m_args; }
        }

        public bool ContainsCommandLineArg(string arg)
        {
            return m_args.Contains(arg, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Objects shared between the plug-ins, by key.
        /// </summary>
        public Dictionary<string, object> DataRepository
        {
            get { return m_dataRepository; }
        }

        public CyLogMgr LogMgr { get; set; } = new CyLogMgr();

        /// <summary>
        /// True when the app shows the IDE's windows (the program sets it); false for tools and tests.
        /// </summary>
        public bool IsGraphical { get; set; }

        public bool IsUnitTest { get; set; }

        public bool IsNightlyBuild { get; set; }

        public static bool IsDeveloperBuild { get; set; }

        private readonly HashSet<CyAppFeatureCfg> m_featureCfgs = new HashSet<CyAppFeatureCfg>();

        public bool IsFeatureCfgSet(CyAppFeatureCfg cfg)
        {
            return m_featureCfgs.Contains(cfg);
        }

        /// <summary>
        /// The program's name in the main window's title.
        /// </summary>
        public string AppText
        {
            get { return ProductName; }
        }

        private readonly CyRfrMgr m_rfrMgr = new CyRfrMgr();

        public CyRfrMgr RfrMgr
        {
            get { return m_rfrMgr; }
        }

        private static Guid m_userRegistrationID = Guid.NewGuid();

        /// <summary>
        /// The id under which this user's installation is registered.
        /// </summary>
        public static Guid UserRegistrationID
        {
            get { return m_userRegistrationID; }
        }

        public CyPathUtil PathUtil
        {
            get { return m_pathUtil; }
        }

        /// <summary>
        /// The main window; null until the framework sets it.
        /// </summary>
        public Form AppForm { get; set; }

        public bool InvokeRequired
        {
            get { return AppForm != null && !AppForm.IsDisposed && AppForm.InvokeRequired; }
        }

        public IAsyncResult BeginInvoke(Delegate method, params object[] args)
        {
            return AppForm.BeginInvoke(method, args);
        }

        public object Invoke(Delegate method, params object[] args)
        {
            return AppForm.Invoke(method, args);
        }

        /// <summary>
        /// Returns the one settings object of type T, loading it on first use.
        /// </summary>
        public static T AquireSettings<T>() where T : ApplicationSettingsBase, new()
        {
            lock (m_settings)
            {
                ApplicationSettingsBase s;
                if (!m_settings.TryGetValue(typeof(T), out s))
                {
                    s = new T();
                    m_settings.Add(typeof(T), s);
                }
                return (T)s;
            }
        }

        /// <summary>
        /// Saves every settings object in use; the program calls it when it ends.
        /// </summary>
        public static void SaveAllSettings()
        {
            lock (m_settings)
            {
                foreach (ApplicationSettingsBase settings in m_settings.Values)
                {
                    settings.Save();
                }
            }
        }

        public static CyHelpProvider CreateHelpProvider(Control ctl, string helpTopic, HelpEventHandler handler)
        {
            return new CyHelpProvider(ctl, helpTopic, handler);
        }

        /// <summary>
        /// Ties a control's F1 help to a topic of the program's help file.
        /// </summary>
        public class CyHelpProvider : IDisposable
        {
            private readonly Control m_ctl;
            private readonly HelpEventHandler m_handler;
            private string m_topic;

            public CyHelpProvider(Control ctl, string helpTopic, HelpEventHandler handler)
            {
                m_ctl = ctl;
                m_topic = helpTopic;
                m_handler = handler;
                if (m_handler != null)
                {
                    m_ctl.HelpRequested += m_handler;
                }
            }

            public string HelpFile
            {
                get
                {
                    CyApp app = GetCurrentApp();
                    string dir = app != null ? app.InstallLocation : AppDomain.CurrentDomain.BaseDirectory;
                    return Path.Combine(dir, "help", "NorleNo.chm");
                }
            }

            public void ChangeHelpTopic(string helpTopic)
            {
                m_topic = helpTopic;
            }

            public bool ShowHelp()
            {
                if (string.IsNullOrEmpty(m_topic) || !File.Exists(HelpFile))
                {
                    return false;
                }
                Help.ShowHelp(m_ctl, HelpFile, HelpNavigator.Topic, m_topic);
                return true;
            }

            public void Dispose()
            {
                if (m_handler != null)
                {
                    m_ctl.HelpRequested -= m_handler;
                }
            }
        }
    }
}
