using System;
using System.IO;
using System.Text;
using System.Resources;
using System.Globalization;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Lazily loaded resource set for one module's status messages.
    /// </summary>
    public class CyStsMsgMod
    {
        public string ModuleName
        {
            get { return m_moduleName; }
        }
        public string ModuleFileName
        {
            get { return m_moduleFile; }
        }

        public string ModuleResourceName
        {
            get { return m_moduleResource; }
        }

        private string m_moduleName;
        private string m_moduleFile;
        private string m_moduleResource;
        private ResourceManager m_resMgr;
        private bool m_isAssemblyLoaded;

        public CyStsMsgMod(string name)
        {
            m_moduleName = name;
            // Lower-cased module name plus ".resources", checked as a file in the current
            // directory.
            m_moduleResource = m_moduleName.ToLower() + ".resources";
            m_resMgr = null;
            m_isAssemblyLoaded = false;
        }

        /// <summary>
        /// Loads all the resource files.
        /// We need to delayload the resource files cause resoures files are not available when compiler is executing this module.
        /// </summary>
        private bool LoadResource()
        {
            // A missing file leaves the module unloaded, so each later lookup checks again.
            if (!File.Exists(m_moduleResource))
                return false;

            // Base name is the lower-cased module name, matching the file checked above.
            m_resMgr = ResourceManager.CreateFileBasedResourceManager(m_moduleName.ToLower(), Directory.GetCurrentDirectory(), null);
            m_isAssemblyLoaded = true;

            return true;
        }

        /// <summary>
        /// Gets Localized strings from loaded resource file.
        /// </summary>
        /// <param name="msgId">Message Id</param>
        /// <param name="culture">Local in which it needs to be get</param>
        /// <returns>Localized string</returns>
        public string GetLocalizedSummary(string msgId, CultureInfo culture)
        {
            // Null means the resource file could not be found; a missing key also gives null.
            if (!m_isAssemblyLoaded)
                if (!LoadResource())
                    return null;
     
            return m_resMgr.GetString(msgId, culture);
        }

        public string GetLocalizedDesc(string msgId, CultureInfo culture)
        {
            if (!m_isAssemblyLoaded)
                if (!LoadResource())
                    return null;

            // Descriptions are stored under the message id with the "_desc" suffix.
            string descMsgId = msgId + "_desc";
            return m_resMgr.GetString(descMsgId, culture);
        }
    }
}
