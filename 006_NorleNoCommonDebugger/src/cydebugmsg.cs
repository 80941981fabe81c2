/*
 * Gives the debugger typed, read-only access to the strings and the one image stored in the
 * cydebugmsg resources. Every property goes through the shared ResourceManager, which is created
 * on first use and then reused. Each property passes the class-wide Culture, so one assignment to
 * Culture changes the language of every later lookup in this class. The properties cache nothing
 * themselves: each read is a new lookup, so a change of Culture takes effect on the next read
 * without any reset. The image is read with GetObject and a cast to Bitmap, while every other
 * property uses GetString.
 */
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Strings and images of the debugger (in cydebugmsg.resx).
    /// </summary>
    internal class cydebugmsg
    {
        /// <summary>
        /// Null until the ResourceManager getter first runs; after that it holds the single manager
        /// that every lookup in this class shares.
        /// </summary>
        private static ResourceManager m_resMgr;

        /// <summary>
        /// Builds the manager from the base name and the assembly that defines this class. The
        /// constructor does not check that such a resource exists; if the base name does not match
        /// the embedded resource, the first GetString or GetObject call throws
        /// MissingManifestResourceException, not this getter.
        /// </summary>
        internal static ResourceManager ResourceManager
        {
            get
            {
                // The null test makes creation lazy: no resource work is done until the first
                // string or image is requested, and later calls skip the construction.
                if (m_resMgr == null)
                {
                    m_resMgr = new ResourceManager("NorleNo.Common.Debugger.cydebugmsg", typeof(cydebugmsg).Assembly);
                }
                return m_resMgr;
            }
        }

        /// <summary>
        /// When left null, every lookup uses the current thread's UI culture. Setting it forces one
        /// culture for the properties of this class only; cydebugviewmsg and cymenunames keep their
        /// own separate Culture.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// Each string property returns null, not an empty string, when its key is missing from the
        /// chosen culture and from every fallback culture, including the neutral resources.
        /// </summary>
        internal static string breakpoint_file_title { get { return ResourceManager.GetString("breakpoint_file_title", Culture); } }

        internal static string breakpoint_file_desc { get { return ResourceManager.GetString("breakpoint_file_desc", Culture); } }

        internal static string breakpoint_file_file { get { return ResourceManager.GetString("breakpoint_file_file", Culture); } }

        internal static string breakpoint_file_line { get { return ResourceManager.GetString("breakpoint_file_line", Culture); } }

        /// <summary>
        /// The key given to GetString is a literal that must match the resx entry exactly,
        /// including case. It is not derived from the property name, so renaming a property still
        /// reads the same entry.
        /// </summary>
        internal static string breakpoint_file_invalid_line { get { return ResourceManager.GetString("breakpoint_file_invalid_line", Culture); } }

        internal static string breakpoint_file_invalid_file { get { return ResourceManager.GetString("breakpoint_file_invalid_file", Culture); } }

        internal static string breakpoint_watch_title { get { return ResourceManager.GetString("breakpoint_watch_title", Culture); } }

        internal static string breakpoint_watch_desc { get { return ResourceManager.GetString("breakpoint_watch_desc", Culture); } }

        internal static string breakpoint_watch_var { get { return ResourceManager.GetString("breakpoint_watch_var", Culture); } }

        internal static string breakpoint_watch_break_on { get { return ResourceManager.GetString("breakpoint_watch_break_on", Culture); } }

        internal static string breakpoint_watch_invalid_value { get { return ResourceManager.GetString("breakpoint_watch_invalid_value", Culture); } }

        internal static string breakpointmgr_menu_delete { get { return ResourceManager.GetString("breakpointmgr_menu_delete", Culture); } }

        internal static string breakpointmgr_menu_disable { get { return ResourceManager.GetString("breakpointmgr_menu_disable", Culture); } }

        internal static string breakpointmgr_menu_enable { get { return ResourceManager.GetString("breakpointmgr_menu_enable", Culture); } }

        internal static string breakpointmgr_menu_temp { get { return ResourceManager.GetString("breakpointmgr_menu_temp", Culture); } }

        internal static string breakpointmgr_menu_location { get { return ResourceManager.GetString("breakpointmgr_menu_location", Culture); } }

        internal static string breakpointmgr_menu_condition { get { return ResourceManager.GetString("breakpointmgr_menu_condition", Culture); } }

        internal static string breakpointmgr_menu_hitcount { get { return ResourceManager.GetString("breakpointmgr_menu_hitcount", Culture); } }

        internal static string breakpointmgr_menu_hardware { get { return ResourceManager.GetString("breakpointmgr_menu_hardware", Culture); } }

        internal static string selecttarget_combobox_all { get { return ResourceManager.GetString("selecttarget_combobox_all", Culture); } }

        internal static string selecttarget_combobox_compatible { get { return ResourceManager.GetString("selecttarget_combobox_compatible", Culture); } }

        internal static string selecttarget_combobox_exact { get { return ResourceManager.GetString("selecttarget_combobox_exact", Culture); } }

        internal static string selecttarget_unusable { get { return ResourceManager.GetString("selecttarget_unusable", Culture); } }

        internal static string selecttarget_idmismatch { get { return ResourceManager.GetString("selecttarget_idmismatch", Culture); } }

        internal static string selecttarget_connected { get { return ResourceManager.GetString("selecttarget_connected", Culture); } }

        internal static string selecttarget_nopower { get { return ResourceManager.GetString("selecttarget_nopower", Culture); } }

        internal static string selecttarget_connect { get { return ResourceManager.GetString("selecttarget_connect", Culture); } }

        internal static string selecttarget_disconnect { get { return ResourceManager.GetString("selecttarget_disconnect", Culture); } }

        internal static string selecttarget_acquire { get { return ResourceManager.GetString("selecttarget_acquire", Culture); } }

        internal static string selecttarget_configure { get { return ResourceManager.GetString("selecttarget_configure", Culture); } }

        internal static string selecttarget_ident { get { return ResourceManager.GetString("selecttarget_ident", Culture); } }

        internal static string compatible_target_status { get { return ResourceManager.GetString("compatible_target_status", Culture); } }

        internal static string hardwaremgr_unable_acquire { get { return ResourceManager.GetString("hardwaremgr_unable_acquire", Culture); } }

        internal static string hardwaremgr_unable_release { get { return ResourceManager.GetString("hardwaremgr_unable_release", Culture); } }

        /// <summary>
        /// Like every other property here, the value depends on Culture at the moment of the read.
        /// A string that a caller has already stored keeps the language that was in force when it
        /// was read.
        /// </summary>
        internal static string debugplugin_output_debug { get { return ResourceManager.GetString("debugplugin_output_debug", Culture); } }

        internal static string interfacemgr_title_debug { get { return ResourceManager.GetString("interfacemgr_title_debug", Culture); } }

        internal static string interfacemgr_elf_desc { get { return ResourceManager.GetString("interfacemgr_elf_desc", Culture); } }

        internal static string interfacemgr_error_startsession { get { return ResourceManager.GetString("interfacemgr_error_startsession", Culture); } }

        internal static string interfacemgr_programmer { get { return ResourceManager.GetString("interfacemgr_programmer", Culture); } }

        internal static string interfacemgr_running_continue { get { return ResourceManager.GetString("interfacemgr_running_continue", Culture); } }

        internal static string interfacemgr_selectTarget { get { return ResourceManager.GetString("interfacemgr_selectTarget", Culture); } }

        internal static string interfacemgr_status_debug { get { return ResourceManager.GetString("interfacemgr_status_debug", Culture); } }

        internal static string interfacemgr_status_halt { get { return ResourceManager.GetString("interfacemgr_status_halt", Culture); } }

        internal static string interfacemgr_status_run { get { return ResourceManager.GetString("interfacemgr_status_run", Culture); } }

        /// <summary>
        /// The text is returned exactly as stored. If a resource entry contains format
        /// placeholders, filling them is left to whoever uses the string.
        /// </summary>
        internal static string interfacemgr_stopped_location { get { return ResourceManager.GetString("interfacemgr_stopped_location", Culture); } }

        internal static string interfacemgr_titlebar_debugging { get { return ResourceManager.GetString("interfacemgr_titlebar_debugging", Culture); } }

        internal static string interfacemgr_window_breakpoint { get { return ResourceManager.GetString("interfacemgr_window_breakpoint", Culture); } }

        internal static string interfacemgr_window_callstack { get { return ResourceManager.GetString("interfacemgr_window_callstack", Culture); } }

        internal static string interfacemgr_window_disassembly { get { return ResourceManager.GetString("interfacemgr_window_disassembly", Culture); } }

        internal static string interfacemgr_window_locals { get { return ResourceManager.GetString("interfacemgr_window_locals", Culture); } }

        internal static string interfacemgr_window_memory { get { return ResourceManager.GetString("interfacemgr_window_memory", Culture); } }

        internal static string interfacemgr_window_register { get { return ResourceManager.GetString("interfacemgr_window_register", Culture); } }

        internal static string interfacemgr_window_watch { get { return ResourceManager.GetString("interfacemgr_window_watch", Culture); } }

        /// <summary>
        /// The debugger's image strip, one 16x16 frame per GarneZaImage.
        /// </summary>
        internal static Bitmap breakpoints { get { return (Bitmap)ResourceManager.GetObject("breakpoints", Culture); } }
    }
}
