/*
 * Checks text as a relative path and returns either a CyRelPath or an error instead of throwing;
 * the private constructor makes Create the only way in.
 */
using System.IO;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A path relative to some directory, with uniform separators and no trailing separator.
    /// </summary>
    public class CyRelPath : CySysPath
    {
        private CyRelPath(string path) : base(path)
        {
        }

        public static CyRsltOrErr<CyRelPath> Create(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return new CyRsltOrErr<CyRelPath>(new CyErr(MiroVikResources.StringCannotBeEmpty));
            }
            // Separators are made uniform first, so the rooted test and the trimming below see one
            // kind of separator.
            path = CyPathUtil.MakeSlashesUniform(path);
            if (Path.IsPathRooted(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return new CyRsltOrErr<CyRelPath>(new CyErr(MiroVikResources.PathInvalid, path));
            }
            string trimmed = path.TrimEnd(Path.DirectorySeparatorChar);
            // Trailing separators are trimmed ("a/b/" gives "a/b"); if trimming would leave
            // nothing, the text is kept as it was, so the stored path is never empty.
            return new CyRsltOrErr<CyRelPath>(new CyRelPath(trimmed.Length > 0 ? trimmed : path));
        }
    }
}
