// Stand-in: the bar manager of the UI library. It hosts the menu bar and dockable toolbars as
// WinForms ToolStrips in a panel at the top of the host form, routes clicks, popups and keyboard
// shortcuts to its events, merges menus, and saves/loads toolbar layouts as XML differences from a
// baseline.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

namespace ActiproSoftware.UIStudio.Bar
{
    public enum BarCustomizeMode
    {
        Off,
        Toolbar
    }

    public enum DockableToolBarPosition
    {
        Top,
        Bottom,
        Left,
        Right
    }

    /// <summary>
    /// Static bars are defined by the program, Dynamic ones made by the user.
    /// </summary>
    public enum DockableToolBarCreationStyle
    {
        Static,
        Dynamic
    }

    public class BarManager : Component
    {
        private Control m_host;
        private Panel m_topPanel;
        private BarCustomizeMode m_customizeMode;
        private Keys m_pendingChord = Keys.None;
        /// <summary>
        /// The character that the key of the shortcut just run types, kept from the focused box
        /// until that key's key-press or the next idle turn, whichever comes first.
        /// </summary>
        private char m_dropKeyChar;
        private readonly Dictionary<string, string> m_baseline = new Dictionary<string, string>();

        public BarManager()
        {
            Commands = new BarCommandCollection();
            DockableToolBars = new BarManagerDockableToolBarCollection(this);
            PopupMenus = new PopupMenuCollection();
            ProtectedKeys = new List<Keys>();
            Modes = new List<string>();
        }

        public event BarCommandLinkEventHandler CommandClick;
        public event BarCommandLinkEventHandler CommandPopup;
        public event EventHandler CustomizeModeChanged;

        public BarCommandCollection Commands { get; private set; }
        public BarManagerDockableToolBarCollection DockableToolBars { get; private set; }
        public PopupMenuCollection PopupMenus { get; private set; }
        public List<Keys> ProtectedKeys { get; private set; }
        public List<string> Modes { get; private set; }
        public MenuBar MenuBar { get; internal set; }
        public BarRenderer Renderer { get; set; }
        public ImageList ImageList { get; set; }
        public bool AutoUpdateCheckGroups { get; set; }
        public string SelectedMode { get; set; }

        public BarCustomizeMode CustomizeMode
        {
            get { return m_customizeMode; }
            set
            {
                m_customizeMode = value;
                if (CustomizeModeChanged != null)
                {
                    CustomizeModeChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The control the bars are shown on, in a panel docked at its top.
        /// </summary>
        public Control HostContainerControl
        {
            get { return m_host; }
            set
            {
                m_host = value;
                m_topPanel = new Panel();
                m_topPanel.Dock = DockStyle.Top;
                m_host.Controls.Add(m_topPanel);
                Form form = m_host as Form;
                if (form != null)
                {
                    form.KeyPreview = true;
                    form.KeyDown += Host_KeyDown;
                    form.KeyPress += Host_KeyPress;
                }
                foreach (DockableToolBar bar in DockableToolBars)
                {
                    UpdateBar(bar);
                }
            }
        }

        /// <summary>
        /// Shows the active bars one above the other, in row and column order.
        /// </summary>
        internal void UpdateBar(DockableToolBar bar)
        {
            if (m_topPanel == null)
            {
                return;
            }
            List<DockableToolBar> bars = new List<DockableToolBar>(DockableToolBars).FindAll(b => b.Active);
            bars.Sort((a, b) => a.DockedRow != b.DockedRow ? a.DockedRow.CompareTo(b.DockedRow) : a.DockedColumn.CompareTo(b.DockedColumn));
            m_topPanel.SuspendLayout();
            foreach (Control control in new ArrayList(m_topPanel.Controls))
            {
                if (!bars.Exists(b => b.Strip == control))
                {
                    m_topPanel.Controls.Remove(control);
                }
            }
            int height = 0;
            for (int i = 0; i < bars.Count; i++)
            {
                ToolStrip strip = bars[i].Strip;
                if (strip.Parent != m_topPanel)
                {
                    RebuildItems(strip.Items, bars[i].CommandLinks, strip is MenuStrip);
                    strip.Dock = DockStyle.Top;
                    strip.GripStyle = ToolStripGripStyle.Hidden;
                    m_topPanel.Controls.Add(strip);
                    if (strip is MenuStrip && m_host is Form)
                    {
                        ((Form)m_host).MainMenuStrip = (MenuStrip)strip;
                    }
                }
                // The control added last docks first, so the first bar goes to the top.
                m_topPanel.Controls.SetChildIndex(strip, bars.Count - 1 - i);
                height += strip.Height;
            }
            m_topPanel.Height = height;
            m_topPanel.ResumeLayout();
        }

        /// <summary>
        /// Replaces the given items with new ones for the links, with separators before groups.
        /// </summary>
        internal void RebuildItems(ToolStripItemCollection items, BarCommandLinkCollection links, bool inMenu)
        {
            DisposeItems(items);
            foreach (BarCommandLink link in links)
            {
                if (link.BeginAGroup && items.Count > 0)
                {
                    items.Add(new ToolStripSeparator());
                }
                items.Add(link.CreateItem(this, inMenu));
            }
        }

        /// <summary>
        /// Takes the items out and disposes them, the items of their drop-downs first: under Mono
        /// disposing a menu item leaves those alive, still in their links.
        /// </summary>
        private static void DisposeItems(ToolStripItemCollection items)
        {
            ToolStripItem[] old = new ToolStripItem[items.Count];
            items.CopyTo(old, 0);
            items.Clear();
            foreach (ToolStripItem item in old)
            {
                ToolStripDropDownItem dropDown = item as ToolStripDropDownItem;
                if (dropDown != null && dropDown.HasDropDownItems)
                {
                    DisposeItems(dropDown.DropDownItems);
                }
                item.Dispose();
            }
        }

        internal void OnCommandClick(BarCommand command, BarCommandLink link)
        {
            if (CommandClick != null && command.Enabled)
            {
                CommandClick(this, new BarCommandLinkEventArgs(command, link));
            }
        }

        internal void OnCommandPopup(BarCommand command, BarCommandLink link)
        {
            if (CommandPopup != null)
            {
                CommandPopup(this, new BarCommandLinkEventArgs(command, link));
            }
        }

        public void RaiseCommand(BarCommand command)
        {
            OnCommandClick(command, null);
        }

        /// <summary>
        /// Runs the command of an enabled shortcut; a chord key waits for the second key.
        /// </summary>
        private void Host_KeyDown(object sender, KeyEventArgs e)
        {
            Keys chord = m_pendingChord;
            m_pendingChord = Keys.None;
            m_dropKeyChar = '\0';
            foreach (BarCommand command in Commands)
            {
                foreach (BarKeyboardShortcut shortcut in command.KeyboardShortcuts)
                {
                    if (!shortcut.Enabled || !command.Enabled)
                    {
                        continue;
                    }
                    if (shortcut.ChordKey == chord && shortcut.Key == e.KeyData)
                    {
                        // Not SuppressKeyPress: under Mono the form then drops every character
                        // until it sees its next key-down, such as those typed into a Watch cell.
                        e.Handled = true;
                        m_dropKeyChar = KeyChar(e.KeyData);
                        if (m_dropKeyChar != '\0')
                        {
                            // The key-press comes queued with its key-down; a box opened by the
                            // command keeps it from the form, and its loop goes idle.
                            Application.Idle += Application_Idle;
                        }
                        OnCommandClick(command, null);
                        return;
                    }
                    if (chord == Keys.None && shortcut.ChordKey == e.KeyData)
                    {
                        m_pendingChord = e.KeyData;
                        e.Handled = e.SuppressKeyPress = true;
                    }
                }
            }
        }

        private void Host_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = m_dropKeyChar != '\0' && char.ToLower(e.KeyChar) == m_dropKeyChar;
            m_dropKeyChar = '\0';
        }

        private void Application_Idle(object sender, EventArgs e)
        {
            Application.Idle -= Application_Idle;
            m_dropKeyChar = '\0';
        }

        /// <summary>
        /// The character a shortcut's key types: a Ctrl+letter's control character, a letter or a
        /// digit; none for other keys, such as F5 or Ctrl+F4.
        /// </summary>
        private static char KeyChar(Keys keyData)
        {
            Keys code = keyData & Keys.KeyCode;
            Keys modifiers = keyData & Keys.Modifiers & ~Keys.Shift;
            bool letter = code >= Keys.A && code <= Keys.Z;
            if (letter && modifiers == Keys.Control)
            {
                return (char)(code - Keys.A + 1);
            }
            if ((letter || (code >= Keys.D0 && code <= Keys.D9)) && modifiers == Keys.None)
            {
                return char.ToLower((char)code);
            }
            return '\0';
        }

        /// <summary>
        /// Records the current layout of every toolbar as the base of differential layouts.
        /// </summary>
        public void SetAsBaselineLayout()
        {
            m_baseline.Clear();
            foreach (DockableToolBar bar in DockableToolBars)
            {
                m_baseline[bar.Key] = bar.LayoutState;
            }
        }

        /// <summary>
        /// The toolbars whose state differs from the baseline, as ToolBar elements.
        /// </summary>
        public XmlDocument DifferentialBarLayoutData
        {
            get
            {
                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement("BarLayout");
                doc.AppendChild(root);
                foreach (DockableToolBar bar in DockableToolBars)
                {
                    string baseline;
                    if (!m_baseline.TryGetValue(bar.Key, out baseline) || baseline != bar.LayoutState)
                    {
                        XmlElement element = doc.CreateElement("ToolBar");
                        element.SetAttribute("Key", bar.Key);
                        element.SetAttribute("Active", bar.Active.ToString());
                        element.SetAttribute("Row", bar.DockedRow.ToString());
                        element.SetAttribute("Column", bar.DockedColumn.ToString());
                        root.AppendChild(element);
                    }
                }
                return doc;
            }
            set
            {
                foreach (XmlElement element in value.GetElementsByTagName("ToolBar"))
                {
                    string key = element.GetAttribute("Key");
                    if (DockableToolBars.Contains(key))
                    {
                        DockableToolBar bar = DockableToolBars[key];
                        bar.DockedRow = int.Parse(element.GetAttribute("Row"));
                        bar.DockedColumn = int.Parse(element.GetAttribute("Column"));
                        bar.Active = bool.Parse(element.GetAttribute("Active"));
                    }
                }
            }
        }

        /// <summary>
        /// Adds the links of one menu bar into another. A link with a merge key goes after the link
        /// of that key; a popup already present takes the new links into its own.
        /// </summary>
        public static void Merge(MenuBar source, MenuBar target, bool reserved)
        {
            MergeLinks(source, source.CommandLinks, target.CommandLinks);
        }

        private static void MergeLinks(MenuBar source, BarCommandLinkCollection from, BarCommandLinkCollection into)
        {
            foreach (BarCommandLink link in from)
            {
                BarPopupButtonLink existing = into[link.Key] as BarPopupButtonLink;
                if (existing != null && link is BarPopupButtonLink && link.MergeKey == null)
                {
                    MergeLinks(source, ((BarPopupButtonLink)link).CommandLinks, existing.CommandLinks);
                    continue;
                }
                BarCommandLink clone = link.Clone();
                BarCommandLink after = link.MergeKey != null ? into[link.MergeKey] : null;
                if (after != null)
                {
                    into.Insert(into.IndexOf(after) + 1, clone);
                }
                else
                {
                    into.Add(clone);
                }
                source.m_merged.Add(new KeyValuePair<BarCommandLinkCollection, BarCommandLink>(into, clone));
            }
        }

        /// <summary>
        /// Takes out again the links an earlier Merge of the source added.
        /// </summary>
        public static void RevertMerge(MenuBar source, MenuBar target)
        {
            foreach (KeyValuePair<BarCommandLinkCollection, BarCommandLink> pair in source.m_merged)
            {
                pair.Key.Remove(pair.Value);
            }
            source.m_merged.Clear();
        }
    }

    public class DockableToolBar : IDisposable
    {
        private bool m_active;
        private ToolStrip m_strip;
        internal BarManager Manager;

        public DockableToolBar(string key, string text)
        {
            Key = key;
            Text = text;
            CommandLinks = new BarCommandLinkCollection();
            DefaultCommandLinks = new BarCommandLinkCollection();
            CommandLinks.Changed += delegate
            {
                if (Manager != null && m_strip != null && m_strip.Parent != null)
                {
                    Manager.RebuildItems(m_strip.Items, CommandLinks, m_strip is MenuStrip);
                }
            };
        }

        public string Key { get; private set; }
        public string Text { get; set; }
        public BarCommandLinkCollection CommandLinks { get; private set; }
        public BarCommandLinkCollection DefaultCommandLinks { get; private set; }
        public DockableToolBarCreationStyle CreationStyle { get; set; }
        public int DockedRow { get; set; }
        public int DockedColumn { get; set; }

        public bool Active
        {
            get { return m_active; }
            set
            {
                m_active = value;
                if (Manager != null)
                {
                    Manager.UpdateBar(this);
                }
            }
        }

        internal ToolStrip Strip
        {
            get
            {
                if (m_strip == null)
                {
                    m_strip = this is MenuBar ? new MenuStrip() : new ToolStrip();
                    m_strip.Text = Text;
                    m_strip.Name = Key;
                }
                return m_strip;
            }
        }

        internal string LayoutState
        {
            get { return Active + "," + DockedRow + "," + DockedColumn; }
        }

        /// <summary>
        /// Puts back the default links.
        /// </summary>
        public virtual void Reset()
        {
            CommandLinks.Clear();
            CommandLinks.AddRange(DefaultCommandLinks.CloneToArray());
        }

        public virtual void ResetDockedRow()
        {
            DockedRow = 0;
        }

        public virtual void ResetDockedColumn()
        {
            DockedColumn = 0;
        }

        public void DockTo(DockableToolBarPosition position, int row, int column, bool reserved)
        {
            DockedRow = row;
            DockedColumn = column;
            if (Manager != null && Active)
            {
                m_active = false;
                Manager.UpdateBar(this);
                Active = true;
            }
        }

        public void Dispose()
        {
            if (m_strip != null)
            {
                m_strip.Dispose();
            }
        }
    }

    public class MenuBar : DockableToolBar
    {
        internal readonly List<KeyValuePair<BarCommandLinkCollection, BarCommandLink>> m_merged = new List<KeyValuePair<BarCommandLinkCollection, BarCommandLink>>();

        public MenuBar(string key)
            : base(key, key)
        {
        }
    }

    public class BarManagerDockableToolBarCollection : IEnumerable<DockableToolBar>
    {
        private readonly List<DockableToolBar> m_bars = new List<DockableToolBar>();
        private readonly BarManager m_manager;

        internal BarManagerDockableToolBarCollection(BarManager manager)
        {
            m_manager = manager;
        }

        public int Count { get { return m_bars.Count; } }
        public DockableToolBar this[string key] { get { return m_bars.Find(b => b.Key == key); } }

        /// <summary>
        /// The first menu bar added becomes the manager's main menu.
        /// </summary>
        public void Add(DockableToolBar bar)
        {
            m_bars.Add(bar);
            bar.Manager = m_manager;
            if (bar is MenuBar && m_manager.MenuBar == null)
            {
                m_manager.MenuBar = (MenuBar)bar;
            }
            m_manager.UpdateBar(bar);
        }

        public void Remove(DockableToolBar bar)
        {
            bar.Active = false;
            m_bars.Remove(bar);
            bar.Manager = null;
        }

        public bool Contains(string key)
        {
            return m_bars.Exists(b => b.Key == key);
        }

        public IEnumerator<DockableToolBar> GetEnumerator()
        {
            return ((IEnumerable<DockableToolBar>)m_bars.ToArray()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// A context menu of command links, shown as a WinForms ContextMenuStrip.
    /// </summary>
    public class PopupMenu : Component
    {
        private readonly BarManager m_manager;
        private ContextMenuStrip m_strip;

        public PopupMenu(BarManager manager)
        {
            m_manager = manager;
            CommandLinks = new BarCommandLinkCollection();
        }

        public BarCommandLinkCollection CommandLinks { get; private set; }

        public void Show(System.Drawing.Point screenLocation)
        {
            if (m_strip == null)
            {
                m_strip = new ContextMenuStrip();
            }
            m_manager.RebuildItems(m_strip.Items, CommandLinks, true);
            m_strip.Show(screenLocation);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_strip != null)
            {
                m_strip.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    public class PopupMenuCollection : List<PopupMenu>
    {
    }

    public class BarRenderer : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class Office2003BarRenderer : BarRenderer
    {
        public ActiproSoftware.Drawing.WindowsColorSchemeType BaseColorSchemeType { get; set; }
    }
}
