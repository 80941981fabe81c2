/*
 * Converts between CyErr and CyCustErr in both directions by passing the same four values (error
 * id, stack trace, wrapped exception, message) to the other type's factory method.
 */
using NorleNo.Common.Base;
using NorleNo.Extensions;
using NorleNo.Extensions.Common;

namespace NorleNo.Framework
{
    public static class CyCustHost
    {
        public static CyErr CreateCyErr(CyCustErr err)
        {
            return CyErr.pvt_MakeErr(err.ErrorId, err.StackTrace, err.WrappedException, err.Message);
        }
        public static CyCustErr CreateCyCustErr(CyErr err)
        {
            return CyCustErr.CreateFromCyErr(err.ErrorId, err.StackTrace, err.WrappedException, err.Message);
        }
    }
}
