using System;
using System.Windows.Forms;

using System.ComponentModel.Design;
using System.Text.RegularExpressions;

namespace NorleNo.Common.Base
{   
    /// <summary>
    /// Utility class for generating component names.
    /// </summary>
    public static class CyComponentUtil
    {
        #region Constants
        private static String m_majorMarker = "MAJOR";
        private static String m_minorMarker = "MINOR";

        /// <summary>
        /// The suffix must end the name and is "_v", digits, "_", digits. For example, "Foo_v2_3"
        /// gives MAJOR 2 and MINOR 3, while "Foo_v2" does not match.
        /// </summary>
        private static Regex m_compVerReg = 
            new Regex("_v(?<" + m_majorMarker + ">[0-9]+)_(?<" + m_minorMarker + ">[0-9]+)$");

        /// <summary>
        /// Applied after the base name, so "Foo" with versions 2 and 3 becomes "Foo_v2_3".
        /// </summary>
        private static string m_compFormat = "_v{0}_{1}";
        #endregion

       
        #region Versioned Name Utility Functions
        /// <summary>
        /// Take a serialized name and makes it a versioned name
        /// </summary>
        public static string MakeVersionedName(string compName, 
                                                           int majorVersion, 
                                                          int minorVersion, 
                                                            out CyErr err)
        {
            //Make sure version cannot be negative
            if (majorVersion < 0 || minorVersion < 0)
            {
                // Negative versions give an empty name, with the reason in err.
                err = new CyErr(MiroVikResources.CompUtilNegIllegal);
                return String.Empty;
            }
            err = CyErr.OK;
            return String.Format(compName + m_compFormat, majorVersion, minorVersion);
        }

        /// <summary>
        /// Takes a versioned component name and updates it to a new versioned name with the new version numbers
        /// </summary>
        public static string UpdateVersion(string compName, int majorVersion, int minorVersion, out CyErr err)
        {
            // Only the trailing suffix is matched. "A_v1_0_v2_3" keeps "A_v1_0" as its base.
            Match versionMatch = m_compVerReg.Match(compName);
            // If it isn't a versioned name then name is updated.
            if (!versionMatch.Success)
                return MakeVersionedName(compName, majorVersion, minorVersion, out err);

            //Otherwise, get the serialized component name
            string serName = compName.Substring(0, versionMatch.Index);
            
            // The old suffix is replaced, not kept, so "Foo_v1_4" updated to 2 and 0 becomes
            // "Foo_v2_0".
            return MakeVersionedName(serName, majorVersion, minorVersion, out err);
        }

        /// <summary>
        /// Takes a versioned component name and increments its minor version.
        /// </summary>
        public static string IncrementMinorVersion(string compName, out CyErr err)
        {
            return IncrementVersion(compName, false, out err);
        }

        /// <summary>
        /// Takes a versioned component name and increments its major version.
        /// </summary>
        public static string IncrementMajorVersion(string compName, out CyErr err)
        {
            return IncrementVersion(compName, true, out err);
        }

        /// <summary>
        /// Takes a versioned component name and increments its minor or major version,
        /// depending on input boolean parameter.
        /// </summary>
        private static string IncrementVersion(string compName, bool incMajor, out CyErr err)
        {
            Match versionMatch = m_compVerReg.Match(compName);

            // If it isn't a versioned name then name is updated.
            if (!versionMatch.Success)
            {
                // A name with no version suffix starts at version 1_1 whichever part was asked to
                // increase.
                return MakeVersionedName(compName, 1, 1, out err);
            }

            string serName = compName.Substring(0, versionMatch.Index);

            string majorString = versionMatch.Groups[m_majorMarker].Value;
            string minorString = versionMatch.Groups[m_minorMarker].Value;

            // The pattern allows any number of digits, so a version too large for int makes
            // int.Parse throw.
            int majorVersion = int.Parse(majorString);
            int minorVersion = int.Parse(minorString);

            if (incMajor)
            {
                // Raising the major version resets the minor version to 1, so "Foo_v2_5" becomes
                // "Foo_v3_1".
                return MakeVersionedName(serName, majorVersion + 1, 1, out err);
            }
            else
            {
                // The minor version rises by one and the major version stays, so "Foo_v2_5"
                // becomes "Foo_v2_6".
                return MakeVersionedName(serName, majorVersion, minorVersion + 1, out err);
            }           
        }

        #endregion
    }
}
