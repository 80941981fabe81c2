using System;

namespace NorleNo.Common.Base
{
    public class CyXmlDeserializationException : ApplicationException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">Message</param>
        public CyXmlDeserializationException(String message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Raised when XML holds an item version that this loader does not recognise.
    /// </summary>
    public class CyXmlUnknownVersion : CyXmlDeserializationException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CyXmlUnknownVersion()
            : base (MiroVikResources.XmlUnknownVersionDefault)
        {
            // Default to ancesor
            this.m_depth = 0;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public CyXmlUnknownVersion(String itemType, int version, int depth)
            : base(String.Format(MiroVikResources.XmlUnknownVersionCustom, itemType, version))
        {
            // Depth tells the parent/child level: 0 marks the parent, 1 a child. The parameterless
            // constructor sets 0.
            this.m_depth = depth;
        }

        // m_depth = 0 -> I am a parent
        // m_depth = 1 -> I am a child
        public int m_depth;
    }
}
