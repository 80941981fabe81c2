/*
 * Expands text templates and merges them with earlier generated output. Expand reads the whole
 * input and runs two passes over it. ExpandEnum replaces backtick-hash enum declarations from the
 * dictionary. ExpandString then replaces backtick-at and backtick-dollar placeholders and hands
 * the result to the expression evaluator for interpolation. Merge copies the template but takes
 * the bodies of named sections, bounded by start and end markers, from the previous output, and
 * writes sections the template no longer has as a commented-out region.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace NorleNo.Common.Base
{
    public class CyTemplate
    {
        private const Char BACK_TICK = '`';
        private const Char AT = '@';
        private const Char DOLLAR = '$';
        private const Char HASH = '#';
        private const Char CR = '\r';
        private const Char LF = '\n';

        private const String BACKTICK_HASH = "`#";
	    /// <summary>
	    /// Set by ExpandStringWithDict before each expansion and read by Lookup, so one instance
	    /// works with one dictionary at a time.
	    /// </summary>
	    private ICyTryGet<string,string> m_dict;

        private const int MIN_SIZE = 3;
        private const int KEY_START_OFFSET = 2;

        /// <summary>
        /// A start marker must carry a name after 'start'; an end marker may carry any text, which
        /// is ignored. Both match case-insensitively anywhere in a line.
        /// </summary>
        private static readonly Regex SectionStartPattern = new Regex("`#start([^`]+)`", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
        private static readonly Regex SectionEndPattern = new Regex("`#end([^`]*)`", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);


        /// <summary>
        /// Only backtick-hash names beginning with cy_declare_enum or declare_enum are replaced.
        /// Any other backtick-hash text, such as a section marker, is copied through one character
        /// at a time, so later passes still see it. Example: '`#CY_DECLARE_ENUM   Color`' becomes
        /// the key 'cy_declare_enum color'. A missing or null value removes the placeholder
        /// entirely.
        /// </summary>
        private static string ExpandEnum(string contents, ICyTryGet<string, string> dict) {
            StringBuilder sb = new StringBuilder(contents.Length);
            int keyStart;
            while ((keyStart = contents.IndexOf(BACKTICK_HASH, StringComparison.Ordinal)) >= 0) {
                if (keyStart + MIN_SIZE < contents.Length && contents[keyStart+1] == HASH) {
                    int keyEnd = contents.IndexOf(BACK_TICK, keyStart+MIN_SIZE);
                    if (keyEnd > 0) {
                        int offset = keyStart + KEY_START_OFFSET;
                        // The whole name is lowercased, enum name included, so dictionary keys
                        // must be lowercase to match.
                        string keyName = contents.Substring(offset, keyEnd - offset).ToLowerInvariant();
                        const string cDeclareEnum = "cy_declare_enum";
                        const string declareEnum = "declare_enum";
                        string keyValue;
                        if (keyName.StartsWith(cDeclareEnum, StringComparison.Ordinal)) {
                            int i = cDeclareEnum.Length;
                            // A name that is exactly the prefix, with nothing after it, is
                            // looked up as it is.
                            if (i < keyName.Length && Char.IsWhiteSpace(keyName[i])) {
                                while (i < keyName.Length && Char.IsWhiteSpace(keyName[i])) {
                                    i++;
                                }
                                keyName = cDeclareEnum + " " + keyName.Substring(i);
                            }
                            sb.Append(contents, 0, keyStart);
                            if (dict.TryGetValue(keyName, out keyValue)  && keyValue != null) {
                                sb.Append(keyValue);
                            }
                            contents = contents.Substring(keyEnd + 1);
                        } else if (keyName.StartsWith(declareEnum, StringComparison.Ordinal)) {
                            int i = declareEnum.Length;
                            if (i < keyName.Length && Char.IsWhiteSpace(keyName[i])) {
                                while (i < keyName.Length && Char.IsWhiteSpace(keyName[i])) {
                                    i++;
                                }
                                keyName = declareEnum + " " + keyName.Substring(i);
                            }
                            sb.Append(contents, 0, keyStart);
                            if (dict.TryGetValue(keyName, out keyValue) && keyValue != null) {
                                sb.Append(keyValue);
                            }
                            contents = contents.Substring(keyEnd + 1);
                        } else {
                            // Copying only through the backtick lets the next search start at the
                            // following character, so a new placeholder inside the rest is not
                            // skipped.
                            keyStart += 1;
                            sb.Append(contents, 0, keyStart);
                            contents = contents.Substring(keyStart);
                        }
                    } else {
                        keyStart += 1;
                        sb.Append(contents, 0, keyStart);
                        contents = contents.Substring(keyStart);
                    }
                } else {
                    keyStart += 1;
                    sb.Append(contents, 0, keyStart);
                    contents = contents.Substring(keyStart);
                }
            }

            sb.Append(contents);

            return sb.ToString();
        }

        public static String ExpandString(String contents, ICyTryGet<string, string> dict) {
            return ExpandString(contents, dict, null);
        }
        /// <summary>
        /// Each call uses a fresh instance, so calls from different threads never share m_dict.
        /// </summary>
        public static String ExpandString(String contents, ICyTryGet<string,string> dict, ICyExprContext ctx) {
            CyTemplate t = new CyTemplate();  // just to allow me to hold state.. but doc thread safe...
            return t.ExpandStringWithDict(contents, dict, ctx);
        }
        public String ExpandStringWithDict(String contents, ICyTryGet<string,string> dict) {
            return ExpandStringWithDict(contents, dict, null);
        }
        public String ExpandStringWithDict(String contents, ICyTryGet<string,string> dict, ICyExprContext ctx) {
            this.m_dict = dict;
            return this.ExpandStringImpl(contents, ctx);
        }
        protected String ExpandStringImpl(String contents, ICyExprContext ctx) {
            StringBuilder sb = new StringBuilder(contents.Length);
            int keyStart;
            while ((keyStart = contents.IndexOf(BACK_TICK)) >= 0) {
                if (keyStart + MIN_SIZE < contents.Length && (contents[keyStart+1] == AT || contents[keyStart+1] == DOLLAR)) {
                    int keyEnd;
                    if ((keyEnd = contents.IndexOf(BACK_TICK, keyStart+MIN_SIZE)) > 0) {
                        int offset = keyStart+KEY_START_OFFSET;
                        String keyName = contents.Substring(offset, keyEnd - offset);
                        sb.Append(contents, 0, keyStart);
                        String keyValue = Lookup(keyName);
                        sb.Append(keyValue);
                        contents = contents.Substring(keyEnd+1);
                    } else {
                        // A backtick-at with no closing backtick is copied as plain text, and the
                        // scan moves one character on.
                        keyStart += 1;
                        sb.Append(contents, 0, keyStart);
                        contents = contents.Substring(keyStart);
                    }
                } else {
                    keyStart += 1;
                    sb.Append(contents, 0, keyStart);
                    contents = contents.Substring(keyStart);
                }
            }

            sb.Append(contents);

            // Interpolation runs on the text after substitution, so substituted values are
            // interpolated too.
            return Evaluate(sb.ToString(), ctx);
        }
        protected virtual string Lookup(string paramName) {
        	string retVal;
        	if (!m_dict.TryGetValue(paramName, out retVal)) {
        		retVal = null; // beware! this could be and acceptable path, as the dictionary is callow....
        	}
        	return retVal;
        }
        protected virtual String Evaluate(String contents) {
            return Evaluate(contents, null);
        }

        /// <summary>
        /// Builds a new evaluator, with a type manager named CyTemplate, on every call; ctx may be
        /// null.
        /// </summary>
        protected String Evaluate(string contents, ICyExprContext ctx) {
            var exprEval = CyExprEval.Create(new CyExprTypeMgr("CyTemplate"));
            return exprEval.Interpolate(contents, ctx);
        }

        public static void Expand(TextReader src, TextWriter dst, ICyTryGet<string,string> dict) {
            Expand(src, dst, dict, null);
        }
        /// <summary>
        /// The enum pass runs first, so values it inserts also go through the placeholder pass and
        /// interpolation.
        /// </summary>
        public static void Expand(TextReader src, TextWriter dst, ICyTryGet<string, string> dict, ICyExprContext ctx) {
            string inputContents = src.ReadToEnd();
            inputContents = CyTemplate.ExpandEnum(inputContents, dict);
            inputContents = CyTemplate.ExpandString(inputContents, dict, ctx);

            dst.Write(inputContents);
        }

        /// <summary>
        /// Returns the index just past the line holding the next start marker, having skipped the
        /// rest of that line and one CR LF, CR or LF. It returns contents.Length when no marker
        /// follows loc. Example: in 'x\n`#start foo`  tail\r\nbody' the name is 'foo' and the
        /// result points at 'body'.
        /// </summary>
        private static int FindSectionStart(String contents, int loc, out String sectionName) {
            Match m = SectionStartPattern.Match(contents, loc);
            if (m == Match.Empty || m.Groups.Count < 2) {
                sectionName = null;
                return contents.Length;
            }
            sectionName = m.Groups[1].Value;
            sectionName = sectionName.Trim();
            loc = m.Index + m.Length;
            while (contents.Length > loc &&  contents[loc] != CR && contents[loc] != LF) {
                loc++;
            }
            if (contents.Length > loc && contents[loc] == CR) {
                loc++;
            }
            if (contents.Length > loc && contents[loc] == LF) {
                loc++;
            }
            return loc;
        }

        /// <summary>
        /// Returns the index of the line break just before the line holding the next end marker, or
        /// contents.Length when none follows loc. The result is -1 when no line break precedes the
        /// marker. Example: for 'a\r\n`#end`' searched from 0, it walks back from the marker at 3
        /// to the LF at 2.
        /// </summary>
        private static int FindSectionEnd(String contents, int loc) {
            Match m = SectionEndPattern.Match(contents, loc);
            if (m == Match.Empty) {
                return contents.Length;
            }
            loc = m.Index;
            while (loc >= 0 && contents[loc] != CR && contents[loc] != LF) {
                loc--;
            }

            return loc;
        }

        private static int GetSectionContents(String contents, int loc, out String sectionContents) {
            int sectionEnd = FindSectionEnd(contents, loc);
            if (contents.Length <= sectionEnd) {
                sectionContents = null;
                return sectionEnd;
            }
            // The body runs from loc through that line break, so 'a\r\n' in the example above. An
            // empty body gives Substring(loc, 0), because the walk back stops at the break that
            // FindSectionStart skipped.
            sectionContents = contents.Substring(loc, sectionEnd-loc+1);
            return sectionEnd;
        }

        /// <summary>
        /// Maps each section name in previously generated text to its body; a start marker with no
        /// end after it stops the scan. Each new search begins at the end position, so an end
        /// marker is never read as a start.
        /// </summary>
        private static CyDictionary<string,string> FindNamedSections(String contents) {
            int loc = 0;
            CyDictionary<string,string> sect = new CyDictionary<string, string>();

            string sectionName;
            while ((loc = FindSectionStart(contents, loc, out sectionName)) < contents.Length) {
                string sectionContents;
                
                loc = GetSectionContents(contents, loc, out sectionContents);
                if (contents.Length <= loc) {
                    break;
                }
                sect[sectionName] = sectionContents;
            }
            return sect;
        }

        /// <summary>
        /// The template's own section bodies are never written: each is replaced by the previous
        /// body of the same name, or by one line break when there is none. Example: template
        /// 'A\n`#start s`\nB\n`#end`\nC', with a previous section s of 'X\n', writes 'A\n`#start
        /// s`\nX\n`#end`\nC'.
        /// </summary>
        public static void Merge(TextReader srcTmpl, TextReader srcPrev, TextWriter dst, CyCommentStyle commentStyle) {
            string inputTemplate = srcTmpl.ReadToEnd();
            
            CyDictionary<string,string> prevSections = null;
            // Used as a set of the names found in both the template and the previous output.
            var bothExist = new SortedDictionary<string,bool>();
            if (srcPrev != null) {
                String inputPrevGen = srcPrev.ReadToEnd();
                prevSections = FindNamedSections(inputPrevGen);
            }
            int locTmpl = 0;
            while (inputTemplate.Length > locTmpl) {
                String sectionName;
                int sectionLoc = FindSectionStart(inputTemplate, locTmpl, out sectionName);
                int nextLoc = FindSectionEnd(inputTemplate, sectionLoc);
                // A start marker with no end marker after it is no section: the rest is copied.
                if (sectionLoc < inputTemplate.Length && nextLoc < inputTemplate.Length) {
                    dst.Write(inputTemplate.Substring(locTmpl, sectionLoc - locTmpl));
                    if (prevSections != null && prevSections.ContainsKey(sectionName)) {
                        // Merge
                        bothExist[sectionName] = true;
                        dst.Write(prevSections[sectionName]);
                    } else {
                        // first time, output empty  section
                        dst.Write(Environment.NewLine);
                    }
                } else {
                    string sectionText = inputTemplate.Substring(locTmpl, inputTemplate.Length - locTmpl);
                    dst.Write(sectionText);
                }

                // nextLoc is the line break before the end marker, so the next pass begins at the
                // end-marker line and copies it along with the text after it. In the else branch
                // nextLoc is the text length, which ends the loop.
                locTmpl = nextLoc+1;
            }
            if (prevSections != null) {
                foreach (string name in prevSections.Keys) {
                    // Previous sections that are missing from the template are kept, commented
                    // out, unless their body is only whitespace.
                    if (!bothExist.ContainsKey(name) && prevSections[name].Trim().Length > 0) {
                        WriteDisabledRegion(commentStyle, dst, GetSectionStart(name) + prevSections[name] + GetSectionEnd(name));
                    }
                }
            }
        }

        public static void Merge(string tmpl, string prev, TextWriter dst, CyCommentStyle commentStyle) {
            var srcTmpl = new StringReader(tmpl);
            TextReader srcPrev = prev != null ? new StringReader(prev) : null;
            Merge(srcTmpl, srcPrev, dst, commentStyle);
        }

        private static object GetSectionEnd(string name) {
            return String.Format("`#end`{0}", Environment.NewLine);
        }

        private static string GetSectionStart(string name) {
            return String.Format("`#start {0}` -- section removed from template{1}", name, Environment.NewLine);
        }

        /// <summary>
        /// Expansion finishes in memory before merging. The section markers survive it because
        /// neither placeholder pass rewrites them.
        /// </summary>
        public static void ExpandAndMerge(TextReader srcTmpl, TextReader srcPrev, TextWriter dst, CyCommentStyle commentStyle, ICyTryGet<string,string> dict, ICyExprContext ctx = null) {
            StringWriter sw = new StringWriter();
            CyTemplate.Expand(srcTmpl, sw, dict, ctx);
            CyTemplate.Merge(new StringReader(sw.GetStringBuilder().ToString()), srcPrev, dst, commentStyle);
        }

        public static void ExpandAndMerge(string tmpl, string prev, TextWriter dst, CyCommentStyle commentStyle, ICyTryGet<string,string> dict, ICyExprContext ctx = null) {
            var srcTmpl = new StringReader(tmpl);
            TextReader srcPrev = prev != null ? new StringReader(prev) : null;
            ExpandAndMerge(srcTmpl, srcPrev, dst, commentStyle, dict, ctx);
        }
        /// <summary>
        /// Writes an opening line, then each line of text with the style's prefix, then a closing
        /// line. C_STYLE wraps the text in #if 0 and #endif instead of prefixing lines, and UNKNOWN
        /// frames it with dash lines and no prefix.
        /// </summary>
        internal static void WriteDisabledRegion(CyCommentStyle commentStyle, TextWriter dst, string text) {
            string prefix = "";
            switch (commentStyle) {
                case CyCommentStyle.LEADING_SEMICOLON:
                    dst.WriteLine("; {0}", "begin disabled code");
                    prefix = "; ";
                    break;
                case CyCommentStyle.LEADING_HASH:
                    dst.WriteLine("# {0}", "begin disabled code");
                    prefix = "# ";
                    break;
                case CyCommentStyle.LEADING_DOUBLE_SLASH:
                    dst.WriteLine("// {0}", "begin disabled code");
                    prefix = "// ";
                    break;
                case CyCommentStyle.C_STYLE:
                    dst.WriteLine("#if 0 /* {0} */", "begin disabled code");
                    break;
                case CyCommentStyle.UNKNOWN:
                    dst.WriteLine("-- {0} --", "begin disabled code");
                    break;
            }
            
            int loc = 0, end = 0;
            const string seps = "\r\n";
            ICollection<char> sepChars = seps.ToCharArray();
            // Each chunk runs up to and including the whole run of CR and LF after it, so blank
            // lines fold into the line before them. Example: 'a\r\n\r\nb\n' gives the chunks
            // 'a\r\n\r\n' and 'b\n'. Only text up to the last line break is written; the text from
            // Merge always ends in one.
            while (end < text.Length && (end = text.IndexOfAny(seps.ToCharArray(), end)) > -1) {
                while (end < text.Length && sepChars.Contains(text[end])) {
                    end++;
                }
                dst.Write(prefix);
                string line = text.Substring(loc, end - loc);
                dst.Write("{0}", line);
                loc = end;
            }
            
            switch (commentStyle) {
                case CyCommentStyle.LEADING_SEMICOLON:
                case CyCommentStyle.LEADING_HASH:
                case CyCommentStyle.LEADING_DOUBLE_SLASH:
                    dst.WriteLine("{0}{1}", prefix, "end disabled code");
                    break;
                case CyCommentStyle.C_STYLE:
                    dst.WriteLine();
                    dst.WriteLine("#endif /* {0} */", "end disabled code");
                    break;
                case CyCommentStyle.UNKNOWN:
                    dst.WriteLine("-- {0} --", "end disabled code");
                    break;
            }
        }
    }
}
