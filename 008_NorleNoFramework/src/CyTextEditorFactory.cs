using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Framework.FindReplace;

namespace NorleNo.Framework
{
    /// <summary>
    /// The editor of text and C/assembly source files: opens and creates them as CyTextDocument
    /// tabs.
    /// </summary>
    public class CyTextEditorFactory : ICyEditorFactory
    {
        private static readonly string[] m_extensions = { ".c", ".h", ".s", ".asm", ".inc", ".txt" };
        private readonly NorleNoFramework m_framework;

        // The extensions never change.
        public event EventHandler ExtensionsHandledChanged { add { } remove { } }

        public CyTextEditorFactory(NorleNoFramework framework)
        {
            m_framework = framework;
        }

        public bool SupportsFindReplace
        {
            get { return true; }
        }

        /// <summary>
        /// Searches and changes the file on disk, for a file that is not open.
        /// </summary>
        public ICyFindReplaceDoc CreateFindReplaceProxyDoc(string canonicalFileName)
        {
            return new CyTextFindReplaceProxyDoc(m_framework, canonicalFileName);
        }

        public string Filter
        {
            get
            {
                string patterns = string.Join(";", m_extensions.Select(e => "*" + e));
                return "Source Files (" + patterns + ")|" + patterns;
            }
        }

        public string FileTypeHandled
        {
            get { return "Source File"; }
        }

        public IEnumerable<string> Extensions
        {
            get { return m_extensions; }
        }

        public bool ProvidesDefaultFilter
        {
            get { return true; }
        }

        public bool OpenFile(string pathname, out ICyDocument document, out CyErr err)
        {
            document = null;
            string fileName = Path.GetFullPath(pathname);
            string text;
            try
            {
                text = File.ReadAllText(fileName);
            }
            catch (IOException e)
            {
                err = new CyErr(e.Message);
                return false;
            }
            catch (UnauthorizedAccessException e)
            {
                err = new CyErr(e.Message);
                return false;
            }
            document = new CyTextDocument(m_framework, fileName, Path.GetFileName(fileName), text);
            err = CyErr.OK;
            return true;
        }

        /// <summary>
        /// An untitled document named <paramref name="filename"/> holding the template file's text
        /// (empty without one); false for a name of an extension this editor does not handle.
        /// </summary>
        public bool NewFileFromTemplate(string filename, string templateFile, out ICyDocument document, out CyErr err)
        {
            document = null;
            err = CyErr.OK;
            if (!m_extensions.Contains(Path.GetExtension(filename), StringComparer.OrdinalIgnoreCase))
            {
                return false;
            }
            string text = string.Empty;
            if (!string.IsNullOrEmpty(templateFile))
            {
                try
                {
                    text = File.ReadAllText(templateFile);
                }
                catch (IOException e)
                {
                    err = new CyErr(e.Message);
                    return false;
                }
                catch (UnauthorizedAccessException e)
                {
                    err = new CyErr(e.Message);
                    return false;
                }
            }
            document = new CyTextDocument(m_framework, null, Path.GetFileName(filename), text);
            return true;
        }

        /// <summary>
        /// An empty document for the file <paramref name="canonicalName"/>, not yet written.
        /// </summary>
        public ICyDocument NewFile(string filename, string canonicalName, out CyErr err)
        {
            err = CyErr.OK;
            return new CyTextDocument(m_framework, canonicalName, Path.GetFileName(filename), string.Empty);
        }

        public void Dispose()
        {
        }
    }
}
