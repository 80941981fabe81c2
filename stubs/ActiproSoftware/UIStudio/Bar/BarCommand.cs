// Stand-in: bar commands of the UI library (buttons, popups, split buttons, combo boxes and their
// keyboard shortcuts). A command holds the state its links show; links become WinForms ToolStrip items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ActiproSoftware.UIStudio.Bar
{
    public abstract class BarCommand
    {
        private bool m_enabled = true;
        private bool m_checked;
        private string m_text;
        private Image m_image;
        internal readonly List<BarCommandLink> m_links = new List<BarCommandLink>();

        protected BarCommand(string category, string name, string text, int imageIndex)
        {
            Category = category;
            Name = name;
            m_text = text;
            ImageIndex = imageIndex;
            KeyboardShortcuts = new BarKeyboardShortcutCollection();
            DefaultCommandLinks = new BarCommandLinkCollection();
            CanCustomizeCreate = true;
        }

        public string Category { get; private set; }
        public string Name { get; private set; }
        public string FullName { get { return Category + "." + Name; } }
        public int ImageIndex { get; set; }
        public bool CanCustomizeCreate { get; set; }
        public bool Checkable { get; set; }
        public string CheckGroupName { get; set; }
        public BarKeyboardShortcutCollection KeyboardShortcuts { get; private set; }
        public BarCommandLinkCollection DefaultCommandLinks { get; private set; }

        public string Text
        {
            get { return m_text; }
            set { m_text = value; UpdateItems(); }
        }

        public Image Image
        {
            get { return m_image; }
            set { m_image = value; UpdateItems(); }
        }

        public bool Enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled != value)
                {
                    m_enabled = value;
                    UpdateItems();
                }
            }
        }

        public bool Checked
        {
            get { return m_checked; }
            set { m_checked = value; UpdateItems(); }
        }

        public abstract BarCommandLink CreateCommandLink();

        internal void UpdateItems()
        {
            foreach (BarCommandLink link in m_links.ToArray())
            {
                link.UpdateItems();
            }
        }
    }

    public class BarButtonCommand : BarCommand
    {
        public BarButtonCommand(string category, string name, string text, int imageIndex)
            : base(category, name, text, imageIndex)
        {
        }

        public override BarCommandLink CreateCommandLink()
        {
            return new BarButtonLink(this);
        }
    }

    public class BarPopupButtonCommand : BarCommand
    {
        public BarPopupButtonCommand(string category, string name, string text, int imageIndex)
            : base(category, name, text, imageIndex)
        {
        }

        public override BarCommandLink CreateCommandLink()
        {
            BarPopupButtonLink link = new BarPopupButtonLink(this);
            link.CommandLinks.AddRange(DefaultCommandLinks.CloneToArray());
            return link;
        }
    }

    public class BarSplitButtonCommand : BarCommand
    {
        public BarSplitButtonCommand(string category, string name, string text, int imageIndex)
            : base(category, name, text, imageIndex)
        {
        }

        public override BarCommandLink CreateCommandLink()
        {
            BarSplitButtonLink link = new BarSplitButtonLink(this);
            link.CommandLinks.AddRange(DefaultCommandLinks.CloneToArray());
            return link;
        }
    }

    public enum BarComboBoxCommandStyle
    {
        DropDown,
        DropDownList
    }

    public class BarComboBoxCommand : BarCommand
    {
        private int m_selectedIndex = -1;

        public BarComboBoxCommand(string category, string name, string text, int imageIndex)
            : base(category, name, text, imageIndex)
        {
            Items = new BarComboBoxItemCollection(this);
            Width = 100;
        }

        public BarComboBoxItemCollection Items { get; private set; }
        public int Width { get; set; }
        public BarComboBoxCommandStyle Style { get; set; }

        public int SelectedIndex
        {
            get { return m_selectedIndex; }
            set { m_selectedIndex = value; UpdateItems(); }
        }

        public override BarCommandLink CreateCommandLink()
        {
            return new BarComboBoxLink(this);
        }
    }

    /// <summary>
    /// The items of a combo box command; every change is shown in the combo boxes of its links.
    /// </summary>
    public class BarComboBoxItemCollection : IEnumerable
    {
        private readonly List<object> m_items = new List<object>();
        private readonly BarComboBoxCommand m_owner;

        internal BarComboBoxItemCollection(BarComboBoxCommand owner)
        {
            m_owner = owner;
        }

        public int Count { get { return m_items.Count; } }
        public object this[int index] { get { return m_items[index]; } }

        public void Add(object item)
        {
            m_items.Add(item);
            m_owner.UpdateItems();
        }

        public void AddRange(object[] items)
        {
            m_items.AddRange(items);
            m_owner.UpdateItems();
        }

        public void Remove(object item)
        {
            int index = m_items.IndexOf(item);
            if (index >= 0)
            {
                m_items.RemoveAt(index);
                if (m_owner.SelectedIndex >= m_items.Count)
                {
                    m_owner.SelectedIndex = m_items.Count - 1;
                }
                m_owner.UpdateItems();
            }
        }

        public int IndexOf(object item)
        {
            return m_items.IndexOf(item);
        }

        public IEnumerator GetEnumerator()
        {
            return m_items.GetEnumerator();
        }
    }

    public class BarKeyboardShortcut
    {
        public BarKeyboardShortcut(string mode, Keys chordKey, Keys key)
        {
            Mode = mode;
            ChordKey = chordKey;
            Key = key;
            Enabled = true;
        }

        public string Mode { get; private set; }
        public Keys ChordKey { get; private set; }
        public Keys Key { get; private set; }
        public bool Enabled { get; set; }

        public static string GetKeyString(Keys key)
        {
            return (string)new KeysConverter().ConvertTo(key, typeof(string));
        }

        public override string ToString()
        {
            return ChordKey == Keys.None ? GetKeyString(Key) : GetKeyString(ChordKey) + ", " + GetKeyString(Key);
        }
    }

    public class BarKeyboardShortcutCollection : List<BarKeyboardShortcut>
    {
    }

    public class BarCommandCollection : IEnumerable<BarCommand>
    {
        private readonly List<BarCommand> m_commands = new List<BarCommand>();

        public int Count { get { return m_commands.Count; } }
        public BarCommand this[int index] { get { return m_commands[index]; } }
        public BarCommand this[string fullName] { get { return m_commands[IndexOf(fullName)]; } }

        public void Add(BarCommand command)
        {
            m_commands.Add(command);
        }

        public void Remove(BarCommand command)
        {
            m_commands.Remove(command);
        }

        public bool Contains(string fullName)
        {
            return IndexOf(fullName) >= 0;
        }

        public int IndexOf(string fullName)
        {
            return m_commands.FindIndex(c => c.FullName == fullName);
        }

        public void CopyTo(BarCommand[] array, int index)
        {
            m_commands.CopyTo(array, index);
        }

        public IEnumerator<BarCommand> GetEnumerator()
        {
            return m_commands.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_commands.GetEnumerator();
        }
    }
}
