using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A place in a document that a status message points at: the file, a location inside it
    /// (such as "line,column") and a readable form of that location. Two locations are equal when
    /// their URIs are.
    /// </summary>
    public class CyDocLoc
    {
        private readonly string m_fileName;
        private readonly string m_info;
        private readonly string m_humanReadable;

        public CyDocLoc(string fileName, string info, string humanReadable)
        {
            m_fileName = fileName ?? string.Empty;
            m_info = info ?? string.Empty;
            m_humanReadable = humanReadable ?? string.Empty;
        }

        public string FileName { get { return m_fileName; } }

        public string Info { get { return m_info; } }

        public string HumanReadable { get { return m_humanReadable; } }

        /// <summary>
        /// The three parts escaped and joined with '|'; holds no ',' or ';', so lists of URIs can
        /// be joined with either.
        /// </summary>
        public string URI
        {
            get
            {
                return Uri.EscapeDataString(m_fileName) + "|" + Uri.EscapeDataString(m_info) + "|" +
                       Uri.EscapeDataString(m_humanReadable);
            }
        }

        public static CyDocLoc FromUri(string uri)
        {
            string[] parts = uri.Split('|');
            Func<int, string> part = i => i < parts.Length ? Uri.UnescapeDataString(parts[i]) : string.Empty;
            return new CyDocLoc(part(0), part(1), part(2));
        }

        public override bool Equals(object obj)
        {
            CyDocLoc other = obj as CyDocLoc;
            return other != null && other.URI == URI;
        }

        public override int GetHashCode()
        {
            return URI.GetHashCode();
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(m_humanReadable) ? m_fileName : m_fileName + " (" + m_humanReadable + ")";
        }
    }
}
