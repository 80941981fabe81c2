/*
 * Exposes the source control property-name strings from the SCCMgr Resource1 resource set, through
 * a ResourceManager created on first use; each property looks up a key equal to its own name on
 * every read.
 */
using System.Resources;

namespace NorleNo.Framework.SCCMgr
{
    /// <summary>
    /// The source control strings (SCCMgr/Resource1.resx).
    /// </summary>
    internal static class Resource1
    {
        private static ResourceManager m_resourceManager;

        internal static ResourceManager ResourceManager
        {
            // The base name differs from the framework-level Resource1, so the two same-named
            // classes read separate resource sets.
            get { return m_resourceManager ?? (m_resourceManager = new ResourceManager("NorleNo.Framework.SCCMgr.Resource1", typeof(Resource1).Assembly)); }
        }

        internal static string LogSCCActionsPropName { get { return ResourceManager.GetString("LogSCCActionsPropName"); } }
        internal static string AddOutputToSCCPropName { get { return ResourceManager.GetString("AddOutputToSCCPropName"); } }
        internal static string PromptAddOutputToSCCPropName { get { return ResourceManager.GetString("PromptAddOutputToSCCPropName"); } }
    }
}
