using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace NorleNo.Framework.FindReplace
{
    /// <summary>
    /// A place in a document where a search found its text: a match in one of its blocks.
    /// </summary>
    public class CyFindReplaceLocation
    {
        private readonly Match m_match;
        private readonly bool m_expandReplacement;

        /// <summary>
        /// With <paramref name="expandReplacement"/> the replacement text may name the match's
        /// groups ($1, ${name}), as in a regular expression search.
        /// </summary>
        public CyFindReplaceLocation(CyFindReplaceBlock block, Match match, bool expandReplacement)
        {
            Block = block;
            m_match = match;
            m_expandReplacement = expandReplacement;
        }

        public CyFindReplaceBlock Block { get; private set; }

        public ICyFindReplaceDoc Document
        {
            get { return Block.Document; }
        }

        /// <summary>
        /// The offset of the match in the document's text.
        /// </summary>
        public int Offset
        {
            get { return m_match.Index; }
        }

        public int Length
        {
            get { return m_match.Length; }
        }

        public string GetReplacement(string replacement)
        {
            return m_expandReplacement ? m_match.Result(replacement) : replacement;
        }

        /// <summary>
        /// The text from <paramref name="start"/> to <paramref name="end"/> with each location (in
        /// that stretch, in order) replaced.
        /// </summary>
        public static string ReplaceIn(string text, int start, int end, IEnumerable<CyFindReplaceLocation> locations, string replacement)
        {
            StringBuilder result = new StringBuilder();
            int next = start;
            foreach (CyFindReplaceLocation location in locations)
            {
                result.Append(text, next, location.Offset - next).Append(location.GetReplacement(replacement));
                next = location.Offset + location.Length;
            }
            return result.Append(text, next, end - next).ToString();
        }
    }
}
