/*
 * Gives typed access to the library's localized strings. Each property looks up its key in one
 * resource table through a ResourceManager that is created on first use. The lookup uses Culture,
 * and a null Culture makes ResourceManager use the current UI culture.
 */
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Button texts and XML messages of the base library (in CyCmBaseResources.resx).
    /// </summary>
    internal class CyCmBaseResources
    {
        /// <summary>
        /// Set on the first read of ResourceManager; use the property rather than this field.
        /// </summary>
        private static ResourceManager m_resMgr;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (m_resMgr == null)
                {
                    // The base name must match the embedded resource's name, or every lookup
                    // throws MissingManifestResourceException.
                    m_resMgr = new ResourceManager("NorleNo.Common.Base.CyCmBaseResources", typeof(CyCmBaseResources).Assembly);
                }
                return m_resMgr;
            }
        }

        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// Each getter returns null when its key is missing from the table.
        /// </summary>
        internal static string BackButtonText { get { return ResourceManager.GetString("BackButtonText", Culture); } }

        internal static string FinishButtonText { get { return ResourceManager.GetString("FinishButtonText", Culture); } }

        internal static string HelpButtonText { get { return ResourceManager.GetString("HelpButtonText", Culture); } }

        internal static string NextButtonText { get { return ResourceManager.GetString("NextButtonText", Culture); } }

        internal static string NoButtonText { get { return ResourceManager.GetString("NoButtonText", Culture); } }

        internal static string RetryButtonText { get { return ResourceManager.GetString("RetryButtonText", Culture); } }

        internal static string XmlVersionInfoMalformedCustom { get { return ResourceManager.GetString("XmlVersionInfoMalformedCustom", Culture); } }

        internal static string XmlVersionInfoMalformedDefault { get { return ResourceManager.GetString("XmlVersionInfoMalformedDefault", Culture); } }
    }
}
