/*
 * Gives typed access to the ARM back end's localized strings. Each property looks up its key
 * through one shared ResourceManager, which is built on first use from the
 * "NorleNo.Common.Debugger.ARM.resource" resources embedded in this assembly. Lookups use the
 * current UI culture.
 */
using System.Resources;

namespace NorleNo.Common.Debugger.ARM
{
    /// <summary>
    /// The ARM back end's strings (resource.resx).
    /// </summary>
    internal static class resource
    {
        /// <summary>
        /// Null until the ResourceManager getter first runs; after that it holds the same manager
        /// for the life of the process.
        /// </summary>
        private static ResourceManager m_resourceManager;

        internal static ResourceManager ResourceManager
        {
            // The ?? operator builds the manager only while the field is still null; if a key is
            // missing from the resources, GetString returns null.
            get { return m_resourceManager ?? (m_resourceManager = new ResourceManager("NorleNo.Common.Debugger.ARM.resource", typeof(resource).Assembly)); }
        }

        internal static string HardwareMemoryDesc { get { return ResourceManager.GetString("HardwareMemoryDesc"); } }
        internal static string HardwareMemoryTitle { get { return ResourceManager.GetString("HardwareMemoryTitle"); } }
        internal static string TargetAcquired { get { return ResourceManager.GetString("TargetAcquired"); } }
        internal static string TargetCypressId { get { return ResourceManager.GetString("TargetCypressId"); } }
        internal static string TargetErrorAddress { get { return ResourceManager.GetString("TargetErrorAddress"); } }
        internal static string TargetRevision { get { return ResourceManager.GetString("TargetRevision"); } }
        internal static string TargetSiliconId { get { return ResourceManager.GetString("TargetSiliconId"); } }
        internal static string TargetUnacquired { get { return ResourceManager.GetString("TargetUnacquired"); } }
    }
}
