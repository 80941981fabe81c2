/*
 * String helpers for names made of parts joined by ':', optionally wrapped in backslashes, and for
 * turning such a name into a single underscore-joined identifier. Invalid identifier characters
 * are replaced, and the replacement is reported as an internal error.
 */
using System;
using System.Text.RegularExpressions;

namespace NorleNo.Common.Base
{
    // Utils for dealing with RTL names (hierarchical object names, e.g. \subsystem:signal\)
    // An RTL name can be 1 or more parts, e.g. \subsystem:signal\, signal, or subsystem:signal
    public static class CyRTLUtils
    {
        /// <summary>
        /// Both separators are split characters, and empty pieces are dropped. "\sub:sig\" gives
        /// ["sub","sig"], and "sig" gives ["sig"].
        /// </summary>
        public static string[] SplitRTLName(string rtlName)
        {
            return rtlName.Split(new char[]{':','\\'}, StringSplitOptions.RemoveEmptyEntries);
        }

        public static string CreatePartialRTLName(string[] rtlParts)
        {
            return string.Join(":", rtlParts);
        }

        /// <summary>
        /// Backslashes are added only when the joined name has a colon, meaning more than one part.
        /// ["sub","sig"] gives "\sub:sig\", and ["sig"] stays "sig".
        /// </summary>
        public static string CreateRTLName(string[] rtlParts)
        {
            string partialName = CreatePartialRTLName(rtlParts);

            if (partialName.Contains(":"))
            {
                return "\\" + partialName + "\\";
            }
            else
                return partialName;
        }

        public static string ConvertRTLNameToHierName(string rtlName)
        {
            // Colons and brackets become underscores first. Example: "\sub:sig[3]\" becomes
            // "\sub_sig_3_\".
            string hierName = rtlName.Replace(':','_');
            hierName = hierName.Replace('[', '_');
            hierName = hierName.Replace(']', '_');

            // Remove leading backslashes
            if (hierName[0] == '\\')
            {
                // The first and last characters are removed, on the assumption that a leading
                // backslash has a matching trailing one. The example becomes "sub_sig_3_". An
                // empty rtlName throws at hierName[0].
                hierName = hierName.Substring(1, hierName.Length - 2);
            }

            // Remove any unsupported characters
            string remainder;            
            if (!CyBasic.IsValidCCppIdentifierName(hierName, out remainder))
            {
                string oldHierName = hierName;
                // Any character that is not a letter, a digit or an underscore becomes '_'
                // (IgnoreCase also keeps lowercase letters). The internal error reports the name
                // before and after the change.
                Regex reg = new Regex(@"[^A-Z0-9_]",RegexOptions.IgnoreCase);
                hierName = reg.Replace(hierName, "_");
                
                bse.InternalError(CyApp.GetCurrentApp().MessageManager,
                                  CyApp.GetCurrentApp().ExecutableName,
                                  string.Format("RTL name uses unsupported characters '{0}' => '{1}'", oldHierName, hierName));
            }

            return hierName;
        }

    }
}
