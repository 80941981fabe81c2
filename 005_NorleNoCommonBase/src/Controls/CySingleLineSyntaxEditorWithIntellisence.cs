/*
 * Single-line syntax editor with a completion list. MemberListData fills the list, and Ctrl+Space
 * shows it over the word at the caret. While the list is open, Up and Down reach the editor, Tab
 * or Enter complete, and Escape closes it.
 */
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// A single-line syntax editor with a member list: Ctrl+Space shows the members that fit
    /// the word at the caret, Tab or Enter completes the word, Escape closes the list.
    /// </summary>
    public class CySingleLineSyntaxEditorWithIntellisence : CySingleLineSyntaxEditor
    {
        private IntelliPromptMemberListItem[] m_memberListData = new IntelliPromptMemberListItem[0];

        public IntelliPromptMemberListItem[] MemberListData
        {
            get { return m_memberListData; }
            set
            {
                // Null becomes an empty array. The member list is cleared and refilled so that it
                // always mirrors the stored array.
                m_memberListData = value ?? new IntelliPromptMemberListItem[0];
                IntelliPrompt.MemberList.Clear();
                IntelliPrompt.MemberList.AddRange(m_memberListData);
            }
        }

        public void ShowIntelliPrompt()
        {
            TextRange word = SelectedView.GetCurrentWordTextRange();
            // The list is shown over the span (start offset and length) of the word at the caret.
            IntelliPrompt.MemberList.Show(word.StartOffset, word.Length);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Handled and SuppressKeyPress stop a space from being typed. The base handler still
            // sees the key.
            if (e.KeyData == (Keys.Space | Keys.Control))
            {
                ShowIntelliPrompt();
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
            base.OnKeyDown(e);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // While the list is open, Up and Down count as input keys, so they reach the editor
            // instead of moving focus.
            if ((keyData == Keys.Up || keyData == Keys.Down) && IntelliPrompt.MemberList.Visible)
            {
                return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (IntelliPrompt.MemberList.Visible)
            {
                // Tab or Enter complete only when an item is really selected, not virtually.
                // Returning true consumes the key, so Tab does not move focus and Enter goes no
                // further.
                if ((keyData == Keys.Tab || keyData == Keys.Return) && !IntelliPrompt.MemberList.IsSelectionVirtual)
                {
                    IntelliPrompt.MemberList.Complete();
                    return true;
                }
                if (keyData == Keys.Escape)
                {
                    // Escape aborts the list and is consumed; with the list closed it passes on to
                    // the base.
                    IntelliPrompt.MemberList.Abort();
                    return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
