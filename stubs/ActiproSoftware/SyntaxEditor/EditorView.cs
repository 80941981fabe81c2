// Stand-in for the syntax editor's view, selection, caret and display line, mapped onto the
// text box's selection.
using System;

namespace ActiproSoftware.SyntaxEditor
{
    public class EditorView
    {
        private readonly SyntaxEditor m_editor;

        internal EditorView(SyntaxEditor editor)
        {
            m_editor = editor;
            Selection = new Selection(editor);
        }

        public Selection Selection { get; private set; }

        public DisplayLine CurrentDisplayLine
        {
            get { return new DisplayLine(m_editor.Document.GetLineIndex(m_editor.Caret.Offset)); }
        }

        /// <summary>
        /// The word (letters, digits, underscores) around the caret; empty at the caret when none.
        /// </summary>
        public TextRange GetCurrentWordTextRange()
        {
            string text = m_editor.Text;
            int caret = m_editor.Caret.Offset;
            int start = caret, end = caret;
            while (start > 0 && IsWordChar(text[start - 1]))
            {
                start--;
            }
            while (end < text.Length && IsWordChar(text[end]))
            {
                end++;
            }
            return new TextRange(start, end);
        }

        public string GetCurrentWordText()
        {
            TextRange range = GetCurrentWordTextRange();
            return m_editor.Text.Substring(range.StartOffset, range.Length);
        }

        public void CopyToClipboard()
        {
            m_editor.Copy();
        }

        private static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_';
        }
    }

    /// <summary>
    /// A selection from StartOffset (the anchor) to EndOffset (the caret).
    /// </summary>
    public class Selection
    {
        private readonly SyntaxEditor m_editor;
        private int m_anchor;

        internal Selection(SyntaxEditor editor)
        {
            m_editor = editor;
        }

        public int StartOffset
        {
            get
            {
                int first = m_editor.SelectionStart, last = first + m_editor.SelectionLength;
                return m_anchor == first || m_anchor == last ? m_anchor : first;
            }
            set { Select(value, EndOffset); }
        }

        public int EndOffset
        {
            get
            {
                int first = m_editor.SelectionStart, last = first + m_editor.SelectionLength;
                return StartOffset == first ? last : first;
            }
            set { Select(StartOffset, value); }
        }

        public void SelectAll()
        {
            Select(0, m_editor.TextLength);
        }

        public void MoveToDocumentEnd()
        {
            Select(m_editor.TextLength, m_editor.TextLength);
            m_editor.ScrollToCaret();
        }

        public void SelectToLineStart()
        {
            Document d = m_editor.Document;
            Select(StartOffset, d.Lines[d.GetLineIndex(EndOffset)].TextRange.StartOffset);
        }

        public void SelectToLineEnd()
        {
            Document d = m_editor.Document;
            Select(StartOffset, d.Lines[d.GetLineIndex(EndOffset)].TextRange.EndOffset);
        }

        private void Select(int anchor, int caret)
        {
            int length = m_editor.TextLength;
            anchor = Math.Max(0, Math.Min(anchor, length));
            caret = Math.Max(0, Math.Min(caret, length));
            m_anchor = anchor;
            m_editor.Select(Math.Min(anchor, caret), Math.Abs(caret - anchor));
        }
    }

    public class Caret
    {
        private readonly SyntaxEditor m_editor;

        internal Caret(SyntaxEditor editor)
        {
            m_editor = editor;
        }

        public int Offset
        {
            get { return m_editor.SelectionStart + m_editor.SelectionLength; }
            set
            {
                m_editor.Select(Math.Max(0, Math.Min(value, m_editor.TextLength)), 0);
                m_editor.ScrollToCaret();
            }
        }
    }

    public class DisplayLine
    {
        internal DisplayLine(int documentLineIndex)
        {
            DocumentLineIndex = documentLineIndex;
        }

        public int DocumentLineIndex { get; private set; }
    }
}
