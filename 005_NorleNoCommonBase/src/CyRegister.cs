/*
 * Models a hardware register as a named block element whose bit fields are kept in a dictionary
 * keyed by field name. Its byte size is worked out from the bit width at construction. Its symbol
 * names are the plain full and short names, with _SIZE added for the size. Fields come either from
 * the constructor or from "field" child elements during XML parsing, where the parse constructor
 * starts with an empty dictionary that ChildAddedHandler fills. Callers can then find fields by
 * name or bit position, build the reset word, or write a field value into a raw word with
 * SetField.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace NorleNo.Common.Base
{
    [CyXmlChildTypes(typeof(CyRegField))]
    [Guid("6624558F-F861-4aab-ACAA-AD3AB4463DC1")]
    [DebuggerDisplay("Name={Name} Address={Address} FieldCount={FieldCount}")]
    [CySerializable]
    [CyTypeMapper, CyXmlElementName(CyRegister.XML_ELEMENT)]
    [CyXmlUseDefaultAttrMapper]
    public class CyRegister : CyBlockElement
    {
        [CyNonSerializable]
        private const int BITS_PER_BYTE = 8;
        uint m_bitWidth; // in bits
        /// <summary>
        /// Keyed by field name; during parsing the key is the field's Name.
        /// </summary>
        CyDictionary<string, CyRegField> m_fields;
        [CyNonSerializable]
        public const string XML_ELEMENT = "register";

        public override string AddressName { get { return FullName; } }
        public override string AddressShortName { get { return ShortName; } }
        public override string SizeName { get { return FullName + "_SIZE"; } }
        public override string SizeShortName { get { return ShortName + "_SIZE"; } }

        public uint BitWidth { get { return m_bitWidth; } }
        public int FieldCount { get { return m_fields.Count; } }
        public IEnumerable<CyRegField> Fields
        {
            get
            {
                // Returns null, not an empty sequence, when no dictionary has been set.
                if (m_fields == null)
                    return null;

                return m_fields.Values;
            }
        }

        internal string ParseError { get; private set; }

        #region Serialization

        protected CyRegister(CyArchiver ar) : base(ar) { }

        #endregion Serialization

        public CyRegister(string baseName, string name, uint offset, uint bitWidth, CyDictionary<string, CyRegField> fields,
                          string desc, bool hidden)
                        : base(baseName, name, desc, offset, (uint)(bitWidth + CyRegister.BITS_PER_BYTE - 1) / CyRegister.BITS_PER_BYTE, hidden)
        {
            m_fields = fields;
            m_bitWidth = bitWidth;
        }
        protected CyRegister() : this(String.Empty, null, 0, 0, new CyDictionary<string, CyRegField>(), String.Empty, false) { }

        public CyRegField GetFieldByName(string name)
        {
            CyRegField field;
            // A name that is not found gives null rather than an exception.
            if (m_fields.TryGetValue(name, out field))
                return field;

            return null;
        }
        public CyRegField GetFieldByStartBit(int startBit)
        {
            // From is the high bit and To the low bit, and both ends count. The first field found
            // whose range holds startBit is returned, and a bit no field covers gives null.
            foreach (CyRegField fi in m_fields.Values)
            {
                if (startBit >= fi.To && startBit <= fi.From)
                    return fi;
            }

            return null;
        }
        /// <summary>
        /// This builds the register's reset word from each field's reset string. The string is
        /// written most significant bit first and is placed starting at the field's low bit To. For
        /// example, a field with To=4 and ResetValue "101" sets bits 4 and 6, giving 0x50. Any
        /// character other than '1' leaves its bit clear. Fields are OR'ed together, so bits no
        /// field covers, or a field with no reset value, stay 0.
        /// </summary>
        public uint GetResetValue()
        {
            uint value = 0;
            foreach (CyRegField fi in m_fields.Values)
            {
                if (fi.ResetValue == null)
                {
                    continue;
                }
                // Shifting by To puts the last character of the string, its least significant bit,
                // at the field's low bit.
                uint bit = (uint)1 << (int)fi.To;

                for (int i = fi.ResetValue.Length; i > 0; --i)
                {
                    char c = fi.ResetValue[i - 1];
                    if (c == '1')
                    {
                        value |= bit;
                    }
                    bit <<= 1;
                }
            }
            return value;
        }
        public byte SetField(byte curVal, CyRegField field, byte fieldVal)
        {
            // Clears the field's mask bits in curVal, then shifts fieldVal up by Offset and masks
            // it so bits outside the field are dropped. For Mask 0x30, Offset 4, curVal 0xFF and
            // fieldVal 2, the result is 0xCF | (0x30 & 0x20) = 0xEF.
            return (byte)((curVal & ~(byte)field.Mask) | ((byte)field.Mask & (fieldVal << (byte)field.Offset)));
        }
        public UInt16 SetField(ushort curVal, CyRegField field, ushort fieldVal)
        {
            // Works like the byte overload, but the value is widened to uint before the shift so
            // its high bits are kept until masking.
            return (ushort)((curVal & ~field.Mask) | (field.Mask & ((uint)fieldVal << (byte)field.Offset)));
        }
        public uint SetField(uint curVal, CyRegField field, uint fieldVal)
        {
            return (curVal & (~field.Mask)) | field.Mask & (fieldVal << (byte)field.Offset);
        }

        #region ICyBlockRegMapElement Members

        public override void Visit(ICyBlockRegMapVisitor visitor)
        {
            visitor.Visit(this);
        }

        #endregion ICyBlockRegMapElement Members

        #region XML parsing

        protected CyRegister(CyXmlParser p, XmlReader r, object parent)
                        : this()
        {
        }

        [CyXmlChildAddedHandler]
        public override bool ChildAddedHandler(CyXmlParser p, object child, string childElement)
        {
            if (childElement == "field")
            {
                var field = (CyRegField)child;
                // Each accepted field is stored under its own name, and the handler reports
                // success.
                m_fields.Add(field.Name, field);
                return true;
            }

            // Any child other than "field" aborts the parse, and the message names the element.
            CyXmlParser.AbortParser(((CyBlockRegMap.CyParserContext)p.Context).Reader,
                                    String.Format("Unexpected child element '{0}'.", childElement));
            return false;
        }

        [CyXmlAttrMapper]
        public override bool MapXmlAttribute(CyXmlParser p, XmlReader r)
        {
            // The default mapper has already filled the fields named by the attributes; any
            // attribute left over is refused.
            return false;
        }

        [CyXmlCreateHandler]
        static object CreateHandler(CyXmlParser p, XmlReader r, object parent)
        {
            return new CyRegister(p, r, parent);
        }

        #endregion XML parsing
    }
}
