using System;
using System.Xml;


namespace NorleNo.Common.Base
{
    /// <summary>
    /// Exception that is to be thrown when a node is an unexpected type while trying to read an XML file.
    /// </summary>
    public class CyXmlUnexpectedNodeType : CyXmlDeserializationException
    {
        /// <summary>
        /// The depth of the unexpected node.
        /// </summary>
        public int m_depth;

        /// <summary>
        /// Constructor - Default.
        /// </summary>
        public CyXmlUnexpectedNodeType()
            : base(MiroVikResources.XmlUnexpectedNodeTypeDefault)
        {
            
            // A depth of zero means no node depth was given.
            m_depth = 0;
        }

        /// <summary>
        /// Constructor - Especially for <see cref="XmlReader.NodeType">NodeType</see>.
        /// </summary>
        /// <param name="found">The actual node type that was encountered.</param>
        /// <param name="expected">The node type(s) that were expected.</param>
        /// <param name="depth">The depth of the node that caused the exception to be thrown.</param>
        public CyXmlUnexpectedNodeType(string found, string expected, int depth)
            : base(String.Format(MiroVikResources.XmlUnexpectedNodeTypeCustom, found, expected))
        {
            // The depth is kept for callers; it is not part of the message text.
            m_depth = depth;
        }
    }
}
