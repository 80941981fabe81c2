// Stand-in for the syntax editor control, built on a WinForms RichTextBox: the text lives in a
// Document kept in step with the box, with views, selection, caret, a member-list popup and
// margin/renderer options. A line that the document's language gives a style is shown in its
// colour. Undo and Redo step through the texts of the edits made in the box (the box's own undo
// loses text when a selection is replaced), not through the document's own changes.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ActiproSoftware.SyntaxEditor
{
    public class SyntaxEditor : RichTextBox
    {
        private Document m_document;
        private bool m_syncing;
        private int m_clicks;
        private DateTime m_lastClick;
        private readonly Stack<string> m_undo = new Stack<string>();
        private readonly Stack<string> m_redo = new Stack<string>();
        private string m_lastText = string.Empty;
        private bool m_undoing;

        public SyntaxEditor()
        {
            Multiline = true;
            AcceptsTab = true;
            ScrollBars = RichTextBoxScrollBars.Both;
            base.WordWrap = false;
            SelectedView = new EditorView(this);
            Caret = new Caret(this);
            IntelliPrompt = new IntelliPrompt(this);
            Renderer = new VisualStudio2005SyntaxEditorRenderer();
            Document = new Document();
        }

        public Document Document
        {
            get { return m_document; }
            set
            {
                if (m_document != null)
                {
                    m_document.Owner = null;
                }
                m_document = value;
                if (m_document != null)
                {
                    m_document.Owner = this;
                    Multiline = m_document.Multiline;
                    ReadOnly = m_document.ReadOnly;
                    ShowDocumentText();
                }
            }
        }

        public EditorView SelectedView { get; private set; }
        public Caret Caret { get; private set; }
        public IntelliPrompt IntelliPrompt { get; private set; }
        public VisualStudio2005SyntaxEditorRenderer Renderer { get; set; }
        public SyntaxEditorSplitType SplitType { get; set; }
        public bool IndicatorMarginVisible { get; set; }
        public bool LineNumberMarginVisible { get; set; }
        public bool ContentDividersVisible { get; set; }
        public bool UnicodeEnabled { get; set; }
        public int SelectionMarginWidth { get; set; }

        public new WordWrapType WordWrap
        {
            get { return base.WordWrap ? WordWrapType.Word : WordWrapType.None; }
            set { base.WordWrap = value != WordWrapType.None; }
        }

        public bool IsSelectionModeEnabled(SelectionModes mode)
        {
            return mode == SelectionModes.Normal;
        }

        internal void ShowDocumentText()
        {
            m_syncing = true;
            base.Text = m_document.Text;
            ColorLines(0);
            m_syncing = false;
        }

        internal void AppendFromDocument(string text)
        {
            m_syncing = true;
            int start = TextLength;
            AppendText(text);
            ColorLines(start);
            m_syncing = false;
        }

        /// <summary>
        /// Gives each line from the given offset on the colour of its style in the document's
        /// language, keeping the selection.
        /// </summary>
        private void ColorLines(int start)
        {
            SyntaxLanguage language = m_document.Language;
            if (language == null)
            {
                return;
            }
            int selStart = SelectionStart;
            int selLength = SelectionLength;
            string text = base.Text;
            while (start < text.Length)
            {
                int end = text.IndexOf('\n', start);
                if (end < 0)
                {
                    end = text.Length;
                }
                HighlightingStyle style = language.GetLineStyle(text.Substring(start, end - start));
                if (style != null)
                {
                    Select(start, end - start);
                    SelectionColor = style.ForeColor;
                }
                start = end + 1;
            }
            Select(selStart, selLength);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (!m_syncing && m_document != null)
            {
                m_document.SetText(base.Text, false);
            }
            if (!m_syncing && !m_undoing && base.Text != m_lastText)
            {
                m_undo.Push(m_lastText);
                m_redo.Clear();
            }
            m_lastText = base.Text;
            base.OnTextChanged(e);
        }

        /// <summary>
        /// The length of the selected text (Mono's box counts each line break in it twice).
        /// </summary>
        public new int SelectionLength
        {
            get { return SelectedText.Length; }
            set { base.SelectionLength = value; }
        }

        /// <summary>
        /// Selects the range. Mono's box collapses a selection whose end falls on the old end's line
        /// at the start's column; an empty selection at the start first leaves it no old end.
        /// </summary>
        public new void Select(int start, int length)
        {
            base.Select(start, 0);
            base.Select(start, length);
        }

        public new bool CanUndo
        {
            get { return m_undo.Count > 0; }
        }

        public new bool CanRedo
        {
            get { return m_redo.Count > 0; }
        }

        public new void Undo()
        {
            if (CanUndo)
            {
                m_redo.Push(base.Text);
                Restore(m_undo.Pop());
            }
        }

        public new void Redo()
        {
            if (CanRedo)
            {
                m_undo.Push(base.Text);
                Restore(m_redo.Pop());
            }
        }

        public new void ClearUndo()
        {
            m_undo.Clear();
            m_redo.Clear();
            base.ClearUndo();
        }

        private void Restore(string text)
        {
            int caret = SelectionStart;
            // A selection still shown over the old text breaks the box's painting of the new one.
            Select(caret, 0);
            m_undoing = true;
            base.Text = text;
            m_undoing = false;
            Select(Math.Min(caret, TextLength), 0);
        }

        /// <summary>
        /// Ctrl+Z and Ctrl+Y step through the same undo as Undo and Redo, not the box's own.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == (Keys.Control | Keys.Z) || keyData == (Keys.Control | Keys.Y))
            {
                if (!ReadOnly)
                {
                    if (keyData == (Keys.Control | Keys.Z))
                    {
                        Undo();
                    }
                    else
                    {
                        Redo();
                    }
                }
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (IntelliPrompt.MemberList.Visible && (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down))
            {
                IntelliPrompt.MemberList.MoveSelection(e.KeyCode == Keys.Up ? -1 : 1);
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Counts clicks (a third quick click gives Clicks 3) and passes them to OnViewMouseDown,
        /// which may cancel the box's own handling. A right-click outside the selection puts the
        /// caret at the point clicked first.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                int clicked = GetCharIndexFromPosition(e.Location);
                if (clicked < SelectionStart || clicked > SelectionStart + SelectionLength)
                {
                    Select(clicked, 0);
                }
            }
            DateTime now = DateTime.Now;
            m_clicks = (now - m_lastClick).TotalMilliseconds <= SystemInformation.DoubleClickTime ? m_clicks + 1 : 1;
            m_lastClick = now;
            EditorViewMouseEventArgs args = new EditorViewMouseEventArgs(new MouseEventArgs(e.Button, m_clicks, e.X, e.Y, e.Delta),
                TextLength > 0 ? SyntaxEditorHitTestTarget.Text : SyntaxEditorHitTestTarget.None);
            OnViewMouseDown(args);
            if (args.ResetClickCount)
            {
                m_clicks = 0;
            }
            if (!args.Cancel)
            {
                base.OnMouseDown(e);
            }
        }

        protected virtual void OnViewMouseDown(EditorViewMouseEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                IntelliPrompt.MemberList.Abort();
            }
            base.Dispose(disposing);
        }
    }
}
