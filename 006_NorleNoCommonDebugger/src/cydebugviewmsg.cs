/*
 * Supplies the localized texts for the number-base menu entries (binary, octal, decimal, hex) and
 * the OK and Cancel items from the cydebugviewmsg resources. A lazily created ResourceManager,
 * shared by all properties, looks up each key on every read using this class's own Culture, which
 * falls back to the current UI culture when null. A missing key yields null.
 */
using System.Globalization;
using System.Resources;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Strings of the debugger (in cydebugviewmsg.resx).
    /// </summary>
    internal class cydebugviewmsg
    {
        private static ResourceManager m_resMgr;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (m_resMgr == null)
                {
                    m_resMgr = new ResourceManager("NorleNo.Common.Debugger.cydebugviewmsg", typeof(cydebugviewmsg).Assembly);
                }
                return m_resMgr;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string generic_menu_bin { get { return ResourceManager.GetString("generic_menu_bin", Culture); } }

        internal static string generic_menu_oct { get { return ResourceManager.GetString("generic_menu_oct", Culture); } }

        internal static string generic_menu_dec { get { return ResourceManager.GetString("generic_menu_dec", Culture); } }

        internal static string generic_menu_hex { get { return ResourceManager.GetString("generic_menu_hex", Culture); } }

        internal static string generic_menu_ok { get { return ResourceManager.GetString("generic_menu_ok", Culture); } }

        internal static string generic_menu_cancel { get { return ResourceManager.GetString("generic_menu_cancel", Culture); } }
    }
}
