using System;
using System.Collections.Generic;

namespace NorleNo.Framework.FindReplace
{
    /// <summary>
    /// A scope whose documents come from a function: the current document, the open documents, a
    /// folder, or the files a plug-in adds (such as the open project's).
    /// </summary>
    public class CyFindReplaceScope : ICyFindReplaceScope
    {
        private readonly Func<IEnumerable<ICyFindReplaceDoc>> m_getDocuments;
        private readonly Func<CyFindReplaceState, bool> m_isValid;

        // The documents are asked for at each search, so no change needs telling.
        public event EventHandler Changed { add { } remove { } }

        public CyFindReplaceScope(string key, string displayName, bool multiFile, bool subFolders,
                                  Func<CyFindReplaceState, bool> isValid, Func<IEnumerable<ICyFindReplaceDoc>> getDocuments)
        {
            Key = key;
            DisplayName = displayName;
            SupportsMultiFileSearching = multiFile;
            SupportsFindInSubFolders = subFolders;
            m_isValid = isValid;
            m_getDocuments = getDocuments;
        }

        public string Key { get; private set; }

        public string DisplayName { get; private set; }

        public bool SupportsFindInSubFolders { get; private set; }

        public bool SupportsMultiFileSearching { get; private set; }

        public bool IsValid(CyFindReplaceState state)
        {
            return m_isValid(state);
        }

        public IEnumerable<ICyFindReplaceDoc> GetDocuments()
        {
            return m_getDocuments();
        }

        /// <summary>
        /// Shown in the Look in box.
        /// </summary>
        public override string ToString()
        {
            return DisplayName;
        }

        public void Dispose()
        {
        }
    }
}
