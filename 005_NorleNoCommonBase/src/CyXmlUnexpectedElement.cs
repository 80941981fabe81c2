using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Thrown when an XML reader meets an element other than the one expected.
    /// </summary>
    public class CyXmlUnexpectedElement : CyXmlDeserializationException
    {
        /// <summary>
        /// The depth of the unexpected element.
        /// </summary>
        public int m_depth;

        public CyXmlUnexpectedElement(string found, string expected, int depth)
            : base(String.Format("Unexpected element <{0}> at depth {2}; expected <{1}>.", found, expected, depth))
        {
            m_depth = depth;
        }
    }
}
