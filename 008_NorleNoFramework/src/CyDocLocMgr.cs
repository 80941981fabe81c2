using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    /// <summary>
    /// Takes the user to document locations: per file it finds the open document, or opens it,
    /// and hands the document and that file's locations to a delegate.
    /// </summary>
    public class CyDocLocMgr
    {
        public delegate void HandleDocLocsByFileDelegate(ICyLocDocument doc, List<CyDocLoc> fileLocs);

        private readonly NorleNoFramework m_framework;

        public CyDocLocMgr(NorleNoFramework framework)
        {
            m_framework = framework;
        }

        public void HandleDocLocs(List<CyDocLoc> locs, bool openIfClosed, bool focusFirstDoc, HandleDocLocsByFileDelegate handler)
        {
            bool first = true;
            foreach (IGrouping<string, CyDocLoc> file in locs.GroupBy(l => l.FileName))
            {
                ICyDocument doc = m_framework.DocumentManager.GetOpenDocuments().FirstOrDefault(d => d.CanonicalName == file.Key);
                if (doc == null && openIfClosed)
                {
                    CyErr err;
                    doc = m_framework.DocumentManager.OpenFile(file.Key, out err);
                }
                ICyLocDocument locDoc = doc as ICyLocDocument;
                if (locDoc != null)
                {
                    locDoc.ShowDoc(focusFirstDoc && first);
                    first = false;
                    handler(locDoc, file.ToList());
                }
            }
        }
    }
}
