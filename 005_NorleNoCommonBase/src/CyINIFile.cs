/*
 * Reads and writes string values by section and key in one INI file, whose path is fixed at
 * construction, through the Win32 private-profile functions.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace NorleNo.Common.Base
{
    public class CyINIFile
    {
        private string m_path;
        public CyINIFile(string path)
        {
            m_path = path;
        }
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        static extern bool WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        /// <summary>
        /// Returns the Win32 success flag; no exception is raised on failure.
        /// </summary>
        public bool WriteValue(string section, string key, string value)
        {
            return WritePrivateProfileString(section, key, value, m_path);
        }
        public string GetValue(string section, string key)
        {
            // A missing key or section yields an empty string.
            return GetValue(section, key, "");
        }
        public string GetValue(string section, string key, string defaultValue)
        {
            // Values longer than the 1024-character buffer come back truncated, because the API
            // cuts them to fit the size passed.
            StringBuilder retString = new StringBuilder(1024);
            GetPrivateProfileString(section, key, defaultValue, retString, 1024, m_path);
            return retString.ToString();
        }
    }
}
