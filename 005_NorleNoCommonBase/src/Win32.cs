/*
 * Declares P/Invoke bindings to three kernel32 file functions, with the flags that MoveFileEx
 * takes. All use Unicode strings and set SetLastError, so Marshal.GetLastWin32Error gives the
 * cause after a failure.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace NorleNo.Common.Base
{
    // ------------------------------------------------------------------------
    // Native file system helpers
    // ------------------------------------------------------------------------
    internal static class Win32
    {
        [DllImport("kernel32.dll", EntryPoint = "MoveFileEx", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName, MoveFileFlags dwFlags);

        /// <summary>
        /// Both path calls return a length: 0 means failure, and a value larger than the buffer's
        /// capacity means the buffer was too small and gives the size needed.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetShortPathName", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint GetShortPathName(string path, StringBuilder shortPath, uint shortPathLength);

        [DllImport("kernel32.dll", EntryPoint = "GetLongPathName", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint GetLongPathName(string shortPath, StringBuilder longPath, uint longPathLength);

        [Flags]
        public enum MoveFileFlags
        {
            MOVEFILE_REPLACE_EXISTING = 0x01,
            MOVEFILE_COPY_ALLOWED = 0x02,
            MOVEFILE_DELAY_UNTIL_REBOOT = 0x04,
            MOVEFILE_WRITE_THROUGH = 0x08,
            MOVEFILE_CREATE_HARDLINK = 0x10,
            MOVEFILE_FAIL_IF_NOT_TRACKABLE = 0x20,
        }
    }
}
