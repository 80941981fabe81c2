/*
 * Splits a control file into tokens, reading one byte at a time from a FileStream and treating
 * each byte as a character. GetChar and PushBackChar share a last-in-first-out putback stack.
 * Every consumed character is also appended to m_text, and pushed-back characters are removed
 * again, so StatementText holds the raw text read since the last NewStatement, whitespace and
 * comments included. GetToken skips whitespace, picks a token kind from the first character, and
 * leaves the token's characters in TokenText. Line numbers start at 1 and rise when whitespace
 * skipping or a comment consumes a newline.
 */
using System;
using System.Text;
using System.IO;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// This class manages reading through statements in a cdf control file.
    /// </summary>
    public class CyControlFileLexer
    {
        /// <summary>
        /// The value ReadByte returns at end of stream. GetChar also returns it after a read
        /// exception.
        /// </summary>
        protected const int EOF = -1;

        static CyDictionary<string, TokenType> keywords;

        /// <summary>
        /// The spellings are lowercase, and ParseIdentToken lowercases the identifier before
        /// comparing, so keywords match in any case.
        /// </summary>
        static CyControlFileLexer()
        {
            keywords = new CyDictionary<string, TokenType>();
            keywords["attribute"] = TokenType.Attribute;
            keywords["csattribute"] = TokenType.CAttribute;
            keywords["fixedattribute"] = TokenType.FAttribute;
            keywords["is"] = TokenType.Is;
            keywords["of"] = TokenType.Of;
        }


        public enum TokenType
        {
            Eof,
            Error,
            Comment,
            Attribute,
            CAttribute,
            FAttribute,
            Ident,
            Extended,
            Semi,
            Is,
            Of,
            Colon,
            String,
            Integer
        }

        string m_filename;
        FileStream m_input;
        uint m_nLineNumber;
        StringBuilder m_text;
        /// <summary>
        /// Pushed-back characters; the last one pushed is read first.
        /// </summary>
        CyVector<int> m_putbacks;
        StringBuilder m_token;

        public CyControlFileLexer(string filename, FileStream input)
        {
            m_filename = filename;
            m_input = input;
            m_nLineNumber = 1;
            m_text = new StringBuilder();
            m_putbacks = new CyVector<int>();
            m_token = new StringBuilder();
        }

        /// <summary>
        /// Clears only the statement text. Putbacks, token text and the line number carry over to
        /// the next statement.
        /// </summary>
        public void NewStatement()
        {
            m_text.Length = 0;
        }

        public string StatementText
        {
            get { return m_text.ToString(); }
        }

        public string TokenText
        {
            get { return m_token.ToString(); }
        }

        public uint LineNumber
        {
            get { return m_nLineNumber; }
        }

        public string Filename
        {
            get { return m_filename; }
        }

        /// <summary>
        /// A '-' needs a second character: "--" starts a comment, and '-' before a digit starts a
        /// negative integer. Any other character after '-' gives Error.
        /// </summary>
        public TokenType GetToken()
        {
            SkipSpace();

            int ch;
            ch = GetChar();

            if (EOF == ch)
            {
                return TokenType.Eof;
            }

            if ('-' == ch)
            {
                ch = GetChar();
                if ('-' == ch)
                {
                    PushBackChar('-');
                    PushBackChar('-');
                    return ParseCommentToken();
                }
                if (Char.IsDigit((char)ch))
                {
                    // Pushed back last-first: for "-5" the stack gets '5' then '-', so GetChar
                    // returns '-' and then '5'.
                    PushBackChar(ch);
                    PushBackChar('-');
                    return ParseIntegerToken();
                }
                return TokenType.Error;
            }

            if (';' == ch)
            {
                m_token.Length = 0;
                m_token.Append((char)ch);
                return TokenType.Semi;
            }

            if (':' == ch)
            {
                m_token.Length = 0;
                m_token.Append((char)ch);
                return TokenType.Colon;
            }

            // Identifiers may start with a letter, '_', '/', or a character accepted by IsSpecial.
            if (Char.IsLetter((char)ch) || '_' == ch || '/' == ch || IsSpecial(ch))
            {
                PushBackChar(ch);
                return ParseIdentToken();
            }

            if (Char.IsDigit((char)ch))
            {
                PushBackChar(ch);
                return ParseIntegerToken();
            }

            if ('"' == ch)
            {
                PushBackChar(ch);
                return ParseStringToken();
            }

            if ('\\' == ch)
            {
                PushBackChar(ch);
                return ParseExtendedIdentToken();
            }

            return TokenType.Error;
        }

        /// <summary>
        /// Putbacks are served before new bytes. Each byte becomes one char in the range 0 to 255,
        /// so multi-byte text is not decoded. EOF is never appended to m_text.
        /// </summary>
        protected int GetChar()
        {
            int ch;

            if (m_putbacks.Count > 0)
            {
                ch = m_putbacks[m_putbacks.MaxIndex];
                m_putbacks.RemoveAt(m_putbacks.MaxIndex);
            }
            else
            {
                try
                {
                    ch = m_input.ReadByte();
                }
                catch (Exception)
                {
                    return EOF;
                }
            }

            if (ch != EOF)
            {
                m_text.Append((char)ch);
            }

            return ch;
        }

        /// <summary>
        /// Pushes back given character on the input if it
        /// was the last character that was returned by GetChar()
        /// </summary>
        /// <param name="ch">character to push back, if possible</param>
        /// <returns>whether the character was pushed back or not</returns>
        protected bool PushBackChar(int ch)
        {
            int len = m_text.Length;

            if (len == 0)
            {
                return false;
            }

            // Refusing any character other than the last one consumed keeps m_text and the putback
            // stack in step. EOF always fails here, because no stored char equals -1.
            if (m_text[len - 1] != ch)
            {
                return false;
            }

            m_text.Length = m_text.Length - 1;
            m_putbacks.Add(ch);

            return true;
        }

        /// <summary>
        /// Returns at EOF with nothing pushed back; otherwise it pushes back the first
        /// non-whitespace character. A newline that a token parser pushed back is counted once,
        /// when this method reads it.
        /// </summary>
        protected void SkipSpace()
        {
            int ch;
            do
            {
                ch = GetChar();

                if (ch == EOF)
                {
                    return;
                }

                if ('\n' == ch)
                {
                    ++m_nLineNumber;
                }
            }
            while (Char.IsWhiteSpace((char)ch));

            PushBackChar(ch);
        }

        /// <summary>
        /// Reads up to whitespace, ':', ';' or EOF and pushes that terminator back. So "is;" yields
        /// Is, and the ';' becomes the next Semi token. Other punctuation, such as '"', stays part
        /// of the identifier.
        /// </summary>
        protected TokenType ParseIdentToken()
        {
            m_token.Length = 0;

            int ch;
            while (true)
            {
                ch = GetChar();
                if (EOF == ch || Char.IsWhiteSpace((char)ch) || ch == ':' || ch == ';')
                {
                    PushBackChar(ch);
                    break;
                }
                m_token.Append((char)ch);
            }

            string keyword = TokenText.ToLowerInvariant();

            foreach (string s in keywords.Keys)
            {
                if (s.CompareTo(keyword) == 0)
                {
                    return keywords[s];
                }
            }

            return TokenType.Ident;
        }

        /// <summary>
        /// The token text starts with the "--" that GetToken pushed back. It runs through the
        /// newline, which is kept in the token and counted.
        /// </summary>
        protected TokenType ParseCommentToken()
        {
            m_token.Length = 0;

            while (true)
            {
                int ch = GetChar();
                if (EOF == ch)
                {
                    break;
                }
                if ('\n' == ch)
                {
                    ++m_nLineNumber;
                    m_token.Append((char)ch);
                    break;
                }
                m_token.Append((char)ch);
            }

            return TokenType.Comment;
        }

        protected TokenType ParseIntegerToken()
        {
            m_token.Length = 0;

            while (true)
            {
                int ch = GetChar();
                // EOF (-1) cast to char is not a digit, so it ends the number. The pushback then
                // does nothing, because -1 never matches a stored char. A '-' may lead.
                if (!Char.IsDigit((char)ch) && !('-' == ch && m_token.Length == 0))
                {
                    PushBackChar(ch);
                    break;
                }
                m_token.Append((char)ch);
            }

            return TokenType.Integer;
        }

        /// <summary>
        /// The first GetChar takes the opening quote. Text up to the closing quote is collected
        /// with no escapes, and a newline or EOF before that quote gives Error. After the closing
        /// quote, '&amp;' and another quoted string join on, even across lines: "ab" &amp; "cd"
        /// gives the token abcd.
        /// </summary>
        protected TokenType ParseStringToken()
        {
            int ch = GetChar();

            m_token.Length = 0;
            while (true)
            {
                ch = GetChar();
                if ('\n' == ch || EOF == ch)
                {
                    return TokenType.Error;  // reject anonymous multi-line strings...
                }
                else if ('"' == ch)
                {
                    // Whitespace after the closing quote is consumed even when no '&' follows.
                    SkipSpace();
                    ch = GetChar();
                    if ('&' != ch)
                    {
                        PushBackChar(ch);
                        break;
                    }
                    // concatenated string: expect another opening quote...
                    SkipSpace();
                    ch = GetChar();
                    if ('"' == ch)
                    {
                        continue;
                    }
                    return TokenType.Error;
                }
                m_token.Append((char)ch);   // and allow a single quote in the middle of strings...
            }

            return TokenType.String;
        }

        /// <summary>
        /// The token keeps every character from the opening backslash. A doubled backslash is kept
        /// as two and does not end the identifier, while a single backslash ends it and the next
        /// character is pushed back. ext copies the token only up to the first whitespace, whose
        /// index in m_text is saved in epos.
        /// </summary>
        protected TokenType ParseExtendedIdentToken()
        {
            int epos = -1;

            StringBuilder ext = new StringBuilder();
            int ch = GetChar();
            m_token.Length = 0;
            m_token.Append((char)ch);
            ext.Append('\\');
            while (true)
            {
                ch = GetChar();
                if (EOF == ch)
                {
                    return TokenType.Error;
                }
                if ('\\' == ch)
                {
                    m_token.Append('\\');
                    if (-1 == epos)
                    {
                        ext.Append('\\');
                    }
                    ch = GetChar();
                    if ('\\' != ch)     // End of Extended Identifier... leave it.
                    {
                        PushBackChar(ch);
                        break;
                    }
                    m_token.Append('\\');
                    continue;   // need to keep going...
                }

                if ('\n' == ch)  // embedded newlines allowed... :(((
                {
                    // If a newline comes before the closing backslash, everything from the first
                    // whitespace on, newline included, is pushed back in reverse. The token
                    // becomes that first part closed with a backslash, so "\abc def" then a
                    // newline yields "\abc\", and " def" is read again.
                    if (-1 != epos)     // strings were embedded...
                    {
                        while (m_text.Length > epos)
                        {
                            PushBackChar(m_text[m_text.Length - 1]);
                        }
                    }
                    m_token = ext;
                    m_token.Append('\\');
                    break;
                }

                if (Char.IsWhiteSpace((char)ch) && -1 == epos)
                {
                    epos = m_text.Length - 1;
                }

                m_token.Append((char)ch);
                if (-1 == epos)
                {
                    ext.Append((char)ch);
                }
            }

            return TokenType.Extended;
        }

        /// <summary>
        /// Characters other than letters, '_' and '/' that may begin an identifier token.
        /// </summary>
        protected static bool IsSpecial(int ch)
        {
            return ('*' == ch || '[' == ch || '-' == ch || '?' == ch);
        }

    }
}
