/*
 * Handles project files in the editor framework. It reports the project extension, a dialog filter
 * and a file-type name, and it hands opening a file over to the project manager given at
 * construction. Success or failure comes from the manager's CyErr. Creating files, templates and
 * find/replace are always refused.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using NorleNo.Framework.FindReplace;

namespace NorleNo.Common.ProjMgmt
{
    /// <summary>
    /// Takes project files from File > Open: the project manager opens them as the workspace's
    /// project, and no document window is made for them.
    /// </summary>
    public class CyPrjMgmtFileFactory : ICyEditorFactory
    {
        private readonly CyPrjMgr m_prjMgr;

        public CyPrjMgmtFileFactory(CyPrjMgr prjMgr)
        {
            m_prjMgr = prjMgr;
        }

        /// <summary>
        /// The handled extensions never change, so handlers are accepted, dropped, and never
        /// called.
        /// </summary>
        public event EventHandler ExtensionsHandledChanged
        {
            add { }
            remove { }
        }

        public bool SupportsFindReplace
        {
            get { return false; }
        }

        public ICyFindReplaceDoc CreateFindReplaceProxyDoc(string canonicalFileName)
        {
            return null;
        }

        public string Filter
        {
            // The filter has the file-dialog form "description|pattern", with PROJECT_EXTENSION
            // used in both halves.
            get { return "Project Files (*" + CyPrjMgmtProjectPrivoNoExe.PROJECT_EXTENSION + ")|*" + CyPrjMgmtProjectPrivoNoExe.PROJECT_EXTENSION; }
        }

        public bool OpenFile(string pathname, out ICyDocument document, out CyErr err)
        {
            // The document stays null even when the project opens, so callers must rely on the
            // return value and err, not on document.
            document = null;
            err = m_prjMgr.OpenProject(pathname);
            // The result mirrors err.IsOk, so on failure the caller gets the manager's error
            // message.
            return err.IsOk;
        }

        public bool NewFileFromTemplate(string filename, string templateFile, out ICyDocument document, out CyErr err)
        {
            document = null;
            // Always fails, with an error that says why.
            err = new CyErr("Projects are not made from templates.");
            return false;
        }

        public ICyDocument NewFile(string filename, string canonicalName, out CyErr err)
        {
            err = new CyErr("Projects are not made here.");
            return null;
        }

        public string FileTypeHandled
        {
            get { return "Project"; }
        }

        public IEnumerable<string> Extensions
        {
            get { return new string[] { CyPrjMgmtProjectPrivoNoExe.PROJECT_EXTENSION }; }
        }

        public bool ProvidesDefaultFilter
        {
            get { return true; }
        }

        /// <summary>
        /// There is nothing to release; the project manager is passed in and is not disposed here.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
