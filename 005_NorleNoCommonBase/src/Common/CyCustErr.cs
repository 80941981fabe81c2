using System;
using System.Diagnostics;

namespace NorleNo.Extensions.Common
{
    /// <summary>
    /// The result of an extension's operation: error id 0 is success, anything else an error with
    /// its message, stack trace and wrapped exception.
    /// </summary>
    public class CyCustErr
    {
        private CyCustErr(int errorId, StackTrace stackTrace, Exception wrappedException, string message)
        {
            ErrorId = errorId;
            StackTrace = stackTrace;
            WrappedException = wrappedException;
            Message = message;
        }

        public int ErrorId { get; private set; }
        public StackTrace StackTrace { get; private set; }
        public Exception WrappedException { get; private set; }
        public string Message { get; private set; }

        public bool IsOK { get { return ErrorId == 0; } }
        public bool IsNotOK { get { return ErrorId != 0; } }

        public static CyCustErr CreateFromCyErr(int errorId, StackTrace stackTrace, Exception wrappedException, string message)
        {
            return new CyCustErr(errorId, stackTrace, wrappedException, message);
        }
    }
}
