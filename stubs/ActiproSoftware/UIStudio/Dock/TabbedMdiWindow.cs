// Stand-in: the tool and document windows of the UI library's docking half. A window is a WinForms
// UserControl that its DockManager shows in a tab page of a side dock or a document tab group.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ActiproSoftware.UIStudio.Dock
{
    /// <summary>
    /// Windows hold no docking logic of their own: activating, closing, menu checks, moving between
    /// tab groups and gaining focus all forward to the DockManager given at construction. A window
    /// counts as shown while it has a tab page, whose text follows the window's text; a tool window
    /// counts as shown by its state instead. Constructing a document or tool window adds it to that
    /// manager's list, and a tool window then takes its preserved state.
    /// </summary>
    public interface IDockObject
    {
    }

    public enum ToolWindowState
    {
        Hidden,
        DockableInsideHost,
        DockableOutsideHost,
        Docked,
        AutoHide
    }

    public enum DockOperationType
    {
        Left,
        Right,
        Top,
        Bottom,
        NewTabSibling
    }

    public enum TabbedMdiWindowContextMenuItemType
    {
        NewHorizontalTabGroup,
        NewVerticalTabGroup,
        MoveToNextTabGroup,
        MoveToPreviousTabGroup
    }

    public enum TabbedMdiWindowCloseReason
    {
        Programmatic
    }

    public abstract class TabbedMdiWindow : UserControl, IDockObject
    {
        internal TabPage m_page;

        protected TabbedMdiWindow(DockManager dockManager, string key, string text, int imageIndex)
        {
            DockManager = dockManager;
            Key = key;
            Text = text;
            ImageIndex = imageIndex;
            Dock = DockStyle.Fill;
        }

        public DockManager DockManager { get; private set; }
        public string Key { get; private set; }
        public int ImageIndex { get; set; }

        [Browsable(true)]
        public override string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                if (m_page != null)
                {
                    m_page.Text = value;
                }
            }
        }

        /// <summary>
        /// True while the window is shown in a tab of the dock manager.
        /// </summary>
        public virtual bool Active
        {
            get { return m_page != null; }
        }

        public void Activate(bool focus)
        {
            DockManager.ActivateWindow(this, focus);
        }

        public void Close()
        {
            Close(TabbedMdiWindowCloseReason.Programmatic);
        }

        public void Close(TabbedMdiWindowCloseReason reason)
        {
            DockManager.CloseWindow(this, reason);
        }

        public bool IsMenuItemEnabled(TabbedMdiWindowContextMenuItemType item)
        {
            return DockManager.IsMenuItemEnabled(this, item);
        }

        public void MoveToNextTabbedMdiContainer()
        {
            DockManager.MoveToGroup(this, 1);
        }

        public void MoveToPreviousTabbedMdiContainer()
        {
            DockManager.MoveToGroup(this, -1);
        }

        public void MoveToNewHorizontalTabbedMdiContainer()
        {
            DockManager.MoveToNewGroup(this, Orientation.Horizontal);
        }

        public void MoveToNewVerticalTabbedMdiContainer()
        {
            DockManager.MoveToNewGroup(this, Orientation.Vertical);
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            DockManager.OnWindowEntered(this);
        }
    }

    public class DocumentWindow : TabbedMdiWindow
    {
        public DocumentWindow(DockManager dockManager, string key, string text, int imageIndex)
            : base(dockManager, key, text, imageIndex)
        {
            dockManager.DocumentWindows.Add(this);
        }
    }

    public class ToolWindow : TabbedMdiWindow
    {
        internal DockOperationType m_side = DockOperationType.Bottom;
        private ToolWindowState m_state = ToolWindowState.Hidden;

        public ToolWindow(DockManager dockManager, string key, string text, int imageIndex)
            : base(dockManager, key, text, imageIndex)
        {
            dockManager.ToolWindows.Add(this);
            dockManager.ApplyPreservedState(this);
        }

        public ToolWindowState State
        {
            get { return m_state; }
            internal set { m_state = value; }
        }

        public override bool Active
        {
            get { return m_state != ToolWindowState.Hidden; }
        }

        /// <summary>
        /// Sets the side of the host the window docks at, or the dock of the given tool window;
        /// a shown window moves there.
        /// </summary>
        public void DockTo(IDockObject target, DockOperationType operation)
        {
            ToolWindow sibling = target as ToolWindow;
            m_side = operation == DockOperationType.NewTabSibling && sibling != null ? sibling.m_side : operation;
            if (Active)
            {
                DockManager.CloseWindow(this, TabbedMdiWindowCloseReason.Programmatic);
                Activate(false);
            }
        }

        /// <summary>
        /// Hides the window to a button on the auto-hide strip of its side.
        /// </summary>
        public void AutoHide()
        {
            DockManager.AutoHideWindow(this);
        }
    }
}
