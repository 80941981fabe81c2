/*
 * Keeps breakpoint and current-line marks in the margins of open editor documents in step with the
 * debugger back end. The constructor subscribes to breakpoint, debug-state, selected-document and
 * window-focus events, and almost every path ends in UpdateIndicators. UpdateIndicators first
 * moves onto the ThreadManager's thread. It then hooks any newly opened margin document and drops
 * the indicators whose breakpoints are gone. Finally it places one indicator per file-line
 * breakpoint, plus the shared current-line indicator, into the document whose canonical name
 * matches its file. Place is the only code that moves an indicator between documents, so an
 * indicator's Document always names the document it was added to; Dispose undoes the subscriptions
 * and takes every mark out.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.Dock;
using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.JalneMex;

namespace NorleNo.Common.Debugger.Controls
{
    /// <summary>
    /// Shows the file line breakpoints and the line where the target stopped in the margins of
    /// the open documents. A left click in a margin toggles a breakpoint on the line (the
    /// document itself opens the breakpoint menu of a mark). When the target halts
    /// at a source line, that file opens at the line.
    /// </summary>
    public class CyIndicatorManager : IDisposable
    {
        private readonly NorleNoFramework m_framework;
        private readonly CyBackendWrapper m_backendWrapper;
        private readonly CyBreakpointMenu m_breakpointMenu;
        /// <summary>
        /// Margin documents whose MarginClicked this manager has hooked, each listed at most once
        /// so a click never toggles twice; an entry is dropped once its control is disposed.
        /// </summary>
        private readonly List<ICyMarginIndicatorDocument> m_documents = new List<ICyMarginIndicatorDocument>();
        /// <summary>
        /// One indicator per breakpoint the back end holds, keyed by the breakpoint's own equality;
        /// an entry lives until its breakpoint leaves the back end's list or Dispose runs.
        /// </summary>
        private readonly Dictionary<CyBreakpoint, CyBreakpointIndicator> m_indicators = new Dictionary<CyBreakpoint, CyBreakpointIndicator>();

        public CyIndicatorManager(NorleNoFramework framework, CyBackendWrapper backendWrapper, CyBreakpointMenu breakpointMenu)
        {
            m_framework = framework;
            m_backendWrapper = backendWrapper;
            m_breakpointMenu = breakpointMenu;

            m_backendWrapper.OnBreakpointChanged += HandleBreakpointChanged;
            m_backendWrapper.OnDebugStateChanged += HandleDebugStateChanged;
            m_framework.SelectedDocumentChanged += HandleSelectedDocumentChanged;
            // The focus hook needs the concrete DockManager; with any other dock manager,
            // ActiveDocument only follows document selection.
            DockManager dockManager = m_framework.DockManager as DockManager;
            if (dockManager != null)
            {
                dockManager.WindowFocused += HandleWindowFocused;
            }
            // Runs once at construction so breakpoints that existed before this manager show in
            // documents that are already open.
            UpdateIndicators();
        }

        /// <summary>
        /// The editor document or disassembly window the user worked in last.
        /// </summary>
        public TabbedMdiWindow ActiveDocument { get; private set; }

        public CyBreakpointMenu BrkPtMenu
        {
            get { return m_breakpointMenu; }
        }

        /// <summary>
        /// The indicator that shows the breakpoint, or null when it has none.
        /// </summary>
        internal CyBreakpointIndicator GetIndicator(CyBreakpoint bpt)
        {
            CyBreakpointIndicator indicator;
            return m_indicators.TryGetValue(bpt, out indicator) ? indicator : null;
        }

        private void HandleWindowFocused(object sender, TabbedMdiWindowEventArgs e)
        {
            // Focus on a disassembly tool window also counts, so ActiveDocument may be a window
            // with no margin; focus on any other window leaves it unchanged.
            if (e.TabbedMdiWindow is ICyMarginIndicatorDocument || e.TabbedMdiWindow is CyDebugToolWindow<CyDisassemblyView>)
            {
                ActiveDocument = e.TabbedMdiWindow;
            }
        }

        private void HandleSelectedDocumentChanged(object sender, CyDocumentChangedEventArgs e)
        {
            if (e.Document is ICyMarginIndicatorDocument)
            {
                ActiveDocument = e.Document as TabbedMdiWindow;
                // Only a document not yet hooked triggers a full update, which subscribes to its
                // MarginClicked and puts existing breakpoints into it; switching between known
                // documents does no work.
                if (!m_documents.Contains((ICyMarginIndicatorDocument)e.Document))
                {
                    UpdateIndicators();
                }
            }
        }

        private void HandleBreakpointChanged(object sender, CyBreakpointEventArgs e)
        {
            // Every kind of breakpoint change is handled the same way, by reconciling against the
            // back end's whole list.
            UpdateIndicators();
        }

        private void HandleDebugStateChanged(object sender, CyDebugStateEventArgs e)
        {
            // Re-posts itself with the same arguments onto the ThreadManager's thread, so the code
            // below only runs there and may touch document controls.
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new EventHandler<CyDebugStateEventArgs>(HandleDebugStateChanged), sender, e);
                return;
            }
            // The old current line is always cleared first, so a resume, or a stop with no source
            // file, leaves no stale mark.
            RemoveCurrentLine();
            CyReturnedBreakPoint stop = m_backendWrapper.StoppedLocation;
            // Only a halt with a known source file gets a mark; for example, a stop whose FileName
            // is empty shows nothing.
            if (m_backendWrapper.RunStatus == CyAutoDbgRunState.HALTED && stop != null && !string.IsNullOrEmpty(stop.FileName))
            {
                // Current is set before UpdateIndicators, which places it in the file's document
                // once that document is among the hooked ones.
                CyCurrentLineIndicator.Current = new CyCurrentLineIndicator(stop.FileName, stop.LineNumber);
                CyCurrentLineIndicator.ShowLine(m_framework.DocumentManager, stop.FileName, stop.LineNumber);
            }
            // ShowLine may have just opened the file; this update hooks that document and places
            // the new Current in it.
            UpdateIndicators();
        }

        private void HandleMarginClicked(object sender, CyMarginClickedEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // The mark itself changes only when the back end reports the change and
                // UpdateIndicators runs, not here.
                m_backendWrapper.ToggleBreakpoint(e.Document.CanonicalName, e.LineClicked, false);
            }
        }

        /// <summary>
        /// Hooks the open margin documents and puts each file line breakpoint and the current
        /// line into the document of its file.
        /// </summary>
        private void UpdateIndicators()
        {
            // When called from another thread, the whole update is queued on the ThreadManager's
            // thread and the caller returns before any mark moves.
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new MethodInvoker(UpdateIndicators));
                return;
            }
            // Disposed controls are dropped first so FindDocument cannot match a closed editor.
            m_documents.RemoveAll(doc => doc is Control && ((Control)doc).IsDisposed);
            foreach (ICyDocument doc in m_framework.DocumentManager.GetOpenDocuments())
            {
                ICyMarginIndicatorDocument marginDoc = doc as ICyMarginIndicatorDocument;
                // Contains keeps one subscription per document, since this loop runs on every
                // update.
                if (marginDoc != null && !m_documents.Contains(marginDoc))
                {
                    m_documents.Add(marginDoc);
                    marginDoc.MarginClicked += HandleMarginClicked;
                }
            }

            IList<CyBreakpoint> bpts = m_backendWrapper.Breakpoints;
            // Iterates over a copy of the keys because entries are removed from m_indicators
            // inside the loop.
            foreach (CyBreakpoint bpt in new List<CyBreakpoint>(m_indicators.Keys))
            {
                if (!bpts.Contains(bpt))
                {
                    // The mark is taken out of its document before the indicator is disposed and
                    // forgotten.
                    Place(m_indicators[bpt], null);
                    m_indicators[bpt].Dispose();
                    m_indicators.Remove(bpt);
                }
            }
            foreach (CyBreakpoint bpt in bpts)
            {
                CyFileLineBreakpoint fileLine = bpt as CyFileLineBreakpoint;
                // Only CyFileLineBreakpoint instances get a margin mark; any other kind is
                // skipped.
                if (fileLine != null)
                {
                    CyBreakpointIndicator indicator = GetIndicator(bpt);
                    if (indicator == null)
                    {
                        indicator = new CyBreakpointIndicator(bpt, fileLine.Filename, fileLine.Line);
                        m_indicators.Add(bpt, indicator);
                    }
                    // Also runs for existing indicators: FindDocument gives null while the file is
                    // not open, which takes the mark out, and an unchanged document only gets a
                    // redraw.
                    Place(indicator, FindDocument(fileLine.Filename));
                }
            }
            CyCurrentLineIndicator current = CyCurrentLineIndicator.Current;
            if (current != null)
            {
                // Current is shared through a static set in HandleDebugStateChanged; placing it
                // here on every update lets it follow its file into a document opened later.
                Place(current, FindDocument(current.CanonicalDocName));
            }
        }

        /// <summary>
        /// Moves the indicator into the document (null: out of any), or redraws it where it is.
        /// </summary>
        private static void Place(ICyMarginIndicator indicator, ICyMarginIndicatorDocument doc)
        {
            // Same document means only a redraw; both null means there is nothing to do.
            if (indicator.Document == doc)
            {
                if (doc != null)
                {
                    doc.Refresh(indicator);
                }
                return;
            }
            // A disposed document control is not asked to remove the mark; the indicator simply
            // stops pointing at it.
            if (indicator.Document != null && !(indicator.Document is Control && ((Control)indicator.Document).IsDisposed))
            {
                indicator.Document.RemoveIndicator(indicator);
            }
            // Document is set before AddIndicator, so the document already sees the indicator
            // pointing at it.
            indicator.Document = doc;
            if (doc != null)
            {
                doc.AddIndicator(indicator);
            }
        }

        private ICyMarginIndicatorDocument FindDocument(string file)
        {
            // Both sides go through CyPathUtil.MakeSlashesUniform and are compared ignoring case;
            // documents without a CanonicalName never match, and the first hooked match wins.
            string name = CyPathUtil.MakeSlashesUniform(file);
            return m_documents.Find(doc => doc.CanonicalName != null
                && string.Equals(CyPathUtil.MakeSlashesUniform(doc.CanonicalName), name, StringComparison.OrdinalIgnoreCase));
        }

        private void RemoveCurrentLine()
        {
            // SetFrame(null, null, 0) is called every time, even when no current line is marked.
            CyCurrentLineIndicator.SetFrame(null, null, 0);
            CyCurrentLineIndicator current = CyCurrentLineIndicator.Current;
            if (current != null)
            {
                // Going to the stopped line marked it in the document; the mark goes with the
                // indicator.
                ICyLocDocument doc = current.Document as ICyLocDocument;
                if (doc != null && !(doc is Control && ((Control)doc).IsDisposed))
                {
                    doc.HideLocs(new List<CyDocLoc> { CyCurrentLineIndicator.CreateDocLoc(current.CanonicalDocName, current.LineNumber) });
                }
                // Place with null removes the margin mark and clears Document; only after that is
                // the shared Current reset, so a later update cannot put it back.
                Place(current, null);
                CyCurrentLineIndicator.Current = null;
            }
        }

        public void Dispose()
        {
            // Events are detached before marks are removed, so no new event starts an update
            // during teardown.
            m_backendWrapper.OnBreakpointChanged -= HandleBreakpointChanged;
            m_backendWrapper.OnDebugStateChanged -= HandleDebugStateChanged;
            m_framework.SelectedDocumentChanged -= HandleSelectedDocumentChanged;
            DockManager dockManager = m_framework.DockManager as DockManager;
            if (dockManager != null)
            {
                dockManager.WindowFocused -= HandleWindowFocused;
            }
            RemoveCurrentLine();
            foreach (CyBreakpointIndicator indicator in m_indicators.Values)
            {
                Place(indicator, null);
                indicator.Dispose();
            }
            m_indicators.Clear();
            // Detaching works because m_documents lists each hooked document only once.
            foreach (ICyMarginIndicatorDocument doc in m_documents)
            {
                doc.MarginClicked -= HandleMarginClicked;
            }
            m_documents.Clear();
        }
    }
}
