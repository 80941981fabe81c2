using System;
using System.Xml; 

namespace NorleNo.Common.Base
{
    /// <summary>
    /// object for marking a position in a preset stream
    /// </summary>
    public class CyXmlSubtreeMarker
    {
        private XmlReader m_reader;
        private int m_initialDepth;

        /// <summary>
        /// constructor - takes in the reader and records the initial position of the reader
        /// </summary>
        /// <param name="reader">the XMLreader</param>
        public CyXmlSubtreeMarker(XmlReader reader)
        {
            m_reader = reader;
            // Stores one level above the starting depth, so IsDone turns true once the reader
            // climbs out of the element it started on.
            m_initialDepth = reader.Depth - 1;
        }

        /// <summary>
        /// checks whether subtree is done being parsed
        /// </summary>
        /// <returns>true if it's done</returns>
        /// <remarks>
        /// our xml parser should always go into subtree or move to next element i.e always move forward
        /// if we dont move forward our stream is corrupt hence leads to an infinite loop
        /// so we do a EOF check just in case
        /// </remarks>
        public bool IsDone()
        {
            // EOF guards against a loop that never ends on a truncated stream.
            return m_reader.EOF || m_reader.Depth == m_initialDepth;
        }
    }

    /// <summary>
    /// XML deserialization error, when the version information of a type is malformed
    /// </summary>
    public class CyXmlIllFormedVersionException : CyXmlDeserializationException
    {
        /// <summary>
        /// Depth in the XML stream where the bad version was found; 0 when not given.
        /// </summary>
        public int m_depth;

        /// <summary>
        /// default constructor
        /// </summary>
        public CyXmlIllFormedVersionException() : base(CyCmBaseResources.XmlVersionInfoMalformedDefault)
        {
            m_depth = 0;
        }
        /// <summary>
        /// constructor taking in xml type, version and depth
        /// </summary>
        /// <param name="type">type that was not deserialized</param>
        /// <param name="version">the malformed version</param>
        /// <param name="depth">the depth in the xml data stream</param>
        public CyXmlIllFormedVersionException(string type, string version, int depth) :
            base(String.Format(CyCmBaseResources.XmlVersionInfoMalformedCustom, type, version))
        {
            m_depth = depth;
        }
    }
    

}
