using System.Diagnostics;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
    // Expression type that describes string values
    //
    [CySerializable(Version = 1u)]
    [CyTypeMapperAttribute]
    [DebuggerDisplay("Name={Name}")]
    [Guid("E12789D1-997E-43a5-8523-55DD70E5B940")]
    internal class CyExprTypeString : CyExprType
    {
        public const string NAME = "string";

        public CyExprTypeString(CyExprTypeMgr typeMgr)
            : base(CyExprKind.STRING, NAME, typeMgr)
        {
        }

        protected CyExprTypeString(CyArchiver ar)
            : base(ar)
        {
        }

        // Converts a value to its string form
        //
        // @param src - the value to convert
        // @return - the converted value, null if the value cannot be converted
        //
        public override object ConvertValue(object src)
        {
            // The checks are ordered: strings pass through unchanged, and booleans use the shared
            // bool text before the general ToString fallback is reached.
            if (src is string)
            {
                return src;
            }

            if (src is bool)
            {
                return CyExprTypeBool.GetBoolStr((bool)src);
            }

            // Null and CyErr values are rejected here and fall through to the conversion error.
            if (!(src is CyErr) && src != null)
            {
                return src.ToString();
            }

            ConversionError(src);
            return null;
        }

        public override bool IsOfType(object obj)
        {
            return obj is string;
        }
    }
}
