using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Framework.FindReplace;
using NorleNo.JalneMex;

namespace NorleNo.Framework
{
    /// <summary>
    /// A text or C/assembly source file in a document tab: a syntax editor with an indicator margin
    /// beside its lines. Lines are numbered from 1, as in CySyntaxEditor.GetTextRange, for the
    /// indicators, CurrentLine, MarginClicked and the "line[,column]" of a CyDocLoc's Info.
    /// </summary>
    public class CyTextDocument : CyDocumentWindow, ICyLocDocument, ICyMarginIndicatorDocument, ICyCommandTarget, IGarneZaClient,
        ICyFindReplaceDoc
    {
        private const int MarginWidth = 20;
        private static readonly CyCommandID[] m_commandIds = { CyCommandIDs.FileSaveAs, CyCommandIDs.EditUndo, CyCommandIDs.EditRedo,
            CyCommandIDs.EditCut, CyCommandIDs.EditCopy, CyCommandIDs.EditPaste, CyCommandIDs.EditDelete, CyCommandIDs.EditSelectAll };

        private readonly NorleNoFramework m_framework;
        private readonly CySyntaxEditor m_editor;
        private readonly CyIndicatorMargin m_margin;
        private readonly List<ICyMarginIndicator> m_indicators = new List<ICyMarginIndicator>();
        private readonly List<int> m_shownLocLines = new List<int>();
        private readonly ContextMenuStrip m_debugMenu = new ContextMenuStrip();
        private readonly Timer m_hoverTimer = new Timer { Interval = 500 };
        private string m_fileName;
        private string m_shortName;
        private string m_newLine = Environment.NewLine;
        private DateTime m_timeStamp;
        private bool m_isModified;
        private bool m_loading;
        private int m_mouseDownSuspended;
        private CySpanPainter m_spanPainter;
        private IGarneZaProvider m_provider;
        private Point m_hoverPoint;
        private Control m_valueControl;

        public event EventHandler<CyMarginClickedEventArgs> MarginClicked;

        /// <summary>
        /// A document of the file <paramref name="fileName"/> holding <paramref name="text"/>; a null
        /// file name makes an untitled document called <paramref name="shortName"/>, saved through
        /// Save As.
        /// </summary>
        public CyTextDocument(NorleNoFramework framework, string fileName, string shortName, string text)
            : base(framework, fileName ?? shortName, shortName)
        {
            m_framework = framework;
            m_fileName = fileName;
            m_shortName = shortName;

            m_editor = new CySyntaxEditor();
            m_editor.Dock = DockStyle.Fill;
            m_editor.BorderStyle = BorderStyle.None;
            m_editor.TextChanged += Editor_TextChanged;
            m_editor.VScroll += Editor_Scrolled;
            m_editor.SelectionChanged += Editor_Scrolled;
            m_editor.Resize += Editor_Scrolled;

            m_margin = new CyIndicatorMargin(this);
            m_spanPainter = new CySpanPainter(this);
            m_margin.Dock = DockStyle.Left;
            m_margin.Width = MarginWidth;

            Controls.Add(m_editor);
            Controls.Add(m_margin);

            SetText(text);
            foreach (CyCommandID id in m_commandIds)
            {
                m_framework.RegisterCommandHandler(id, this, CommandClicked, true);
            }
        }

        public CySyntaxEditor Editor
        {
            get { return m_editor; }
        }

        #region ICyLoadedFile / ICyDocument

        public string CanonicalName
        {
            get { return m_fileName; }
        }

        public string ShortName
        {
            get { return m_shortName; }
        }

        public DateTime TimeStamp
        {
            get { return m_timeStamp; }
        }

        public bool IsModified
        {
            get { return m_isModified; }
        }

        public bool IsReloadable
        {
            get { return m_fileName != null && File.Exists(m_fileName); }
        }

        public bool IsSaveAsMenuItemCurrentlyValid
        {
            get { return true; }
        }

        /// <summary>
        /// The tab's text: the short name, with a '*' while the document has unsaved changes.
        /// </summary>
        public string TabText
        {
            get { return Text; }
            set { Text = value; }
        }

        /// <summary>
        /// Null: the document belongs to no one mode.
        /// </summary>
        public string Mode
        {
            get { return null; }
        }

        public void ReloadFile()
        {
            SetText(File.ReadAllText(m_fileName));
        }

        /// <summary>
        /// Writes the text to the file; an untitled document asks for a name first. A file that
        /// cannot be written is reported and the document stays modified.
        /// </summary>
        public void Save()
        {
            if (m_fileName == null)
            {
                PromptSaveAs();
                return;
            }
            Exception ex = WriteFile(m_fileName);
            if (ex != null)
            {
                fmk.ErrorSavingFile(CyApp.CurrentMsgMgr, m_fileName, ex.Message);
            }
        }

        public bool ValidAsRecentFile()
        {
            return m_fileName != null;
        }

        public void SuspendMouseDownHandling()
        {
            m_mouseDownSuspended++;
        }

        public void ResumeMouseDownHandling()
        {
            m_mouseDownSuspended--;
        }

        public void ShowDoc(bool giveFocus)
        {
            Activate(giveFocus);
            if (giveFocus)
            {
                m_editor.Focus();
            }
        }

        public void SetAsFocused()
        {
            m_editor.Focus();
        }

        public void RenameDoc(string newName, bool canonical)
        {
            if (canonical)
            {
                m_fileName = newName;
            }
            m_shortName = Path.GetFileName(newName);
            UpdateTabText();
        }

        public CyAutoFwkSaveAsInfo GetSaveAsInfo()
        {
            return GetSaveAsInfo(m_fileName);
        }

        public CyAutoFwkSaveAsInfo GetSaveAsInfo(string canonicalName)
        {
            return new CySaveAsInfo(canonicalName);
        }

        /// <summary>
        /// Saves the text under the file name of an info from GetSaveAsInfo, which the document then
        /// takes.
        /// </summary>
        public CyAutoErr SaveAs(CyAutoFwkSaveAsInfo info)
        {
            CySaveAsInfo saveAs = info as CySaveAsInfo;
            if (saveAs == null || string.IsNullOrEmpty(saveAs.FileName))
            {
                return new CyAutoErr(new ArgumentException("The save as information names no file."));
            }
            Exception ex = WriteFile(saveAs.FileName);
            if (ex != null)
            {
                return new CyAutoErr(ex);
            }
            RenameDoc(saveAs.FileName, true);
            return CyAutoErr.Ok;
        }

        public void CloseDoc()
        {
            Close();
        }

        /// <summary>
        /// The text is read-only while the documents may not be edited (during a debug session).
        /// </summary>
        public void RestrictionsUpdated(bool clearCache)
        {
            m_editor.Document.ReadOnly = (m_framework.DocumentManager.GlobalRestrictions & CyDocRestrictions.CANNOT_EDIT) != 0;
        }

        public void OpenedInDocMgr()
        {
            RestrictionsUpdated(false);
        }

        /// <summary>
        /// The automation face of the document.
        /// </summary>
        public ICyAutoFwkDoc CreateAutomationProxy()
        {
            return new CyAutoFwkTextDoc(this);
        }

        #endregion

        #region ICyLocDocument

        /// <summary>
        /// Puts the caret at the first location and marks the locations' lines in the margin.
        /// </summary>
        public void GoToLocs(IList<CyDocLoc> locations)
        {
            if (locations.Count > 0)
            {
                m_editor.Select(GetOffset(locations[0]), 0);
                m_editor.ScrollToCaret();
            }
            ShowLocs(locations);
        }

        /// <summary>
        /// Selects the text from begin to end.
        /// </summary>
        public void GoToLocRange(CyDocLoc begin, CyDocLoc end)
        {
            int start = GetOffset(begin);
            m_editor.Select(start, Math.Max(0, GetOffset(end) - start));
            m_editor.ScrollToCaret();
        }

        public void ShowLocs(IList<CyDocLoc> locations)
        {
            foreach (CyDocLoc loc in locations)
            {
                int line = GetLine(loc);
                if (line > 0 && !m_shownLocLines.Contains(line))
                {
                    m_shownLocLines.Add(line);
                }
            }
            m_margin.Invalidate();
        }

        public void HideLocs(IList<CyDocLoc> locations)
        {
            foreach (CyDocLoc loc in locations)
            {
                m_shownLocLines.Remove(GetLine(loc));
            }
            m_margin.Invalidate();
        }

        private static int GetLine(CyDocLoc loc)
        {
            int line;
            return int.TryParse(loc.Info.Split(',')[0].Trim(), out line) ? line : 0;
        }

        /// <summary>
        /// The text offset of a "line[,column]" location, both from 1; a column past the line's end
        /// gives the line's end.
        /// </summary>
        private int GetOffset(CyDocLoc loc)
        {
            string[] parts = loc.Info.Split(',');
            int line = GetLine(loc);
            int column;
            if (parts.Length < 2 || !int.TryParse(parts[1].Trim(), out column))
            {
                column = 1;
            }
            ActiproSoftware.SyntaxEditor.DocumentLineCollection lines = m_editor.Document.Lines;
            ActiproSoftware.SyntaxEditor.TextRange range = lines[Math.Max(0, Math.Min(line, lines.Count) - 1)].TextRange;
            return Math.Min(range.StartOffset + Math.Max(0, column - 1), range.EndOffset);
        }

        #endregion

        #region ICyMarginIndicatorDocument

        public void AddIndicator(ICyMarginIndicator indicator)
        {
            if (!m_indicators.Contains(indicator))
            {
                m_indicators.Add(indicator);
            }
            indicator.Document = this;
            m_margin.Invalidate();
            m_editor.Invalidate();
        }

        public void RemoveIndicator(ICyMarginIndicator indicator)
        {
            if (m_indicators.Remove(indicator) && indicator.Document == this)
            {
                indicator.Document = null;
            }
            m_margin.Invalidate();
            m_editor.Invalidate();
        }

        /// <summary>
        /// Draws the indicator again, at its line and with its image as they are now.
        /// </summary>
        public void Refresh(ICyMarginIndicator indicator)
        {
            m_margin.Invalidate();
            m_editor.Invalidate();
        }

        public IEnumerable<T> GetIndicatorsAt<T>(int line) where T : ICyMarginIndicator
        {
            return m_indicators.OfType<T>().Where(i => i.LineNumber == line).ToList();
        }

        /// <summary>
        /// The line of the caret.
        /// </summary>
        public int CurrentLine
        {
            get { return m_editor.SelectedView.CurrentDisplayLine.DocumentLineIndex + 1; }
        }

        #endregion

        #region Span indicators

        /// <summary>
        /// Draws the line of each span indicator in its foreground and background over the editor's
        /// own painting, the highest precedence on top.
        /// </summary>
        private void PaintSpans()
        {
            ActiproSoftware.SyntaxEditor.DocumentLineCollection lines = m_editor.Document.Lines;
            using (Graphics g = m_editor.CreateGraphics())
            {
                foreach (DocumentManager.ICySpanIndicator indicator in m_indicators.OfType<DocumentManager.ICySpanIndicator>().OrderBy(i => i.Precedence))
                {
                    int line = indicator.LineNumber;
                    int offset = line < 1 || line > lines.Count ? -1 : m_editor.GetFirstCharIndexFromLine(line - 1);
                    if (offset >= 0)
                    {
                        Point start = m_editor.GetPositionFromCharIndex(offset);
                        using (SolidBrush brush = new SolidBrush(indicator.BackGround))
                        {
                            g.FillRectangle(brush, 0, start.Y, m_editor.ClientSize.Width, m_editor.Font.Height);
                        }
                        TextRenderer.DrawText(g, lines[line - 1].Text, m_editor.Font, start, indicator.ForeGround,
                                              TextFormatFlags.NoPadding | TextFormatFlags.ExpandTabs);
                    }
                }
            }
        }

        /// <summary>
        /// Paints the span indicators each time the editor has painted itself.
        /// </summary>
        private class CySpanPainter : NativeWindow
        {
            private const int WM_PAINT = 0x000F;
            private readonly CyTextDocument m_document;

            public CySpanPainter(CyTextDocument document)
            {
                m_document = document;
                document.m_editor.HandleCreated += delegate { AssignHandle(document.m_editor.Handle); };
                document.m_editor.HandleDestroyed += delegate { ReleaseHandle(); };
            }

            protected override void WndProc(ref Message m)
            {
                base.WndProc(ref m);
                if (m.Msg == WM_PAINT)
                {
                    m_document.PaintSpans();
                }
            }
        }

        #endregion

        #region ICyCommandTarget

        public void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e)
        {
            handler(sender, e);
        }

        public bool IsValid(CyCommandID commandId)
        {
            bool editable = !m_editor.Document.ReadOnly;
            if (commandId == CyCommandIDs.FileSaveAs)
            {
                return IsSaveAsMenuItemCurrentlyValid;
            }
            if (commandId == CyCommandIDs.EditUndo)
            {
                return editable && m_editor.CanUndo;
            }
            if (commandId == CyCommandIDs.EditRedo)
            {
                return editable && m_editor.CanRedo;
            }
            if (commandId == CyCommandIDs.EditCut || commandId == CyCommandIDs.EditDelete)
            {
                // Without a selection the Delete key is left to the editor itself.
                return editable && m_editor.SelectionLength > 0;
            }
            if (commandId == CyCommandIDs.EditCopy)
            {
                return m_editor.SelectionLength > 0;
            }
            if (commandId == CyCommandIDs.EditPaste)
            {
                return editable;
            }
            if (commandId == CyCommandIDs.EditSelectAll)
            {
                return m_editor.TextLength > 0;
            }
            return false;
        }

        private void CommandClicked(object sender, CyCommandClickedEventArgs e)
        {
            CyCommandID id = e.ID;
            if (id == CyCommandIDs.FileSaveAs)
            {
                PromptSaveAs();
            }
            else if (id == CyCommandIDs.EditUndo)
            {
                m_editor.Undo();
            }
            else if (id == CyCommandIDs.EditRedo)
            {
                m_editor.Redo();
            }
            else if (id == CyCommandIDs.EditCut)
            {
                m_editor.Cut();
            }
            else if (id == CyCommandIDs.EditCopy)
            {
                m_editor.Copy();
            }
            else if (id == CyCommandIDs.EditPaste)
            {
                m_editor.Paste();
            }
            else if (id == CyCommandIDs.EditDelete)
            {
                DeleteText();
            }
            else if (id == CyCommandIDs.EditSelectAll)
            {
                m_editor.SelectedView.Selection.SelectAll();
            }
        }

        /// <summary>
        /// Deletes the selection; with nothing selected, the character after the caret, as the key does.
        /// </summary>
        internal void DeleteText()
        {
            if (m_editor.SelectionLength == 0 && m_editor.SelectionStart < m_editor.TextLength)
            {
                m_editor.SelectionLength = 1;
            }
            m_editor.SelectedText = string.Empty;
        }

        #endregion

        #region IGarneZaClient

        /// <summary>
        /// Offers the provider's debugging actions: their menu on a right-click of the text in a
        /// halted session, the breakpoint menu on a right-click of a margin mark and the value of
        /// a variable that the mouse rests on.
        /// </summary>
        public void AttachProvider(IGarneZaProvider provider)
        {
            DetachProvider();
            m_provider = provider;
            m_editor.ContextMenuStrip = m_debugMenu;
            m_debugMenu.Opening += DebugMenu_Opening;
            m_editor.MouseMove += Editor_DebugMouseMove;
            m_hoverTimer.Tick += HoverTimer_Tick;
            MarginClicked += Document_DebugMarginClicked;
        }

        public void DetachProvider()
        {
            m_editor.ContextMenuStrip = null;
            m_debugMenu.Opening -= DebugMenu_Opening;
            m_editor.MouseMove -= Editor_DebugMouseMove;
            m_hoverTimer.Tick -= HoverTimer_Tick;
            MarginClicked -= Document_DebugMarginClicked;
            m_hoverTimer.Stop();
            HideValue();
            m_provider = null;
        }

        /// <summary>
        /// The automation view of the debugging actions at the caret; null with no debugger attached.
        /// </summary>
        public ICyAutoDbgClient CreateAutomationDbgClientProxy()
        {
            return m_provider == null ? null : new CyAutoDbgClient(this, m_provider);
        }

        #endregion

        #region Debugging actions

        /// <summary>
        /// Fills the menu with the actions at the caret's line and for the name at the caret (or
        /// the selected expression); shown only in a halted session.
        /// </summary>
        private void DebugMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            m_debugMenu.Items.Clear();
            if (m_provider == null || !m_provider.DebuggerReady || m_fileName == null)
            {
                e.Cancel = true;
                return;
            }
            string file = m_fileName;
            int line = CurrentLine;
            string name = m_editor.SelectionLength > 0 ? m_editor.SelectedText.Trim() : m_editor.SelectedView.GetCurrentWordText();
            bool variable = m_provider.IsVariable(name);
            AddDebugItem(m_debugMenu.Items, "Set Breakpoint", m_provider.SetBreakpointIcon, true, () => m_provider.SetBreakpoint(file, line, false));
            AddDebugItem(m_debugMenu.Items, "Set Temporary Breakpoint", m_provider.SetTempBreakpointIcon, true, () => m_provider.SetBreakpoint(file, line, true));
            AddDebugItem(m_debugMenu.Items, "Run To Cursor", m_provider.RunToInstrIcon, true, () => m_provider.RunToInstruction(file, line));
            AddDebugItem(m_debugMenu.Items, "Set Next Instruction", m_provider.SetNextInstrIcon, true, () => m_provider.SetNextInstruction(file, line));
            m_debugMenu.Items.Add(new ToolStripSeparator());
            AddDebugItem(m_debugMenu.Items, string.Format("Add Watch '{0}'", name), m_provider.AddWatchIcon, variable, () => m_provider.AddWatch(name));
            ToolStripMenuItem watchpoints = new ToolStripMenuItem(string.Format("Watchpoint '{0}'", name), DebugIcon(m_provider.WatchpointIcon));
            watchpoints.Enabled = variable && m_provider.CanAddWatchPoint;
            AddDebugItem(watchpoints.DropDownItems, "Read", m_provider.WatchpointReadIcon, true, () => m_provider.AddWatchPoint(name, FileAccess.Read));
            AddDebugItem(watchpoints.DropDownItems, "Write", m_provider.WatchpointWriteIcon, true, () => m_provider.AddWatchPoint(name, FileAccess.Write));
            AddDebugItem(watchpoints.DropDownItems, "Access", m_provider.WatchpointAccessIcon, true, () => m_provider.AddWatchPoint(name, FileAccess.ReadWrite));
            m_debugMenu.Items.Add(watchpoints);
            e.Cancel = false;
        }

        /// <summary>
        /// An item that runs the action and reports its error.
        /// </summary>
        private void AddDebugItem(ToolStripItemCollection items, string text, CyPair<CyUniqueID, int> icon, bool enabled, Func<CyErr> action)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text, DebugIcon(icon));
            item.Enabled = enabled;
            item.Click += delegate
            {
                CyErr err = action();
                if (err.IsNotOk)
                {
                    MessageBox.Show(m_framework.Form, err.Message, CyApp.GetCurrentApp().ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            };
            items.Add(item);
        }

        /// <summary>
        /// The image of an icon given as an image strip of the framework and an index into it.
        /// </summary>
        private Image DebugIcon(CyPair<CyUniqueID, int> icon)
        {
            int offset;
            return m_framework.ImageStrips.Offset.TryGetValue(icon.First, out offset) ? m_framework.ImageStrips.Images.Images[offset + icon.Second] : null;
        }

        /// <summary>
        /// A right-click of a breakpoint mark opens the menu of the breakpoints at its address (or
        /// of the mark's own breakpoints while they have none).
        /// </summary>
        private void Document_DebugMarginClicked(object sender, CyMarginClickedEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
            {
                return;
            }
            List<ICyBreakpoint> breakpoints = new List<ICyBreakpoint>();
            foreach (ICyMarginIndicator mark in GetIndicatorsAt<ICyMarginIndicator>(e.LineClicked))
            {
                ICyBreakpoint breakpoint = mark.DocumentData as ICyBreakpoint;
                ulong address;
                if (breakpoint != null)
                {
                    ICollection<ICyBreakpoint> atAddress = breakpoint.GetHardwareAddress(out address).IsOk
                        ? m_provider.GetBreakpointsAt(address) : new ICyBreakpoint[] { breakpoint };
                    breakpoints.AddRange(atAddress.Where(b => !breakpoints.Contains(b)));
                }
            }
            if (breakpoints.Count > 0)
            {
                m_provider.GetBreakpointMenu(breakpoints).Show(Cursor.Position);
            }
        }

        private void Editor_DebugMouseMove(object sender, MouseEventArgs e)
        {
            if (Math.Abs(e.X - m_hoverPoint.X) + Math.Abs(e.Y - m_hoverPoint.Y) > 4)
            {
                HideValue();
                m_hoverPoint = e.Location;
                m_hoverTimer.Stop();
                m_hoverTimer.Start();
            }
        }

        /// <summary>
        /// The mouse rested: in a halted session, the value of the variable under it is shown
        /// beside it.
        /// </summary>
        private void HoverTimer_Tick(object sender, EventArgs e)
        {
            m_hoverTimer.Stop();
            if (m_provider == null || !m_provider.DebuggerReady || m_valueControl != null)
            {
                return;
            }
            string text = m_editor.Text;
            int start = m_editor.GetCharIndexFromPosition(m_hoverPoint);
            int end = start;
            while (start > 0 && (char.IsLetterOrDigit(text[start - 1]) || text[start - 1] == '_'))
            {
                start--;
            }
            while (end < text.Length && (char.IsLetterOrDigit(text[end]) || text[end] == '_'))
            {
                end++;
            }
            string name = text.Substring(start, end - start);
            string value;
            ICyIntelliPromptControl control;
            if (m_provider.IsVariable(name) && m_provider.GetValue(name, out value).IsOk && value != null
                && m_provider.GetControl(name, out control).IsOk && control is Control)
            {
                m_valueControl = (Control)control;
                m_valueControl.Location = new Point(m_editor.Left + m_hoverPoint.X + 8, m_editor.Top + m_hoverPoint.Y + 16);
                Controls.Add(m_valueControl);
                m_valueControl.BringToFront();
            }
        }

        private void HideValue()
        {
            if (m_valueControl != null)
            {
                Controls.Remove(m_valueControl);
                m_valueControl.Dispose();
                m_valueControl = null;
            }
        }

        #endregion

        #region ICyFindReplaceDoc

        /// <summary>
        /// Raised when the selection moves.
        /// </summary>
        public event EventHandler SelectionInfoChanged
        {
            add { m_editor.SelectionChanged += value; }
            remove { m_editor.SelectionChanged -= value; }
        }

        string ICyFindReplaceDoc.Name
        {
            get { return m_fileName ?? m_shortName; }
        }

        public bool IsFile
        {
            get { return m_fileName != null; }
        }

        public bool IsReplaceSupported
        {
            get { return !m_editor.Document.ReadOnly; }
        }

        public bool HasAreaSelected
        {
            get { return m_editor.SelectionLength > 0; }
        }

        /// <summary>
        /// The selection alone, or the text after the caret (before it, searching backwards) and
        /// then the whole text, to wrap round; no text is hidden.
        /// </summary>
        public IEnumerable<CyFindReplaceBlock> GetBlocksToSearch(bool includeHidden, bool reverse, bool justSelection)
        {
            string text = m_editor.Document.Text;
            int start = m_editor.SelectionStart;
            if (justSelection)
            {
                return new[] { new CyFindReplaceBlock(this, text, start, m_editor.SelectionLength) };
            }
            int caret = reverse ? start : start + m_editor.SelectionLength;
            return new[] { reverse ? new CyFindReplaceBlock(this, text, 0, caret) : new CyFindReplaceBlock(this, text, caret, text.Length - caret),
                           new CyFindReplaceBlock(this, text, 0, text.Length) };
        }

        /// <summary>
        /// Replaces the text from the first location to the last in one edit, which Undo takes
        /// back.
        /// </summary>
        public CyErr Replace(IDictionary<object, IList<CyFindReplaceLocation>> locations, string replacement)
        {
            List<CyFindReplaceLocation> all = locations.Values.SelectMany(l => l).OrderBy(l => l.Offset).ToList();
            if (all.Count > 0)
            {
                int start = all[0].Offset;
                int end = all[all.Count - 1].Offset + all[all.Count - 1].Length;
                string text = CyFindReplaceLocation.ReplaceIn(m_editor.Document.Text, start, end, all, replacement);
                m_editor.Select(start, end - start);
                m_editor.SelectedText = text;
                m_editor.Select(start, text.Length);
            }
            return CyErr.OK;
        }

        public CyRsltOrErr<IList<CyDocLoc>> GetDocLoc(CyFindReplaceBlock block, int startOffset, int len)
        {
            return new CyRsltOrErr<IList<CyDocLoc>>(block.GetDocLocs(((ICyFindReplaceDoc)this).Name, startOffset, len));
        }

        /// <summary>
        /// Shows the document with the text from the first location to the last selected and in
        /// view; returns where the selection starts on the screen.
        /// </summary>
        public Rectangle DisplayResults(IList<CyDocLoc> docLocs)
        {
            // The selection stays shown while the find window has the focus.
            m_editor.HideSelection = false;
            ShowDoc(false);
            GoToLocRange(docLocs[0], docLocs[docLocs.Count - 1]);
            return new Rectangle(m_editor.PointToScreen(m_editor.GetPositionFromCharIndex(m_editor.SelectionStart)), new Size(1, m_editor.Font.Height));
        }

        #endregion

        /// <summary>
        /// Writes the text with the line ends it came with; returns the error, or null.
        /// </summary>
        private Exception WriteFile(string fileName)
        {
            try
            {
                File.WriteAllText(fileName, m_editor.Document.Text.Replace("\r\n", "\n").Replace("\n", m_newLine));
                m_timeStamp = File.GetLastWriteTime(fileName);
            }
            catch (IOException e)
            {
                return e;
            }
            catch (UnauthorizedAccessException e)
            {
                return e;
            }
            SetModified(false);
            return null;
        }

        private void PromptSaveAs()
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.FileName = m_shortName;
                if (m_fileName != null)
                {
                    dialog.InitialDirectory = Path.GetDirectoryName(m_fileName);
                }
                if (dialog.ShowDialog(m_framework.Form) == DialogResult.OK)
                {
                    CyAutoErr err = SaveAs(GetSaveAsInfo(dialog.FileName));
                    if (!err.IsOk)
                    {
                        fmk.ErrorSavingFile(CyApp.CurrentMsgMgr, dialog.FileName, err.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the text as unmodified; its line ends are written back as they came.
        /// </summary>
        private void SetText(string text)
        {
            m_newLine = text.Contains("\r\n") ? "\r\n" : Environment.NewLine;
            m_loading = true;
            m_editor.Document.Text = text.Replace("\r\n", "\n");
            m_editor.ClearUndo();
            m_loading = false;
            if (m_fileName != null && File.Exists(m_fileName))
            {
                m_timeStamp = File.GetLastWriteTime(m_fileName);
            }
            SetModified(m_fileName == null || !File.Exists(m_fileName));
        }

        private void SetModified(bool modified)
        {
            m_isModified = modified;
            UpdateTabText();
        }

        private void UpdateTabText()
        {
            TabText = m_isModified ? m_shortName + "*" : m_shortName;
        }

        private void Editor_TextChanged(object sender, EventArgs e)
        {
            if (!m_loading && !m_isModified)
            {
                SetModified(true);
            }
            m_margin.Invalidate();
        }

        private void Editor_Scrolled(object sender, EventArgs e)
        {
            m_margin.Invalidate();
        }

        /// <summary>
        /// The top of a line (from 1) in the margin, or null when the text has no such line.
        /// </summary>
        private int? GetLineTop(int line)
        {
            if (line < 1 || line > m_editor.Document.Lines.Count)
            {
                return null;
            }
            int offset = m_editor.GetFirstCharIndexFromLine(line - 1);
            if (offset < 0)
            {
                return null;
            }
            return m_editor.GetPositionFromCharIndex(offset).Y + m_editor.Top - m_margin.Top;
        }

        private void DrawMargin(Graphics g)
        {
            int height = m_editor.Font.Height;
            foreach (int line in m_shownLocLines)
            {
                int? top = GetLineTop(line);
                if (top.HasValue)
                {
                    g.FillRectangle(SystemBrushes.Highlight, MarginWidth - 4, top.Value, 3, height);
                }
            }
            // Lowest precedence first, so the highest is drawn on top.
            foreach (ICyMarginIndicator indicator in m_indicators.Where(i => i.HasGlyph).OrderBy(i => i.Precedence))
            {
                int? top = GetLineTop(indicator.LineNumber);
                Image image = top.HasValue ? indicator.GetDisplayImage() : null;
                if (image != null)
                {
                    int size = Math.Min(MarginWidth - 4, Math.Max(height, 12));
                    g.DrawImage(image, new Rectangle(2, top.Value + (height - size) / 2, size, size));
                }
            }
        }

        private void Margin_MouseDown(MouseEventArgs e)
        {
            if (m_mouseDownSuspended > 0)
            {
                return;
            }
            int offset = m_editor.GetCharIndexFromPosition(new Point(1, e.Y - m_editor.Top + m_margin.Top));
            int line = m_editor.GetLineFromCharIndex(offset) + 1;
            EventHandler<CyMarginClickedEventArgs> handler = MarginClicked;
            if (handler != null)
            {
                handler(this, new CyMarginClickedEventArgs(this, line, e.Button, e.Clicks, e.X, e.Y, e.Delta));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (CyCommandID id in m_commandIds)
                {
                    m_framework.UnregisterCommandHandler(id, this);
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The save as information of this document: the file name to save under.
        /// </summary>
        private class CySaveAsInfo : CyAutoFwkSaveAsInfo
        {
            public CySaveAsInfo(string fileName)
            {
                FileName = fileName;
            }

            public string FileName { get; private set; }
        }

        /// <summary>
        /// The strip left of the lines where the document draws its indicators.
        /// </summary>
        private class CyIndicatorMargin : Panel
        {
            private readonly CyTextDocument m_document;

            public CyIndicatorMargin(CyTextDocument document)
            {
                m_document = document;
                DoubleBuffered = true;
                BackColor = SystemColors.Control;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                m_document.DrawMargin(e.Graphics);
            }

            protected override void OnMouseDown(MouseEventArgs e)
            {
                base.OnMouseDown(e);
                m_document.Margin_MouseDown(e);
            }
        }
    }
}
