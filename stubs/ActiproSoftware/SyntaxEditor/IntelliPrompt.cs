// Stand-in for the syntax editor's IntelliPrompt member list: a list box popped up under the
// editor that filters its items by the typed word and completes the word with the chosen item.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ActiproSoftware.SyntaxEditor
{
    public class IntelliPrompt
    {
        internal IntelliPrompt(SyntaxEditor editor)
        {
            MemberList = new IntelliPromptMemberList(editor);
        }

        public IntelliPromptMemberList MemberList { get; private set; }
    }

    public class IntelliPromptMemberListItem
    {
        public IntelliPromptMemberListItem(string text, int imageIndex)
        {
            Text = text;
            ImageIndex = imageIndex;
        }

        public string Text { get; set; }
        public int ImageIndex { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }

    public class IntelliPromptMemberList : IEnumerable<IntelliPromptMemberListItem>
    {
        private readonly SyntaxEditor m_editor;
        private readonly List<IntelliPromptMemberListItem> m_items = new List<IntelliPromptMemberListItem>();
        private ListBox m_list;
        private TextRange m_range;

        internal IntelliPromptMemberList(SyntaxEditor editor)
        {
            m_editor = editor;
        }

        public bool CaseSensitiveMatch { get; set; }
        public bool CompleteOnSingleClickEnabled { get; set; }
        /// <summary>
        /// HideOnParentFormDeactivate is only stored in this stub, so the list stays visible when
        /// the form loses focus. The real member list uses it to hide itself then.
        /// </summary>
        public bool HideOnParentFormDeactivate { get; set; }
        /// <summary>
        /// ImageList and each item's ImageIndex are only stored, because the plain ListBox here
        /// draws the item text alone. The real member list draws each item's image beside its text.
        /// </summary>
        public ImageList ImageList { get; set; }

        public bool Visible
        {
            get { return m_list != null && m_list.Visible; }
        }

        /// <summary>
        /// True while no item is chosen in the shown list.
        /// </summary>
        public bool IsSelectionVirtual
        {
            get { return m_list == null || m_list.SelectedIndex < 0; }
        }

        public int Count { get { return m_items.Count; } }

        public void AddRange(IEnumerable<IntelliPromptMemberListItem> items)
        {
            m_items.AddRange(items);
        }

        public void Clear()
        {
            m_items.Clear();
        }

        public void Show()
        {
            TextRange word = m_editor.SelectedView.GetCurrentWordTextRange();
            Show(word.StartOffset, word.Length);
        }

        /// <summary>
        /// Shows the items that start with the text in the range; the range is what Complete
        /// replaces.
        /// </summary>
        public void Show(int offset, int length)
        {
            m_range = new TextRange(offset, offset + length);
            string prefix = m_editor.Text.Substring(offset, length);
            StringComparison comparison = CaseSensitiveMatch ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            if (m_list == null)
            {
                m_list = new ListBox();
                m_list.IntegralHeight = false;
                m_list.TabStop = false;
                m_list.MouseClick += ListMouseClick;
            }
            m_list.Items.Clear();
            foreach (IntelliPromptMemberListItem item in m_items)
            {
                if (item.Text.StartsWith(prefix, comparison))
                {
                    m_list.Items.Add(item);
                }
            }
            if (m_list.Items.Count == 0)
            {
                Abort();
                return;
            }
            m_list.SelectedIndex = prefix.Length > 0 ? 0 : -1;
            Control host = (Control)m_editor.FindForm() ?? m_editor.Parent;
            if (host == null)
            {
                return;
            }
            if (m_list.Parent != host)
            {
                host.Controls.Add(m_list);
            }
            Point below = host.PointToClient(m_editor.PointToScreen(new Point(0, m_editor.Height)));
            m_list.Bounds = new Rectangle(below, new Size(Math.Max(150, m_editor.Width / 2), Math.Min(8, m_list.Items.Count) * m_list.ItemHeight + 4));
            m_list.Visible = true;
            m_list.BringToFront();
        }

        /// <summary>
        /// Completes the word at once when exactly one item fits it, else shows the list.
        /// </summary>
        public void CompleteWord(int offset, int length)
        {
            Show(offset, length);
            if (Visible && m_list.Items.Count == 1)
            {
                m_list.SelectedIndex = 0;
                Complete();
            }
        }

        public void Complete()
        {
            if (Visible && m_list.SelectedItem != null)
            {
                string text = ((IntelliPromptMemberListItem)m_list.SelectedItem).Text;
                Abort();
                m_editor.Select(m_range.StartOffset, m_range.Length);
                m_editor.SelectedText = text;
            }
        }

        public void Abort()
        {
            if (m_list != null)
            {
                m_list.Visible = false;
            }
        }

        internal void MoveSelection(int delta)
        {
            int index = Math.Max(0, Math.Min(m_list.Items.Count - 1, m_list.SelectedIndex + delta));
            m_list.SelectedIndex = index;
        }

        private void ListMouseClick(object sender, MouseEventArgs e)
        {
            if (CompleteOnSingleClickEnabled)
            {
                Complete();
            }
        }

        public IEnumerator<IntelliPromptMemberListItem> GetEnumerator()
        {
            return m_items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
