using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    /// <summary>
    /// Hosts automation of the program: the automation app and the data file given with
    /// "-.automator" on the command line.
    /// </summary>
    public class CyAutoHost
    {
        private readonly NorleNoFramework m_framework;
        private readonly CyAutoApp m_app = new CyAutoApp();

        public CyAutoHost(NorleNoFramework framework)
        {
            m_framework = framework;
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
        }
    }
}
