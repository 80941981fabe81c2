using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;



using System.Text;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Shell utilities.
    /// </summary>
    public static class CyWinShell
    {
        /// <summary>
        /// Pops up the standard windows "Open with..." dialog.
        /// </summary>
        /// <param name="file">The file to prompt for opening.</param>
        public static CyErr OpenAs(string file)
        {
            // The "openas" verb shows the shell's choice of program instead of the default
            // handler.
            return OpenWithVerb(file, "openas");
        }

        #region OpenWithVerb

        /// <summary>
        /// Open the specified file with verb
        /// </summary>
        /// <param name="file"></param>
        /// <param name="verb"></param>
        public static CyErr OpenWithVerb(string file, string verb)
        {
            CyErr err;
            using (Process p = new Process())
            {
                // Verbs only work through the shell, so shell execute must be on.
                p.StartInfo.UseShellExecute = true;
                // With ErrorDialog set, the shell shows its own error dialog when the start fails,
                // in addition to the returned error.
                p.StartInfo.ErrorDialog = true;
                p.StartInfo.Verb = verb;
                p.StartInfo.FileName = file;
                try
                {
                    p.Start();
                    err = CyErr.Ok;
                }
                catch (InvalidOperationException e)
                {
                    // Each failure becomes a CyErr carrying the file name and message instead of
                    // an exception to the caller.
                    err = new CyErr(e, "{0}: {1}", file, e.Message);
                }
                catch (System.ComponentModel.Win32Exception e)
                {
                    err = new CyErr(e, "{0}: {1}", file, e.Message);
                }
                catch (FileNotFoundException e)
                {
                    err = new CyErr(e, "{0}: {1}", file, e.Message);
                }
            }
            return err;
        }

        #endregion OpenWithVerb

        #region Open

        /// <summary>
        /// Open the specified file.
        /// </summary>
        /// <param name="file"></param>
        public static CyErr Open(string file)
        {
            CyErr err;
            try
            {
                // The returned Process is disposed at once; only the launch matters here.
                using (Process.Start(file))
                {
                }
                err = CyErr.Ok;
            }
            catch (InvalidOperationException e)
            {
                err = new CyErr(e, "{0}: {1}", file, e.Message);
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                err = new CyErr(e, "{0}: {1}", file, e.Message);
            }
            catch (FileNotFoundException e)
            {
                err = new CyErr(e, "{0}: {1}", file, e.Message);
            }
            return err;
        }

        /// <summary>
        /// Opens the specified file with commandLine arguments
        /// </summary>
        /// <param name="file">file to open </param>
        /// <param name="commandLine">commandLine arguments</param>
        public static CyErr Open(string file, string commandLine)
        {
            CyErr err;
            try
            {
                using (Process.Start(file, commandLine))
                {
                }
                err = CyErr.Ok;
            }
            catch (InvalidOperationException e)
            {
                err = new CyErr(e, "{0}: {1}", file, e.Message);
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                err = new CyErr(e, "{0}: {1}", file, e.Message);
            }
            catch (FileNotFoundException e)
            {
                err = new CyErr(e, "{0}: {1}", file, e.Message);
            }
            return err;
        }

        #endregion Open

        #region UAC (User Account Control)
        /// <summary>
        /// Execute the provided executable with the provided parameters, and ask for UAC (User Account Control)
        /// to elevate privileges if the UAC is enabled.
        /// </summary>
        /// <param name="info"> Information on the executable which we would like elevated privileges.</param>
        public static CyErr RunAndElevateIfUACEnabled(Process proc, ProcessStartInfo info)
        {
            CyErr err;
            try
            { 
                proc.StartInfo = info;
                // Raising events lets the caller handle Exited on the process it gets back.
                proc.EnableRaisingEvents = true;
                // Shell execute is forced on because the "runas" verb is ignored without it, and
                // it overrides whatever the caller put in info.
                proc.StartInfo.UseShellExecute = true;

                // Check if running on Windows Vista
                bool isWinVista = (Environment.OSVersion.Platform == PlatformID.Win32NT) && (Environment.OSVersion.Version.Major > 5);
                if (isWinVista)
                {
                    // Set the verb just in already as this would be equivalent to a Right click on the process
                    // and hitting "Run as Administrator"
                    proc.StartInfo.Verb = "runas";
                }

                proc.Start();
                err = CyErr.Ok;
            }
            catch (InvalidOperationException e)
            {
                err = new CyErr(e, "{0}: {1}", info.FileName, e.Message);
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                err = new CyErr(e, "{0}: {1}", info.FileName, e.Message);
            }
            catch (FileNotFoundException e)
            {
                err = new CyErr(e, "{0}: {1}", info.FileName, e.Message);
            }
            return err;
        }

        /// <summary>
        /// Execute the provided executable with the provided parameters, and ask for UAC (User Account Control)
        /// to elevate privileges if the UAC is enabled.
        /// </summary>
        /// <param name="info"> Information on the executable which we would like elevated privileges.</param>
        public static Process RunAndElevateIfUACEnabled(ProcessStartInfo info)
        {
            // The caller owns the returned process and must dispose it; on failure it is disposed
            // here and null is returned.
            Process proc = new Process();
            CyErr err = RunAndElevateIfUACEnabled(proc, info);
            if (err.IsNotOk)
            {
                proc.Dispose();
                proc = null;
            }
            return proc;
        }

        /// <summary>
        /// Ask for elevation privilges for an executable if the system is running the User Account Control.
        /// </summary>
        /// <param name="filename">the name of the executable to execute with elevated privileges.</param>
        public static CyErr RunAndElevateIfUACEnabled(string filename)
        {
            // Always asks for elevation through the verb, with no check for the Windows version.
            return OpenWithVerb(filename, "runas");
        }
        #endregion

        /// <summary>
        /// Tries to open the file in an external app as associated by the Windows OS. Return value indicates whether it was successful.
        /// </summary>        
        /// <param name="filePath">file to open</param>
        public static CyErr OpenFileInExternalApp(string filePath)
        {
            CyErr err;
            try
            {
                // A missing file is reported up front instead of relying on the shell's error.
                if(!File.Exists(filePath))
                {
                    err = new CyErr(MiroVikResources.FileNotFound, filePath);
                }
                else
                {
                    using (Process.Start(filePath)) { }
                    err = CyErr.Ok;
                }
            }
            catch (InvalidOperationException e)
            {
                // Would most likely happen when there is no application attached to launch the file.
                err = new CyErr(e, "{0}: {1}", filePath, e.Message);
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // When using ShellExecute: File will need to be opened with a specific program.
                err = OpenAs(filePath);
            }
            catch (FileNotFoundException e)
            {
                err = new CyErr(e, "{0}: {1}", filePath, e.Message);
            }
            return err;
        }

        /// <summary>
        /// Opens a web page in the default browser as associated by the Windows OS.
        /// </summary>
        /// <param name="url"></param>        
        public static CyErr OpenUrlInDefaultBrowser(string url)
        {
            CyErr err;
            try
            {
                using (Process.Start(url))
                { }
                err = CyErr.Ok;
            }
            catch (InvalidOperationException e)
            {
                err = new CyErr(e, "{0}: {1}", url, e.Message);
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                err = new CyErr(e, "{0}: {1}", url, e.Message);
            }
            catch (FileNotFoundException e)
            {
                err = new CyErr(e, "{0}: {1}", url, e.Message);
            }
            return err;
        }

        /// <summary>
        /// Opens a message box warning on failure.
        /// </summary>
        /// <param name="url"></param>
        public static void OpenWebPage(string url)
        {
            CyErr err = CyWinShell.OpenUrlInDefaultBrowser(url);
            if (err.IsNotOk)
            {
                CyBaseMessages.CannotOpenWebpage(CyApp.CurrentMsgMgr, url, err.Message);
            }
        }

        /// <summary>
        /// Reveal <paramref name="path"/> in an open windows explorer
        /// </summary>
        /// <param name="path"></param>
        public static CyErr RevealInWindowsExplorer(string path)
        {
            CyErr err;
            try
            {
                // The /select switch opens Explorer with the item highlighted; quotes keep paths
                // with spaces as one argument.
                using (Process.Start("explorer.exe", String.Format("/select, \"{0}\"", path)))
                { }
                err = CyErr.Ok;
            }
            catch (InvalidOperationException e)
            {
                err = new CyErr(e, "{0}: {1}", path, e.Message);
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                err = new CyErr(e, "{0}: {1}", path, e.Message);
            }
            catch (FileNotFoundException e)
            {
                err = new CyErr(e, "{0}: {1}", path, e.Message);
            }
            return err;
        }

        /// <summary>
        /// Gets the PDF Arguments
        /// </summary>
        /// <param name="additionalArguments"></param>
        /// <returns></returns>
        public static string GetPDFArguments(string[] additionalArguments)
        {
            // Example: with { "page=3" } this gives "pagemode=bookmarks&page=3".
            StringBuilder msg = new StringBuilder(@"pagemode=bookmarks");
            if (additionalArguments.Length > 0)
            {
                msg.Append('&').Append(String.Join("&", additionalArguments));
            }
            return msg.ToString();
        }

        /// <summary>
        /// Open a PDF with Adobe Reader or Adobe Acrobat using the /A command line switches for Adobe Reader/Acrobat.
        /// If the assoc PDF handler isn't Adobe Reader or Adobe Acrobat, opens the PDF with that handler.
        /// </summary>
        /// <param name="filename">The PDF file to open.</param>
        /// <param name="additionalArguments"></param>
        public static CyErr OpenPDF(string filename, params string[] additionalArguments)
        {
            if (String.IsNullOrEmpty(filename))
            {
                return new CyErr(MiroVikResources.PathInvalid, string.Empty);
            }

            // The buffer holds 4096 characters; bufferSize is passed as a count of characters and
            // updated by the call.
            StringBuilder assocBuffer = new StringBuilder(4096);
            uint bufferSize = (uint)assocBuffer.Capacity;
            string progId;
            if (NativeMethods.SUCCEEDED(NativeMethods.AssocQueryString(NativeMethods.AssocF.NOTRUNCATE,
                    NativeMethods.AssocStr.EXECUTABLE, ".pdf", null, assocBuffer, ref bufferSize)) &&
                    IsAdobePath(progId = assocBuffer.ToString()))
            {
                // We can still get scripting functioning if we don't have the /A flags, so just try with them as best we 
                // can and forget about it.
                string filepath = GetPDFArguments(additionalArguments);
                // Yields /A "pagemode=bookmarks..." "file.pdf", passing the open options to the
                // Adobe executable.
                string msg = string.Format(@"/A ""{0}"" ""{1}""", filepath, filename);

                try
                {
                    using (Process.Start(progId, msg))
                    { }
                    return CyErr.Ok;
                }
                catch (System.ComponentModel.Win32Exception e)
                {
                    return new CyErr(e, "{0}: {1}", progId, e.Message);
                }
                catch (FileNotFoundException e)
                {
                    return new CyErr(e, "{0}: {1}", progId, e.Message);
                }
            }

            // Any other handler, or a failed query, opens the file through its normal association.
            return OpenFileInExternalApp(filename);
        }

        /// <summary>
        /// Compares the executable's base name with the two Adobe executable names; malformed paths
        /// count as not Adobe.
        /// </summary>
        private static bool IsAdobePath(string path)
        {
            try
            {
                var filename = System.IO.Path.GetFileNameWithoutExtension(path);
                return CyBasic.StringEqual(filename, "AcroRd32")
                    || CyBasic.StringEqual(filename, "Acrobat");
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        private static class NativeMethods
        {
            [Flags]
            public enum AssocF
            {
                NONE = 0,
                INIT_NOREMAPCLSID = 0x00000001,  //  do not remap clsid0 to clsid1
                INIT_BYEXENAME = 0x00000002,  //  executable is being passed in
                OPEN_BYEXENAME = 0x00000002,  //  executable is being passed in
                INIT_DEFAULTTOSTAR = 0x00000004,  //  treat "*" as the BaseClass
                INIT_DEFAULTTOFOLDER = 0x00000008,  //  treat "Folder" as the BaseClass
                NOUSERSETTINGS = 0x00000010,  //  dont use HKCU
                NOTRUNCATE = 0x00000020,  //  dont truncate the return string
                VERIFY = 0x00000040,  //  verify data is accurate (DISK HITS)
                REMAPRUNDLL = 0x00000080,  //  if its a rundll, return rundll.exe only
                NOFIXUPS = 0x00000100,  //  dont fix errors
                IGNOREBASECLASS = 0x00000200,  //  do not recurse into the BaseClass
                INIT_IGNOREUNKNOWN = 0x00000400,  //  do not use the baseclass if the class is unknown (returns S_FALSE)
                INIT_FIXED_PROGID = 0x00000800,  //  pszAssoc is a progid
                IS_PROTOCOL = 0x00001000,  //  pszAssoc is a URL protocol
            }

            public enum AssocStr
            {
                COMMAND = 1,
                EXECUTABLE,
                FRIENDLYDOCNAME,
                FRIENDLYAPPNAME,
                NOOPEN,
                SHELLNEWVALUE,
                DDECOMMAND,
                DDEIFEXEC,
                DDEAPPLICATION,
                DDETOPIC,
                INFOTIP,
                QUICKTIP,
                TILEINFO,
                CONTENTTYPE,
                DEFAULTICON,
                SHELLEXTENSION,
                DROPTARGET,
                DELEGATEEXECUTE,
                SUPPORTED_URI_PROTOCOLS,
                MAX
            }

            [DllImport("Shlwapi.dll", CharSet = CharSet.Unicode, SetLastError = false)]
            public static extern int AssocQueryString(AssocF flags, AssocStr str, string pszAssoc, string	pszExtra, StringBuilder pszOut, ref uint pcchOut);

            public static bool SUCCEEDED(int hresult)
            {
                // Any non-negative HRESULT counts as success, as in the Windows SUCCEEDED macro.
                return (hresult >= 0);
            }
        }
    }
}
