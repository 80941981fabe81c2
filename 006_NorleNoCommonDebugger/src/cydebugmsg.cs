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
        private static ResourceManager s_resMgr;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (s_resMgr == null)
                {
                    s_resMgr = new ResourceManager("NorleNo.Common.Debugger.cydebugmsg", typeof(cydebugmsg).Assembly);
                }
                return s_resMgr;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string breakpoint_file_title { get { return ResourceManager.GetString("breakpoint_file_title", Culture); } }

        internal static string breakpoint_file_desc { get { return ResourceManager.GetString("breakpoint_file_desc", Culture); } }

        internal static string breakpoint_file_file { get { return ResourceManager.GetString("breakpoint_file_file", Culture); } }

        internal static string breakpoint_file_line { get { return ResourceManager.GetString("breakpoint_file_line", Culture); } }

        internal static string breakpoint_file_invalid_line { get { return ResourceManager.GetString("breakpoint_file_invalid_line", Culture); } }

        internal static string breakpoint_file_invalid_file { get { return ResourceManager.GetString("breakpoint_file_invalid_file", Culture); } }

        internal static string breakpoint_watch_title { get { return ResourceManager.GetString("breakpoint_watch_title", Culture); } }

        internal static string breakpoint_watch_desc { get { return ResourceManager.GetString("breakpoint_watch_desc", Culture); } }

        internal static string breakpoint_watch_var { get { return ResourceManager.GetString("breakpoint_watch_var", Culture); } }

        internal static string breakpoint_watch_break_on { get { return ResourceManager.GetString("breakpoint_watch_break_on", Culture); } }

        internal static string breakpoint_watch_invalid_value { get { return ResourceManager.GetString("breakpoint_watch_invalid_value", Culture); } }

        /// <summary>
        /// The debugger's image strip, one 16x16 frame per GarneZaImage.
        /// </summary>
        internal static Bitmap breakpoints { get { return (Bitmap)ResourceManager.GetObject("breakpoints", Culture); } }
    }
}
