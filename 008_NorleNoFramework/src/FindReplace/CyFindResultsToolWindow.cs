/*
 * Shows search results in a tool window that docks at the bottom by default and holds only a
 * CyOutputWindowPane's text pane. Header lines, plain text and results all go through the pane's
 * WriteMethod. Results carry their document locations, while the other lines carry null. A
 * double-click reads back the locations stored for the clicked document line and hands them to the
 * framework's DocLocMgr, whose callback selects from the first to the last location it is given
 * for a document.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.Dock;
using NorleNo.Common.Base;

namespace NorleNo.Framework.FindReplace
{
    /// <summary>
    /// A Find Results window: the lines of a search, each found text with its locations; a
    /// double-click on a line selects its text in the file, opening the file when needed.
    /// </summary>
    public class CyFindResultsToolWindow : CyToolWindow, ICyFindResultsToolWindow
    {
        private readonly NorleNoFramework m_framework;
        /// <summary>
        /// Created and owned by this window, and released in Dispose.
        /// </summary>
        private readonly CyOutputWindowPane m_pane;

        public CyFindResultsToolWindow(NorleNoFramework framework, CyUniqueID id, string title)
            : base(framework, id, title)
        {
            m_framework = framework;
            GlobalDefaultDockInfo = new CyDefaultDockInfo(framework.DockManager, DockOperationType.Bottom);
            m_pane = new CyOutputWindowPane(title);
            m_pane.MaxLineCount = 0;
            m_pane.Pane.MouseDoubleClick += Pane_MouseDoubleClick;
            Controls.Add(m_pane.Pane);
        }

        public void Clear()
        {
            m_pane.Clear();
        }

        public void AddHeaderInfo(string info)
        {
            m_pane.WriteMethod(info, null);
        }

        public void ForceDisplay(bool focus)
        {
            Activate(focus);
        }

        public void AddText(string text)
        {
            m_pane.WriteMethod(text, null);
        }

        public void AddResult(string text, int startOffset, int matchLength, IEnumerable<CyDocLoc> docLocs)
        {
            m_pane.WriteMethod(text, docLocs);
        }

        public IEnumerable<string> Lines
        {
            // Empty lines are dropped, and ToList copies the rest, so later writes to the pane
            // don't change a list a caller already holds.
            get { return m_pane.Pane.Lines.Where(l => l.Length > 0).ToList(); }
        }

        private void Pane_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // The pane's indexer maps the document line under the caret of the selected view to
            // the locations written with it; a null result means the line has no locations, and
            // the click then does nothing.
            IEnumerable<CyDocLoc> locs = m_pane[m_pane.Pane.SelectedView.CurrentDisplayLine.DocumentLineIndex];
            if (locs != null)
            {
                // The callback indexes fileLocs[0] and fileLocs[Count - 1], so it needs at least
                // one location; with exactly one, both ends are the same and only that location is
                // selected.
                m_framework.DocLocMgr.HandleDocLocs(locs.ToList(), true, true,
                    (doc, fileLocs) => doc.GoToLocRange(fileLocs[0], fileLocs[fileLocs.Count - 1]));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only managed disposal releases the pane, and base.Dispose runs in both cases.
                m_pane.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
