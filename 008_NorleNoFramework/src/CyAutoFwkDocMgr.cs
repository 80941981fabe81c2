using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.JalneMex;

namespace NorleNo.Framework
{
    /// <summary>
    /// The automation face of the framework's document manager. The program keeps no list of
    /// recently opened files, so that list is always empty.
    /// </summary>
    public class CyAutoFwkDocMgr : ICyAutoFwkDocMgr
    {
        private readonly NorleNoFramework m_framework;

        public CyAutoFwkDocMgr(NorleNoFramework framework)
        {
            m_framework = framework;
        }

        public IEnumerable<ICyAutoFwkDoc> OpenedDocuments
        {
            get { return m_framework.DocumentManager.GetOpenDocuments().Select(d => d.CreateAutomationProxy()).Where(d => d != null).ToList(); }
        }

        public int OpenedDocumentCount
        {
            get { return OpenedDocuments.Count(); }
        }

        public ICyAutoFwkDoc ActiveDocument
        {
            get
            {
                ICyDocument doc = m_framework.DocumentManager.GetSelectedDocument();
                return doc == null ? null : doc.CreateAutomationProxy();
            }
        }

        /// <summary>
        /// Opens the file as File > Open does; a file opened by no document (a project) gives a
        /// null document.
        /// </summary>
        public CyAutoErr Open(string fileName, out ICyAutoFwkDoc doc)
        {
            CyErr err;
            ICyDocument opened = m_framework.DocumentManager.OpenFile(fileName, out err);
            doc = opened == null ? null : opened.CreateAutomationProxy();
            return ToAutoErr(err);
        }

        public CyAutoErr Open(CyAutoFwkOpenInfo info, out ICyAutoFwkDoc doc)
        {
            doc = null;
            return new CyAutoErr(new ArgumentException("The open information names no file: open the file by its name."));
        }

        public CyAutoErr SaveAll()
        {
            foreach (ICyDocument doc in m_framework.DocumentManager.GetOpenDocuments().Where(d => d.IsModified))
            {
                CyAutoErr err = doc.SaveAs(doc.GetSaveAsInfo());
                if (!err.IsOk)
                {
                    return err;
                }
            }
            return CyAutoErr.Ok;
        }

        public CyAutoErr ClearRecentOpenedFiles()
        {
            return CyAutoErr.Ok;
        }

        public CyAutoErr GetRecentOpenedFiles(out IEnumerable<string> fileNames)
        {
            fileNames = new string[0];
            return CyAutoErr.Ok;
        }

        /// <summary>
        /// Closes every other document, asking first to save the modified ones; a null document
        /// closes all.
        /// </summary>
        public CyAutoErr CloseAllDocsExcept(ICyAutoFwkDoc doc)
        {
            ICyDocument keep = doc == null ? null : m_framework.DocumentManager.FindOpenDocumentByCanonicalName(doc.FileName);
            return ToAutoErr(m_framework.CloseAllExcept(keep));
        }

        public CyAutoErr FindReplace(CyAutoFwkFindLookIn src, CyAutoFwkFindInfo info, out ICyAutoFwkFindEngine engine)
        {
            // TODO find-replace engine
            engine = null;
            return new CyAutoErr(new NotImplementedException("Find and Replace is not open to automation yet."));
        }

        public CyAutoErr ShowHelp(string helpFilePath, string topic)
        {
            if (!File.Exists(helpFilePath))
            {
                return new CyAutoErr(new FileNotFoundException("The help file does not exist.", helpFilePath));
            }
            Help.ShowHelp(m_framework.Form, helpFilePath, HelpNavigator.Topic, topic);
            return CyAutoErr.Ok;
        }

        internal static CyAutoErr ToAutoErr(CyErr err)
        {
            return err.IsOk ? CyAutoErr.Ok : new CyAutoErr(new InvalidOperationException(err.Message));
        }
    }
}
