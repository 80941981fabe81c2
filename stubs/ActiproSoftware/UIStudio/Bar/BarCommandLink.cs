// Stand-in: command links of the UI library. A link places a command on a bar or menu; each link
// builds the WinForms ToolStrip items that show it and routes their clicks to the bar manager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ActiproSoftware.UIStudio.Bar
{
    public enum BarMergeAction
    {
        Add,
        Reset
    }

    public interface IBarPopupCommandLink
    {
        BarCommandLinkCollection CommandLinks { get; }
    }

    public class BarCommandLink : IDisposable
    {
        private string m_text;
        private int m_imageIndex = -1;
        private Image m_image;
        private List<ToolStripItem> m_items = new List<ToolStripItem>();

        public BarCommandLink(BarCommand command)
        {
            CommandCore = command;
            command.m_links.Add(this);
        }

        public BarCommand CommandCore { get; private set; }
        public bool BeginAGroup { get; set; }
        public BarMergeAction MergeAction { get; set; }
        public string MergeKey { get; set; }

        /// <summary>
        /// The link's own text, or the command's when the link has none.
        /// </summary>
        public string Text
        {
            get { return m_text ?? CommandCore.Text; }
            set { m_text = value; UpdateItems(); }
        }

        /// <summary>
        /// The link's own image, shown in place of the command's.
        /// </summary>
        public Image Image
        {
            get { return m_image ?? CommandCore.Image; }
            set { m_image = value; UpdateItems(); }
        }

        public int ImageIndex
        {
            get { return m_imageIndex != -1 ? m_imageIndex : CommandCore.ImageIndex; }
            set { m_imageIndex = value; UpdateItems(); }
        }

        internal string Key { get { return CommandCore.FullName; } }

        public virtual BarCommandLink Clone()
        {
            BarCommandLink link = (BarCommandLink)MemberwiseClone();
            link.m_items = new List<ToolStripItem>();
            CommandCore.m_links.Add(link);
            return link;
        }

        /// <summary>
        /// Creates the ToolStrip item showing this link; menus get menu items, bars get buttons.
        /// </summary>
        internal ToolStripItem CreateItem(BarManager manager, bool inMenu)
        {
            ToolStripItem item = NewItem(manager, inMenu);
            item.Tag = manager;
            item.Disposed += delegate { m_items.Remove(item); };
            m_items.Add(item);
            ApplyState(item);
            return item;
        }

        protected virtual ToolStripItem NewItem(BarManager manager, bool inMenu)
        {
            ToolStripItem item = inMenu ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripButton();
            item.Click += delegate { manager.OnCommandClick(CommandCore, this); };
            return item;
        }

        internal void UpdateItems()
        {
            foreach (ToolStripItem item in m_items.ToArray())
            {
                ApplyState(item);
            }
        }

        protected virtual void ApplyState(ToolStripItem item)
        {
            BarManager manager = (BarManager)item.Tag;
            item.Text = Text;
            item.Enabled = CommandCore.Enabled;
            item.Image = Image;
            if (item.Image == null && ImageIndex >= 0 && manager.ImageList != null && ImageIndex < manager.ImageList.Images.Count)
            {
                item.Image = manager.ImageList.Images[ImageIndex];
            }
            if (!(item is ToolStripMenuItem) && item.Image != null)
            {
                item.DisplayStyle = ToolStripItemDisplayStyle.Image;
                item.ToolTipText = Text.Replace("&", "");
            }
            ToolStripMenuItem menuItem = item as ToolStripMenuItem;
            if (menuItem != null)
            {
                menuItem.Checked = CommandCore.Checked;
                menuItem.ShortcutKeyDisplayString = CommandCore.KeyboardShortcuts.Count > 0 ? CommandCore.KeyboardShortcuts[0].ToString() : null;
            }
            ToolStripButton button = item as ToolStripButton;
            if (button != null)
            {
                button.Checked = CommandCore.Checked;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                CommandCore.m_links.Remove(this);
            }
        }
    }

    public class BarButtonLink : BarCommandLink
    {
        public BarButtonLink(BarCommand command)
            : base(command)
        {
        }
    }

    public class BarLabelLink : BarCommandLink
    {
        public BarLabelLink(string category, string name, string text, int imageIndex, bool beginGroup)
            : base(new BarButtonCommand(category, name, text, imageIndex))
        {
            BeginAGroup = beginGroup;
        }

        protected override ToolStripItem NewItem(BarManager manager, bool inMenu)
        {
            return new ToolStripLabel();
        }
    }

    public class BarComboBoxLink : BarCommandLink
    {
        public BarComboBoxLink(BarComboBoxCommand command)
            : base(command)
        {
        }

        protected override ToolStripItem NewItem(BarManager manager, bool inMenu)
        {
            ToolStripComboBox box = new ToolStripComboBox();
            BarComboBoxCommand command = (BarComboBoxCommand)CommandCore;
            box.SelectedIndexChanged += delegate
            {
                if (box.SelectedIndex != command.SelectedIndex && box.Tag != null)
                {
                    command.SelectedIndex = box.SelectedIndex;
                    manager.OnCommandClick(command, this);
                }
            };
            return box;
        }

        protected override void ApplyState(ToolStripItem item)
        {
            ToolStripComboBox box = (ToolStripComboBox)item;
            BarComboBoxCommand command = (BarComboBoxCommand)CommandCore;
            object tag = box.Tag;
            box.Tag = null;
            box.Enabled = command.Enabled;
            box.Width = command.Width;
            box.DropDownStyle = command.Style == BarComboBoxCommandStyle.DropDownList ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
            box.Items.Clear();
            foreach (object o in command.Items)
            {
                box.Items.Add(o);
            }
            box.SelectedIndex = command.SelectedIndex < box.Items.Count ? command.SelectedIndex : -1;
            box.Tag = tag;
        }
    }

    /// <summary>
    /// A link with child links, shown as a drop-down; its command's popup is raised before the
    /// drop-down opens.
    /// </summary>
    public class BarPopupButtonLink : BarCommandLink, IBarPopupCommandLink
    {
        public BarPopupButtonLink(BarCommand command)
            : base(command)
        {
            CommandLinks = new BarCommandLinkCollection();
            CommandLinks.Changed += delegate { UpdateItems(); };
        }

        /// <summary>
        /// A popup link with a popup command of its own.
        /// </summary>
        public BarPopupButtonLink(string category, string name, string text, int imageIndex, bool enabled, bool beginAGroup)
            : this(new BarPopupButtonCommand(category, name, text, imageIndex))
        {
            CommandCore.Enabled = enabled;
            BeginAGroup = beginAGroup;
        }

        public BarCommandLinkCollection CommandLinks { get; private set; }

        /// <summary>
        /// Shows the child links as they are now.
        /// </summary>
        public void UpdateLayout()
        {
            UpdateItems();
        }

        public override BarCommandLink Clone()
        {
            BarPopupButtonLink link = (BarPopupButtonLink)base.Clone();
            link.CommandLinks = new BarCommandLinkCollection();
            link.CommandLinks.AddRange(CommandLinks.CloneToArray());
            link.CommandLinks.Changed += delegate { link.UpdateItems(); };
            return link;
        }

        protected override ToolStripItem NewItem(BarManager manager, bool inMenu)
        {
            ToolStripDropDownItem item = inMenu ? (ToolStripDropDownItem)new ToolStripMenuItem() : NewDropDownButton(manager);
            item.DropDownOpening += delegate
            {
                manager.OnCommandPopup(CommandCore, this);
                manager.RebuildItems(item.DropDownItems, CommandLinks, true);
            };
            return item;
        }

        protected virtual ToolStripDropDownItem NewDropDownButton(BarManager manager)
        {
            return new ToolStripDropDownButton();
        }

        protected override void ApplyState(ToolStripItem item)
        {
            base.ApplyState(item);
            ToolStripDropDownItem dropDown = (ToolStripDropDownItem)item;
            if (!dropDown.DropDown.Visible)
            {
                ((BarManager)item.Tag).RebuildItems(dropDown.DropDownItems, CommandLinks, true);
            }
        }
    }

    public class BarSplitButtonLink : BarPopupButtonLink
    {
        public BarSplitButtonLink(BarCommand command)
            : base(command)
        {
        }

        protected override ToolStripDropDownItem NewDropDownButton(BarManager manager)
        {
            ToolStripSplitButton button = new ToolStripSplitButton();
            button.ButtonClick += delegate { manager.OnCommandClick(CommandCore, this); };
            return button;
        }
    }

    /// <summary>
    /// Links in order, found by their command's full name.
    /// </summary>
    public class BarCommandLinkCollection : IEnumerable<BarCommandLink>
    {
        private readonly List<BarCommandLink> m_links = new List<BarCommandLink>();

        internal event EventHandler Changed;

        public int Count { get { return m_links.Count; } }
        public BarCommandLink this[int index] { get { return m_links[index]; } }
        public BarCommandLink this[string key] { get { return m_links.Find(l => l.Key == key); } }

        public void Add(BarCommandLink link)
        {
            m_links.Add(link);
            OnChanged();
        }

        public void AddRange(BarCommandLink[] links)
        {
            m_links.AddRange(links);
            OnChanged();
        }

        public void Insert(int index, BarCommandLink link)
        {
            m_links.Insert(index, link);
            OnChanged();
        }

        public void Remove(BarCommandLink link)
        {
            m_links.Remove(link);
            OnChanged();
        }

        public void Clear()
        {
            m_links.Clear();
            OnChanged();
        }

        public bool Contains(string key)
        {
            return m_links.Exists(l => l.Key == key);
        }

        public int IndexOf(BarCommandLink link)
        {
            return m_links.IndexOf(link);
        }

        /// <summary>
        /// The index of the first link whose command has the full name, or -1.
        /// </summary>
        public int IndexOf(string key, bool ignoreCase)
        {
            return m_links.FindIndex(l => string.Equals(l.Key, key, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
        }

        public void RemoveAt(int index)
        {
            m_links.RemoveAt(index);
            OnChanged();
        }

        public BarCommandLink[] ToArray()
        {
            return m_links.ToArray();
        }

        public BarCommandLink[] CloneToArray()
        {
            return m_links.ConvertAll(l => l.Clone()).ToArray();
        }

        private void OnChanged()
        {
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }

        public IEnumerator<BarCommandLink> GetEnumerator()
        {
            return m_links.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_links.GetEnumerator();
        }
    }

    public class BarCommandLinkEventArgs : EventArgs
    {
        public BarCommandLinkEventArgs(BarCommand command, BarCommandLink commandLink)
        {
            Command = command;
            CommandLink = commandLink;
        }

        public BarCommand Command { get; private set; }
        public BarCommandLink CommandLink { get; private set; }
        public bool Handled { get; set; }
    }

    public delegate void BarCommandLinkEventHandler(object sender, BarCommandLinkEventArgs e);
}
