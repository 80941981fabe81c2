/*
 * A list of CyBreakpoint that writes itself as one versioned type element wrapping a "breakpoints"
 * list, and reads the same shape back. ReadXml replaces the contents only when
 * ReadTypeStartElement accepts the element, and an empty element leaves the list empty. Both
 * directions use the no-count list helpers, so entries come back in the order they were written.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// The breakpoints of a project, in the order they were added. The project keeps it as its
    /// custom data and saves it with itself as XML.
    /// </summary>
    [CyTypeMapper]
    [Guid("B5E2C0A1-3D47-4C8E-9F16-2A7D90C4E853")]
    public class CyBreakpointList : List<CyBreakpoint>, IXmlSerializable
    {
        private const string ListTag = "breakpoints";

        public CyBreakpointList()
        {
        }

        public CyBreakpointList(IEnumerable<CyBreakpoint> breakpoints)
            : base(breakpoints)
        {
        }

        /// <summary>
        /// The project folder that the file names of the breakpoints are relative to.
        /// </summary>
        public string CanonicalAnchor
        {
            // Write-only: it sets the anchor on each breakpoint already in the list, and
            // breakpoints added later do not get it.
            set
            {
                foreach (CyBreakpoint bpt in this)
                {
                    bpt.CanonicalAnchor = value;
                }
            }
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            string name;
            int version;
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyBreakpointList), out name, out version))
            {
                Clear();
                if (reader.IsEmptyElement)
                {
                    CyXmlSerializableTools.ReadToContent(reader);
                    return;
                }
                CyXmlSerializableTools.ReadToContent(reader);
                CyXmlSerializableTools.ReadXmlListNoCount<CyBreakpoint>(reader, ListTag, this);
                // The list's own end tag is skipped only if the reader still stands on it; after
                // that, the type element must end.
                if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == ListTag)
                {
                    CyXmlSerializableTools.ReadToContent(reader);
                }
                CyXmlSerializableTools.CheckEndElement(reader, name);
                CyXmlSerializableTools.ReadToContent(reader);
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            // Written as version 1; ReadXml reads the version but does not branch on it.
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyBreakpointList), 1);
            CyXmlSerializableTools.WriteSerializableListNoCount(writer, ListTag, this);
            writer.WriteEndElement();
        }
    }
}
