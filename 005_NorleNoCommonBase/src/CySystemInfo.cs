/*
 * Collects machine facts for usage reports from environment variables, the runtime and, for
 * memory, the file /proc/meminfo. Each property is computed anew on every read. When its source is
 * missing, a property falls back to a neutral value.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Facts about the machine for usage reports.
    /// </summary>
    public static class CySystemInfo
    {
        public static string CPUDescription
        {
            // Where PROCESSOR_IDENTIFIER is set it is used as is; otherwise the text is built from
            // architecture and logical processor count, e.g. "X64, 8 cores".
            get { return Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") ?? RuntimeInformation.ProcessArchitecture + ", " + Environment.ProcessorCount + " cores"; }
        }

        /// <summary>
        /// Clock speed in MHz; 0 when the system does not tell.
        /// </summary>
        public static uint CPUSpeed
        {
            get { return 0; }
        }

        /// <summary>
        /// Physical memory in MB, from /proc/meminfo; 0 when the system does not tell.
        /// </summary>
        public static ulong Memory
        {
            get
            {
                const string MEMINFO = "/proc/meminfo";
                if (File.Exists(MEMINFO))
                {
                    foreach (string line in File.ReadAllLines(MEMINFO))
                    {
                        // A null separator array splits on whitespace and drops empties, so
                        // "MemTotal:   16318712 kB" gives "MemTotal:", "16318712", "kB".
                        string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                        ulong kb;
                        if (parts.Length > 1 && parts[0] == "MemTotal:" && ulong.TryParse(parts[1], out kb))
                        {
                            // Kilobytes become megabytes by integer division: 16318712 / 1024 =
                            // 15936.
                            return kb / 1024;
                        }
                    }
                }
                return 0;
            }
        }

        public static string OSName
        {
            get { return RuntimeInformation.OSDescription; }
        }

        public static string OSInfo
        {
            get { return Environment.OSVersion.VersionString; }
        }

        public static string OSLanguage
        {
            // Installed UI culture name, e.g. "en-US", independent of the current thread's
            // culture.
            get { return CultureInfo.InstalledUICulture.Name; }
        }

        public static string ActiveDotNetVersion
        {
            get { return Environment.Version.ToString(); }
        }
    }
}
