/*
 * Supplies the localized captions of the debugger's menu items and buttons, read from the
 * cymenunames resources. All properties share one ResourceManager, which the getter creates on
 * first use from this class's assembly. Each property asks that manager for the string under a
 * fixed key, passing the class-level Culture. Nothing is cached per property, so every read is a
 * fresh lookup that follows the current Culture value, and an absent key gives a null caption
 * rather than an empty one.
 */
using System.Globalization;
using System.Resources;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Names of the debugger's menu items and buttons (in cymenunames.resx).
    /// </summary>
    internal class cymenunames
    {
        /// <summary>
        /// Starts null and is assigned once, by the first read of ResourceManager; every later
        /// lookup in this class reuses it.
        /// </summary>
        private static ResourceManager m_resMgr;

        /// <summary>
        /// The base name below names the embedded resource. If the assembly holds no resource of
        /// that name, creation still succeeds and the first GetString throws
        /// MissingManifestResourceException.
        /// </summary>
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (m_resMgr == null)
                {
                    m_resMgr = new ResourceManager("NorleNo.Common.Debugger.cymenunames", typeof(cymenunames).Assembly);
                }
                return m_resMgr;
            }
        }

        /// <summary>
        /// A null Culture makes each lookup use the current thread's UI culture. Assigning it
        /// affects only this class, not cydebugmsg or cydebugviewmsg, which hold their own.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// The key strings are literals matched exactly, case included, against the resx entries;
        /// renaming a property leaves its key untouched.
        /// </summary>
        internal static string address_breakpoint { get { return ResourceManager.GetString("address_breakpoint", Culture); } }

        internal static string attach_target { get { return ResourceManager.GetString("attach_target", Culture); } }

        internal static string break_debug { get { return ResourceManager.GetString("break_debug", Culture); } }

        internal static string callstack { get { return ResourceManager.GetString("callstack", Culture); } }

        internal static string components { get { return ResourceManager.GetString("components", Culture); } }

        internal static string continue_debug { get { return ResourceManager.GetString("continue_debug", Culture); } }

        internal static string debug { get { return ResourceManager.GetString("debug", Culture); } }

        /// <summary>
        /// This is a key separate from debug, so the two captions are looked up and translated
        /// independently.
        /// </summary>
        internal static string debug_no_program { get { return ResourceManager.GetString("debug_no_program", Culture); } }

        internal static string delete_breakpoints { get { return ResourceManager.GetString("delete_breakpoints", Culture); } }

        internal static string disable_breakpoints { get { return ResourceManager.GetString("disable_breakpoints", Culture); } }

        internal static string disassembly { get { return ResourceManager.GetString("disassembly", Culture); } }

        internal static string enable_breakpoints { get { return ResourceManager.GetString("enable_breakpoints", Culture); } }

        internal static string fileline_breakpoint { get { return ResourceManager.GetString("fileline_breakpoint", Culture); } }

        internal static string function_breakpoint { get { return ResourceManager.GetString("function_breakpoint", Culture); } }

        internal static string interrupt_disable { get { return ResourceManager.GetString("interrupt_disable", Culture); } }

        internal static string interrupt_enable { get { return ResourceManager.GetString("interrupt_enable", Culture); } }

        internal static string locals { get { return ResourceManager.GetString("locals", Culture); } }

        internal static string manage_breakpoints { get { return ResourceManager.GetString("manage_breakpoints", Culture); } }

        internal static string mem_watchpoint_breakpoint { get { return ResourceManager.GetString("mem_watchpoint_breakpoint", Culture); } }

        internal static string memory { get { return ResourceManager.GetString("memory", Culture); } }

        internal static string new_breakpoint { get { return ResourceManager.GetString("new_breakpoint", Culture); } }

        internal static string output { get { return ResourceManager.GetString("output", Culture); } }

        internal static string programmer { get { return ResourceManager.GetString("programmer", Culture); } }

        internal static string programmer_cancel { get { return ResourceManager.GetString("programmer_cancel", Culture); } }

        internal static string rebuild_run { get { return ResourceManager.GetString("rebuild_run", Culture); } }

        internal static string refresh { get { return ResourceManager.GetString("refresh", Culture); } }

        internal static string registers { get { return ResourceManager.GetString("registers", Culture); } }

        internal static string restart { get { return ResourceManager.GetString("restart", Culture); } }

        internal static string select_target { get { return ResourceManager.GetString("select_target", Culture); } }

        internal static string show_line { get { return ResourceManager.GetString("show_line", Culture); } }

        internal static string step_into { get { return ResourceManager.GetString("step_into", Culture); } }

        internal static string step_out { get { return ResourceManager.GetString("step_out", Culture); } }

        internal static string step_over { get { return ResourceManager.GetString("step_over", Culture); } }

        internal static string stop { get { return ResourceManager.GetString("stop", Culture); } }

        internal static string toggle_breakpoint { get { return ResourceManager.GetString("toggle_breakpoint", Culture); } }

        internal static string toggle_temp_breakpoint { get { return ResourceManager.GetString("toggle_temp_breakpoint", Culture); } }

        internal static string watch { get { return ResourceManager.GetString("watch", Culture); } }

        internal static string watchpoint_breakpoint { get { return ResourceManager.GetString("watchpoint_breakpoint", Culture); } }

        /// <summary>
        /// As with the others, the value is read anew on every access; a caption that a caller has
        /// stored keeps the language in force when it was read.
        /// </summary>
        internal static string windows { get { return ResourceManager.GetString("windows", Culture); } }
    }
}
