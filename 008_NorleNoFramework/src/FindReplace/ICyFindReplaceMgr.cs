/*
 * Services a find-and-replace run calls back into: showing a quick-find hit or a message,
 * replacing results in one document, getting a results window picked by result options, and
 * bookmarking locations.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Framework.FindReplace {
    public interface ICyFindReplaceMgr {
        void ShowQuickFindResults(CyFindReplaceLocation location);
        void DisplayInformationMessagePopup(string message);

        CyErr ReplaceResult(ICyFindReplaceDoc doc, IList<CyFindReplaceLocation> locations, 
         string replacementText, bool openModifiedFiles);
        ICyFindResultsToolWindow GetResultsWindow(CyFindReplaceResultOptions options);
        void AddBookmarks(IList<CyFindReplaceLocation> locations);
    }
}
