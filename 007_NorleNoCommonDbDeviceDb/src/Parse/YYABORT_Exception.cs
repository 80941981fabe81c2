/*
 * Declares an exception type that carries no message or data and has only a parameterless
 * constructor.
 */
using System;

namespace NorleNo.Common.Db.DeviceDb.Parse
{
    public class YYABORT_Exception : Exception
    {
        public YYABORT_Exception()
        {
        }
    }
}
