using System;
using System.Diagnostics;
using System.IO;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A path of the file system: absolute (CyAbsPath) or relative (CyRelPath).
    /// </summary>
    [DebuggerTypeProxy(typeof(DebugSupport.CyFileSystemPathDebugProxy))]
    public abstract class CySysPath : CyPath
    {
        protected CySysPath(string path) : base(path)
        {
        }

        public string Root
        {
            get { return Path.GetPathRoot(ToString()); }
        }

        public bool HasRoot
        {
            get { return Root.Length > 0; }
        }

        public bool HasUncRoot
        {
            get { return ToString().StartsWith(new string(DirectorySeparator, 2)); }
        }

        /// <summary>
        /// Parses the text as an absolute path when it is rooted, else as a relative one.
        /// </summary>
        public static CyRsltOrErr<CySysPath> Convert(string path)
        {
            if (!string.IsNullOrEmpty(path) && Path.IsPathRooted(CyPathUtil.MakeSlashesUniform(path)))
            {
                CyRsltOrErr<CyAbsPath> abs = CyAbsPath.Create(path);
                return abs.IsOk ? new CyRsltOrErr<CySysPath>(abs.Value) : new CyRsltOrErr<CySysPath>(abs.Error);
            }
            CyRsltOrErr<CyRelPath> rel = CyRelPath.Create(path);
            return rel.IsOk ? new CyRsltOrErr<CySysPath>(rel.Value) : new CyRsltOrErr<CySysPath>(rel.Error);
        }

        /// <summary>
        /// True when the other path lies below this one.
        /// </summary>
        public bool IsDescendant(CySysPath other)
        {
            string dir = ToString().TrimEnd(DirectorySeparator) + DirectorySeparator;
            return other.ToString().StartsWith(dir, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// This path with the relative path appended, parsed as T.
        /// </summary>
        internal CyRsltOrErr<T> AppendInternal<T>(CyRelPath relPath) where T : CySysPath
        {
            CyRsltOrErr<CySysPath> rslt = Convert(Path.Combine(ToString(), relPath.ToString()));
            if (rslt.IsNotOk)
            {
                return new CyRsltOrErr<T>(rslt.Error);
            }
            T val = rslt.Value as T;
            return val != null ? new CyRsltOrErr<T>(val) : new CyRsltOrErr<T>(new CyErr("Appending gave a path of the wrong kind: {0}", rslt.Value));
        }
    }
}
