/*
 * Supplies the plug-in's display strings. Each property looks up the resource key of the same name
 * through one shared ResourceManager, which is created on first use and then reused.
 */
using System.Resources;

namespace NorleNo.Common.Transport.PPDeviceIO
{
    /// <summary>
    /// The plug-in's strings (cyppioresource.resx).
    /// </summary>
    internal static class cyppioresource
    {
        private static ResourceManager m_resourceManager;

        internal static ResourceManager ResourceManager
        {
            // The manager is created on the first access and kept after that. Its base name must
            // match the embedded resource's full name, or every GetString call throws
            // MissingManifestResourceException.
            get { return m_resourceManager ?? (m_resourceManager = new ResourceManager("NorleNo.Common.Transport.PPDeviceIO.cyppioresource", typeof(cyppioresource).Assembly)); }
        }

        /// <summary>
        /// GetString uses the current UI culture and returns null for a key the resource does not
        /// contain.
        /// </summary>
        internal static string PluginName { get { return ResourceManager.GetString("PluginName"); } }
        internal static string PluginCompany { get { return ResourceManager.GetString("PluginCompany"); } }
        internal static string PluginDesc { get { return ResourceManager.GetString("PluginDesc"); } }
        internal static string ProgrammerName { get { return ResourceManager.GetString("ProgrammerName"); } }
        internal static string ProgrammerErrorStart { get { return ResourceManager.GetString("ProgrammerErrorStart"); } }
        internal static string ProgrammerErrorException { get { return ResourceManager.GetString("ProgrammerErrorException"); } }
        internal static string ProgrammerStatusAborted { get { return ResourceManager.GetString("ProgrammerStatusAborted"); } }
        internal static string ProgrammerStatusFinished { get { return ResourceManager.GetString("ProgrammerStatusFinished"); } }
        internal static string ProgrammerErrorExternal { get { return ResourceManager.GetString("ProgrammerErrorExternal"); } }
        internal static string ConfigureChannelTitle { get { return ResourceManager.GetString("ConfigureChannelTitle"); } }
        internal static string PortVersion { get { return ResourceManager.GetString("PortVersion"); } }
    }
}
