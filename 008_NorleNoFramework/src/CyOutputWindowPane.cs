using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Framework
{
    /// <summary>
    /// Persistent text display for CyOutputWindow objects.
    /// </summary>
    public class CyOutputWindowPane : IDisposable
    {
        #region Members

        /// <summary>
        /// Identifying category of this window pane.
        /// </summary>
        private String m_category;

        /// <summary>
        /// Text box associated to this window pane.
        /// </summary>
        private CySyntaxEditor m_box;

        /// <summary>
        /// Line count to auto-truncate box at, or less than 1 for no truncation.
        /// </summary>
        private int m_maxLineCount;

        /// <summary>
        /// Map between doc text line numbers and locations, used to redirect users from output window to text doc
        /// </summary>
        private CyDocLocMap m_map;

        #endregion

        #region Properties

        /// <summary>
        /// Identifying category of this window pane.
        /// </summary>
        public String Category { get { return m_category; } }

        /// <summary>
        /// Gets the window pane
        /// </summary>
        public ActiproSoftware.SyntaxEditor.SyntaxEditor Pane { get { return m_box; } }

        /// <summary>
        /// Language of this output pane
        /// </summary>
        public ActiproSoftware.SyntaxEditor.SyntaxLanguage Language
        {
            get { return Pane.Document.Language; }
            set { Pane.Document.Language = value; }
        }

        /// <summary>
        /// The text locations at a given 0 based line number
        /// </summary>
        public IEnumerable<CyDocLoc> this[int idx]
        {
            get { return m_map[idx]; }
        }

        /// <summary>
        /// Line count to auto-truncate box at, or less than 1 for no truncation.
        /// </summary>
        public int MaxLineCount { get { return m_maxLineCount; } set { m_maxLineCount = value; } }

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="category">Category of window pane.</param>
        public CyOutputWindowPane(string category)
        {
            m_category = category;
            m_box = new CySyntaxEditor()
            {
                Dock = DockStyle.Fill,
                IndicatorMarginVisible = false,
                Document =
                {
                    ReadOnly = true,
                },
                SplitType = ActiproSoftware.SyntaxEditor.SyntaxEditorSplitType.None
            };
            m_box.Document.SemanticParsingEnabled = false;
            m_box.Document.Outlining.Mode = ActiproSoftware.SyntaxEditor.OutliningMode.None;
            m_box.WordWrap = ActiproSoftware.SyntaxEditor.WordWrapType.None;
            m_box.ContentDividersVisible = false;
            m_box.Document.LineModificationMarkingEnabled = false;
            m_box.UnicodeEnabled = false;
            m_map = new CyDocLocMap();
            m_maxLineCount = 10000;
        }

        #endregion

        #region Methods
        /// <summary>
        /// Appends a multi-line string to the end of the output window pane with optional locs to be displayed at the end
        /// </summary>
        /// <param name="text">Text to append.</param>
        /// <param name="locs">the locations to be met on double click</param>
        public void WriteMethod(String text, IEnumerable<CyDocLoc> locs)
        {
            _WriteMethod(text, locs);
        }

        /// <summary>
        /// Appends a multi-line string to the end of the output window pane with optional locs to be displayed at the end
        /// </summary>
        /// <param name="text">Text to append.</param>
        /// <param name="locs">the locations to be met on double click</param>
        private void _WriteMethod(String text, IEnumerable<CyDocLoc> locs )
        {
            // Runs on the UI thread only. A call from another thread is posted back with
            // BeginInvoke and returns before the text is written, so callers cannot rely on the
            // text being in the pane yet.
            var currentApp = CyApp.GetCurrentApp();
            if (currentApp.InvokeRequired)
            {
                currentApp.BeginInvoke(
                    (Action<String, IEnumerable<CyDocLoc>>)_WriteMethod, text, locs);
                return;
            }

            // A posted call may arrive after the editor has been disposed or torn down. In that
            // case the write is dropped rather than touching a dead control.
            if (Pane.IsDisposed || Pane.Document == null || Pane.Caret == null)
            {
                return;
            }
            // Every write ends on a fresh line, so the next write starts its own line. Text that
            // already ends in a newline is not given a second one.
            var str = text.EndsWith(Environment.NewLine) ? text : text + Environment.NewLine;
            // The two branches differ only in the modification options. Only an append made while
            // the caret is away from the end is passed as Undoable.
            if (Pane.Caret.Offset == Pane.Document.Length)
            {
                Pane.Document.AppendText(str);
            }
            else
            {
                Pane.Document.AppendText(str, ActiproSoftware.SyntaxEditor.DocumentModificationOptions.Undoable);
            }

            if (locs != null)
            {
                // Empty lines are not counted. Each remaining line gets the same locs.
                var strs = new List<string>(str.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
                var start = Pane.Document.Lines.Count - strs.Count;
                for (int i = 0; i < strs.Count; i++)
                {
                    // Keys have the numbering base taken off, so the indexer reads them 0 based.
                    m_map.Add(start + i - Pane.Document.AutoLineNumberingBase, locs);
                }
            }


            // Trimming waits until the pane is 10% over the limit. With the default of 10000 it
            // trims at 11000 lines, back down to 10000, so it runs once per about 1000 lines
            // instead of on every write. A limit below 1 turns trimming off.
            if (Pane.Document.Lines.Count >= (int)(m_maxLineCount*1.1) && m_maxLineCount > 0)
            {
                //Chop off exess lines
                var delStart = Pane.Document.Lines.Count - m_maxLineCount;
                // Deletes everything before line delStart, keeping the last m_maxLineCount lines.
                var delStartIdx = Pane.Document.PositionToOffset(new ActiproSoftware.SyntaxEditor.DocumentPosition(delStart, 0));
                Pane.Document.DeleteText(ActiproSoftware.SyntaxEditor.DocumentModificationType.RemoveText, 0, delStartIdx);
                // The deletion shifts every offset, so the caret is set again to the start of the
                // last line.
                Pane.Caret.Offset = Pane.Document.PositionToOffset(new ActiproSoftware.SyntaxEditor.DocumentPosition(Pane.Document.Lines.Count - 1, 0));
                // Shifts the map's keys down by the same number of lines, so they still match the
                // text.
                m_map.Chop(delStart);
            }
        }

        /// <summary>
        /// Clears the window pane.
        /// </summary>
        public void Clear()
        {
            var currentApp = CyApp.GetCurrentApp();
            if (currentApp.InvokeRequired)
            {
                currentApp.BeginInvoke(
                    (MethodInvoker)Clear);
                return;
            }

            Pane.Text = String.Empty;
            // A new map is created so locations from cleared text cannot attach to lines written
            // later.
            m_map = new CyDocLocMap();
        }

        public void StartAutoScroll()
        {
            var currentApp = CyApp.GetCurrentApp();
            if (currentApp.InvokeRequired)
            {
                currentApp.BeginInvoke(
                    (MethodInvoker)StartAutoScroll);
                return;
            }

            // With the caret at the end of the document, later writes take the plain append branch
            // in _WriteMethod.
            m_box.Caret.Offset = m_box.Document.Length;
        }

        /// <summary>
        /// Call Dispose to free all GDI resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose of unmanged resources.
        /// </summary>
        /// <param name="wasUser">if disposed by user call since finalizer doesn't dispose GDI resources.</param>
        protected virtual void Dispose(bool wasUser)
        {
            // The editor is only disposed on an explicit Dispose call, not from a finalizer.
            if (wasUser)
            {
                m_box.Dispose();
            }
        }

        #endregion
    }
}
