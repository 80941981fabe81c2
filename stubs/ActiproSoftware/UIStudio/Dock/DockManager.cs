// Stand-in: the dock manager of the UI library, built on WinForms panels, splitters and TabControls.
// Tool windows dock in tab controls at the sides of the host and auto-hide to button strips;
// documents show in tab groups that split horizontally or vertically; tool window layouts save
// and load as XML.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace ActiproSoftware.UIStudio.Dock
{
    public enum DocumentMdiStyle
    {
        Standard,
        MdiTabGroups
    }

    public enum TabbedMdiContainerButtonStyle
    {
        ShowForSelectedTabbedMdiContainer
    }

    public class DockRenderer : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class VisualStudio2005DockRenderer : DockRenderer
    {
    }

    public class TabbedMdiWindowEventArgs : EventArgs
    {
        public TabbedMdiWindowEventArgs(TabbedMdiWindow window)
        {
            TabbedMdiWindow = window;
        }

        public TabbedMdiWindow TabbedMdiWindow { get; private set; }
    }

    public class TabbedMdiWindowContextMenuEventArgs : CancelEventArgs
    {
        public TabbedMdiWindowContextMenuEventArgs(TabbedMdiWindow window)
        {
            TabbedMdiWindow = window;
        }

        public TabbedMdiWindow TabbedMdiWindow { get; private set; }
    }

    public delegate void TabbedMdiWindowEventHandler(object sender, TabbedMdiWindowEventArgs e);
    public delegate void TabbedMdiWindowContextMenuEventHandler(object sender, TabbedMdiWindowContextMenuEventArgs e);

    public class TabbedMdiWindowCollection<T> : IEnumerable<T> where T : TabbedMdiWindow
    {
        private readonly List<T> m_windows = new List<T>();

        public int Count { get { return m_windows.Count; } }
        public T this[string key] { get { return m_windows.Find(w => w.Key == key); } }

        internal void Add(T window) { m_windows.Add(window); }
        internal void Remove(T window) { m_windows.Remove(window); }

        public bool Contains(string key)
        {
            return m_windows.Exists(w => w.Key == key);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>)m_windows.ToArray()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ToolWindowCollection : TabbedMdiWindowCollection<ToolWindow>
    {
    }

    public class DocumentWindowCollection : TabbedMdiWindowCollection<DocumentWindow>
    {
    }

    public class DockManager : Component, IDockObject
    {
        private readonly Panel m_root = new Panel();
        private readonly Panel m_documentArea = new Panel();
        private readonly List<TabControl> m_groups = new List<TabControl>();
        private readonly Dictionary<DockOperationType, TabControl> m_sides = new Dictionary<DockOperationType, TabControl>();
        private readonly Dictionary<DockOperationType, ToolStrip> m_autoHideStrips = new Dictionary<DockOperationType, ToolStrip>();
        private readonly Dictionary<string, XmlElement> m_preserved = new Dictionary<string, XmlElement>();
        private TabControl m_activeGroup;
        private TabbedMdiWindow m_lastSelectedDocument;
        private TabbedMdiWindow m_enteredWindow;
        private ImageList m_imageList;
        private Control m_host;

        public DockManager()
        {
            ToolWindows = new ToolWindowCollection();
            DocumentWindows = new DocumentWindowCollection();
            m_root.Dock = DockStyle.Fill;
            m_documentArea.Dock = DockStyle.Fill;
            m_root.Controls.Add(m_documentArea);
            foreach (DockOperationType side in new[] { DockOperationType.Left, DockOperationType.Right, DockOperationType.Top, DockOperationType.Bottom })
            {
                DockStyle dock = (DockStyle)Enum.Parse(typeof(DockStyle), side.ToString());
                bool vertical = side == DockOperationType.Left || side == DockOperationType.Right;
                Panel panel = new Panel { Dock = dock, Visible = false, Width = 250, Height = 180 };
                Splitter splitter = new Splitter { Dock = dock };
                TabControl tabs = NewTabControl();
                tabs.Alignment = TabAlignment.Bottom;
                panel.Controls.Add(tabs);
                panel.VisibleChanged += delegate { splitter.Visible = panel.Visible; };
                m_root.Controls.Add(splitter);
                m_root.Controls.Add(panel);
                splitter.Visible = false;
                m_sides[side] = tabs;
                ToolStrip strip = new ToolStrip { Dock = dock, Visible = false, GripStyle = ToolStripGripStyle.Hidden };
                if (vertical)
                {
                    strip.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
                    strip.TextDirection = ToolStripTextDirection.Vertical90;
                }
                m_autoHideStrips[side] = strip;
            }
            foreach (ToolStrip strip in m_autoHideStrips.Values)
            {
                m_root.Controls.Add(strip);
            }
            m_activeGroup = NewTabControl();
            m_groups.Add(m_activeGroup);
            m_documentArea.Controls.Add(m_activeGroup);
        }

        public event TabbedMdiWindowContextMenuEventHandler WindowContextMenu;
        public event TabbedMdiWindowEventHandler SelectedDocumentChanged;
        public event TabbedMdiWindowEventHandler WindowFocused;

        public ToolWindowCollection ToolWindows { get; private set; }
        public DocumentWindowCollection DocumentWindows { get; private set; }
        public DocumentMdiStyle DocumentMdiStyle { get; set; }
        /// <summary>
        /// This is only stored: the stub builds its docking UI from plain WinForms panels,
        /// splitters and tab controls and never draws with it, unlike the library, which paints
        /// through its dock renderer.
        /// </summary>
        public DockRenderer DockRenderer { get; set; }
        public object TabbedMdiContainerTabStripRenderer { get; set; }
        public object ToolWindowContainerTabStripRenderer { get; set; }
        public TabbedMdiContainerButtonStyle TabbedMdiContainerButtonStyle { get; set; }
        public bool AutoCreateToolWindowsForLayoutLoad { get; set; }
        public bool UnknownToolWindowStatePreservationEnabled { get; set; }
        public bool TabbedMdiRightClickSelectsTab { get; set; }

        public Control HostContainerControl
        {
            get { return m_host; }
            set
            {
                m_host = value;
                m_host.Controls.Add(m_root);
            }
        }

        public ImageList ImageList
        {
            get { return m_imageList; }
            set
            {
                m_imageList = value;
                foreach (TabControl tabs in AllTabControls())
                {
                    tabs.ImageList = value;
                }
            }
        }

        /// <summary>
        /// The documents shown in the tab groups, group by group.
        /// </summary>
        public List<TabbedMdiWindow> ActiveDocuments
        {
            get
            {
                List<TabbedMdiWindow> list = new List<TabbedMdiWindow>();
                foreach (TabControl group in m_groups)
                {
                    foreach (TabPage page in group.TabPages)
                    {
                        list.Add((TabbedMdiWindow)page.Tag);
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// The selected tab of the tab group used last.
        /// </summary>
        public TabbedMdiWindow SelectedDocument
        {
            get
            {
                TabControl group = m_activeGroup.TabCount > 0 ? m_activeGroup : m_groups.Find(g => g.TabCount > 0);
                return group != null && group.SelectedTab != null ? (TabbedMdiWindow)group.SelectedTab.Tag : null;
            }
        }

        public ToolWindow FocusedToolWindow
        {
            get
            {
                ToolWindow window = m_enteredWindow as ToolWindow;
                return window != null && window.Active && window.ContainsFocus ? window : null;
            }
        }

        public TabbedMdiWindow FocusedTabbedMdiWindow
        {
            get { return m_enteredWindow != null && m_enteredWindow.ContainsFocus ? m_enteredWindow : null; }
        }

        /// <summary>
        /// This records only the number of tab groups, and nothing in this stub reads it back,
        /// unlike the library, whose document layout describes the groups and their documents.
        /// </summary>
        public XmlDocument DocumentLayoutData
        {
            get
            {
                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement("DocumentLayout");
                root.SetAttribute("Groups", m_groups.Count.ToString());
                doc.AppendChild(root);
                return doc;
            }
        }

        private IEnumerable<TabControl> AllTabControls()
        {
            foreach (TabControl tabs in m_groups)
            {
                yield return tabs;
            }
            foreach (TabControl tabs in m_sides.Values)
            {
                yield return tabs;
            }
        }

        private TabControl NewTabControl()
        {
            TabControl tabs = new TabControl { Dock = DockStyle.Fill, ImageList = m_imageList };
            EventHandler activate = delegate
            {
                if (m_groups.Contains(tabs))
                {
                    m_activeGroup = tabs;
                    CheckSelectedDocument();
                }
            };
            tabs.SelectedIndexChanged += activate;
            // A press on a tab that is selected already makes its group the active one too.
            tabs.MouseDown += delegate { activate(tabs, EventArgs.Empty); };
            tabs.MouseUp += delegate (object sender, MouseEventArgs e)
            {
                TabPage page = PageAt(tabs, e.Location);
                if (page == null)
                {
                    return;
                }
                TabbedMdiWindow window = (TabbedMdiWindow)page.Tag;
                if (e.Button == MouseButtons.Right)
                {
                    if (TabbedMdiRightClickSelectsTab)
                    {
                        tabs.SelectedTab = page;
                    }
                    if (WindowContextMenu != null)
                    {
                        WindowContextMenu(this, new TabbedMdiWindowContextMenuEventArgs(window));
                    }
                }
            };
            return tabs;
        }

        private static TabPage PageAt(TabControl tabs, Point location)
        {
            for (int i = 0; i < tabs.TabCount; i++)
            {
                if (tabs.GetTabRect(i).Contains(location))
                {
                    return tabs.TabPages[i];
                }
            }
            return null;
        }

        private static TabControl TabsOf(TabbedMdiWindow window)
        {
            return window.m_page != null ? (TabControl)window.m_page.Parent : null;
        }

        private void CheckSelectedDocument()
        {
            TabbedMdiWindow selected = SelectedDocument;
            if (selected != m_lastSelectedDocument)
            {
                m_lastSelectedDocument = selected;
                if (SelectedDocumentChanged != null)
                {
                    SelectedDocumentChanged(this, new TabbedMdiWindowEventArgs(selected));
                }
            }
        }

        internal void OnWindowEntered(TabbedMdiWindow window)
        {
            m_enteredWindow = window;
            TabControl tabs = TabsOf(window);
            if (tabs != null && m_groups.Contains(tabs))
            {
                m_activeGroup = tabs;
                CheckSelectedDocument();
            }
            if (WindowFocused != null)
            {
                WindowFocused(this, new TabbedMdiWindowEventArgs(window));
            }
        }

        private void AddPage(TabControl tabs, TabbedMdiWindow window)
        {
            TabPage page = new TabPage(window.Text) { Tag = window, ImageIndex = window.ImageIndex };
            page.Controls.Add(window);
            window.m_page = page;
            tabs.TabPages.Add(page);
            tabs.Parent.Visible = true;
        }

        private void RemovePage(TabbedMdiWindow window)
        {
            TabPage page = window.m_page;
            TabControl tabs = TabsOf(window);
            window.m_page = null;
            // The neighbouring tab is selected before the page goes, so that its window is shown.
            if (tabs.SelectedTab == page && tabs.TabCount > 1)
            {
                tabs.SelectedIndex = tabs.SelectedIndex > 0 ? tabs.SelectedIndex - 1 : 1;
            }
            page.Controls.Remove(window);
            tabs.TabPages.Remove(page);
            page.Dispose();
            if (m_sides.ContainsValue(tabs))
            {
                tabs.Parent.Visible = tabs.TabCount > 0;
            }
            else if (tabs.TabCount == 0 && m_groups.Count > 1)
            {
                RemoveGroup(tabs);
            }
        }

        /// <summary>
        /// Shows the window: a document in the tab group used last, a tool window in the dock of
        /// its side; then selects its tab.
        /// </summary>
        internal void ActivateWindow(TabbedMdiWindow window, bool focus)
        {
            ToolWindow toolWindow = window as ToolWindow;
            if (toolWindow != null)
            {
                RemoveAutoHideButton(toolWindow);
                if (window.m_page == null)
                {
                    DockOperationType side = m_sides.ContainsKey(toolWindow.m_side) ? toolWindow.m_side : DockOperationType.Bottom;
                    AddPage(m_sides[side], window);
                }
                toolWindow.State = ToolWindowState.DockableInsideHost;
            }
            else if (window.m_page == null)
            {
                AddPage(m_activeGroup, window);
            }
            TabControl tabs = TabsOf(window);
            tabs.SelectedTab = window.m_page;
            if (m_groups.Contains(tabs))
            {
                m_activeGroup = tabs;
                CheckSelectedDocument();
            }
            if (focus)
            {
                window.Focus();
            }
        }

        internal void CloseWindow(TabbedMdiWindow window, TabbedMdiWindowCloseReason reason)
        {
            ToolWindow toolWindow = window as ToolWindow;
            if (toolWindow != null)
            {
                RemoveAutoHideButton(toolWindow);
                toolWindow.State = ToolWindowState.Hidden;
            }
            if (window.m_page != null)
            {
                RemovePage(window);
            }
            if (window is DocumentWindow)
            {
                DocumentWindows.Remove((DocumentWindow)window);
                window.Dispose();
            }
            if (m_enteredWindow == window)
            {
                m_enteredWindow = null;
            }
            CheckSelectedDocument();
        }

        internal void AutoHideWindow(ToolWindow window)
        {
            if (window.m_page != null)
            {
                RemovePage(window);
            }
            ToolStrip strip = m_autoHideStrips[m_sides.ContainsKey(window.m_side) ? window.m_side : DockOperationType.Bottom];
            ToolStripButton button = new ToolStripButton(window.Text) { Tag = window };
            button.Click += delegate { window.Activate(true); };
            strip.Items.Add(button);
            strip.Visible = true;
            window.State = ToolWindowState.AutoHide;
        }

        private void RemoveAutoHideButton(ToolWindow window)
        {
            foreach (ToolStrip strip in m_autoHideStrips.Values)
            {
                foreach (ToolStripItem item in strip.Items)
                {
                    if (item.Tag == window)
                    {
                        strip.Items.Remove(item);
                        item.Dispose();
                        strip.Visible = strip.Items.Count > 0;
                        return;
                    }
                }
            }
        }

        public void AutoHideAllToolWindowsDockedInHost()
        {
            foreach (ToolWindow window in ToolWindows)
            {
                if (window.State == ToolWindowState.DockableInsideHost)
                {
                    window.AutoHide();
                }
            }
        }

        public void CloseAllActiveToolWindows(bool reserved)
        {
            foreach (ToolWindow window in ToolWindows)
            {
                if (window.Active)
                {
                    window.Close();
                }
            }
        }

        internal bool IsMenuItemEnabled(TabbedMdiWindow window, TabbedMdiWindowContextMenuItemType item)
        {
            TabControl tabs = TabsOf(window);
            int index = m_groups.IndexOf(tabs);
            if (index < 0)
            {
                return false;
            }
            switch (item)
            {
                case TabbedMdiWindowContextMenuItemType.MoveToNextTabGroup:
                    return index < m_groups.Count - 1;
                case TabbedMdiWindowContextMenuItemType.MoveToPreviousTabGroup:
                    return index > 0;
                default:
                    return tabs.TabCount > 1;
            }
        }

        internal void MoveToGroup(TabbedMdiWindow window, int step)
        {
            int index = m_groups.IndexOf(TabsOf(window)) + step;
            if (index >= 0 && index < m_groups.Count)
            {
                TabControl target = m_groups[index];
                RemovePage(window);
                m_activeGroup = target;
                ActivateWindow(window, true);
            }
        }

        /// <summary>
        /// Splits the window's tab group and moves the window into the new half: below it for a
        /// horizontal group, to its right for a vertical one.
        /// </summary>
        internal void MoveToNewGroup(TabbedMdiWindow window, Orientation orientation)
        {
            TabControl tabs = TabsOf(window);
            if (tabs == null || !m_groups.Contains(tabs))
            {
                return;
            }
            Control parent = tabs.Parent;
            SplitContainer split = new SplitContainer { Dock = DockStyle.Fill, Orientation = orientation };
            parent.Controls.Remove(tabs);
            split.Panel1.Controls.Add(tabs);
            TabControl group = NewTabControl();
            split.Panel2.Controls.Add(group);
            parent.Controls.Add(split);
            m_groups.Insert(m_groups.IndexOf(tabs) + 1, group);
            RemovePage(window);
            m_activeGroup = group;
            ActivateWindow(window, true);
        }

        /// <summary>
        /// Removes an empty tab group; where it was the active one or held the focus, the focus goes
        /// to the selected document of the active group that stays, since under Mono none is left.
        /// </summary>
        private void RemoveGroup(TabControl tabs)
        {
            SplitContainer split = (SplitContainer)tabs.Parent.Parent;
            Control other = tabs.Parent == split.Panel1 ? split.Panel2.Controls[0] : split.Panel1.Controls[0];
            Control parent = split.Parent;
            bool focused = m_activeGroup == tabs || split.ContainsFocus;
            other.Parent.Controls.Remove(other);
            parent.Controls.Remove(split);
            parent.Controls.Add(other);
            m_groups.Remove(tabs);
            if (m_activeGroup == tabs)
            {
                m_activeGroup = m_groups[0];
            }
            split.Dispose();
            if (focused && m_activeGroup.SelectedTab != null)
            {
                ((TabbedMdiWindow)m_activeGroup.SelectedTab.Tag).Focus();
            }
        }

        /// <summary>
        /// The tool windows as ToolWindow elements with their key, state and side; hidden ones
        /// are listed under a Hidden element.
        /// </summary>
        public XmlDocument GetToolWindowLayoutData(bool reserved)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("ToolWindowLayout");
            XmlElement hidden = doc.CreateElement("Hidden");
            doc.AppendChild(root);
            root.AppendChild(hidden);
            foreach (ToolWindow window in ToolWindows)
            {
                XmlElement element = doc.CreateElement("ToolWindow");
                element.SetAttribute("Key", window.Key);
                element.SetAttribute("State", window.State.ToString());
                element.SetAttribute("Side", window.m_side.ToString());
                (window.Active ? root : hidden).AppendChild(element);
            }
            foreach (XmlElement element in m_preserved.Values)
            {
                root.AppendChild(doc.ImportNode(element, true));
            }
            return doc;
        }

        /// <summary>
        /// Applies a layout from GetToolWindowLayoutData; entries of windows not created yet are
        /// kept for them when state preservation is on.
        /// </summary>
        public XmlDocument ToolWindowLayoutData
        {
            set
            {
                foreach (XmlElement element in value.GetElementsByTagName("ToolWindow"))
                {
                    string key = element.GetAttribute("Key");
                    if (ToolWindows.Contains(key))
                    {
                        ApplyState(ToolWindows[key], element);
                    }
                    else if (UnknownToolWindowStatePreservationEnabled)
                    {
                        m_preserved[key] = element;
                    }
                }
            }
        }

        public bool UnknownToolWindowStatePreservationInfoExistsFor(string key)
        {
            return m_preserved.ContainsKey(key);
        }

        internal void ApplyPreservedState(ToolWindow window)
        {
            XmlElement element;
            if (m_preserved.TryGetValue(window.Key, out element))
            {
                m_preserved.Remove(window.Key);
                window.m_side = (DockOperationType)Enum.Parse(typeof(DockOperationType), element.GetAttribute("Side"));
            }
        }

        private static void ApplyState(ToolWindow window, XmlElement element)
        {
            DockOperationType side = (DockOperationType)Enum.Parse(typeof(DockOperationType), element.GetAttribute("Side"));
            ToolWindowState state = (ToolWindowState)Enum.Parse(typeof(ToolWindowState), element.GetAttribute("State"));
            if (window.Active && side != window.m_side)
            {
                window.Close();
            }
            window.m_side = side;
            if (state == ToolWindowState.Hidden || ((XmlElement)element.ParentNode).LocalName == "Hidden")
            {
                window.Close();
            }
            else if (state == ToolWindowState.AutoHide)
            {
                window.AutoHide();
            }
            else
            {
                window.Activate(false);
            }
        }
    }
}
