using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Thrown when a type's GUID attribute is missing, or an element's guid names another type.
    /// </summary>
    public class CyXmlInvalidGuidAttr : CyXmlDeserializationException
    {
        /// <summary>
        /// The depth of the element, 0 when not known.
        /// </summary>
        public int m_depth;

        public CyXmlInvalidGuidAttr()
            : base("Missing or invalid GUID attribute.")
        {
        }

        public CyXmlInvalidGuidAttr(string expectedType, int depth)
            : base(String.Format("Missing or invalid GUID attribute at depth {1}; expected type {0}.", expectedType, depth))
        {
            m_depth = depth;
        }
    }
}
