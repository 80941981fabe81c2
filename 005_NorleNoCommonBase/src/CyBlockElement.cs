/*
 * The abstract base for named register-map elements. Each element holds a base name, name,
 * description, base address, byte size and hidden flag. Subclasses supply AddressName and
 * SizeName, and the base builds the prefixed define names from them. It also combines the hidden
 * flag with an include override to decide whether an include is generated. XML attribute and child
 * handling and visitor dispatch are left abstract, so each concrete element parses itself and
 * accepts a register-map visitor.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using NorleNo.Common.Base;
using NorleNo.Common;

namespace NorleNo.Common.Base
{
    [CySerializable]
    [CyTypeMapper]
    [Guid("B2823B03-2570-431c-9E86-6536B1332DE7")]
    public abstract class CyBlockElement : ICyXmlChildAddedHandler, ICyXmlAttrMapper,
                                        ICyBlockRegMapVisitable
    {

        [CyNonSerializable]
        public const string CyDevPrefix = "CYDEV_";
        [CyNonSerializable]
        public const string CyRegPrefix = "CYREG_";

        protected int m_version;

        protected string m_baseName;

        protected string m_name;

        protected string m_desc;

        // base offset of this element
        protected uint m_baseAddr;

        // Size of this element (in bytes)
        protected uint m_size;

        // whether this element is hidden or not
        protected bool m_hidden;

        private string m_shortName;

        /// <summary>
        /// Because DEFAULT is -1, FORCE_DISALLOW is 0 and FORCE_ALLOW is 1. DEFAULT lets the hidden
        /// flag decide.
        /// </summary>
        [CyTypeMapper]
        [Guid("3C202D93-EEC4-46f7-9FEE-A6330DBFDB95")]
        public enum CyAllowInclude { DEFAULT = -1, FORCE_DISALLOW, FORCE_ALLOW };
        protected CyAllowInclude m_allowInclude;
        #region serialization support

        /// <summary>
        /// Leaves every field at its default value, so m_allowInclude here reads as FORCE_DISALLOW
        /// (0), not DEFAULT.
        /// </summary>
        protected CyBlockElement(CyArchiver ar)
        {
        }
        #endregion

        #region Construction/Destruction

        protected CyBlockElement(string baseName, string name, string desc,
            uint baseAddr, uint size, bool hidden)
        {
            m_baseName = baseName;
            m_desc = desc;
            m_name = name;
            m_baseAddr = baseAddr;
            m_size = size;
            // New elements start at DEFAULT, so GenerateInclude follows the hidden flag until the
            // override is changed.
            m_allowInclude = CyAllowInclude.DEFAULT;
            m_hidden = hidden;
        }
        #endregion

        #region properties

        public uint Address
        {
            get { return m_baseAddr; }
        }

        public uint Size
        {
            get { return m_size; }
        }

        //
        // full name = baseName + name
        //
        public virtual string FullName
        {
            get
            {
                // For example, base "UDB" and name "CTL" give "UDB_CTL", while a null or empty
                // base gives just "CTL".
                if (String.IsNullOrEmpty(m_baseName))
                    return m_name;
                else
                    return m_baseName + "_" + m_name;
            }
        }


        public string BaseName
        {
            get { return m_baseName; }
            protected internal set { m_baseName = value; }
        }

        public string Name
        {
            get { return m_name; }
        }

        public string ShortName
        {
            // Falls back to FullName whenever no short name was set; assigning null restores that
            // fallback.
            get { return m_shortName ?? FullName; }
            internal set { m_shortName = value; }
        }


        public string Desc
        {
            get { return m_desc; }
        }

        protected int Version
        {
            get { return m_version; }
        }

        public bool Hidden
        {
            get { return m_hidden; }

        }

        /// <summary>
        /// Short names equal the full AddressName and SizeName unless a subclass overrides them.
        /// </summary>
        public virtual string AddressShortName
        {
            get { return AddressName; }
        }

        public virtual string SizeShortName
        {
            get { return SizeName; }
        }

        public abstract string AddressName { get; }

        public virtual string ShortDefineAddress
        {
            // For example, an AddressShortName of "CTL" yields "CYREG_CTL", while DefineAddress
            // puts "CYDEV_" before the full AddressName instead.
            get { return CyRegPrefix + AddressShortName; }
        }
        public virtual string DefineAddress
        {
            get { return CyDevPrefix + AddressName; }
        }

        public abstract string SizeName { get; }

        public virtual string ShortDefineSize
        {
            get { return CyRegPrefix + SizeShortName; }
        }
        public virtual string DefineSize
        {
            get { return CyDevPrefix + SizeName; }
        }

        public bool GenerateInclude
        {
            get
            {
                // A hidden element with DEFAULT gets no include, and a visible one does.
                if (m_allowInclude == CyAllowInclude.DEFAULT)
                {
                    return !m_hidden;
                }
                else
                {
                    // An explicit override wins over the hidden flag: FORCE_ALLOW includes even a
                    // hidden element, and FORCE_DISALLOW excludes a visible one.
                    return (m_allowInclude == CyAllowInclude.FORCE_ALLOW);
                }
            }
        }
        #endregion
        #region XML i/o support

        [CyXmlChildAddedHandler]
        public abstract bool ChildAddedHandler(CyXmlParser p, object child, string childElement);

        [CyXmlAttrMapper]
        public abstract bool MapXmlAttribute(CyXmlParser p, XmlReader r);

        public abstract void Visit(ICyBlockRegMapVisitor visitor);

        #endregion
        #region utility

        // returns an element that matches the full name or null if 
        // no match is found

        public virtual CyBlockElement GetElementByFullName(string fullName)
        {
            // The base class matches only its own FullName, using exact, case-sensitive string
            // equality; overrides may search further.
            return (FullName == fullName) ? this : null;
        }

        //
        // Support the strange xsd:boolean type.
        // per http://www.w3.org/2001/05/xmlschema-errata-20010502/#e-cvc-datatype-valid.1.2.1,
        // boolean can be 1, 0, true, or false.
        //
        protected internal static bool ParseXmlBool(string value)
        {
            // Only the eight listed spellings are accepted. Mixed case like "tRUE", padded text or
            // null falls to the default case and throws.
            switch (value)
            {
                case "1":
                case "true":
                case "True":
                case "TRUE":
                    return true;

                case "0":
                case "false":
                case "False":
                case "FALSE":
                    return false;

                default:
                    throw new ArgumentException(String.Format("Invalid xs:boolean value \"{0}\"", value), "value");
            }
        }

        public override string ToString()
        {
            // Returns the bare Name, not FullName, so elements with different base names can print
            // alike.
            return this.Name;
        }
        #endregion
    }
}
