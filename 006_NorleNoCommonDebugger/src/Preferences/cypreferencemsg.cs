/*
 * Returns the preference strings of an embedded resource set by key. The ResourceManager is built
 * on first use, and every property looks its string up again on each read, in the language chosen
 * by Culture.
 */
using System.Globalization;
using System.Resources;

namespace NorleNo.Common.Debugger.Preferences
{
    /// <summary>
    /// Strings of the debugger (in cypreferencemsg.resx).
    /// </summary>
    internal class cypreferencemsg
    {
        private static ResourceManager m_resMgr;

        internal static ResourceManager ResourceManager
        {
            get
            {
                // The manager is created on the first read of ResourceManager, not when the class
                // loads.
                if (m_resMgr == null)
                {
                    // The base name must match the name of the embedded resources in this class's
                    // assembly, or no string can be found.
                    m_resMgr = new ResourceManager("NorleNo.Common.Debugger.Preferences.cypreferencemsg", typeof(cypreferencemsg).Assembly);
                }
                return m_resMgr;
            }
        }

        /// <summary>
        /// When Culture is null, ResourceManager.GetString uses the thread's current UI culture.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// GetString returns null when the key is missing from every culture tried.
        /// </summary>
        internal static string indicator_breakpoint { get { return ResourceManager.GetString("indicator_breakpoint", Culture); } }

        internal static string indicator_breakpoint_sw { get { return ResourceManager.GetString("indicator_breakpoint_sw", Culture); } }

        internal static string indicator_current_frame { get { return ResourceManager.GetString("indicator_current_frame", Culture); } }

        internal static string indicator_current_line { get { return ResourceManager.GetString("indicator_current_line", Culture); } }

        internal static string indicator_stack_element { get { return ResourceManager.GetString("indicator_stack_element", Culture); } }

        internal static string preference_group_globals { get { return ResourceManager.GetString("preference_group_globals", Culture); } }

        internal static string preference_group_indicators { get { return ResourceManager.GetString("preference_group_indicators", Culture); } }
    }
}
