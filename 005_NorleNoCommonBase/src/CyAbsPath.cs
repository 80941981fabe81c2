/*
 * Checks a string and wraps it as a canonical rooted path, returning every failure as an error
 * value rather than an exception. Create checks for empty, then for rootedness, then
 * canonicalises. An exception thrown while canonicalising is returned inside the result.
 */
using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A rooted path in canonical form (no "." or "..", no trailing separator).
    /// </summary>
    public class CyAbsPath : CySysPath
    {
        /// <summary>
        /// Private, so every instance has gone through the checks in Create.
        /// </summary>
        private CyAbsPath(string path) : base(path)
        {
        }

        public static CyRsltOrErr<CyAbsPath> Create(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return new CyRsltOrErr<CyAbsPath>(new CyErr(MiroVikResources.StringCannotBeEmpty));
            }
            if (!CyPathUtil.IsRooted(path))
            {
                return new CyRsltOrErr<CyAbsPath>(new CyErr(MiroVikResources.PathNotRooted));
            }
            try
            {
                return new CyRsltOrErr<CyAbsPath>(new CyAbsPath(CyPathUtil.Canonical(path)));
            }
            catch (Exception e)
            {
                return new CyRsltOrErr<CyAbsPath>(e);
            }
        }
    }
}
