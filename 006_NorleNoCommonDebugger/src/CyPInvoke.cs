using System;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// The Windows calls of the debugger's dialogs.
    /// </summary>
    internal static class CyPInvoke
    {
        /// <summary>
        /// Frees an icon handle made by Bitmap.GetHicon.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool DestroyIcon(IntPtr hIcon);
    }
}
