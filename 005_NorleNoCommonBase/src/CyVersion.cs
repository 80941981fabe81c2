/*
 * Holds a major and minor number, parses them from text and renders them in three formats.
 * Ordering compares major first, then minor, and equality and hashing follow that ordering.
 */
using System;
using System.Text.RegularExpressions;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A component version: major and minor number, 0.0 by default.
    /// </summary>
    [CySerializable(Version = 1)]
    public class CyVersion : IComparable<CyVersion>
    {
        /// <summary>
        /// Anchored pattern: an optional "v" in any case, digits, a dot or underscore, digits;
        /// "2.10.1" and "v2" do not match.
        /// </summary>
        private static readonly Regex m_format = new Regex(@"^v?(\d+)[._](\d+)$", RegexOptions.IgnoreCase);

        private int m_major;
        private int m_minor;

        public CyVersion() : this(0, 0)
        {
        }

        public CyVersion(int major, int minor)
        {
            m_major = major;
            m_minor = minor;
        }

        public int Major { get { return m_major; } }

        public int Minor { get { return m_minor; } }

        /// <summary>
        /// Parses "2.10", "2_10" or "v2_10"; null when the text is no version.
        /// </summary>
        public static CyVersion Create(string text)
        {
            // Null text never matches; other text is trimmed first, so " 2.1 " parses.
            Match m = text == null ? Match.Empty : m_format.Match(text.Trim());
            // Digit runs beyond the int range make int.Parse throw OverflowException rather than
            // return null.
            return m.Success ? new CyVersion(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value)) : null;
        }

        /// <summary>
        /// The suffix of a component name, e.g. "_v2_10".
        /// </summary>
        public string AsComponentVersion { get { return string.Format("_v{0}_{1}", m_major, m_minor); } }

        public string AsBracketedString { get { return string.Format("[v{0}.{1}]", m_major, m_minor); } }

        public string AsDottedString { get { return string.Format("{0}.{1}", m_major, m_minor); } }

        public int CompareTo(CyVersion other)
        {
            if (other == null)
            {
                // Any version ranks above null.
                return 1;
            }
            int result = m_major.CompareTo(other.m_major);
            // Numbers compare as integers: 2.10 against 2.9 has equal majors and 10 > 9, so 2.10
            // is the newer.
            return result != 0 ? result : m_minor.CompareTo(other.m_minor);
        }

        public override bool Equals(object obj)
        {
            CyVersion other = obj as CyVersion;
            return other != null && CompareTo(other) == 0;
        }

        public override int GetHashCode()
        {
            // Equal versions hash alike, e.g. 1.5 gives 1005; once minor reaches 1000 different
            // versions can share a hash (0.1000 and 1.0).
            return m_major * 1000 + m_minor;
        }

        public override string ToString()
        {
            return AsDottedString;
        }
    }
}
