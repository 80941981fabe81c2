using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using NorleNo.Framework;
using NorleNo.JalneMex;

// The views' tests read the rows they show.
[assembly: InternalsVisibleTo("NorleNo.Common.Debugger.Tests")]
[assembly: InternalsVisibleTo("NorleNo.Common.Debugger.ARM.Tests")]

namespace NorleNo.Common.Debugger.Controls
{
    /// <summary>
    /// Base of the debugger views: shows the session's state through the back end and is filled
    /// again whenever the debug state or the target's memory changes. While the target is not
    /// halted the view shows nothing and is greyed.
    /// </summary>
    public abstract class CyDebugView : UserControl
    {
        protected readonly CyBackendWrapper m_backendWrapper;

        protected CyDebugView(CyBackendWrapper backendWrapper)
        {
            m_backendWrapper = backendWrapper;
            m_backendWrapper.OnDebugStateChanged += HandleDebugStateChanged;
            m_backendWrapper.OnMemoryChanged += HandleMemoryChanged;
        }

        /// <summary>
        /// True while the target is halted, so its state can be read.
        /// </summary>
        protected bool IsHalted
        {
            get { return m_backendWrapper.RunStatus == CyAutoDbgRunState.HALTED; }
        }

        /// <summary>
        /// Fills the view from the halted target, or empties it.
        /// </summary>
        protected abstract void RefreshView(bool halted);

        /// <summary>
        /// Fills the view now, on the UI thread; a view not shown yet is filled when it is.
        /// </summary>
        protected void UpdateView()
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new MethodInvoker(UpdateView));
                return;
            }
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }
            bool halted = IsHalted;
            ForeColor = halted ? SystemColors.WindowText : SystemColors.GrayText;
            RefreshView(halted);
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            UpdateView();
        }

        private void HandleDebugStateChanged(object sender, CyDebugStateEventArgs e)
        {
            UpdateView();
        }

        private void HandleMemoryChanged(object sender, CyChangedMemoryEventArgs e)
        {
            UpdateView();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_backendWrapper.OnDebugStateChanged -= HandleDebugStateChanged;
                m_backendWrapper.OnMemoryChanged -= HandleMemoryChanged;
            }
            base.Dispose(disposing);
        }
    }
}
