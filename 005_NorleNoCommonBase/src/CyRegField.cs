/*
 * Describes one bit field of a register: its name, a bit range given by two end positions in
 * either order, reset value, access mode, description and a set of named values keyed by name.
 * Instances are built either directly or by the XML parser, which creates them through the static
 * create handler and passes each "value" child element to the child-added handler to be filed
 * under its name. Width, Offset and Mask derive the field's placement from the two end positions,
 * and Visit hands the field to a register map visitor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;

using NorleNo.Common.Base;

namespace NorleNo.Common.Base
{
    [DebuggerDisplay("Name={Name} From={From} To={To} RegFieldValueCount={RegFieldValueCount}")]
    [Guid("35756C70-98AD-4c10-B8F2-0C5E1B48E1E3")]
    [CySerializable]
    [CyTypeMapper]
    [CyXmlElementName("field")]
    [CyXmlUseDefaultAttrMapper]
    [CyXmlChildTypes(new Type[] { typeof(CyRegFieldValue) })]
    public class CyRegField : ICyXmlChildAddedHandler, ICyXmlAttrMapper, ICyBlockRegMapVisitable
    {
        [CyNonSerializable]
        public const string XML_ELEMENT = "field";

        private string m_name;
        // The two end bit positions; either may be the larger, so placement is read through Offset
        // and Width rather than by treating From as the low bit.
        private uint m_from;
        private uint m_to;
        private string m_reset;
        private CyRegisterAccess m_access;
        // Named values keyed by their Name, supplied by the constructor or added by parsed "value"
        // children; the archiver constructor leaves it null.
        private CyDictionary<String, CyRegFieldValue> m_values;
        private string m_desc;
        private bool m_hidden;
        // Chooses how GenerateInclude treats this field; set to DEFAULT by the main constructor.
        protected CyBlockElement.CyAllowInclude m_allowInclude;

        public string Name
        {
            get
            {
                return m_name;
            }
        }

        public uint From
        {
            get
            {
                return m_from;
            }
        }

        public uint To
        {
            get
            {
                return m_to;
            }
        }

        public string ResetValue
        {
            get
            {
                return m_reset;
            }
        }

        public CyRegisterAccess Access
        {
            get
            {
                return m_access;
            }
        }

        private bool TRMHidden
        {
            get
            {
                return m_hidden;
            }
        }

        // DEFAULT includes the field unless it is hidden, FORCE_ALLOW always includes it, and any
        // other setting excludes it.
        public bool GenerateInclude
        {
            get
            {
                if (AllowInclude == CyBlockElement.CyAllowInclude.DEFAULT)
                {
                    return !TRMHidden;
                }
                else if (AllowInclude == CyBlockElement.CyAllowInclude.FORCE_ALLOW)
                {
                    return true;
                }
                return false;
            }
        }


        private CyBlockElement.CyAllowInclude AllowInclude
        {
            get
            {
                return m_allowInclude;
            }
        }
        

        // Lowest bit of the field whichever end holds it, so From=7, To=4 and From=4, To=7 both
        // give 4.
        public uint Offset
        {
            get
            {
                return Math.Min(m_from, m_to);
            }
        }

        // Width is shifted as a 64-bit long so a 32-bit-wide field still works: 1L<<32 minus 1 is
        // 0xFFFFFFFF, whereas an int shift by 32 would wrap to a shift of 0. Example: From=7, To=4
        // gives Width 4 and Offset 4, so ((1<<4)-1)<<4 = 0xF0.
        public uint Mask
        {
            get
            {
                // 8051 language won't shift the full 32 bits, so we'll expand it here and pass it
                // on is a literal for consistency and dead-stripping later.
                return ((uint)((0x01L << (int)Width) - 1) << (int)Offset);
            }
        }

        public string Desc
        {
            get
            {
                return m_desc;
            }
        }

        // Inclusive bit count, so a single-bit field with From=To=5 has Width 1, and From=0, To=31
        // has Width 32.
        public uint Width
        {
            get
            {
                if (m_from < m_to)
                {
                    return m_to - m_from + 1;
                }
                else
                {
                    return m_from - m_to + 1;
                }
            }
        }

        public int RegFieldValueCount
        {
            get
            {
                return m_values.Count;
            }
        }

        // Returns the dictionary's live values view, so later additions show up through it; null
        // when there is no dictionary.
        public IEnumerable<CyRegFieldValue> RegFieldValues
        {
            get
            {
                // none yet
                if (m_values == null)
                {
                    return null;
                }
                // simpler assignment
                return m_values.Values;
            }
        }

        // Sets nothing, so every field keeps its default (null name, null values, zero range).
        protected CyRegField(CyArchiver ar)
        {
        }

        public CyRegField(string name, uint from, uint to, CyRegisterAccess access, CyDictionary<String, CyRegFieldValue> values, string desc)
        {
            m_desc = desc;
            m_name = name;
            m_from = from;
            m_to = to;
            m_access = access;
            m_values = values;
            m_hidden = false;
            m_allowInclude = CyBlockElement.CyAllowInclude.DEFAULT;
        }

        // Starts from an unnamed field at bits 0..0, read-write, with an empty value dictionary
        // and empty description.
        protected CyRegField()
            : this(null, 0, 0, CyRegisterAccess.RW, new CyDictionary<String, CyRegFieldValue>(), String.Empty)
        {
        }

        // Looks the value up by name and returns null, rather than throwing, when no value of that
        // name exists.
        public CyRegFieldValue GetRegFieldValue(string name)
        {
            CyRegFieldValue regFieldValue;

            if(m_values.TryGetValue(name, out regFieldValue))
            {
                return regFieldValue;
            }

            return null;
        }

        // Ignores the parser, reader and parent; the object starts from the default state and its
        // named values arrive later through the child-added handler.
        protected CyRegField(CyXmlParser p, XmlReader r, object parent)
            : this()
        {
        }

        #region ICyXmlChildAddedHandler Members

        // Accepts only "value" children, which are cast to CyRegFieldValue and filed under their
        // own Name; any other element aborts the parse through the reader held in the parser
        // context and reports false.
        [CyXmlChildAddedHandler]
        bool ICyXmlChildAddedHandler.ChildAddedHandler(CyXmlParser p, object child, string childElement)
        {
            if (childElement != null && childElement == "value")
            {
                CyRegFieldValue val = (CyRegFieldValue)child;
                m_values.Add(val.Name, val);
                return true;
            }
            else
            {
                CyXmlParser.AbortParser(((CyBlockRegMap.CyParserContext)p.Context).Reader, String.Format("Unexpected child element '{0}'.", childElement));
                return false;
            }
        }


        #endregion

        #region ICyXmlAttrMapper Members

        // Maps no attribute itself and reports false for every attribute it is offered.
        [CyXmlAttrMapper]
        bool ICyXmlAttrMapper.MapXmlAttribute(CyXmlParser p, XmlReader r)
        {
            return false;
        }

        #endregion

        #region ICyXmlCreateHandler Members

        // Entry point the XML parser calls to create the object for a "field" element.
        [CyXmlCreateHandler]
        static private object CreateHandler(CyXmlParser p, XmlReader r, object parent)
        {
            return new CyRegField(p, r, parent);
        }

        #endregion

        #region ICyBlockRegMapVisitable Members

        // Double dispatch: the visitor's overload for CyRegField receives this field.
        public void Visit(ICyBlockRegMapVisitor visitor)
        {
            visitor.Visit(this);
        }

        #endregion
    }
}
