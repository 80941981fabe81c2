/*
 * A list of watch expressions stored as a versioned type element holding a "watches" string list.
 * ReadXml clears and refills the list only when ReadTypeStartElement accepts the element, and
 * returns early on an empty element. Otherwise it reads the strings, steps past the list's end,
 * checks the type's end tag and moves on to the next content. WriteXml writes version 1 and the
 * strings in order, then closes the element.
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
    /// The expressions of the watch windows of a project, saved with the project as XML.
    /// </summary>
    [CyTypeMapper]
    [Guid("6C1F8E27-94B3-4D05-A2E8-0F5B3C7D9A16")]
    public class CyWatchedVariableList : List<string>, IXmlSerializable
    {
        private const string ListTag = "watches";

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            string name;
            int version;
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyWatchedVariableList), out name, out version))
            {
                Clear();
                if (reader.IsEmptyElement)
                {
                    CyXmlSerializableTools.ReadToContent(reader);
                    return;
                }
                CyXmlSerializableTools.ReadToContent(reader);
                AddRange(CyXmlSerializableTools.ReadStringListNoCount(reader, ListTag));
                // Unlike CyBreakpointList, this step is taken without checking that the reader
                // stands on the list's end tag.
                CyXmlSerializableTools.ReadToContent(reader);
                CyXmlSerializableTools.CheckEndElement(reader, name);
                CyXmlSerializableTools.ReadToContent(reader);
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyWatchedVariableList), 1);
            CyXmlSerializableTools.WriteStringListNoCount(writer, ListTag, this);
            writer.WriteEndElement();
        }
    }
}
