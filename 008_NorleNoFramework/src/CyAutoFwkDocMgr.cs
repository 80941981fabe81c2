/*
 * Maps the framework's document manager, Find and Replace manager and help onto the automation
 * interface. Documents reach callers only as automation proxies. Framework errors become
 * automation errors through ToAutoErr, which the debug client also uses. Failures come back as
 * error objects, not exceptions. Opening by open information is always refused, and the
 * recent-files calls do nothing but succeed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Framework.FindReplace;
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
            // Proxies are built anew on every read, and documents that give none are dropped.
            // ToList takes a snapshot, so documents opened or closed later do not change a list
            // already returned.
            get { return m_framework.DocumentManager.GetOpenDocuments().Select(d => d.CreateAutomationProxy()).Where(d => d != null).ToList(); }
        }

        public int OpenedDocumentCount
        {
            // Builds the whole proxy list just to count it, so documents without a proxy are not
            // counted.
            get { return OpenedDocuments.Count(); }
        }

        public ICyAutoFwkDoc ActiveDocument
        {
            get
            {
                ICyDocument doc = m_framework.DocumentManager.GetSelectedDocument();
                // Null when nothing is selected, and also when the selected document gives no
                // proxy.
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
            // doc is set whenever a document came back, even if err reports a failure.
            doc = opened == null ? null : opened.CreateAutomationProxy();
            return ToAutoErr(err);
        }

        public CyAutoErr Open(CyAutoFwkOpenInfo info, out ICyAutoFwkDoc doc)
        {
            // Always refused, with the out document set to null.
            doc = null;
            return new CyAutoErr(new ArgumentException("The open information names no file: open the file by its name."));
        }

        public CyAutoErr SaveAll()
        {
            // Only modified documents are saved, each through SaveAs with its own save-as
            // information. The first failure returns at once, so documents after it stay unsaved.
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
            // The document to keep is found again by its file name; a name matching no open
            // document gives null, which closes every document.
            ICyDocument keep = doc == null ? null : m_framework.DocumentManager.FindOpenDocumentByCanonicalName(doc.FileName);
            return ToAutoErr(m_framework.CloseAllExcept(keep));
        }

        /// <summary>
        /// A search through the Find and Replace engine, in the scope of <paramref name="src"/>
        /// that is open now; refused when there is none, or for an empty or invalid search text.
        /// </summary>
        public CyAutoErr FindReplace(CyAutoFwkFindLookIn src, CyAutoFwkFindInfo info, out ICyAutoFwkFindEngine engine)
        {
            engine = null;
            CyFindReplaceMgr mgr = m_framework.FindReplaceManager;
            // A Folder search builds its scope from the folder, using an empty path when none is
            // given. Any other source picks the first scope whose key equals the enum value's
            // name.
            ICyFindReplaceScope scope = src == CyAutoFwkFindLookIn.Folder ? mgr.CreateFolderScope(info.Folder ?? string.Empty, info.IncludeSubFolders)
                                                                          : mgr.Scopes.FirstOrDefault(s => s.Key == src.ToString());
            // Even a scope that was found must be valid for find-in-files, otherwise nothing is
            // searched.
            if (scope == null || !scope.IsValid(CyFindReplaceState.FIND_IN_FILES))
            {
                return new CyAutoErr(new InvalidOperationException("There is nothing to search in " + src + "."));
            }
            // Options combine bit flags, with 0 for each option that is off. Regular expressions
            // win over wildcards when both are set, and literal text is used when neither is.
            CyFindReplaceQuery query = new CyFindReplaceQuery
            {
                FindWhat = info.FindWhat,
                ReplaceWith = info.ReplaceWith,
                Options = (info.MatchCase ? CyFindReplaceSearchOptions.MATCH_CASE : 0) |
                          (info.MatchWholeWord ? CyFindReplaceSearchOptions.MATCH_WHOLE_WORD : 0) |
                          (info.SearchUp ? CyFindReplaceSearchOptions.SEARCH_BACKWARDS : 0) |
                          (info.IncludeSubFolders ? CyFindReplaceSearchOptions.SEARCH_SUB_FOLDERS : 0),
                UseType = info.UseRegularExpressions ? CyFindReplaceUseType.REGEX :
                          info.UseWildcards ? CyFindReplaceUseType.WILDCARD : CyFindReplaceUseType.LITERAL,
                Scope = scope,
            };
            try
            {
                // Throwing here lets an empty search text share the catch below with pattern
                // errors.
                if (string.IsNullOrEmpty(info.FindWhat))
                {
                    throw new ArgumentException("The search text is empty.");
                }
                // Builds the pattern now, so an invalid pattern returns an error and no engine is
                // created.
                query.CreateRegex();
            }
            catch (ArgumentException ex)
            {
                return new CyAutoErr(ex);
            }
            // engine stays null on every failure path above, and only a query that has been
            // checked reaches it.
            engine = new CyAutoFwkFindEngine(mgr, query);
            return CyAutoErr.Ok;
        }

        public CyAutoErr ShowHelp(string helpFilePath, string topic)
        {
            // A missing file returns an error that carries its path, and no help window opens.
            if (!File.Exists(helpFilePath))
            {
                return new CyAutoErr(new FileNotFoundException("The help file does not exist.", helpFilePath));
            }
            // Opens the topic with the framework's main form as owner.
            Help.ShowHelp(m_framework.Form, helpFilePath, HelpNavigator.Topic, topic);
            return CyAutoErr.Ok;
        }

        internal static CyAutoErr ToAutoErr(CyErr err)
        {
            // Only the text survives the conversion: a failing CyErr becomes an
            // InvalidOperationException carrying the same message.
            return err.IsOk ? CyAutoErr.Ok : new CyAutoErr(new InvalidOperationException(err.Message));
        }
    }
}
