/*
 * Lists every breakpoint the backend wrapper holds in a checkbox ListView and keeps the view and
 * the backend in step both ways. User actions go straight to the wrapper: toggling a box updates
 * Enabled, Delete removes the selected breakpoints, a right-click hands them to the shared
 * breakpoint menu, and a double-click opens a file line breakpoint's source line. In the other
 * direction, the wrapper's OnBreakpointChanged event rebuilds the whole list on the UI thread.
 * During the rebuild m_filling is set, so the rebuild's own check changes are not sent back.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger.Controls
{
    /// <summary>
    /// All breakpoints, with or without a session: a box enables each, the Delete key deletes the
    /// selected ones, a right-click opens the breakpoint menu and a double-click shows a file
    /// line breakpoint's line.
    /// </summary>
    public class CyBreakpointMgrView : UserControl
    {
        private readonly NorleNoFramework m_framework;
        private readonly CyBackendWrapper m_backendWrapper;
        private readonly CyIndicatorManager m_indicatorMgr;
        private readonly CyBreakpointMenu m_breakpointMenu;
        private readonly ListView m_list;
        /// <summary>
        /// True only inside FillList. Setting item.Checked there can raise ItemChecked, and without
        /// this flag each row would push its unchanged Enabled value back to the backend.
        /// </summary>
        private bool m_filling;

        public CyBreakpointMgrView(NorleNoFramework framework, CyBackendWrapper backendWrapper, CyIndicatorManager indicatorMgr, CyBreakpointMenu breakpointMenu)
        {
            m_framework = framework;
            m_backendWrapper = backendWrapper;
            m_indicatorMgr = indicatorMgr;
            m_breakpointMenu = breakpointMenu;
            m_list = CyLocalsView.CreateList(this, "Breakpoint", "Condition", "Hit count");
            m_list.Columns[0].Width = 300;
            m_list.CheckBoxes = true;
            m_list.ItemChecked += delegate(object sender, ItemCheckedEventArgs e)
            {
                if (!m_filling)
                {
                    m_backendWrapper.UpdateBreakpointEnabled((CyBreakpoint)e.Item.Tag, e.Item.Checked);
                }
            };
            m_list.KeyDown += delegate(object sender, KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Delete)
                {
                    // SelectedBreakpoints copies the selection into an array first, so a refill of
                    // the list during removal does not disturb this loop.
                    foreach (CyBreakpoint bpt in SelectedBreakpoints)
                    {
                        m_backendWrapper.RemoveBreakpoint(bpt);
                    }
                }
            };
            m_list.MouseUp += delegate(object sender, MouseEventArgs e)
            {
                CyBreakpoint[] selected = SelectedBreakpoints;
                if (e.Button == MouseButtons.Right && selected.Length > 0)
                {
                    m_breakpointMenu.Selected = selected;
                    m_breakpointMenu.Show(m_list.PointToScreen(e.Location));
                }
            };
            m_list.MouseDoubleClick += delegate
            {
                CyBreakpoint[] selected = SelectedBreakpoints;
                // Only the first selected row counts, and only when it is a file line breakpoint;
                // other kinds ignore the double-click.
                CyFileLineBreakpoint fileLine = selected.Length > 0 ? selected[0] as CyFileLineBreakpoint : null;
                if (fileLine != null)
                {
                    CyCurrentLineIndicator.ShowLine(m_framework.DocumentManager, fileLine.Filename, fileLine.Line);
                }
            };
            m_backendWrapper.OnBreakpointChanged += HandleBreakpointChanged;
            FillList();
        }

        /// <summary>
        /// The rows: one a breakpoint, the breakpoint in the Tag and its Enabled in the box.
        /// </summary>
        internal ListView List
        {
            get { return m_list; }
        }

        private CyBreakpoint[] SelectedBreakpoints
        {
            get
            {
                List<CyBreakpoint> selected = new List<CyBreakpoint>();
                foreach (ListViewItem item in m_list.SelectedItems)
                {
                    selected.Add((CyBreakpoint)item.Tag);
                }
                return selected.ToArray();
            }
        }

        private void HandleBreakpointChanged(object sender, CyBreakpointEventArgs e)
        {
            // The event may come from another thread. The handler then reposts itself through the
            // thread manager and returns, so FillList only touches the control on its own thread.
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new EventHandler<CyBreakpointEventArgs>(HandleBreakpointChanged), sender, e);
                return;
            }
            // A reposted call can arrive after the view has been disposed.
            if (!IsDisposed)
            {
                FillList();
            }
        }

        private void FillList()
        {
            m_filling = true;
            m_list.BeginUpdate();
            // The list is rebuilt from scratch, so the selection is lost on every change.
            m_list.Items.Clear();
            foreach (CyBreakpoint bpt in m_backendWrapper.Breakpoints)
            {
                ListViewItem item = new ListViewItem(new string[] { bpt.Location, bpt.Condition, bpt.HitCount.ToString() });
                item.Tag = bpt;
                item.Checked = bpt.Enabled;
                m_list.Items.Add(item);
            }
            m_list.EndUpdate();
            m_filling = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribes so the wrapper no longer holds this view or calls into it after
                // disposal.
                m_backendWrapper.OnBreakpointChanged -= HandleBreakpointChanged;
            }
            base.Dispose(disposing);
        }
    }
}
