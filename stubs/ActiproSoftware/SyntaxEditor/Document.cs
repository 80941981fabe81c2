// Stand-in for the syntax editor's Document: the text, its lines and whitespace/word tokens,
// language and parsing options. An editor showing the document is kept in step with it.
using System;
using System.Collections.Generic;
using System.Text;

namespace ActiproSoftware.SyntaxEditor
{
    public class Document
    {
        private string m_text = string.Empty;
        private SyntaxLanguage m_language;
        private bool m_multiline = true;
        private bool m_readOnly;
        private List<TextRange> m_lines;
        private List<Token> m_tokens;

        public event SyntaxLanguageEventHandler SyntaxLanguageLoaded;

        public Document()
        {
            Outlining = new OutliningManager();
            AutoLineNumberingBase = 1;
            LexicalParsingEnabled = true;
            SemanticParsingEnabled = true;
        }

        internal SyntaxEditor Owner { get; set; }

        public string Text
        {
            get { return m_text; }
            set { SetText(value ?? string.Empty, true); }
        }

        public int Length { get { return m_text.Length; } }

        public SyntaxLanguage Language
        {
            get { return m_language; }
            set
            {
                m_language = value;
                if (SyntaxLanguageLoaded != null && value != null)
                {
                    SyntaxLanguageLoaded(this, new SyntaxLanguageEventArgs(value));
                }
            }
        }

        public bool Multiline
        {
            get { return m_multiline; }
            set
            {
                m_multiline = value;
                if (Owner != null)
                {
                    Owner.Multiline = value;
                }
            }
        }

        public bool ReadOnly
        {
            get { return m_readOnly; }
            set
            {
                m_readOnly = value;
                if (Owner != null)
                {
                    Owner.ReadOnly = value;
                }
            }
        }

        public OutliningManager Outlining { get; private set; }
        /// <summary>
        /// LexicalParsingEnabled and SemanticParsingEnabled are only stored in this stub and never
        /// read, so no parsing runs here; in the real document they switch its lexical and semantic
        /// parsers on or off.
        /// </summary>
        public bool LexicalParsingEnabled { get; set; }
        public bool SemanticParsingEnabled { get; set; }
        public bool LineModificationMarkingEnabled { get; set; }
        public int AutoLineNumberingBase { get; set; }

        public DocumentLineCollection Lines
        {
            get { return new DocumentLineCollection(this, GetLines()); }
        }

        public TokenCollection Tokens
        {
            get { return new TokenCollection(GetTokens()); }
        }

        public void AppendText(string text)
        {
            AppendText(text, DocumentModificationOptions.None);
        }

        public void AppendText(string text, DocumentModificationOptions options)
        {
            if (Owner != null)
            {
                Owner.AppendFromDocument(text);
            }
            SetText(m_text + text, false);
        }

        public void DeleteText(DocumentModificationType type, int offset, int length)
        {
            SetText(m_text.Remove(offset, length), true);
        }

        public int PositionToOffset(DocumentPosition position)
        {
            List<TextRange> lines = GetLines();
            if (position.Line >= lines.Count)
            {
                return m_text.Length;
            }
            return Math.Min(lines[position.Line].StartOffset + position.Character, lines[position.Line].EndOffset);
        }

        internal int GetLineIndex(int offset)
        {
            List<TextRange> lines = GetLines();
            for (int i = 0; i < lines.Count; i++)
            {
                if (offset <= lines[i].EndOffset)
                {
                    return i;
                }
            }
            return lines.Count - 1;
        }

        /// <summary>
        /// Sets the text; <paramref name="toEditor"/> says whether a showing editor must follow.
        /// </summary>
        internal void SetText(string text, bool toEditor)
        {
            m_text = text;
            m_lines = null;
            m_tokens = null;
            if (toEditor && Owner != null)
            {
                Owner.ShowDocumentText();
            }
        }

        /// <summary>
        /// Line ranges, each without its line terminator.
        /// </summary>
        private List<TextRange> GetLines()
        {
            if (m_lines == null)
            {
                m_lines = new List<TextRange>();
                int start = 0;
                for (int i = 0; i < m_text.Length; i++)
                {
                    if (m_text[i] == '\n')
                    {
                        int end = i > start && m_text[i - 1] == '\r' ? i - 1 : i;
                        m_lines.Add(new TextRange(start, end));
                        start = i + 1;
                    }
                }
                m_lines.Add(new TextRange(start, m_text.Length));
            }
            return m_lines;
        }

        /// <summary>
        /// Runs of spaces and tabs, line terminators, and runs of other characters.
        /// </summary>
        private List<Token> GetTokens()
        {
            // Tokens here are split only on spaces, tabs and line ends, whatever the Language is.
            // In the real document, tokens come from the lexer of the loaded language.
            if (m_tokens == null)
            {
                m_tokens = new List<Token>();
                int i = 0;
                while (i < m_text.Length)
                {
                    int start = i;
                    char c = m_text[i];
                    bool whitespace = true;
                    if (c == '\r' || c == '\n')
                    {
                        i += c == '\r' && i + 1 < m_text.Length && m_text[i + 1] == '\n' ? 2 : 1;
                    }
                    else if (c == ' ' || c == '\t')
                    {
                        while (i < m_text.Length && (m_text[i] == ' ' || m_text[i] == '\t'))
                        {
                            i++;
                        }
                    }
                    else
                    {
                        whitespace = false;
                        while (i < m_text.Length && !char.IsWhiteSpace(m_text[i]))
                        {
                            i++;
                        }
                    }
                    m_tokens.Add(new Token(new TextRange(start, i), whitespace));
                }
            }
            return m_tokens;
        }
    }

    public class OutliningManager
    {
        /// <summary>
        /// Mode is only stored in this stub, and no outlining nodes are ever built; in the real
        /// manager the mode decides how collapsible regions are created.
        /// </summary>
        public OutliningMode Mode { get; set; }
    }

    public struct DocumentPosition
    {
        public DocumentPosition(int line, int character)
            : this()
        {
            Line = line;
            Character = character;
        }

        public int Line { get; private set; }
        public int Character { get; private set; }
    }

    public class DocumentLine
    {
        private readonly Document m_document;

        internal DocumentLine(Document document, TextRange range)
        {
            m_document = document;
            TextRange = range;
        }

        public TextRange TextRange { get; private set; }

        public string Text
        {
            get { return m_document.Text.Substring(TextRange.StartOffset, TextRange.Length); }
        }
    }

    public class DocumentLineCollection
    {
        private readonly Document m_document;
        private readonly List<TextRange> m_lines;

        internal DocumentLineCollection(Document document, List<TextRange> lines)
        {
            m_document = document;
            m_lines = lines;
        }

        public int Count { get { return m_lines.Count; } }

        public DocumentLine this[int index]
        {
            get { return new DocumentLine(m_document, m_lines[index]); }
        }
    }

    public class Token
    {
        internal Token(TextRange range, bool isWhitespace)
        {
            TextRange = range;
            IsWhitespace = isWhitespace;
        }

        public TextRange TextRange { get; private set; }
        public bool IsWhitespace { get; private set; }
    }

    public class TokenCollection
    {
        private readonly List<Token> m_tokens;

        internal TokenCollection(List<Token> tokens)
        {
            m_tokens = tokens;
        }

        public int Count { get { return m_tokens.Count; } }

        public Token this[int index]
        {
            get { return m_tokens[index]; }
        }

        /// <summary>
        /// Index of the token holding <paramref name="offset"/> (the last token at the end).
        /// </summary>
        public int IndexOf(int offset)
        {
            for (int i = 0; i < m_tokens.Count; i++)
            {
                if (offset < m_tokens[i].TextRange.EndOffset)
                {
                    return i;
                }
            }
            return m_tokens.Count - 1;
        }
    }
}
