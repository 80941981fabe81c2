using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Error raised by the archiver and its descriptors while writing, reading or cloning.
    /// </summary>
    public class CySerializationException : Exception
    {
        public CySerializationException(string message) : base(message) { }

        public CySerializationException(string message, Exception innerException) : base(message, innerException) { }
    }
}
