/*
 * Owns the find and replace feature. It builds the menu, results menu and toolbar commands and
 * routes their clicks, keeps the list of Look in scopes, creates the find window and the two
 * results windows on first use, and runs the searches the window asks for. Every search turns the
 * query into one Regex and scans the blocks of text each document gives. Found locations are shown
 * in their document, listed in a results window, or grouped by document and block for replacement.
 * Disposing the manager disposes the window and every scope added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common.Base;

namespace NorleNo.Framework.FindReplace
{
    /// <summary>
    /// The find and replace commands: the Edit > Find and Replace menu, View > Find Results, the
    /// Find Replace toolbar and the Find and Replace options page. It shows the find and replace
    /// window, runs its searches over the scopes (the current document, the open documents, a
    /// folder and the scopes plug-ins add) and lists found text in the Find Results windows.
    /// </summary>
    public class CyFindReplaceMgr : IDisposable, ICyFindReplaceMgr, ICyCommandTarget
    {
        /// <summary>
        /// Used with each results window's title to build that window's unique id.
        /// </summary>
        private static readonly Guid m_guid = new Guid("3F6B2D8E-5C1A-4E7F-9B20-7D4A1C8E6F35");
        private static readonly CyCommandID m_menuId = CyCommandID.ObtainID("Edit", "Find and Replace");
        private static readonly CyCommandID m_quickFindId = CyCommandID.ObtainID("Edit", "Quick Find");
        private static readonly CyCommandID m_quickReplaceId = CyCommandID.ObtainID("Edit", "Quick Replace");
        private static readonly CyCommandID m_findInFilesId = CyCommandID.ObtainID("Edit", "Find in Files");
        private static readonly CyCommandID m_replaceInFilesId = CyCommandID.ObtainID("Edit", "Replace in Files");
        private static readonly CyCommandID m_findResultsId = CyCommandID.ObtainID("View", "Find Results");
        private static readonly CyCommandID m_findResults1Id = CyCommandID.ObtainID("View", "Find Results 1");
        private static readonly CyCommandID m_findResults2Id = CyCommandID.ObtainID("View", "Find Results 2");
        private readonly NorleNoFramework m_framework;
        /// <summary>
        /// Scopes are offered in the order added, so the two built-in ones come first.
        /// </summary>
        private readonly List<ICyFindReplaceScope> m_scopes = new List<ICyFindReplaceScope>();
        /// <summary>
        /// Slot 0 is Find Results 1 and slot 1 is Find Results 2; GetResultsWindow creates each on
        /// first use.
        /// </summary>
        private readonly CyFindResultsToolWindow[] m_resultsWindows = new CyFindResultsToolWindow[2];
        /// <summary>
        /// Created on the first ShowWindow, and created again if it has been disposed.
        /// </summary>
        private CyFindReplaceForm m_form;

        public CyFindReplaceMgr(NorleNoFramework framework)
        {
            m_framework = framework;
            // The page is passed as a function of the framework rather than built here.
            framework.RegisterOptionsPage(f => new CyOptionsTreeNode("Find and Replace",
                new CyFindReplaceUserOptions(CyApp.AquireSettings<CyFindReplaceSettings>()), CyHelpTopics.OptionsFindAndReplace));

            // Both checks read the selected document at the time of the call, so the scope follows
            // whichever document is current; it yields that single document or none.
            AddScope(new CyFindReplaceScope("CurrentDocument", "Current Document", false, false,
                state => framework.SelectedDocument is ICyFindReplaceDoc,
                () => framework.SelectedDocument is ICyFindReplaceDoc ? new[] { (ICyFindReplaceDoc)framework.SelectedDocument } : new ICyFindReplaceDoc[0]));
            // Valid while any open document is searchable, and yields all of those documents.
            AddScope(new CyFindReplaceScope("OpenDocuments", "All Open Documents", true, false,
                state => GetOpenDocuments().Any(), GetOpenDocuments));
        }

        /// <summary>
        /// The scopes offered in Look in, where valid.
        /// </summary>
        public IEnumerable<ICyFindReplaceScope> Scopes
        {
            get { return m_scopes; }
        }

        /// <summary>
        /// Offers a scope in Look in; a plug-in adds its own this way (the project manager the
        /// open project's files).
        /// </summary>
        public void AddScope(ICyFindReplaceScope scope)
        {
            m_scopes.Add(scope);
        }

        /// <summary>
        /// The searchable files of a folder, and of its sub-folders with <paramref name="subFolders"/>.
        /// </summary>
        public ICyFindReplaceScope CreateFolderScope(string folder, bool subFolders)
        {
            // Validity and the file list are worked out each time the scope is asked, so a folder
            // created or deleted later is seen. Files are taken in case-insensitive name order.
            // Files for which GetDocument has no searchable document are skipped, and file system
            // exceptions from GetFiles go to the caller.
            return new CyFindReplaceScope(folder, folder, true, true,
                state => Directory.Exists(folder),
                () => !Directory.Exists(folder) ? new ICyFindReplaceDoc[0] :
                    Directory.GetFiles(folder, "*", subFolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
                             .OrderBy(f => f, StringComparer.OrdinalIgnoreCase).Select(GetDocument).Where(d => d != null));
        }

        /// <summary>
        /// The file's open document, or one its editor makes to search the file on disk; null for a
        /// file no editor can search.
        /// </summary>
        public ICyFindReplaceDoc GetDocument(string fileName)
        {
            // An open document is preferred over a new one from the editor's factory.
            return m_framework.DocumentManager.FindOpenDocumentByCanonicalName(fileName) as ICyFindReplaceDoc ??
                   (m_framework.IsSearchableDocument(fileName) ? m_framework.GetFRDocFromFactory(fileName) : null);
        }

        private IEnumerable<ICyFindReplaceDoc> GetOpenDocuments()
        {
            return m_framework.DocumentManager.GetOpenDocuments().OfType<ICyFindReplaceDoc>();
        }

        #region Menus and toolbar

        public BarCommandLink CreateFindReplaceMenu()
        {
            CyButtonCommand quickFind = CyButtonCommand.Obtain(m_framework, m_quickFindId, "&Quick Find");
            // Ctrl+F, Ctrl+H, Ctrl+Shift+F and Ctrl+Shift+H open the four states.
            quickFind.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, Keys.None, Keys.F | Keys.Control));
            CyButtonCommand quickReplace = CyButtonCommand.Obtain(m_framework, m_quickReplaceId, "Quick &Replace");
            quickReplace.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, Keys.None, Keys.H | Keys.Control));
            CyButtonCommand findInFiles = CyButtonCommand.Obtain(m_framework, m_findInFilesId, "Find &in Files");
            findInFiles.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, Keys.None, Keys.F | Keys.Control | Keys.Shift));
            CyButtonCommand replaceInFiles = CyButtonCommand.Obtain(m_framework, m_replaceInFilesId, "Replace i&n Files");
            replaceInFiles.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, Keys.None, Keys.H | Keys.Control | Keys.Shift));
            CyPopupButtonCommand menu = CyPopupButtonCommand.Obtain(m_framework, m_menuId, "&Find and Replace");
            // The popup link starts a new group in the menu it is placed in.
            BarPopupButtonLink link = new BarPopupButtonLink(menu);
            link.BeginAGroup = true;
            link.CommandLinks.AddRange(new BarCommandLink[] {
                quickFind.CreateCommandLink(),
                quickReplace.CreateCommandLink(),
                findInFiles.CreateCommandLink(),
                replaceInFiles.CreateCommandLink() });
            // The two popup commands are registered with this target but with no click handler;
            // the six leaf commands go to CommandClicked.
            foreach (CyCommandID id in new[] { m_menuId, m_findResultsId })
            {
                m_framework.RegisterCommandHandler(id, this, null);
            }
            foreach (CyCommandID id in new[] { m_quickFindId, m_quickReplaceId, m_findInFilesId, m_replaceInFilesId, m_findResults1Id, m_findResults2Id })
            {
                m_framework.RegisterCommandHandler(id, this, CommandClicked);
            }
            return link;
        }

        public BarCommandLink CreateFindResultsMenu()
        {
            BarPopupButtonLink link = new BarPopupButtonLink(CyPopupButtonCommand.Obtain(m_framework, m_findResultsId, "Find &Results"));
            link.CommandLinks.AddRange(new BarCommandLink[] {
                CyButtonCommand.Obtain(m_framework, m_findResults1Id, "Find Results &1").CreateCommandLink(),
                CyButtonCommand.Obtain(m_framework, m_findResults2Id, "Find Results &2").CreateCommandLink() });
            return link;
        }

        public void CreateToolbar()
        {
            CyDockableToolBar toolbar = new CyDockableToolBar(m_framework, NorleNoFramework.FindReplaceToolbarID, 1);
            // The toolbar holds only Quick Find, read back through GetCommand, so it relies on
            // CreateFindReplaceMenu having obtained that command first.
            toolbar.CommandLinks.Add(m_framework.GetCommand(m_quickFindId).CreateCommandLink());
            // The starting links are copied as the toolbar's defaults.
            toolbar.DefaultCommandLinks.AddRange(toolbar.CommandLinks.CloneToArray());
            m_framework.RequestVisible(toolbar);
        }

        public void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e)
        {
            // Runs every handler directly, with no checks of its own.
            handler(sender, e);
        }

        /// <summary>
        /// The window and the results are always at hand; a scope without documents finds nothing.
        /// </summary>
        public bool IsValid(CyCommandID commandId)
        {
            return true;
        }

        private void CommandClicked(object sender, CyCommandClickedEventArgs e)
        {
            // The results commands show their window, creating it if needed, instead of the find
            // window.
            if (e.ID == m_findResults1Id || e.ID == m_findResults2Id)
            {
                ((CyToolWindow)GetResultsWindow(e.ID == m_findResults1Id ? CyFindReplaceResultOptions.RESULT_WINDOW_1 : CyFindReplaceResultOptions.RESULT_WINDOW_2)).UserActivate(true);
                return;
            }
            // Any other id falls through to Replace in Files.
            ShowWindow(e.ID == m_quickFindId ? CyFindReplaceState.FIND :
                       e.ID == m_quickReplaceId ? CyFindReplaceState.REPLACE :
                       e.ID == m_findInFilesId ? CyFindReplaceState.FIND_IN_FILES : CyFindReplaceState.REPLACE_IN_FILES);
        }

        #endregion

        /// <summary>
        /// Shows the find and replace window in a state; with "populate Find What" set, Find what
        /// takes the editor's selection or the word at its caret.
        /// </summary>
        public CyFindReplaceForm ShowWindow(CyFindReplaceState state)
        {
            if (m_form == null || m_form.IsDisposed)
            {
                m_form = new CyFindReplaceForm(this, m_framework.Form);
            }
            // The settings are read on each call, so a change to the populate option applies at
            // the next show.
            m_form.ShowState(state, CyApp.AquireSettings<CyFindReplaceSettings>().PopulateFindWhat ? GetEditorText() : null);
            return m_form;
        }

        private string GetEditorText()
        {
            // Only a CyTextDocument can seed Find what; other documents give null.
            CyTextDocument doc = m_framework.SelectedDocument as CyTextDocument;
            if (doc == null)
            {
                return null;
            }
            string found = doc.Editor.SelectionLength > 0 ? doc.Editor.SelectedText : doc.Editor.SelectedView.GetCurrentWordText();
            // Empty text, or text that spans lines, gives null and leaves Find what as it was; a
            // two-line selection seeds nothing.
            return found.Length > 0 && found.IndexOf('\n') < 0 ? found : null;
        }

        #region Searches

        /// <summary>
        /// Runs an operation of the window; returns the number of matches found or replaced. A
        /// search that finds nothing says so. Throws ArgumentException for a regular expression
        /// that is not valid.
        /// </summary>
        public int Execute(CyFindReplaceOperation operation, CyFindReplaceQuery query)
        {
            int count = 0;
            CyFindReplaceLocation found;
            // Replace first replaces the selection when it is a whole match, then moves to the
            // next match. With one replacement and a further match it returns 2; with one
            // replacement and no further match it returns 1 without a message.
            switch (operation)
            {
                case CyFindReplaceOperation.REPLACE:
                    count = ReplaceSelection(query);
                    found = FindNext(query);
                    if (found != null)
                    {
                        ShowQuickFindResults(found);
                        return count + 1;
                    }
                    break;
                case CyFindReplaceOperation.FIND_NEXT:
                    found = FindNext(query);
                    if (found != null)
                    {
                        ShowQuickFindResults(found);
                        return 1;
                    }
                    break;
                case CyFindReplaceOperation.FIND_ALL:
                    count = ListAll(query);
                    break;
                case CyFindReplaceOperation.REPLACE_ALL:
                    // All matches are collected before any replacement is made.
                    count = ReplaceAll(query, FindAll(query));
                    if (count > 0)
                    {
                        DisplayInformationMessagePopup(count + " occurrence(s) replaced.");
                    }
                    break;
            }
            // A result of zero from any operation shows the not-found message, when the options
            // allow information messages.
            if (count == 0)
            {
                DisplayInformationMessagePopup("The following specified text was not found:" + Environment.NewLine + query.FindWhat);
            }
            return count;
        }

        /// <summary>
        /// The next match after the caret of the current document (before it, searching up), in
        /// the scope's documents in turn, wrapping round; null when there is none.
        /// </summary>
        public CyFindReplaceLocation FindNext(CyFindReplaceQuery query)
        {
            Regex regex = query.CreateRegex();
            bool reverse = query.HasOption(CyFindReplaceSearchOptions.SEARCH_BACKWARDS);
            bool hidden = query.HasOption(CyFindReplaceSearchOptions.SEARCH_HIDDEN_TEXT);
            // The scope's documents are read into a list once, because they are indexed below.
            List<ICyFindReplaceDoc> docs = query.Scope.GetDocuments().ToList();
            if (docs.Count == 0)
            {
                return null;
            }
            // A selected document outside the scope, or no selected document, gives IndexOf -1, so
            // the search starts at the first document.
            int current = Math.Max(0, docs.IndexOf(m_framework.SelectedDocument as ICyFindReplaceDoc));
            List<CyFindReplaceBlock> blocks = docs[current].GetBlocksToSearch(hidden, reverse, false).ToList();
            // The search order is the current document's first block, then the longest block of
            // each other document, then the current document's remaining blocks, so the search
            // wraps round to where it began.
            IEnumerable<CyFindReplaceBlock> order = blocks.Take(1);
            for (int i = 1; i < docs.Count; i++)
            {
                // Searching forward from document 1 of 3, the others come as 2 then 0. Searching
                // up, (1 + 3 - 1) % 3 = 0 comes first, then 2.
                ICyFindReplaceDoc doc = docs[(current + (reverse ? docs.Count - i : i)) % docs.Count];
                order = order.Concat(doc.GetBlocksToSearch(hidden, reverse, false).OrderByDescending(b => b.Length).Take(1));
            }
            foreach (CyFindReplaceBlock block in order.Concat(blocks.Skip(1)))
            {
                List<CyFindReplaceLocation> found = Find(regex, query.UseType, block);
                if (found.Count > 0)
                {
                    // Within a block, the first match is the nearest one going forward and the
                    // last match is the nearest going up.
                    return reverse ? found[found.Count - 1] : found[0];
                }
            }
            return null;
        }

        /// <summary>
        /// Every match in the scope's documents, document by document.
        /// </summary>
        public IList<CyFindReplaceLocation> FindAll(CyFindReplaceQuery query)
        {
            Regex regex = query.CreateRegex();
            // The Regex is built once and reused for every document.
            return query.Scope.GetDocuments().SelectMany(d => FindAll(regex, query, d)).ToList();
        }

        /// <summary>
        /// The matches in the stretch of the document's text that its blocks cover.
        /// </summary>
        private static List<CyFindReplaceLocation> FindAll(Regex regex, CyFindReplaceQuery query, ICyFindReplaceDoc doc)
        {
            List<CyFindReplaceBlock> blocks = doc.GetBlocksToSearch(query.HasOption(CyFindReplaceSearchOptions.SEARCH_HIDDEN_TEXT), false, false).ToList();
            if (blocks.Count == 0)
            {
                return new List<CyFindReplaceLocation>();
            }
            // All blocks are merged into one span over the first block's text, from the lowest
            // start to the highest end. Blocks at 10 to 20 and 50 to 60 become offset 10, length
            // 50, so the blocks must share that text.
            int start = blocks.Min(b => b.StartOffset);
            return Find(regex, query.UseType, new CyFindReplaceBlock(doc, blocks[0].Text, start, blocks.Max(b => b.StartOffset + b.Length) - start));
        }

        private static List<CyFindReplaceLocation> Find(Regex regex, CyFindReplaceUseType useType, CyFindReplaceBlock block)
        {
            List<CyFindReplaceLocation> found = new List<CyFindReplaceLocation>();
            // Match is limited to the block's stretch of Text. Zero-length matches, such as those
            // of a* between letters, are dropped, and NextMatch steps past them so the loop ends.
            for (Match match = regex.Match(block.Text, block.StartOffset, block.Length); match.Success; match = match.NextMatch())
            {
                if (match.Length > 0)
                {
                    found.Add(new CyFindReplaceLocation(block, match, useType == CyFindReplaceUseType.REGEX));
                }
            }
            return found;
        }

        /// <summary>
        /// Replaces the selection of the current document when it is a match.
        /// </summary>
        internal int ReplaceSelection(CyFindReplaceQuery query)
        {
            ICyFindReplaceDoc doc = m_framework.SelectedDocument as ICyFindReplaceDoc;
            // Nothing is replaced when there is no selected searchable document, no selection, or
            // no replace support.
            if (doc == null || !doc.HasAreaSelected || !doc.IsReplaceSupported)
            {
                return 0;
            }
            // The first block returned with these flags is taken as the selection.
            CyFindReplaceBlock selection = doc.GetBlocksToSearch(true, false, true).First();
            CyFindReplaceLocation match = Find(query.CreateRegex(), query.UseType, selection).FirstOrDefault();
            // A match inside the block that is as long as the block must cover all of it:
            // selecting foo with the pattern foo replaces it, while selecting foobar does not.
            if (match == null || match.Length != selection.Length)
            {
                return 0;
            }
            return ReplaceResult(doc, new[] { match }, query.ReplaceWith, false).IsOk ? 1 : 0;
        }

        /// <summary>
        /// Replaces the matches <paramref name="found"/> of the query; returns how many were replaced.
        /// </summary>
        internal int ReplaceAll(CyFindReplaceQuery query, IList<CyFindReplaceLocation> found)
        {
            int count = 0;
            // Matches are replaced document by document. A document without replace support is
            // skipped and counts nothing, and a document whose replacement fails shows its error
            // and counts nothing.
            foreach (IGrouping<ICyFindReplaceDoc, CyFindReplaceLocation> doc in found.GroupBy(l => l.Document))
            {
                if (doc.Key.IsReplaceSupported)
                {
                    CyErr err = ReplaceResult(doc.Key, doc.ToList(), query.ReplaceWith,
                        (query.ResultOptions & CyFindReplaceResultOptions.OPEN_MODIFIED_FILES_AFTER_REPLACE_ALL) != 0);
                    if (err.IsOk)
                    {
                        count += doc.Count();
                    }
                    else
                    {
                        MessageBox.Show(m_framework.Form, err.Message, "Find and Replace", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Lists every match in the results window of the query: a header saying what was
        /// searched, one line per match (or per file, for file names only) and a summary.
        /// </summary>
        private int ListAll(CyFindReplaceQuery query)
        {
            Regex regex = query.CreateRegex();
            // With file names only, each file with matches gives one line, yet the match count
            // still includes every match.
            bool namesOnly = (query.ResultOptions & CyFindReplaceResultOptions.FILE_NAMES_ONLY) != 0;
            // The chosen results window is cleared before the header is added, so it shows only
            // this search.
            ICyFindResultsToolWindow window = GetResultsWindow(query.ResultOptions);
            window.Clear();
            window.AddHeaderInfo(DescribeSearch(query));
            int matches = 0;
            int files = 0;
            int searched = 0;
            // Every document counts as searched, and as matching when it has one or more matches.
            foreach (ICyFindReplaceDoc doc in query.Scope.GetDocuments())
            {
                searched++;
                List<CyFindReplaceLocation> found = FindAll(regex, query, doc);
                files += found.Count > 0 ? 1 : 0;
                matches += found.Count;
                foreach (CyFindReplaceLocation location in namesOnly ? found.Take(1) : found)
                {
                    CyRsltOrErr<IList<CyDocLoc>> locs = doc.GetDocLoc(location.Block, location.Offset, location.Length);
                    // A match whose location cannot be resolved is counted but not listed.
                    if (locs.IsOk)
                    {
                        string text = namesOnly ? doc.Name : doc.Name + "(" + locs.Value[0].Info + "): ";
                        string line = namesOnly ? string.Empty : location.Block.GetLineText(location.Offset);
                        // This is the match's offset within its line. In the text ab, newline, cd,
                        // a match on d at offset 4 finds the newline at 2, so the line starts at 3
                        // and lineStart is 1. The highlight starts that far past the name prefix.
                        int lineStart = location.Offset - (location.Block.Text.LastIndexOf('\n', Math.Max(0, location.Offset - 1)) + 1);
                        // File-name lines get a zero-length highlight.
                        window.AddResult(text + line, text.Length + lineStart, namesOnly ? 0 : location.Length, locs.Value);
                    }
                }
            }
            window.AddText((namesOnly ? string.Empty : "Total found: " + matches + "    ") + "Matching files: " + files + "    Total files searched: " + searched);
            window.ForceDisplay(false);
            return matches;
        }

        private static string DescribeSearch(CyFindReplaceQuery query)
        {
            // For foo with Match case and regular expressions in Current Document, the header
            // reads: Find all "foo", Match case, Regular expressions, "Current Document".
            List<string> parts = new List<string> { "Find all \"" + query.FindWhat + "\"" };
            if (query.HasOption(CyFindReplaceSearchOptions.MATCH_CASE))
            {
                parts.Add("Match case");
            }
            if (query.HasOption(CyFindReplaceSearchOptions.MATCH_WHOLE_WORD))
            {
                parts.Add("Whole word");
            }
            if (query.UseType != CyFindReplaceUseType.LITERAL)
            {
                parts.Add(query.UseType == CyFindReplaceUseType.WILDCARD ? "Wildcards" : "Regular expressions");
            }
            if (query.HasOption(CyFindReplaceSearchOptions.SEARCH_SUB_FOLDERS))
            {
                parts.Add("Subfolders");
            }
            parts.Add("\"" + query.Scope.DisplayName + "\"");
            return string.Join(", ", parts);
        }

        #endregion

        #region ICyFindReplaceMgr

        /// <summary>
        /// Shows a match in its document, opening the file when it is not open yet.
        /// </summary>
        public void ShowQuickFindResults(CyFindReplaceLocation location)
        {
            CyRsltOrErr<IList<CyDocLoc>> locs = location.Document.GetDocLoc(location.Block, location.Offset, location.Length);
            // Nothing is shown when the location cannot be resolved.
            if (locs.IsOk)
            {
                location.Document.DisplayResults(locs.Value);
            }
        }

        /// <summary>
        /// A message box, when the options ask for informational messages.
        /// </summary>
        public void DisplayInformationMessagePopup(string message)
        {
            if (CyApp.AquireSettings<CyFindReplaceSettings>().ShowInfoMessages)
            {
                // The box is owned by the find window while that window is visible, so it appears
                // over it, and by the main window otherwise.
                IWin32Window owner = m_form != null && m_form.Visible ? (IWin32Window)m_form : m_framework.Form;
                MessageBox.Show(owner, message, "Find and Replace", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        public CyErr ReplaceResult(ICyFindReplaceDoc doc, IList<CyFindReplaceLocation> locations, string replacementText, bool openModifiedFiles)
        {
            // Matches are handed to the document grouped by block; a null replacement text is
            // replaced with empty text, which deletes the matches.
            CyErr err = doc.Replace(locations.GroupBy(l => (object)l.Block).ToDictionary(g => g.Key, g => (IList<CyFindReplaceLocation>)g.ToList()),
                                    replacementText ?? string.Empty);
            // The file is reopened only after a successful replacement in a file-backed document,
            // and an error from opening is not reported.
            if (err.IsOk && openModifiedFiles && doc.IsFile)
            {
                CyErr openErr;
                m_framework.DocumentManager.OpenFile(doc.Name, out openErr);
            }
            return err;
        }

        /// <summary>
        /// Find Results 1, or 2 when the options name it; made on first use.
        /// </summary>
        public ICyFindResultsToolWindow GetResultsWindow(CyFindReplaceResultOptions options)
        {
            // Options that include RESULT_WINDOW_2 pick slot 1; all other options pick slot 0.
            int index = (options & CyFindReplaceResultOptions.RESULT_WINDOW_2) != 0 ? 1 : 0;
            if (m_resultsWindows[index] == null)
            {
                string title = "Find Results " + (index + 1);
                // The title also serves as the window's name in its unique id.
                m_resultsWindows[index] = new CyFindResultsToolWindow(m_framework, new CyUniqueID(title, m_guid, title), title);
            }
            return m_resultsWindows[index];
        }

        /// <summary>
        /// Nothing: the editor has no bookmarks, so Bookmark All is not offered.
        /// </summary>
        public void AddBookmarks(IList<CyFindReplaceLocation> locations)
        {
        }

        #endregion

        public void Dispose()
        {
            // Disposes the window, if it was ever created, and every scope, including those that
            // plug-ins added.
            if (m_form != null)
            {
                m_form.Dispose();
            }
            m_scopes.ForEach(s => s.Dispose());
        }
    }
}
