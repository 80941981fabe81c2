/*
 * Describes one memory region of a block register map, with a base address, a size and a bit
 * width. Its address and size symbol names end in _MBASE and _MSIZE, which sets them apart from
 * register names. During XML reading, the create handler builds an empty instance through the
 * parser constructor and the default attribute mapper fills it. Both handlers refuse anything left
 * over, so a memory element accepts no child elements.
 */
using System;
using System.Xml;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace NorleNo.Common.Base
{
    [CyXmlElementName(CyMemory.XML_ELEMENT)]
    [CyXmlUseDefaultAttrMapper]
    [DebuggerDisplay("Name={Name} Address={Address} Size={Size}")]
    [CySerializable]
    [CyTypeMapper]
    [Guid("AC2CC92B-093D-45ac-B778-EF5D8D063103")]
    public class CyMemory : CyBlockElement
    {
        uint m_bitWidth; // in bits
        [CyNonSerializable]
        public const string XML_ELEMENT = "memory";

        public override string AddressName { get { return FullName + "_MBASE"; } }
        public override string AddressShortName { get { return ShortName + "_MBASE"; } }
        public override string SizeName { get { return FullName + "_MSIZE"; } }
        public override string SizeShortName { get { return ShortName + "_MSIZE"; } }

        public uint BitWidth { get { return m_bitWidth; } }
        internal string ParseError { get; private set; }
        #region Serialization

        protected CyMemory(CyArchiver ar) : base(ar) { }

        #endregion Serialization

        /// <summary>
        /// Unlike a register, the size is taken as given and is not derived from the bit width.
        /// </summary>
        public CyMemory(string baseName, string name, uint address, uint size, uint bitWidth, string desc, bool hidden)
                            : base(baseName, name, desc, address, size, hidden)
        {
            m_bitWidth = bitWidth;
        }

        /// <summary>
        /// Starts with an empty base name, a null name and all numbers zero; XML parsing begins
        /// from this state.
        /// </summary>
        protected CyMemory() : this(String.Empty, null, 0, 0, 0, String.Empty, false) { }

        #region ICyBlockRegMapElement Members

        public override void Visit(ICyBlockRegMapVisitor visitor)
        {
            // The visitor's overload for CyMemory is the one that runs.
            visitor.Visit(this);
        }

        #endregion ICyBlockRegMapElement Members

        #region XML parsing

        protected CyMemory(CyXmlParser p, XmlReader r, object parent)
            : this()
        {
        }

        [CyXmlChildAddedHandler]
        public override bool ChildAddedHandler(CyXmlParser p, object child, string childElement)
        {
            // Any child element aborts the whole parse through the reader held in the parser
            // context, and the message names the element.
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
            return new CyMemory(p, r, parent);
        }
        #endregion
    }
}
