using System;
using System.IO;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// String helpers for file system paths: uniform separators, roots, canonical form.
    /// </summary>
    public class CyPathUtil
    {
        /// <summary>
        /// The path cut to at most maxLength characters, with "..." for the middle.
        /// </summary>
        public static string ShortenPath(string path, int maxLength)
        {
            // Keeps the first folder and the end of the path: "C:\...\dir\file.c".
            if (path.Length <= maxLength)
            {
                return path;
            }
            int first = path.IndexOfAny(new[] { '/', '\\' }, 1) + 1;
            string head = first > 0 && first < maxLength / 2 ? path.Substring(0, first) : string.Empty;
            return head + "..." + path.Substring(path.Length - Math.Max(0, maxLength - head.Length - 3));
        }

        /// <summary>
        /// Turns every '/' and '\' into the platform's directory separator.
        /// </summary>
        public static string MakeSlashesUniform(string path)
        {
            if (path == null)
            {
                return null;
            }
            return path.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// The path with its "." and ".." parts resolved, e.g. "/a/b/../c" gives "/a/c".
        /// </summary>
        public static string RemoveRelatives(string path)
        {
            return Path.GetFullPath(MakeSlashesUniform(path));
        }

        /// <summary>
        /// True when the path starts with a complete root: "/" here, a drive ("C:\") or a UNC share
        /// on Windows.
        /// </summary>
        public static bool IsRooted(string path)
        {
            path = MakeSlashesUniform(path);
            if (string.IsNullOrEmpty(path) || !Path.IsPathRooted(path))
            {
                return false;
            }
            string root = Path.GetPathRoot(path);
            return Path.DirectorySeparatorChar == '/' || root.Contains(":") || root.StartsWith(@"\\");
        }

        /// <summary>
        /// True when the path is rooted, has uniform separators, no "." or ".." segments and no
        /// trailing separator.
        /// </summary>
        public static bool IsCanonical(string path)
        {
            if (!IsRooted(path) || path != MakeSlashesUniform(path))
            {
                return false;
            }
            try
            {
                return path == Canonical(path);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The canonical form of the path, taken relative to the anchor when it is not rooted.
        /// </summary>
        public string CreateCanonical(string path, string anchor, out CyErr err)
        {
            err = CyErr.Ok;
            try
            {
                path = MakeSlashesUniform(path);
                if (!Path.IsPathRooted(path))
                {
                    path = Path.Combine(MakeSlashesUniform(anchor), path);
                }
                return Canonical(path);
            }
            catch (Exception e)
            {
                err = new CyErr(e);
                return path;
            }
        }

        /// <summary>
        /// The form of a canonical path that is kept in files: relative to the anchor folder when
        /// the path lies beneath it, else the path itself.
        /// </summary>
        public string CreatePersistent(string path, string anchor)
        {
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(anchor))
            {
                return path;
            }
            string dir = Canonical(anchor) + Path.DirectorySeparatorChar;
            string file = MakeSlashesUniform(path);
            return file.StartsWith(dir, StringComparison.Ordinal) ? file.Substring(dir.Length) : path;
        }

        internal static string Canonical(string path)
        {
            string full = Path.GetFullPath(MakeSlashesUniform(path));
            string root = Path.GetPathRoot(full);
            return full.Length > root.Length ? full.TrimEnd(Path.DirectorySeparatorChar) : full;
        }
    }
}
