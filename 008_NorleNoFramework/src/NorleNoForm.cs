/*
 * Gives the application a base window that joins the Win32 clipboard viewer chain, raises
 * ClipboardContentsChanged when the clipboard content changes, and passes chain messages on to the
 * next viewer. The constructor creates the handle, registers in the chain, and restores bounds and
 * window state from a settings object obtained through CyApp.AquireSettings on each access. After
 * OnLoad sets m_loaded, moves and resizes in the Normal state write the bounds back, OnClosed
 * stores the window state, and Dispose removes the window from the chain. Help requests go to
 * InterceptHelpRequested subscribers before the base handler sees them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Framework.Properties;
using NorleNo.Common;

namespace NorleNo.Framework
{
    public class NorleNoForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// The returned handle is the next viewer in the chain, which WndProc must forward
        /// clipboard messages to.
        /// </summary>
        [DllImport("User32.dll", SetLastError = true)]
        protected static extern IntPtr SetClipboardViewer(IntPtr hWndNewViewer);

        [DllImport("User32.dll", SetLastError = true)]
        public static extern bool ChangeClipboardChain(IntPtr hWndRemove, IntPtr hWndNewNext);

        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr SendMessage(IntPtr hwnd, uint wMsg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        private const int WM_DRAWCLIPBOARD = 0x0308;
        private const int WM_CHANGECBCHAIN = 0x030D;

        /// <summary>
        /// Fraction of the primary working area used on a fresh start, e.g. a 1920x1040 area gives
        /// a 1280x693 window at (320, 173) after rounding.
        /// </summary>
        private const float m_ratio = 2 / 3.0f;
        /// <summary>
        /// Shared by both custom event accessors so that subscription changes are serialized.
        /// </summary>
        private readonly object m_lock = new object();
        private IntPtr m_nextClipboardViewer;
        private event EventHandler m_clipboardContentsChanged;
        public event EventHandler ClipboardContentsChanged
        {
            add
            {
                lock (m_lock)
                    m_clipboardContentsChanged += value;
            }
            remove
            {
                lock (m_lock)
                    m_clipboardContentsChanged -= value;
            }
        }

        /// <summary>
        /// Called from WndProc for each WM_DRAWCLIPBOARD message received.
        /// </summary>
        protected virtual void OnClipbaordContentsChanged(EventArgs e)
        {
            CyBasic.RaiseEvent(m_clipboardContentsChanged, this, e);
        }

        protected CyApp.CyHelpProvider m_helpProvider;
        public CyApp.CyHelpProvider HelpProvider
        {
            get
            {
                return m_helpProvider;
            }
            set
            {
                m_helpProvider = value;
            }
        }

        public NorleNoForm()
        {
            InitializeComponent();
            // Creates the window handle so that Handle is valid before it is handed to
            // SetClipboardViewer.
            CreateControl();

            {
                // Setting Bounds here fires OnLocationChanged and OnSizeChanged, but m_loaded is
                // still false, so those overrides do not write to the settings.
                SuspendLayout();
                /* List to System clipboard-related messages. */
                m_nextClipboardViewer = SetClipboardViewer(Handle);

                /* Set window size */
                if (DesignerFormSettings.FreshStart)
                {
                    Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;
                    // Centers the window: each offset is half of the leftover third of the working
                    // area.
                    Bounds = Rectangle.Round(new RectangleF(workingArea.Width * (1 - m_ratio) / 2, workingArea.Height * (1 - m_ratio) / 2, workingArea.Width * m_ratio, workingArea.Height * m_ratio));
                    DesignerFormSettings.Bounds = Bounds;
                }
                else
                {
                    Bounds = CyBasic.GetPreferredBounds(DesignerFormSettings.Bounds);
                }
                ResumeLayout();
            }

            // Applied after Bounds so that a maximized state keeps the saved Normal bounds as its
            // restore size.
            WindowState = DesignerFormSettings.WindowState;

            // Cleared so that later windows use the saved bounds rather than the default size.
            DesignerFormSettings.FreshStart = false;
        }

        protected override void OnClosed(EventArgs e)
        {
            // A minimized state is saved as Normal so the next window does not open minimized.
            DesignerFormSettings.WindowState = WindowState == FormWindowState.Minimized ? FormWindowState.Normal : WindowState;
            base.OnClosed(e);
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            // Only Normal-state bounds are stored, so maximizing does not overwrite the restore
            // bounds.
            if (m_loaded && WindowState == FormWindowState.Normal)
                DesignerFormSettings.Bounds = Bounds;
        }

        private bool m_loaded = false;
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            SetForegroundWindow(this.Handle);
            m_loaded = true;
        }

        protected override void OnShown(EventArgs e)
        {
            NorleNoFramework.LogAchievement(CyAchievements.OpenCreator);
            base.OnShown(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (m_loaded && WindowState == FormWindowState.Normal)
                DesignerFormSettings.Bounds = Bounds;
        }

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                // Subscribers are notified first, and then the message is passed along the chain.
                case WM_DRAWCLIPBOARD:
                    OnClipbaordContentsChanged(EventArgs.Empty);
                    SendMessage(m_nextClipboardViewer, (uint)m.Msg, m.WParam, m.LParam);
                    break;
                case WM_CHANGECBCHAIN:
                    // wParam is the window leaving the chain; if it is our successor, its own
                    // successor in lParam becomes the new next viewer.
                    if (m.WParam == m_nextClipboardViewer)
                    {
                        /* Next Viewer is being removed */
                        m_nextClipboardViewer = m.LParam;
                    }
                    else
                    {
                        /* Pass the message to nextviewer */
                        SendMessage(m_nextClipboardViewer, (uint)m.Msg, m.WParam, m.LParam);
                    }
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        private event EventHandler<HelpEventArgs> m_interceptHelpRequested;
        public event EventHandler<HelpEventArgs> InterceptHelpRequested
        {
            add
            {
                lock (m_lock)
                    m_interceptHelpRequested += value;
            }
            remove
            {
                lock (m_lock)
                    m_interceptHelpRequested -= value;
            }
        }

        protected virtual void OnInterceptHelpRequested(HelpEventArgs e)
        {
            CyBasic.RaiseEvent(m_interceptHelpRequested, this, e);
        }

        /// <summary>
        /// Interceptors receive the same HelpEventArgs instance before base handling runs.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            OnInterceptHelpRequested(hevent);
            base.OnHelpRequested(hevent);
        }

        private bool m_isDisposed = false;
        protected override void Dispose(bool disposing)
        {
            // The flag turns repeat calls into no-ops, so ChangeClipboardChain runs at most once.
            if (!m_isDisposed)
            {
                m_isDisposed = true;
            
                if (disposing)
                {
                    /* Remove this window and restablish the chain */
                    ChangeClipboardChain(Handle, m_nextClipboardViewer);
                }

                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
        }


        private System.ComponentModel.IContainer components;
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // NorleNoForm
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(292, 260);
            this.MinimumSize = new Size(300, 180);
            this.Name = "NorleNoForm";
            this.Text = "norlenoform";
            this.ResumeLayout(false);

        }

        private NorleNoFormSettings DesignerFormSettings
        {
            get
            {
                return CyApp.AquireSettings<NorleNoFormSettings>();
            }
        }
    }
}
