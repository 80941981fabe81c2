using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Ends a CyXmlParser run; the message carries the location ("error at (line:offset): ...").
    /// </summary>
    public class CyXmlParserAbortException : Exception
    {
        public CyXmlParserAbortException(string msg, Exception inner)
            : base(msg, inner)
        {
        }
    }
}
