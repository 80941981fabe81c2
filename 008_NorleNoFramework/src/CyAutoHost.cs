using System;
using System.IO;
using System.Linq;
using System.Reflection;
using NorleNo.Common.Base;
using NorleNo.JalneMex;

namespace NorleNo.Framework
{
    /// <summary>
    /// Hosts automation of the program: the automation app and the data file given with
    /// "-.automator" on the command line. The data file's first line that is not blank names the
    /// automation plug-in assembly, relative to the file; its public ICyAutoPlugin classes run
    /// on the main window's thread once the program is idle.
    /// </summary>
    public class CyAutoHost
    {
        private readonly NorleNoFramework m_framework;
        private readonly CyAutoApp m_app;

        public CyAutoHost(NorleNoFramework framework)
        {
            m_framework = framework;
            m_app = new CyAutoApp(framework);
        }

        public CyAutoApp AutomationApp { get { return m_app; } }

        /// <summary>
        /// The automation data file being processed, or null.
        /// </summary>
        public string AutomationDataFile { get; private set; }

        public void ProcessAutomationArgument(string dataFilePath)
        {
            AutomationDataFile = dataFilePath;
            CyApp.CurrentMsgMgr.WriteLine("Automation data file: {0}", dataFilePath);
            m_framework.Idle += RunAutomation;
        }

        /// <summary>
        /// Runs the plug-ins when the framework is idle, on the main window's thread.
        /// </summary>
        private void RunAutomation(object sender, EventArgs e)
        {
            m_framework.Idle -= RunAutomation;
            CyStsMsgMgr msgMgr = CyApp.CurrentMsgMgr;
            string dataFile = AutomationDataFile;
            string pluginPath;
            try
            {
                dataFile = Path.GetFullPath(dataFile);
                pluginPath = File.ReadAllLines(dataFile).Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0);
            }
            catch (Exception ex)
            {
                fmk.ErrorOpeningFile(msgMgr, dataFile, ex.Message);
                return;
            }
            if (pluginPath == null)
            {
                fmk.AutomationFailed(msgMgr, dataFile, "The file names no automation plug-in.");
                return;
            }
            pluginPath = Path.Combine(Path.GetDirectoryName(dataFile), pluginPath);
            Type[] types;
            try
            {
                types = Assembly.LoadFrom(pluginPath).GetExportedTypes()
                    .Where(t => t.IsClass && !t.IsAbstract && typeof(ICyAutoPlugin).IsAssignableFrom(t)).ToArray();
            }
            catch (Exception ex)
            {
                fmk.ErrorOpeningFile(msgMgr, pluginPath, ex.Message);
                return;
            }
            if (types.Length == 0)
            {
                fmk.AutomationFailed(msgMgr, dataFile, string.Format("\"{0}\" holds no automation plug-in.", pluginPath));
            }
            foreach (Type type in types)
            {
                try
                {
                    ICyAutoPlugin plugin = (ICyAutoPlugin)Activator.CreateInstance(type);
                    try
                    {
                        plugin.Initialize(m_app);
                        plugin.Execute(m_app);
                    }
                    finally
                    {
                        plugin.Cleanup();
                    }
                }
                catch (Exception ex)
                {
                    fmk.AutomationFailed(msgMgr, dataFile, string.Format("{0}: {1}", type.FullName, ex.GetBaseException().Message));
                }
            }
        }
    }
}
