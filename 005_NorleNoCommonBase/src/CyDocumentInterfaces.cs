/*
 * Interfaces for open documents, built in layers. ICyLoadedFile covers a file's names, time stamp,
 * modified state, reload and save. ICyDocument adds showing, focus, renaming, save-as, closing and
 * an automation proxy. ICyLocDocument adds navigation to CyDocLoc locations. ICyListViewItem and
 * ICyTreeNode describe items shown in list and tree views.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using NorleNo.JalneMex;

namespace NorleNo.Common.Base
{
    // ------------------------------------------------------------------------
    public interface ICyLoadedFile
    {
        string CanonicalName { get; }
        DateTime TimeStamp { get; }
        bool IsModified { get; }
        bool IsReloadable { get; }
        string ShortName { get; }

        void ReloadFile();
        void Save();
        bool ValidAsRecentFile();
    }

    // ------------------------------------------------------------------------
    public interface ICyDocument : ICyLoadedFile
    {
        bool IsSaveAsMenuItemCurrentlyValid { get; }
        string TabText { get; set; }
        string Mode { get; }

        void SuspendMouseDownHandling();
        void ResumeMouseDownHandling();
        void ShowDoc(bool giveFocus);
        void SetAsFocused();
        void RenameDoc(string newName, bool canonical);
        CyAutoFwkSaveAsInfo GetSaveAsInfo();
        CyAutoFwkSaveAsInfo GetSaveAsInfo(string canonicalName);
        /// <summary>
        /// Takes a CyAutoFwkSaveAsInfo, the type both GetSaveAsInfo overloads return, and reports
        /// its result as a CyAutoErr.
        /// </summary>
        CyAutoErr SaveAs(CyAutoFwkSaveAsInfo info);
        void CloseDoc();
        void RestrictionsUpdated(bool clearCache);
        void OpenedInDocMgr();
        ICyAutoFwkDoc CreateAutomationProxy();
    }

    // ------------------------------------------------------------------------
    public interface ICyLocDocument : ICyDocument
    {
        /// <summary>
        /// The list-taking members work on several locations in one call; GoToLocRange takes a
        /// begin and end location instead.
        /// </summary>
        void GoToLocs(IList<CyDocLoc> locations);
        void GoToLocRange(CyDocLoc begin, CyDocLoc end);
        void ShowLocs(IList<CyDocLoc> locations);
        void HideLocs(IList<CyDocLoc> locations);
    }

    // ------------------------------------------------------------------------
    public interface ICyListViewItem
    {
        Icon DisplayIcon { get; }
        string IconCaption { get; }
        string NameTemplate { get; }
        string FileTemplate { get; }
        string Description { get; }
        string Group { get; }
    }

    // ------------------------------------------------------------------------
    public interface ICyTreeNode
    {
        bool IsCollapsible { get; }
    }
}
