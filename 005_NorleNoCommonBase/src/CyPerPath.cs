namespace NorleNo.Common.Base
{
    /// <summary>
    /// A path as stored in a file: relative to an anchor and possibly holding macros ("${NAME}").
    /// </summary>
    public class CyPerPath : CyPath
    {
        private CyPerPath(string path) : base(path)
        {
        }

        public static CyRsltOrErr<CyPerPath> Create(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return new CyRsltOrErr<CyPerPath>(new CyErr(MiroVikResources.StringCannotBeEmpty));
            }
            return new CyRsltOrErr<CyPerPath>(new CyPerPath(CyPathUtil.MakeSlashesUniform(path)));
        }
    }
}
