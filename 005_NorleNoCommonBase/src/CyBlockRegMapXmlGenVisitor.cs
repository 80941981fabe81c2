/*
 * Walks a register map and writes it back as namespaced XML, one element per node, nested as in
 * the map: block instances, registers, fields, field values and memories. Unlike the DDF and SVD
 * writers, it writes every node, including those marked not to generate an include. It also
 * records the hidden, visible and naming flags. Blocks, registers and memories share their common
 * attributes through WriteElementAttrs.
 */
using System.Globalization;
using System.Xml;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Writes a register map as the XML that CyBlockRegMap.Parse reads: each attribute is named
    /// after the field it fills (name, desc, baseAddr, size, bitWidth, from, to, access ...).
    /// </summary>
    internal class CyBlockRegMapXmlGenVisitor : ICyBlockRegMapVisitor
    {
        /// <summary>
        /// Namespace of every element written here.
        /// </summary>
        public const string NAMESPACE_URI = "http://cypress.com/xsd/cyblockregmap";

        private readonly CyBlockRegMap m_map;
        private readonly XmlWriter m_writer;

        public CyBlockRegMapXmlGenVisitor(CyBlockRegMap map, XmlWriter writer)
        {
            m_map = map;
            m_writer = writer;
        }

        public void Run()
        {
            m_writer.WriteStartDocument();
            m_map.Visit(this);
            m_writer.WriteEndDocument();
            m_writer.Flush();
        }

        private static string Hex(uint v)
        {
            // Hex without padding, so 255 gives 0xFF and 0 gives 0x0, unlike the eight digits of
            // the SVD writer.
            return "0x" + v.ToString("X", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// name, baseAddr and size are always written; desc is written only when non-empty and
        /// hidden only when true.
        /// </summary>
        private void WriteElementAttrs(CyBlockElement e)
        {
            m_writer.WriteAttributeString("name", e.Name);
            if (!string.IsNullOrEmpty(e.Desc))
            {
                m_writer.WriteAttributeString("desc", e.Desc);
            }
            m_writer.WriteAttributeString("baseAddr", Hex(e.Address));
            m_writer.WriteAttributeString("size", Hex(e.Size));
            if (e.Hidden)
            {
                m_writer.WriteAttributeString("hidden", "true");
            }
        }

        public void Visit(CyBlockRegMap blockRegMap)
        {
            m_writer.WriteStartElement(CyBlockRegMap.XML_ELEMENT_NAME, NAMESPACE_URI);
            foreach (CyBlockInst b in blockRegMap.Blocks)
            {
                b.Visit(this);
            }
            m_writer.WriteEndElement();
        }

        public void Visit(CyBlockInst blockInst)
        {
            m_writer.WriteStartElement(CyBlockInst.XML_ELEMENT, NAMESPACE_URI);
            WriteElementAttrs(blockInst);
            // The three flags are always written, as "true" or "false".
            m_writer.WriteAttributeString("visible", blockInst.Visible ? "true" : "false");
            m_writer.WriteAttributeString("unique_name_space", blockInst.UniqueNameSpace ? "true" : "false");
            m_writer.WriteAttributeString("generate_name", blockInst.GenerateName ? "true" : "false");
            foreach (CyBlockElement e in blockInst.Elements)
            {
                e.Visit(this);
            }
            m_writer.WriteEndElement();
        }

        public void Visit(CyRegister register)
        {
            m_writer.WriteStartElement(CyRegister.XML_ELEMENT, NAMESPACE_URI);
            WriteElementAttrs(register);
            m_writer.WriteAttributeString("bitWidth", register.BitWidth.ToString(CultureInfo.InvariantCulture));
            foreach (CyRegField f in register.Fields)
            {
                f.Visit(this);
            }
            m_writer.WriteEndElement();
        }

        public void Visit(CyRegField regField)
        {
            m_writer.WriteStartElement(CyRegField.XML_ELEMENT, NAMESPACE_URI);
            m_writer.WriteAttributeString("name", regField.Name);
            // from and to are written as the field holds them.
            m_writer.WriteAttributeString("from", regField.From.ToString(CultureInfo.InvariantCulture));
            m_writer.WriteAttributeString("to", regField.To.ToString(CultureInfo.InvariantCulture));
            // The access value is written by its enum name.
            m_writer.WriteAttributeString("access", regField.Access.ToString());
            // Only null leaves reset out; an empty string is still written.
            if (regField.ResetValue != null)
            {
                m_writer.WriteAttributeString("reset", regField.ResetValue);
            }
            if (!string.IsNullOrEmpty(regField.Desc))
            {
                m_writer.WriteAttributeString("desc", regField.Desc);
            }
            foreach (CyRegFieldValue v in regField.RegFieldValues)
            {
                v.Visit(this);
            }
            m_writer.WriteEndElement();
        }

        public void Visit(CyRegFieldValue regFieldValue)
        {
            m_writer.WriteStartElement(CyRegFieldValue.XML_ELEMENT, NAMESPACE_URI);
            m_writer.WriteAttributeString("name", regFieldValue.Name);
            // The value is written in binary and left-padded to the field's Width, so value 5 with
            // Width 4 gives "0101"; a value with more digits than Width is written in full.
            string bits = System.Convert.ToString(regFieldValue.Value, 2);
            m_writer.WriteAttributeString(CyRegFieldValue.XML_ELEMENT, bits.PadLeft((int)regFieldValue.Width, '0'));
            if (!string.IsNullOrEmpty(regFieldValue.Desc))
            {
                m_writer.WriteAttributeString("desc", regFieldValue.Desc);
            }
            m_writer.WriteEndElement();
        }

        public void Visit(CyMemory memory)
        {
            // A memory has the shared attributes plus bitWidth, and no child elements.
            m_writer.WriteStartElement(CyMemory.XML_ELEMENT, NAMESPACE_URI);
            WriteElementAttrs(memory);
            m_writer.WriteAttributeString("bitWidth", memory.BitWidth.ToString(CultureInfo.InvariantCulture));
            m_writer.WriteEndElement();
        }
    }
}
