/*
 * Wraps a path string and answers questions about it through the System.IO.Path helpers, splitting
 * on the platform separator. The constructor is protected and stores the text unchanged, so
 * derived types decide how it is normalised. Equality, hashing and both operators compare the
 * stored text ordinally ignoring case: "A/b" equals "a/B", but "a/b" and "a//b" differ.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A path held as text with uniform separators; equal when the texts are equal ignoring case.
    /// </summary>
    [DebuggerTypeProxy(typeof(DebugSupport.CyFileNameDebugProxy))]
    public abstract class CyPath
    {
        private readonly string m_path;

        protected CyPath(string path)
        {
            m_path = path;
        }

        public char DirectorySeparator
        {
            get { return Path.DirectorySeparatorChar; }
        }

        /// <summary>
        /// The parts between separators; a root gives a first empty part ("/a" gives "", "a") or
        /// the drive ("C:").
        /// </summary>
        public IEnumerable<string> Segments
        {
            // Splits on the separator only, so an empty path gives one empty segment and a
            // trailing separator gives a trailing empty segment.
            get { return m_path.Split(DirectorySeparator); }
        }

        public string DirectoryName
        {
            get { return Path.GetDirectoryName(m_path); }
        }

        public string FileName
        {
            get { return Path.GetFileName(m_path); }
        }

        public string Extension
        {
            get { return Path.GetExtension(m_path); }
        }

        public string FileNameWithoutExtension
        {
            get { return Path.GetFileNameWithoutExtension(m_path); }
        }

        public bool HasExtension
        {
            get { return Path.HasExtension(m_path); }
        }

        public override string ToString()
        {
            return m_path;
        }

        public override bool Equals(object obj)
        {
            CyPath other = obj as CyPath;
            return other != null && string.Equals(m_path, other.m_path, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            // Uses the same case-insensitive comparer as Equals, so paths that are equal also hash
            // alike.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(m_path);
        }

        public static bool operator ==(CyPath a, CyPath b)
        {
            // Two nulls are equal; a null on either side alone is unequal, without calling Equals
            // on a null reference.
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(CyPath a, CyPath b)
        {
            return !(a == b);
        }
    }
}
