/*
 * Holds a saved device as a name, a 32-bit ID and JTAG options, and round-trips it through XML as
 * one versioned element carrying three attributes. WriteXml writes the element with version 1 and
 * the attributes name, id (in decimal) and jtag (in CyJtagOptions.ToString form). ReadXml reads
 * them back through CyXmlSerializableTools and rejects any other version with
 * CyXmlIllFormedVersionException.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using NorleNo.Common.Base;
using System.Xml;
using System.Xml.Schema;
using System.Globalization;

namespace NorleNo.Common.Transport
{
    [CyTypeMapper]
    [Guid("595DDB7C-EDEA-4cb8-9DBD-DE8644D7C996")]
    public class CySavedDevice : IXmlSerializable
    {
        private const int SERIALIZATION_VERSION = 1;
        private const string NAME_TAG = "name";
        private const string ID_TAG = "id";
        private const string JTAG_TAG = "jtag";

        public class CyJtagOptions
        {
            /// <summary>
            /// An IR size of 0 marks the device as having no JTAG. The string conversion returns
            /// this shared instance for every zero IR size.
            /// </summary>
            public static readonly CyJtagOptions NOT_AVAILABLE = new CyJtagOptions(0);

            public readonly uint IrSize;

            public CyJtagOptions()
            { }

            public CyJtagOptions(uint irSize)
            {
                IrSize = irSize;
            }

            public override string ToString()
            {
                // For example, an IrSize of 8 gives "8:1" and 0x1F gives "1f:1". The part after
                // the colon is written as 1 every time.
                return IrSize.ToString("x") + ":1";

            }

            /// <summary>
            /// Reverses ToString. Input without ':' makes Substring throw, and so does a null
            /// string. An IR size of 0 ("0:1" as written, or "0:0") maps to the shared NOT_AVAILABLE.
            /// </summary>
            public static explicit operator CyJtagOptions(string s)
            {
                // parse both hex parts around the ':'
                uint irSize = UInt32.Parse(s.Substring(0, s.IndexOf(':')), NumberStyles.HexNumber);
                // The text after ':' must also be valid hex, or Parse throws a FormatException.
                uint drSize = UInt32.Parse(s.Substring(s.IndexOf(':') + 1), NumberStyles.HexNumber);

                if (irSize != 0)
                {
                    CyJtagOptions j = new CyJtagOptions(irSize);
                    return j;
                }
                else
                    return CyJtagOptions.NOT_AVAILABLE;
            }
        }

        private string _name;
        private UInt32 _id;
        private CyJtagOptions _jtag;

        public string Name { get { return _name; } set { _name = value; } }
        public UInt32 ID { get { return _id; } set { _id = value; } }
        public CyJtagOptions JTAG { get { return _jtag; } set { _jtag = value; } }

        public CySavedDevice()
        {
        }

        public CySavedDevice(string name, UInt32 id, CyJtagOptions jtag)
        {
            this.Name = name;
            this.ID = id;
            this.JTAG = jtag;
        }

        public override string ToString()
        {
            // For example, ID 0x1E9502 with the name "X" gives "0x001e9502 : X".
            return "0x" + ID.ToString("x8") + " : " + Name;
        }

        public XmlSchema GetSchema()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void ReadXml(XmlReader reader)
        {
            CyXmlSerializableTools.ReadToContent(reader);
            int serialization_version;
            string name;
            // If the helper returns false, nothing is read, and the properties keep whatever
            // values they held before.
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CySavedDevice), out name, out serialization_version))
            {
                switch (serialization_version)
                {
                    case CySavedDevice.SERIALIZATION_VERSION:
                        Name = reader[CySavedDevice.NAME_TAG];
                        // The ID is written in decimal, so it is parsed as decimal here. A missing
                        // attribute gives null, and Parse then throws.
                        ID = UInt32.Parse(reader[CySavedDevice.ID_TAG]);
                        // A missing jtag attribute gives null, and the explicit conversion then
                        // throws.
                        JTAG = (CySavedDevice.CyJtagOptions)reader[CySavedDevice.JTAG_TAG];
                        CyXmlSerializableTools.ReadToContent(reader);
                        CyXmlSerializableTools.ReadToContent(reader);
                        break;
                    default:
                        throw new CyXmlIllFormedVersionException(GetType().ToString(), serialization_version.ToString(),
                            reader.Depth);
                }
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CySavedDevice), CySavedDevice.SERIALIZATION_VERSION);
            writer.WriteAttributeString(CySavedDevice.NAME_TAG, Name);
            writer.WriteAttributeString(CySavedDevice.ID_TAG, ID.ToString());
            // JTAG must be non-null here or ToString throws. The parameterless constructor leaves
            // it null.
            writer.WriteAttributeString(CySavedDevice.JTAG_TAG, JTAG.ToString());
            // All attributes must be written before this call closes the element.
            writer.WriteEndElement();
        }
    }
}
