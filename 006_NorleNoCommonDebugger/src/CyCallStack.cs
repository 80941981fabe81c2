using System;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// One frame of the call stack of a halted target, level 0 being the innermost. FileName is
    /// empty when the frame has no source.
    /// </summary>
    public class CyCallStack
    {
        public CyCallStack(int level, String fileName, int lineNumber, String functionName, UInt64 address)
        {
            Level = level;
            FileName = fileName ?? String.Empty;
            LineNumber = lineNumber;
            FunctionName = functionName ?? String.Empty;
            Address = address;
        }

        public int Level { get; private set; }

        public String FileName { get; private set; }

        public int LineNumber { get; private set; }

        public String FunctionName { get; private set; }

        public UInt64 Address { get; private set; }
    }
}
