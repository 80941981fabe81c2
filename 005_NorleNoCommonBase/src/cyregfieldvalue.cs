/*
 * CyRegFieldValue holds a named unsigned value with a description and a bit width. It is built
 * from XML: CreateHandler makes an instance with name and value cleared. MapXmlAttribute then
 * handles one attribute per call, filling the name, the description, and the value parsed from a
 * string of binary digits. Visit passes the instance to a block register map visitor.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing.Design;
using NorleNo.Common.Base;
using NorleNo;





namespace NorleNo.Common.Base
{
    [CyXmlElementName(XML_ELEMENT)]
    [Guid("3ADC5A4B-6C60-4efd-80D4-AFADC5ACB00E")]
    [CySerializable]
    [CyTypeMapperAttribute]
    [System.Diagnostics.DebuggerDisplay("Name={Name} Value={Value}")]
    public class CyRegFieldValue : ICyXmlAttrMapper, ICyBlockRegMapVisitable
    {
        public string Name 
        {
            get { return m_name; }
        }

        public UInt32 Value 
        {
            get { return m_value; }
        }

        public string Desc
        {
            get { return m_desc; }
        }

        [CyNonSerializable]
        public const string XML_ELEMENT = "value";

        /// <summary>
        /// Bit width of the value, taken from the number of binary digits in the XML attribute and
        /// not from the value's magnitude.
        /// </summary>
        internal uint Width
        {
            get { return m_width; }
            set { m_width = value; }
        }

        /// <summary>
        /// Serialization constructor; it assigns no fields, so they keep their defaults.
        /// </summary>
        protected CyRegFieldValue(CyArchiver ar)
            : base()
        {
        }


        public CyRegFieldValue(string name, uint value, string desc )
        {
            m_desc = desc;
            m_name = name;
            m_value = value;
        
        }
        protected CyRegFieldValue()
            : this(null, 0,  string.Empty)
        {
        }
        
 
       
        /// <summary>
        /// XML construction path; the description is not assigned here and stays null until a
        /// "desc" attribute is mapped.
        /// </summary>
        CyRegFieldValue(CyXmlParser p, XmlReader r, object parent)
        {
            m_name = null;
            m_value = 0;
        }
        
        [CyXmlAttrMapper()]
        bool ICyXmlAttrMapper.MapXmlAttribute(CyXmlParser p, XmlReader r)
        {
            switch (r.Name)
            {
                case "name":
                    m_name = r.Value;
                    break;
                case XML_ELEMENT:
                    {
                        // Reset before accumulating so the value is built only from this
                        // attribute's digits.
                        m_value = 0;
                        Convert.ToUInt32(r.Value, 2);
                        
                        for (int i = 0; i < r.Value.Length; i++)
                        {
                       
                            if (r.Value[i] == '0')
                                continue;
                             
                            else if (r.Value[i] == '1')
                            {
                                // Each '1' adds the power of two for its position from the right;
                                // "101" gives 4 + 1 = 5 and a Width of 3.
                                m_value += (uint) 1 << (r.Value.Length - 1 - i);
                            }
                            else
                            {
                                // On a character other than '0' or '1' the value is cleared and
                                // parsing is aborted; Width keeps its previous value.
                                m_value = 0;
                                CyXmlParser.AbortParser(r, string.Format("invalid binary number '{0}'", r.Value));
                                return false;
                            }
                        }
                        // Leading zeros count toward the width, so "0011" gives a value of 3 and a
                        // Width of 4.
                        Width = (uint) r.Value.Length;
                        break;
                    }
                case "desc":
                    m_desc = r.Value;
                    break;
                // Any attribute name other than name, value or desc aborts parsing.
                default:
                    CyXmlParser.AbortParser(r, string.Format("Unexpected attribute '{0}'.", r.Name));
                    return false;
            }

            return true;
        }
        [CyXmlCreateHandler()]
        private static object CreateHandler(CyXmlParser p, XmlReader r, object parent)
        {
            return new CyRegFieldValue(p, r, parent);
        }

        #region MapV2
        // Read-only fields
        private string m_name;
        private UInt32 m_value;
        private string m_desc;
        private uint m_width;

        #endregion

        public void Visit(ICyBlockRegMapVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
