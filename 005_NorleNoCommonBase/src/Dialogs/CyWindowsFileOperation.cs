using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace NorleNo.Common.Base.Dialogs
{
    /// <summary>
    /// 
    /// Provides access to the native windows style file dialogs for file related operations. Has a rich api for
    /// setting the appearance of the form and configuration of what operations will be performed. 
    /// Also, has 2 simple properites to set the src and dest pathes that can be used for most common implementations.
    /// 
    /// This class uses Interop to call the windows shell dialogs.
    /// 
    /// Also, see the properties and enumerated types to understand all The various configurations you can use
    /// 
    ///     CyOperation enum
    ///     Flags enum
    ///     Src property
    ///     Dest prooperty
    ///     
    /// </summary>
    public class CyWindowsFileOperation
    {
        #region Interop API

        /// <summary>
        /// Field order and types mirror the native SHFILEOPSTRUCT. The Unicode charset matches the
        /// Unicode SHFileOperation import, so lpszProgressTitle is marshalled as a wide string.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEOPSTRUCT
        {
            public IntPtr hwnd;
            public uint wFunc;
            public IntPtr pFrom;
            public IntPtr pTo;
            /// <summary>
            /// The native flags field is 16 bits wide, which is why CyOperationFlags is backed by
            /// ushort.
            /// </summary>
            public ushort fFlags;
            /// <summary>
            /// The shell sets this nonzero when the user cancels any part of the operation.
            /// </summary>
            public int fAnyOperationsAborted;
            public IntPtr hNameMappings;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpszProgressTitle;
        }

        // The CharSet must match the CharSet of the corresponding PInvoke signature
        [DllImport("Shell32.dll", CharSet = CharSet.Unicode)]
        static extern int SHFileOperation(ref SHFILEOPSTRUCT lpFileOp);

        // This will Refresh the desktop icons and shell
        [DllImport("shell32.dll")]
        static extern void SHChangeNotify(Int32 wEventId, UInt32 uFlags, IntPtr dwItem1, IntPtr dwItem2);


        #region constants, enums and flags

        const uint FO_MOVE = 0x1;
        const uint FO_COPY = 0x2;
        const uint FO_DELETE = 0x3;
        const uint FO_RENAME = 0x4;

        /// <summary>
        /// Values are the shell's FO_ codes and are cast straight into wFunc, so they must not be
        /// renumbered.
        /// </summary>
        public enum CyOperation : uint
        {
            Copy = FO_COPY,
            Delete = FO_DELETE,
            Move = FO_MOVE,
            Rename = FO_RENAME,
        }

        /// <summary>
        /// Bit values are the shell's FOF_ codes and pass unchanged into fFlags. Combine them with
        /// bitwise OR.
        /// </summary>
        [Flags]
        public enum CyOperationFlags : ushort
        {
            MultiDestFiles = FOF_MULTIDESTFILES,
            Silent = FOF_SILENT,
            RenameOnCollision = FOF_RENAMEONCOLLISION,
            NoConfirmation = FOF_NOCONFIRMATION,
            AllowUndo = FOF_ALLOWUNDO,
            FilesOnly = FOF_FILESONLY,
            SimpleProgress = FOF_SIMPLEPROGRESS,
            NoConfirmMKDIR = FOF_NOCONFIRMMKDIR,
            NoErrorUI = FOF_NOERRORUI,
            NoRecursion = FOF_NORECURSION,
        }

        private const ushort FOF_MULTIDESTFILES = 0x0001;
        private const ushort FOF_CONFIRMMOUSE = 0x0002;
        private const ushort FOF_SILENT = 0x0004;
        //don't create progress/report
        private const ushort FOF_RENAMEONCOLLISION = 0x0008;
        private const ushort FOF_NOCONFIRMATION = 0x0010;
        //Don't prompt the user.; 

        private const ushort FOF_WANTMAPPINGHANDLE = 0x0020;
        //Fill in SHFILEOPSTRUCT.hNameMappings; 
        //Must be freed using SHFreeNameMappings; 
        private const ushort FOF_ALLOWUNDO = 0x0040;
        //Enable undo including Recycle behavior for IFileOperation::Delete(); 

        private const ushort FOF_FILESONLY = 0x0080;
        //Only operate on the files
        private const ushort FOF_SIMPLEPROGRESS = 0x0100;
        //means don't show names of files; 

        private const ushort FOF_NOCONFIRMMKDIR = 0x0200;
        //Don't confirm making any needed dirs; 

        private const ushort FOF_NOERRORUI = 0x0400;
        //don't put up error UI; 

        private const ushort FOF_NOCOPYSECURITYATTRIBS = 0x0800;
        //don't copy security attributes; 

        private const ushort FOF_NORECURSION = 0x1000;
        //Don't recurse into directories; 

        private const ushort FOF_NO_CONNECTED_ELEMENTS = 0x2000;
        //Don't operate on connected file elements.; 

        private const ushort FOF_WANTNUKEWARNING = 0x4000;
        //During delete operation, warn if nuking instead of recycling (partially overrides FOF_NOCONFIRMATION); 

        private const ushort FOF_NORECURSEREPARSE = 0x8000;
        //Deprecated; the operations engine always does the right thing on FolderLink objects; 

        const int SHCNE_ALLEVENTS = 0x7fffffff;
        const UInt32 SHCNF_DWORD = 0x0003;

        #endregion

        #endregion

        /// <summary>
        /// 
        /// Performs the set file operation on the collection of sources specified.
        /// True if the operation succeeded
        /// 
        /// </summary>
        /// <returns></returns>
        public bool PerformFileOperation()
        {
            // Builds the native request from the properties, runs it, then refreshes the shell.
            // Returns false if the shell reports an error code or the user aborted anything.
            SHFILEOPSTRUCT shfo = new SHFILEOPSTRUCT();

            // With no owner window, the shell's progress and confirmation dialogs are not parented
            // to any form.
            shfo.hwnd = IntPtr.Zero;
            shfo.wFunc = (uint)this.FileOperation;

            int numPaths;
            // Each list becomes "path\0path\0", and StringToHGlobalUni appends the final null,
            // giving the double-null terminated list the shell requires. Example: {"a","b"}
            // becomes "a\0b\0\0".
            string fromPathes = ConvertToDoubleNullTerminatedString(this.Sources, out numPaths);
            // A null Destinations list yields null, which StringToHGlobalUni turns into
            // IntPtr.Zero for pTo.
            string toPathes = ConvertToDoubleNullTerminatedString(this.Destinations, out numPaths);

            shfo.pFrom = Marshal.StringToHGlobalUni(fromPathes);
            // destination is required for copy or move and not used for the other operations
            shfo.pTo = Marshal.StringToHGlobalUni(toPathes);

            shfo.fFlags = (ushort)this.OpertationFlags;
            shfo.lpszProgressTitle = this.ProgressDialogTitle;


            // Blocks until the shell finishes, including any progress or confirmation UI it shows.
            int result = SHFileOperation(ref shfo);

            // Notify the change to shell:
            // You can notify shell with more specific message and path parameters.
            // But in this situation, notify all changes.
            SHChangeNotify(SHCNE_ALLEVENTS, SHCNF_DWORD, IntPtr.Zero, IntPtr.Zero);

            // Free file path strings on HGlobal
            Marshal.FreeHGlobal(shfo.pFrom);
            // Both buffers are freed only after the shell call has returned. FreeHGlobal ignores
            // the IntPtr.Zero that a null list produces.
            Marshal.FreeHGlobal(shfo.pTo);

            // A nonzero result is a shell error code. A zero result with fAnyOperationsAborted set
            // means the user cancelled, which also counts as failure.
            return result == 0 && shfo.fAnyOperationsAborted == 0;
        }

        private string m_ProgressDialogTitle;

        public string ProgressDialogTitle
        {
            get { return m_ProgressDialogTitle; }
            set { m_ProgressDialogTitle = value; }
        }

        private CyOperation m_FileOperation;
        private CyOperationFlags m_OperationFlags;
        private IEnumerable<String> m_Src;
        private IEnumerable<String> m_Dest;
        /// <summary>
        /// gets/sets the type of action you want to perform. Copy, Move, Rename or Delete
        /// </summary>
        public CyOperation FileOperation
        {
            get { return m_FileOperation; }
            set { m_FileOperation = value; }
        }
        /// <summary>
        /// gets/sets user prompts and feedback settings
        /// </summary>
        public CyOperationFlags OpertationFlags
        {
            get { return m_OperationFlags; }
            set { m_OperationFlags = value; }
        }
        /// <summary>
        /// gets/sets the src paths
        /// </summary>
        public IEnumerable<String> Sources
        {
            get { return m_Src; }
            set { m_Src = value; }
        }
        /// <summary>
        /// gets/sets the dest paths
        /// </summary>
        public IEnumerable<String> Destinations
        {
            get { return m_Dest; }
            set { m_Dest = value; }
        }


        /// <summary>
        /// Combines a number of strings into a null terminated string for file pathes.
        /// </summary>
        /// <param name="pathes"></param>
        /// <returns></returns>
        private string ConvertToDoubleNullTerminatedString(IEnumerable<String> pathes, out int numPaths)
        {
            numPaths = 0;

            StringBuilder sb = new StringBuilder();

            // Null gives null rather than "", so the pointer becomes IntPtr.Zero instead of a
            // one-character buffer. An empty list gives "", which marshals to a single null.
            if (pathes == null)
            {
                return null;
            }

            foreach (var str in pathes)
            {
                sb.Append(str);
                // One terminator per path; the marshaller's trailing null closes the list.
                sb.Append('\0');
                numPaths++;
            }

            return sb.ToString();
        }

    }
}
