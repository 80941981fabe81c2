using System;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// A location reported by the back end for a breakpoint or for where the target stopped.
    /// DATA_ERROR marks a breakpoint the back end could not place.
    /// </summary>
    public class CyReturnedBreakPoint
    {
        public static readonly CyReturnedBreakPoint DATA_ERROR = new CyReturnedBreakPoint(null, 0, null, 0);

        public CyReturnedBreakPoint(String fileName, int lineNumber, String functionName, UInt64 address)
        {
            FileName = fileName;
            LineNumber = lineNumber;
            FunctionName = functionName;
            Address = address;
        }

        public String FileName { get; private set; }

        public int LineNumber { get; private set; }

        public String FunctionName { get; private set; }

        public UInt64 Address { get; private set; }
    }
}
