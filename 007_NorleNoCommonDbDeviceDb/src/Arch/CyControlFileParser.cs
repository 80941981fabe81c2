using System;
using System.IO;
using NorleNo.Common.Base;

/*  CyControlFile.cs

    Description:
      Class for loading and managing the control file, which
      gets attributes that get applied to objects and datasheets
      before packing gets run.
*/

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// CyControlFileComment represents one comment from a control file.
    /// </summary>
    ///
    public class CyControlFileComment : CyControlFileLine
    {
        /// <summary>
        /// Constructor for a control file comment
        /// </summary>
        ///
        public CyControlFileComment(string text)
        {
            m_text = text;
        }

        /// <summary>
        /// Gets the text of the comment as it appears in the control file.
        /// </summary>
        ///
        override public string Text
        {
            get
            {
                return m_text;
            }
        }

        /// <summary>
        /// Storage for comment text
        /// </summary>
        private string m_text;
    }

    /// <summary>
    /// Represents statements in the control file that we couldn't
    /// parse.
    /// </summary>
    public class CyControlFileUnknownLine : CyControlFileLine
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        ///
        public CyControlFileUnknownLine(string text)
        {
            m_text = text;
        }

        /// <summary>
        /// Gets the text of the line as it appears in the control
        /// file.
        /// </summary>
        ///
        override public string Text
        {
            get
            {
                return m_text;
            }
        }

        /// <summary>
        /// Storage for the line as it appears in the control file.
        /// </summary>
        private string m_text;
    }

    /// <summary>
    /// CyControlFileLogStd provides a simple logger for the control file
    /// class that logs to stderr.
    /// </summary>
    public class CyControlFileLogStd : ICyControlFileLog
    {
        /// <summary>
        /// Log an error to stderr.
        /// </summary>
        /// <param name="err">Error to log</param>
        /// <returns>parameter.</returns>
        ///
        public CyErr LogError(CyErr err)
        {
            Console.Error.WriteLine(err.Message);
            return err;
        }

        /// <summary>
        /// Log a warning to stderr. 
        /// </summary>
        /// <param name="err">Error to log</param>
        /// <returns>parameter.</returns>
        ///
        public CyErr LogWarning(CyErr err)
        {
            Console.Error.WriteLine(err.Message);
            return err;
        }
    }
    
    /// <summary>
    /// Parses a control file and loads the information to be applied into
    /// a CyControlFileMap.
    /// </summary>
    public class CyControlFileParser
    {
        /// <summary>
        /// Constructor for parser of control file
        /// </summary>
        /// <param name="filename">Name of control file to use with lexer</param>
        /// <param name="input">Input stream of control file contents</param>
        /// <param name="cf">CyControlFile object to load with contents</param>
        ///
        public CyControlFileParser(string filename, FileStream input, CyControlFile cf)
        {
            m_filename = filename;
            m_input = input;
            m_controlFile = cf;
        }

        /// <summary>
        /// Parse contents of control file and store results in CyControlFileMap
        /// </summary>
        /// <returns>CyErr object for any problems or CyErr.OK on success.</returns>
        ///
        public CyErr Parse()
        {
            CyControlFileLexer lexer = new CyControlFileLexer(m_filename, m_input);
            while (true)
            {
                CyControlFileAttributeLine.MatchTypes matchType;
                CyControlFileLine line;
                int lineNo;

                CyControlFileLexer.TokenType tok;
                // Resetting the statement text before the first token means StatementText for an
                // unknown line starts at this statement, not at the previous one.
                lexer.NewStatement();
                // The number is taken before reading the token, so comments consumed by
                // GetNextToken do not shift it; the lexer may still move past blank lines first.
                lineNo = (int)lexer.LineNumber;
                tok = GetNextToken(lexer);
                if (tok == CyControlFileLexer.TokenType.Eof)
                {
                    break;
                }

                // Plain "attribute" keeps NoCase; "cattribute" maps to Case and "fattribute" to
                // Exact below.
                matchType = CyControlFileAttributeLine.MatchTypes.NoCase;
                line = null;

                switch (tok)
                {
                    case CyControlFileLexer.TokenType.CAttribute:
                        matchType = CyControlFileAttributeLine.MatchTypes.Case;
                        break;
                    case CyControlFileLexer.TokenType.FAttribute:
                        matchType = CyControlFileAttributeLine.MatchTypes.Exact;
                        break;
                    case CyControlFileLexer.TokenType.Attribute:
                        break;

                    default:
                        // Skips to the next semicolon, or to Eof or an error token, so one bad
                        // statement costs at most one line and parsing resumes after it.
                        ReadToToken(lexer, CyControlFileLexer.TokenType.Semi);
                        line = new CyControlFileUnknownLine(lexer.StatementText);
                        break;
                }

                if (line == null)
                {
                    line = ParseAttributeStmt(matchType, lexer);
                    // A null line means the first token began an attribute statement; any other
                    // token was already consumed into an unknown line by the default case.
                    if (line is CyControlFileAttributeLine == false &&
                        line is CyControlFileUnknownLine == false)
                    {
                        // ParseAttributeStmt turns its own failures into unknown lines, so this
                        // abort is reached only if it returns some other line type, and it stops
                        // the whole parse.
                        return new CyErr(11, "Syntax error");
                    }
                }

                line.Number = (uint)lineNo;
                m_controlFile.AddLine(line);
            }
            return CyErr.OK;
        }

        /// <summary>
        /// Comments can appear between any two tokens; each is stored as its own line, in file
        /// order, ahead of the statement it interrupts.
        /// </summary>
        protected CyControlFileLexer.TokenType GetNextToken(CyControlFileLexer lexer)
        {
            while (true)
            {
                CyControlFileLexer.TokenType tok = lexer.GetToken();
                if (tok != CyControlFileLexer.TokenType.Comment)
                {
                    return tok;
                }

                CyControlFileComment comment = new CyControlFileComment(lexer.TokenText);
                comment.Number = lexer.LineNumber;
                m_controlFile.AddLine(comment);
                // Clearing the statement text keeps the comment out of the enclosing statement's
                // text if that statement later becomes an unknown line.
                lexer.NewStatement();
            }
        }

        /// <summary>
        /// Parse an attribute statement for an object.
        /// </summary>
        /// <param name="matchType">Initial match type (case, no case, exact) from first token of statement.</param>
        /// <param name="lexer">Lexer to use for parsing statement.</param>
        /// <returns>Parsed statement.</returns>
        ///
        protected CyControlFileLine ParseAttributeStmt(
                CyControlFileAttributeLine.MatchTypes matchType,
                CyControlFileLexer lexer)
        {
            // Kept so the line records what the file asked for even after a quoted object name
            // promotes NoCase to Case.
            CyControlFileAttributeLine.MatchTypes originalMatchType = matchType;
            try
            {
                CyControlFileLexer.TokenType tok;
                string attrName, objType, objName, valueToken, objMclass;
                
                // get the attribute name
                tok = GetNextToken(lexer);
                if (tok != CyControlFileLexer.TokenType.Ident)
                {
                    // Any exception thrown in the try block is caught below and becomes an unknown
                    // line rather than a parse failure.
                    throw new Exception("badattr");
                }
                // Attribute names are lowercased with the invariant culture, so "Foo" and "FOO"
                // give the same key regardless of machine locale.
                attrName = lexer.TokenText.ToLowerInvariant();

                // Get to the name of obejct to match.
                // This matches "LOC:" or "LOC of:" or " *:" or " * of:" or "'foo*':"
                tok = GetNextToken(lexer);
                if (tok == CyControlFileLexer.TokenType.Of)
                {
                    tok = GetNextToken(lexer);
                }
                if (tok != CyControlFileLexer.TokenType.Ident && 
                    tok != CyControlFileLexer.TokenType.Extended)
                {
                    throw new Exception("badattr");
                }

                objName = lexer.TokenText;
                // A quoted (extended) object name is matched case-sensitively unless the statement
                // already asked for Exact.
                if (tok == CyControlFileLexer.TokenType.Extended && matchType == CyControlFileAttributeLine.MatchTypes.NoCase)
                {
                    matchType = CyControlFileAttributeLine.MatchTypes.Case;
                }
                
                // Now either the object mclass is filled in or the value is filled in
                objMclass = "signal";
                tok = GetNextToken(lexer);
                if (tok == CyControlFileLexer.TokenType.Colon)
                {
                    tok = GetNextToken(lexer);
                }
                // Read before checking the type, because the value token may be the one just read
                // after the optional colon.
                valueToken = lexer.TokenText;
                if (tok == CyControlFileLexer.TokenType.Is)
                {
                    // "attr 'obj' is 'value' ;"
                    return ParseAttributeValue(lexer,
                            CyControlFileLexer.TokenType.Eof, valueToken,
                            matchType, originalMatchType,
                            attrName, objName, objMclass, true);
                }
                else if (tok == CyControlFileLexer.TokenType.Integer || tok == CyControlFileLexer.TokenType.String)
                {
                    // "attr 'obj' 'value' ;"
                    return ParseAttributeValue(lexer,
                            tok, valueToken,
                            matchType, originalMatchType,
                            attrName, objName, objMclass, true);
                }

                // if we are here, that means we already have first ident of:
                // " attr 'obj' 'first _ident' . */
                // (where 'first_ident' is actually objMclass).
                objMclass = lexer.TokenText;
                tok = GetNextToken(lexer);
                valueToken = lexer.TokenText;
                if (tok == CyControlFileLexer.TokenType.Semi)
                {
                    // "attr 'obj' 'ident' ;"
                    return ParseAttributeValue(lexer,
                            CyControlFileLexer.TokenType.Ident, objMclass,
                            matchType, originalMatchType,
                            attrName, objName, "signal", false);
                }
                else if (tok == CyControlFileLexer.TokenType.Is)
                {
                    // "attr 'obj' 'ident' is 'value' ;"
                    return ParseAttributeValue(lexer,
                            CyControlFileLexer.TokenType.Eof, valueToken,
                            matchType, originalMatchType,
                            attrName, objName, objMclass, true);
                }

                // "attr 'obj' 'ident_mclass' 'value' ;"
                return ParseAttributeValue(lexer,
                        tok, valueToken,
                        matchType, originalMatchType,
                        attrName, objName, objMclass, true);
            }
            catch (Exception)
            {
                // Resynchronises on the next semicolon so the following statement parses from its
                // own start.
                ReadToToken(lexer, CyControlFileLexer.TokenType.Semi);
                // if it is parseable later, the packer will parse it
                return new CyControlFileUnknownLine(lexer.StatementText);
            }
        }

        /// <summary>
        /// Parse the value of an attribute.
        /// </summary>
        /// <param name="lexer">Lexer to parse with</param>
        /// <param name="tok">Any token already read for value</param>
        /// <param name="token">Any token text already read for value</param>
        /// <param name="matchType">Match type of attribute statement</param>
        /// <param name="originalMatchType">Original match type given in control file.</param>
        /// <param name="name">Name of attribute being assigned</param>
        /// <param name="pattern">Pattern of object to match</param>
        /// <param name="mclass">mclass value for objects being matched</param>
        /// <param name="semiNeeded">true if a semicolon needs to be parsed, false otherwise</param>
        /// <returns>CyControlFileAttributeLine parsed or CyControlFileUnknownLine if error.</returns>
        ///
        protected CyControlFileLine ParseAttributeValue(
                CyControlFileLexer lexer,
                CyControlFileLexer.TokenType tok, string token,
                CyControlFileAttributeLine.MatchTypes matchType,
                CyControlFileAttributeLine.MatchTypes originalMatchType,
                string name, string pattern, string mclass, bool semiNeeded)
        {
            // Try to find a interesting value
            if (tok == CyControlFileLexer.TokenType.Eof)
            {
                tok = GetNextToken(lexer);
                token = lexer.TokenText;
            }

            // make new attribute line
            CyControlFileAttributeLine line =
                    new CyControlFileAttributeLine(
                            lexer.Filename, lexer.LineNumber,
                            matchType, originalMatchType,
                            name, pattern, mclass);

            bool hadError = false;

            if (tok == CyControlFileLexer.TokenType.Integer)
            {
                // int.Parse throws on values outside Int32 range; that exception is not caught
                // here but by ParseAttributeStmt, which then yields an unknown line.
                line.IntValue = int.Parse(token);
            }
            else if (tok == CyControlFileLexer.TokenType.String)
            {
                line.StringValue = token;
            }
            else if (tok == CyControlFileLexer.TokenType.Ident)
            {
                line.EnumValue = token;
            }
            else
            {
                hadError = true;
            }
            
            // Get semi and check it. If something weird happens,
            // wipe the cf line out and return an unknown cf line.
            if (!hadError)
            {
                // Paths that already consumed the semicolon pass false, so it is not required
                // twice.
                if (semiNeeded)
                {
                    tok = GetNextToken(lexer);
                    if (tok != CyControlFileLexer.TokenType.Semi)
                    {
                        hadError = true;
                    }
                }
            }
            if (hadError)
            {
                // Still reads to a semicolon even when the bad token was itself a semicolon, so a
                // statement like "attr obj ;" also swallows the next statement.
                ReadToToken(lexer, CyControlFileLexer.TokenType.Semi);
                return new CyControlFileUnknownLine(lexer.StatementText);
            }
            return line;
        }

        /// <summary>
        /// Confirms that we are still parsing attribute statements.
        /// </summary>
        /// <param name="lexer">Lexer to parse with.</param>
        /// <param name="tok">Token to try to read.</param>
        /// <returns>True if we are still parsing a statement, false if we seem to be parsing
        /// something else.</returns>
        ///
        protected bool ReadToToken(CyControlFileLexer lexer, CyControlFileLexer.TokenType tok)
        {
            CyControlFileLexer.TokenType tokenFound;
            do
            {
                tokenFound = GetNextToken(lexer);
            } while (tokenFound != CyControlFileLexer.TokenType.Error &&
                     tokenFound != CyControlFileLexer.TokenType.Eof &&
                     tokenFound != tok);
            // False means input ended or the lexer reported an error before the wanted token was
            // found.
            return tokenFound == tok;
        }

        /// <summary>
        /// Control file we are filling in.
        /// </summary>
        private CyControlFile m_controlFile;
        /// <summary>
        /// Input stream to use with lexer.
        /// </summary>
        private FileStream m_input;
        /// <summary>
        /// Name of file for error logging and lexer.
        /// </summary>
        private string m_filename;
    }
}
