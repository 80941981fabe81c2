/*
 * Holds one attribute rule read from a control file (an attribute name, a name pattern, a class, a
 * match mode and one typed value) and can write it back as a rule statement. The constructor
 * lowercases the name and class and compiles the pattern into an anchored regex through
 * UpdateSearchPattern and HandleRegexpTranslation; Matches uses that regex unless the mode is
 * Exact. Values share two fields, m_value for String and Enum and m_nValue for Integer and
 * Boolean, and each value setter also sets AttrType. Equality compares name, pattern and class,
 * then the typed value.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Diagnostics;


namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// Debugger view shows pattern, name and the value; for Integer it reads m_nValue, for every
    /// other type it reads m_value.
    /// </summary>
    [DebuggerDisplay("{Pattern}:{Name}:{AttrType == AttrTypes.Integer ? m_nValue.ToString() : m_value}")]
    public class CyControlFileAttributeLine : CyControlFileLine, ICloneable
    {
        public enum AttrTypes  // must match yydev_attrType_e
        {
            /// <summary>
            /// Enum is the zero value, so it is the AttrType of any instance whose value setters
            /// have not run yet.
            /// </summary>
            Enum,
            Integer,
            String,
            Boolean,
        };

        public enum MatchTypes  // must match yydev_matchType_e
        {
            Exact, 
            Case,
            NoCase,
        };

        public const string DefaultClassName = "signal";
        string m_filename;  // non-normalized name to support make file
        uint m_nLine;
        string m_name;
        string m_pattern;
        string m_class;
        MatchTypes m_matchType;
        MatchTypes m_originalMatchType;  // example free form exact match uses case sensitive search
        AttrTypes m_attrType;
        /// <summary>
        /// Backing store for both Integer and Boolean; Boolean keeps 1 or 0 here.
        /// </summary>
        int m_nValue;
        /// <summary>
        /// Backing store for both String and Enum values, so switching between those two types
        /// keeps the old text.
        /// </summary>
        string m_value;
        /// <summary>
        /// Compiled pattern, built only for Case and NoCase; it stays null for Exact, where Matches
        /// never reads it.
        /// </summary>
        Regex m_matcher;

        /// <summary>
        /// Name and class are lowercased but the pattern is kept as written; m_pattern and
        /// m_matchType must be set before UpdateSearchPattern runs, since it builds the regex from
        /// them.
        /// </summary>
        public CyControlFileAttributeLine(string filename, uint nLine, MatchTypes matchType, MatchTypes originalMatchType, string name, string pattern, string mclass)
        {
            m_filename = filename;
            m_nLine = nLine;
            m_matchType = matchType;
            m_originalMatchType = originalMatchType;
            m_name = name.ToLowerInvariant();
            m_pattern = pattern;
            m_class = mclass.ToLowerInvariant();
            UpdateSearchPattern();
        }

        /// <summary>
        /// Convenience form where the rule is written back with the same match type it matches
        /// with.
        /// </summary>
        public CyControlFileAttributeLine(string filename, uint nLine, MatchTypes matchType, string name, string pattern, string mclass)
            : this(filename, nLine, matchType, matchType, name, pattern, mclass)
        {
        }

        public string FileName
        {
            get { return m_filename; }
        }

        public string Name
        {
            get { return m_name; }
        }

        public string Pattern
        {
            get { return m_pattern; }
        }

        public string Class
        {
            get { return m_class; }
        }

        public MatchTypes MatchType
        {
            get { return m_matchType; }
        }

        public AttrTypes AttrType
        {
            get { return m_attrType; }
        }

        #region Attr Equality checkers
        /// <summary>
        /// A null argument acts as a wildcard for that part. Name and class compare
        /// case-insensitively, the pattern ordinally, so IsEqual("Drive", null, null) is true for a
        /// rule named "drive" whatever its pattern and class.
        /// </summary>
        public bool IsEqual(string name, string pattern, string mclass)
        {
            if (name != null && this.Name.ToLowerInvariant().CompareTo(name.ToLowerInvariant()) != 0)
                return false;

            if (pattern != null && this.Pattern != pattern)
                return false;

            if (mclass != null && this.Class.ToLowerInvariant().CompareTo(mclass.ToLowerInvariant()) != 0)
                return false;

            return true;

        }
        #endregion

        #region Attr match checker
        /// <summary>
        /// The class check is case-sensitive against the already-lowercased class, so callers must
        /// pass a lowercase class. Exact compares the raw pattern text with the name, without the
        /// '/' to '_' translation; the other modes test the compiled regex.
        /// </summary>
        public bool Matches(string mclass, string name)
        {
            bool matched = false;

            if (Class != mclass)
                return matched;

            if (m_matchType == MatchTypes.Exact)
            {
                if (this.Pattern == name)
                {
                    matched = true;
                }
            }
            else
            {
                matched = m_matcher.IsMatch(name);
            }

            return matched;
        }
        #endregion

        /// <summary>
        /// Copies only the value, through the typed setters, so AttrType follows the source while
        /// name, pattern and class stay unchanged.
        /// </summary>
        public void SetValue(CyControlFileAttributeLine srcAttr)
        {
            switch (srcAttr.AttrType)
            {
                case AttrTypes.String:
                    this.StringValue = srcAttr.StringValue;
                    break;
                case AttrTypes.Enum:
                    this.EnumValue = srcAttr.EnumValue;
                    break;
                case AttrTypes.Integer:
                    this.IntValue = srcAttr.IntValue;
                    break;
                case AttrTypes.Boolean:
                    this.BooleanValue = srcAttr.BooleanValue;
                    break;
            }
        }

        #region Equality checker
        public override bool Equals(object obj)
        {
            // The `as` cast yields null for other types, and the comparison below then goes
            // through the overloaded operator.
            CyControlFileAttributeLine cfAttr = obj as CyControlFileAttributeLine;

            if (cfAttr == (CyControlFileAttributeLine)null)
            {
                return false;
            }

            return this == cfAttr;
        }

        public override int GetHashCode()
        {
            // Uses only the fields that == checks first, so equal rules get equal hashes even
            // though the value is left out.
            return Name.GetHashCode() ^ Pattern.GetHashCode() ^ Class.GetHashCode();
        }

        /// <summary>
        /// Two nulls are equal and one null is not; otherwise name, pattern and class must match
        /// exactly (name and class are already lowercase) before the values are compared.
        /// </summary>
        public static bool operator ==(CyControlFileAttributeLine a, CyControlFileAttributeLine b)
        {
            if (object.ReferenceEquals(a, null) && object.ReferenceEquals(b, null))
                return true;

            if (object.ReferenceEquals(a, null) || object.ReferenceEquals(b, null))
                return false;

            if (a.Name != b.Name)
                return false;

            if (a.Pattern != b.Pattern)
                return false;

            if (a.Class != b.Class)
                return false;

            return IsValueEqual(a, b);
        }

        public static bool operator !=(CyControlFileAttributeLine a, CyControlFileAttributeLine b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Rules of different types are never equal, even if they hold the same text or number,
        /// e.g. Enum "3" against Integer 3.
        /// </summary>
        public static bool IsValueEqual(CyControlFileAttributeLine a, CyControlFileAttributeLine b)
        {
            if (a.AttrType != b.AttrType)
                return false;

            switch (a.AttrType)
            {
                case AttrTypes.String:
                    if (a.StringValue == b.StringValue)
                        return true;
                    break;
                case AttrTypes.Enum:
                    if (a.EnumValue == b.EnumValue)
                        return true;
                    break;
                case AttrTypes.Integer:
                    if (a.IntValue == b.IntValue)
                        return true;
                    break;
                case AttrTypes.Boolean:
                    if (a.BooleanValue == b.BooleanValue)
                        return true;
                    break;
            }
            return false;
        }
        #endregion

        #region Attr Values
        public string StringValue
        {
            get
            {
                return m_value;
            }
            set
            {
                m_attrType = AttrTypes.String;
                m_value = value;
            }
        }

        public string EnumValue
        {
            get
            {
                return m_value;
            }
            set
            {
                m_attrType = AttrTypes.Enum;
                m_value = value;
            }
        }

        public int IntValue
        {
            get
            {
                return m_nValue;
            }
            set
            {
                m_attrType = AttrTypes.Integer;
                m_nValue = value;
            }
        }

        public bool BooleanValue
        {
            get
            {
                // Any non-zero stored number reads as true, so an Integer 5 rule read as Boolean
                // gives true.
                return m_nValue != 0;
            }
            set
            {
                m_attrType = AttrTypes.Boolean;
                m_nValue = value ? 1 : 0;
            }
        }
        #endregion

        #region regex helpers
        /// <summary>
        /// return true if C is a special char to attr pattern matches
        /// - must match logic of HandleRegexpTranslation
        /// </summary>

        static bool IsRegExSpecialChar(char c)
        {
            // '[', ']' and '-' count as special here so they are kept after a '/' instead of
            // becoming '_'.
            switch (c)
            {
                case '*':
                case '[':
                case ']':
                case '-':
                case '?':
                case '\\':
                case '(':
                case ')':
                    return true;
                default:
                    break;
            }
            return false;
        }

        protected void UpdateSearchPattern()
        {
            // construct a regexp for a pattern
            StringBuilder patsb = new StringBuilder(m_pattern);
            // The result is anchored with '^' and '$' so the regex must match the whole name.
            StringBuilder result = new StringBuilder();

            result.Append('^');
            // slashes are turned into underscores; this is an artifact from old data files
            bool fPathName = false;
            int p = 0;
            while (p < patsb.Length)
            {
                // Once a '/' has been seen, later characters that are neither letters, digits nor
                // special pattern characters are also turned into '_'.
                if (patsb[p] == '/')
                {
                    result.Append('_');
                    fPathName = true;
                }
                else if (fPathName)
                {
                    if (Char.IsLetterOrDigit(patsb[p]) || IsRegExSpecialChar(patsb[p]))
                    {
                        HandleRegexpTranslation(patsb, p, result);
                    }
                    else
                    {
                        result.Append('_');
                    }
                }
                else
                {
                    HandleRegexpTranslation(patsb, p, result);
                }

                // Worked example: "a/b*" gives '^', 'a', '_' for the slash, 'b', ".*" for the star
                // and then '$', so the regex is "^a_b.*$".
                p++;
            }

            // remove the last slash
            if (result[result.Length - 1] == '_')
            {
                // Any trailing underscore is dropped, e.g. "top/" becomes "^top" and then "^top$".
                // An empty pattern ends as "^" here and yields "^$".
                result.Length = result.Length - 1;
            }

            result.Append('$');
            string patternStr = result.ToString();
            switch (m_matchType)
            {
                case MatchTypes.NoCase:
                    // NoCase is the only mode that builds the regex with IgnoreCase; Case builds
                    // it with default options.
                    m_matcher = new Regex(patternStr, RegexOptions.IgnoreCase);
                    break;
                case MatchTypes.Case:
                    m_matcher = new Regex(patternStr);
                    break;
                case MatchTypes.Exact:
                    break;
            }
        }

        /// <summary>
        ///  must match logic of IsRegExSpecialChar
        /// </summary>
        private void HandleRegexpTranslation(StringBuilder patsb, int p, StringBuilder result)
        {
            // Pattern '*' becomes ".*" (any run) and '?' becomes ".?" (zero or one character);
            // parentheses and backslash are escaped so they match literally.
            if (IsRegExSpecialChar(patsb[p]))
            {
                if (patsb[p] == '*')
                {
                    result.Append(".*");
                }
                else if (patsb[p] == '?')
                {
                    result.Append(".?");
                }
                else if (patsb[p] == '(')
                {
                    result.Append("\\(");
                }
                else if (patsb[p] == ')')
                {
                    result.Append("\\)");
                }
                else if (patsb[p] == '\\')
                {
                    result.Append("\\\\");
                }
                else
                {
                    // '[', ']' and '-' are copied unescaped, so bracket ranges such as "[0-3]" act
                    // as regex character classes.
                    result.Append(patsb[p]);
                }
            }
            else
            {
                result.Append(patsb[p]);
            }
        }
        #endregion

        public object Clone()
        {
            // Shallow copy: the clone shares the compiled regex and string instances with this
            // rule, and a value set on either afterwards does not affect the other.
            return this.MemberwiseClone();
        }

        internal int GetIntEnumValue(CyControlFile cf)
        {
            // Enum-to-integer mapping is left to the control file's Checker.
            return cf.Checker.GetIntEnumValue(this);
        }

        /// <summary>
        /// Renders the value by type: Boolean as true/false, String in double quotes, Enum and
        /// Integer bare. Before any value setter has run, this shows the Enum case with a null
        /// value, which formats as empty.
        /// </summary>
        public override string Text
        {
            get
            {
                var answer = string.Empty;
                switch(m_attrType)
                {
                    case AttrTypes.Enum:
                        answer = this.EnumValue;
                        break;
                    case AttrTypes.Integer:
                        answer = this.IntValue.ToString();
                        break;
                    case AttrTypes.Boolean:
                        answer = this.BooleanValue ? "true" : "false";
                        break;
                    case AttrTypes.String:
                        answer = string.Format("\"{0}\"", this.StringValue);
                        break;
                    default:
                        answer = this.StringValue;
                        break;
                }
                // Uses the original match type so the rule is written back with the keyword it was
                // read with. Example: "csattribute drive of a* : signal is 3;" followed by a
                // newline.
                switch (m_originalMatchType)
                {
                    case MatchTypes.Case:
                        answer = string.Format("csattribute {0} of {1} : {2} is {3};{4}", m_name, m_pattern, m_class, answer, Environment.NewLine);
                        break;
                    case MatchTypes.Exact:
                        answer = string.Format("fixedattribute {0} of {1} : {2} is {3};{4}", m_name, m_pattern, m_class, answer, Environment.NewLine);
                        break;
                    case MatchTypes.NoCase:
                    default:
                        answer = string.Format("attribute {0} of {1} : {2} is {3};{4}", m_name, m_pattern, m_class, answer, Environment.NewLine);
                        break;
                }
                return answer;
            }
        }
    }
}
