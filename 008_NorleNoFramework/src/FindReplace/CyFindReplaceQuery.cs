using System.Text;
using System.Text.RegularExpressions;

namespace NorleNo.Framework.FindReplace
{
    /// <summary>
    /// What a find or replace looks for, where, and how: the text of the find and replace window.
    /// </summary>
    public class CyFindReplaceQuery
    {
        public string FindWhat { get; set; }

        public string ReplaceWith { get; set; }

        public CyFindReplaceSearchOptions Options { get; set; }

        public CyFindReplaceUseType UseType { get; set; }

        public CyFindReplaceResultOptions ResultOptions { get; set; }

        public ICyFindReplaceScope Scope { get; set; }

        public bool HasOption(CyFindReplaceSearchOptions option)
        {
            return (Options & option) != 0;
        }

        /// <summary>
        /// The expression that matches what is looked for. Wildcards: * any text on a line, ? one
        /// character, # one digit, [set] and [!set] one character in or not in the set. Throws
        /// ArgumentException for a regular expression that is not valid.
        /// </summary>
        public Regex CreateRegex()
        {
            string pattern = UseType == CyFindReplaceUseType.REGEX ? FindWhat :
                             UseType == CyFindReplaceUseType.WILDCARD ? WildcardToRegex(FindWhat) : Regex.Escape(FindWhat);
            if (HasOption(CyFindReplaceSearchOptions.MATCH_WHOLE_WORD))
            {
                pattern = @"(?<!\w)(?:" + pattern + @")(?!\w)";
            }
            RegexOptions options = RegexOptions.Multiline | RegexOptions.CultureInvariant;
            if (!HasOption(CyFindReplaceSearchOptions.MATCH_CASE))
            {
                options |= RegexOptions.IgnoreCase;
            }
            return new Regex(pattern, options);
        }

        private static string WildcardToRegex(string wildcard)
        {
            StringBuilder pattern = new StringBuilder();
            bool inSet = false;
            for (int i = 0; i < wildcard.Length; i++)
            {
                char c = wildcard[i];
                if (inSet)
                {
                    pattern.Append(c == '\\' ? @"\\" : c.ToString());
                    inSet = c != ']';
                }
                else if (c == '[' && wildcard.IndexOf(']', i) > i)
                {
                    inSet = true;
                    pattern.Append('[');
                    if (i + 1 < wildcard.Length && wildcard[i + 1] == '!')
                    {
                        pattern.Append('^');
                        i++;
                    }
                }
                else
                {
                    pattern.Append(c == '*' ? ".*" : c == '?' ? "." : c == '#' ? @"\d" : Regex.Escape(c.ToString()));
                }
            }
            return pattern.ToString();
        }
    }
}
