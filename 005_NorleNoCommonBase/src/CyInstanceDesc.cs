/*
 * Holds one object's serialized state as a flat list of field values, array dimensions and
 * per-class custom fields, plus the class descriptor it was written with, and turns that state
 * into XML or a binary stream and back. Nested objects appear as further descriptors. A shared id
 * map writes each descriptor and class descriptor in full the first time it is met and by id
 * afterwards, which lets shared references and cycles be written and read back. Rebuilding a live
 * object is two passes started from pvt_GetFixupInstance: pvt_MakeInstance constructs every object
 * in the graph, then FixupInstanceHelper copies values into fields, matching the written layout
 * against the current type base class first. Structs and types with fixup handlers are handed to
 * the archiver's deferred fixup manager rather than finished on the spot.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using NorleNo.Common;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// GuidAttribute gives the type a fixed Type.GUID that does not depend on its name or assembly.
    /// </summary>
    [Serializable, CyTypeMapper, GuidAttribute("8697712C-0635-4a84-A4A6-20EC2B3C5310")]
    public class CyInstanceDesc
    {
        #region Constants
        /// <summary>
        /// XML element names for primitive values. The same constants feed m_typeToXmlName when
        /// writing and the switch in ReadXmlObject when reading, so renaming one changes the file
        /// format in both directions.
        /// </summary>
        private const string STRING_XMLNAME = "str";        
        private const string UINT_XMLNAME = "uint";
        private const string INT_XMLNAME = "int";
        private const string SBYTE_XMLNAME = "sby";
        private const string BYTE_XMLNAME = "by";
        private const string CHAR_XMLNAME = "ch";
        private const string SHORT_XMLNAME = "sh";
        private const string USHORT_XMLNAME = "ush";
        private const string LONG_XMLNAME = "ln";
        private const string ULONG_XMLNAME = "uln";
        private const string DECIMAL_XMLNAME = "dec";
        private const string BOOL_XMLNAME = "bool";
        private const string FLOAT_XMLNAME = "fl";
        private const string DOUBLE_XMLNAME = "dbl";

        // Binary type tags.
        private const byte BIN_TAG_ENUM = 15;
        /// <summary>
        /// Tags written ahead of each binary value. ReadBinObject tests these first and passes
        /// every other tag to CyBinaryTools.GetPrimitiveFromStream, so a primitive tag with one of
        /// these values would be read as the wrong kind.
        /// </summary>
        private const byte BIN_TAG_OBJECT = 16;
        /// <summary>
        /// Leads every WriteBin body; ReadBin consumes this byte without checking it.
        /// </summary>
        private const byte BIN_TAG_INSTDESC = 18;
        private const byte BIN_TAG_NULL = 19;

        /// <summary>
        /// Written as the version in both formats. ReadXml also accepts version 1 documents, while
        /// ReadBin accepts only this value.
        /// </summary>
        [NonSerialized]
        private const string IMPLEMENTATION_VERSION = "2";
        #endregion

        /// <summary>
        /// Maps each supported primitive CLR type to its XML element name; filled once by the
        /// static constructor and read through GetXmlName. A type missing here cannot be written to
        /// XML.
        /// </summary>
        private static readonly CyDictionary<System.Type, string> m_typeToXmlName; // MUST match base types above
        /// <summary>
        /// Shared counter giving each new descriptor a sequential m_instId, which within this class
        /// is only shown by ToString.
        /// </summary>
        internal static int NextId = 0; 

        // The references to pvt_* are left in for backwards compatibility.
        [NonSerialized] internal object m_instance;                // Instance created (only non serialized field)
        /// <summary>
        /// Values sit in the slots given by each class desc's pvt_GetNameIdx; for arrays they are
        /// the elements in tuple order, for strings index 0 holds the string. After reading,
        /// entries are null, primitives, enum values or nested CyInstanceDesc objects.
        /// </summary>
        internal ArrayList m_pvt_values;                           // Array of field values in this instance
        /// <summary>
        /// Length per rank; when an array is rebuilt their product must not exceed
        /// m_pvt_values.Count. Both XML readers and the binary reader leave an empty array here,
        /// not null, when no dimensions were written.
        /// </summary>
        internal int[] m_pvt_dimensions;                           // Dims used for array deserialization.
        /// <summary>
        /// Created lazily. Values here that are CyInstanceDesc are built and fixed up along with
        /// the ordinary values.
        /// </summary>
        internal Dictionary<CyClassDesc, Dictionary<string, object>> m_pvt_customMap;     // custom fields added/replaced during version changes
                                                                                          // "Field Name" -> value mappings per class desc that contains the field
        private CyClassDesc m_classDesc; // Class that was serialized.

        // Implementation fields.
        [NonSerialized]
        private bool m_serV2;
        /// <summary>
        /// Descriptor of the type actually built, which is the ReplacementType when one is set. It
        /// is filled by pvt_MakeInstance and needed by FixupInstanceHelper, so fix-up must follow
        /// construction.
        /// </summary>
        [NonSerialized] internal CyClassDesc m_newClassDesc;       // Class desc based on deserialization ctor
        /// <summary>
        /// Set at the start of FixupInstanceHelper, before children are visited, so a cycle back to
        /// this descriptor returns at once.
        /// </summary>
        [NonSerialized] private bool m_isFixedUp;                  // Avoid double fixups
        /// <summary>
        /// Set only by the four-argument constructor; descriptors created by the readers leave it
        /// null, so IsCloning is false for them.
        /// </summary>
        [NonSerialized] private CyArchiver m_owner;                // Archive this instance was created or serialized in
        [NonSerialized] private int m_instId;

        /// <summary>
        /// When true, GetFieldValue returns stored values as they are, nested descriptors included,
        /// and every custom-field method throws.
        /// </summary>
        public bool IsSerVersion2
        {
            get { return this.m_serV2; }
        }

        public CyArchiver Archiver
        {
            get { return this.m_owner; }
        }

        /// <summary>
        /// GetFieldValue and HasField refuse to run while this is true.
        /// </summary>
        public bool IsCloning
        {
            get { return m_owner != null && m_owner.IsCloning; }
        }

        #region Constructors
        /// <summary>
        /// Shorthand for a descriptor that is not version 2 and has no archiver, so custom fields
        /// are allowed and IsCloning stays false.
        /// </summary>
        public CyInstanceDesc(CyClassDesc cd, ArrayList values)
            : this(cd, values, false, null)
        {
        }

        /// <summary>
        /// Wraps values already gathered by the caller; the ArrayList reference is kept, so later
        /// changes to it show up here.
        /// </summary>
        public CyInstanceDesc(CyClassDesc cd, ArrayList values, bool isSerV2, CyArchiver ar)
        {
            m_instId = -1;
            m_serV2 = isSerV2;
            m_classDesc = cd;
            m_pvt_values = values;
            m_instance = null;
            m_isFixedUp = false;

            m_instId = NextId++;
            m_owner = ar;
        }

        /// <summary>
        /// Used by the readers, which create an empty descriptor, register it in the id map and
        /// then fill it with ReadXml or ReadBin.
        /// </summary>
        public CyInstanceDesc()
        {
            m_instId = -1;
            m_instId = NextId++;
        }
        #endregion

        /// <summary>
        /// Needs m_classDesc, so it cannot be used on a descriptor that has not been read yet. For
        /// example, a descriptor for type Foo created when NextId was 2 prints
        /// Foo:Instance:&lt;2&gt;.
        /// </summary>
        public override string ToString()
        {
            return m_classDesc.ClassType.Name + ":Instance:<" + m_instId.ToString() + ">";
        }

        /// <summary>
        /// Convenience overload that discards the nested descriptor.
        /// </summary>
        public object GetFieldValue(string name, CyClassDesc cd)
        {
            CyInstanceDesc temp = null;
            return GetFieldValue(name, cd, ref temp);
        }

        // Mainly for internal use to resolve field values.
        public object GetFieldValue(string name, CyClassDesc cd, ref CyInstanceDesc fieldId)
        {
            // Field reads are blocked during cloning before any lookup happens.
            if (IsCloning)
            {
                FieldAccesNotSupportedException(cd.ClassType);
            }

            cd.LookupType(name);
            // cd maps the field name to its slot in the one value list shared by the whole class
            // chain.
            int index = cd.pvt_GetNameIdx(name);
            object val = m_pvt_values[index];

            // Version 2 hands back the stored value itself, a nested descriptor included. Older
            // versions unwrap a descriptor to its built object and pass the descriptor out through
            // fieldId, which ResolveValues uses to defer struct assignments; for plain values
            // fieldId is left unchanged.
            if (IsSerVersion2)
            {
                return val;
            }
            else
            {
                // Non v2 serialization version. Up to the caller how to deal with this object.
                if (val is CyInstanceDesc)
                {
                    fieldId = (CyInstanceDesc)val;
                    return((CyInstanceDesc)val).m_instance;
                }
                else
                    return val;
            }
        }


        /// <summary>
        /// True only when the map exists, holds an entry for cd and that entry holds name; the same
        /// name stored under another class desc does not count.
        /// </summary>
        public bool HasCustomField(CyClassDesc cd, string name)
        {
            if (this.IsSerVersion2)
            {
                CustomFieldNotSupportedException(cd.ClassType);
            }

            bool retval = true;
            if (m_pvt_customMap == null || !m_pvt_customMap.ContainsKey(cd) || !m_pvt_customMap[cd].ContainsKey(name))
            {
                retval = false;
            }
            return retval;
        }

        /// <summary>
        /// Answers from the class desc alone, not from the stored values.
        /// </summary>
        public bool HasField(CyClassDesc cd, string name)
        {
            if (IsCloning)
            {
                FieldAccesNotSupportedException(cd.ClassType);
            }

            return cd.pvt_HasField(name);
        }

        public object GetCustomField(CyClassDesc cd, string name)
        {
            if (this.IsSerVersion2)
            {
                CustomFieldNotSupportedException(cd.ClassType);
            }

            // A missing field is an error here rather than a null result, so callers test
            // HasCustomField first when a field may be absent.
            if (!this.HasCustomField(cd, name))
            {
                string message = string.Format("Custom field {0} does not exist in custom field map.", name);
                throw new CySerializationException(message);
            }

            // Nested descriptors are unwrapped to their built object, which stays null until
            // pvt_MakeInstance has run for them.
            object val = m_pvt_customMap[cd][name];

            // Due to the possiblity of the closure occuring at different points during resotoration,
            // the value cannot be discernable from the value returned.
            if (!(val is CyInstanceDesc) || val == null)
            {
                return val;
            }
            else
            {
                CyInstanceDesc other = (CyInstanceDesc)val;
                return other.m_instance;
            }
        }

        /// <summary>
        /// Each name may be set once per class desc. A second call with the same cd and name throws
        /// instead of overwriting, while the same name under a different cd is stored separately.
        /// </summary>
        public void SetCustomField(CyClassDesc cd, string name, object val)
        {
            if (this.IsSerVersion2)
            {
                CustomFieldNotSupportedException(cd.ClassType);
            }

            if (m_pvt_customMap == null)
            {
                m_pvt_customMap = new Dictionary<CyClassDesc, Dictionary<string, object>>();
            }

            if (!m_pvt_customMap.ContainsKey(cd))
            {
                m_pvt_customMap[cd] = new Dictionary<string, object>();
            }
            else
            {
                if (m_pvt_customMap[cd].ContainsKey(name))
                {
                    string message = string.Format("Duplicate key {0} encountered in custom field map.", name);
                    throw new CySerializationException(message);
                }
            }

            m_pvt_customMap[cd].Add(name, val);
        }

        /// <summary>
        /// This method is reserved and should not be used.
        /// </summary>
        public XmlSchema GetSchema()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Serialize the entire state of this identifier.
        /// </summary>
        public void WriteXml(XmlWriter writer, CyIdMap<object> objIdMap, List<Type> knownTypes, CyArchiver ar)
        {
            // The reader walks this output by position and count attributes rather than by element
            // name, so the order here is the order DeserializeVersion2 expects: values,
            // dimensions, custom map, then the class desc.
            writer.WriteStartElement("Inst");
            writer.WriteAttributeString("version", IMPLEMENTATION_VERSION);            

            writer.WriteStartElement("pvt_values");
            // A null list is written with count 0 and so reads back as an empty list, not null.
            if (m_pvt_values != null)
            {
                writer.WriteAttributeString("count", m_pvt_values.Count.ToString());
                for (int i = 0; i < m_pvt_values.Count; i++)
                {
                    WriteXmlObject(writer, m_pvt_values[i], objIdMap, knownTypes, ar);
                }
            }
            else
            {
                writer.WriteAttributeString("count", "0");
            }
            writer.WriteEndElement();

            writer.WriteStartElement("pvt_dim");
            // Each rank length gets its own element; for example, dims {2,3} become length=2
            // followed by elements with v=2 and v=3.
            if (m_pvt_dimensions != null)
            {
                writer.WriteAttributeString("length", m_pvt_dimensions.Length.ToString());
                for (int i = 0; i < m_pvt_dimensions.Length; i++)
                {
                    writer.WriteStartElement("element");
                    writer.WriteAttributeString("v", m_pvt_dimensions[i].ToString());
                    writer.WriteEndElement();
                }
            }
            else
            {
                writer.WriteAttributeString("length", "0");
            }
            writer.WriteEndElement();

            writer.WriteStartElement("pvt_customMap");
            if (m_pvt_customMap != null)
            {
                // For each class desc a map_entry holds its pair count, the class desc itself,
                // then key and v element pairs.
                writer.WriteAttributeString("count", m_pvt_customMap.Count.ToString());
                foreach (KeyValuePair<CyClassDesc, Dictionary<string, object>> entry in m_pvt_customMap)
                {
                    CyClassDesc cd = entry.Key;
                    Dictionary<string, object> customEntries = entry.Value;
                    writer.WriteStartElement("map_entry");
                    writer.WriteAttributeString("count", customEntries.Count.ToString());
                    
                    // Write the classdesc that contains the custom field
                    WriteClassDesc(writer, objIdMap, knownTypes, cd, ar);

                    foreach (KeyValuePair<string, object> customEntry in customEntries)
                    {
                        writer.WriteStartElement("key");
                        writer.WriteAttributeString("v", customEntry.Key);
                        writer.WriteEndElement();

                        writer.WriteStartElement("v");
                        WriteXmlObject(writer, customEntry.Value, objIdMap, knownTypes, ar);
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                }
            }
            else
                writer.WriteAttributeString("count", "0");
          
            writer.WriteEndElement();

            // The instance's own class desc comes last, after everything nested. If an earlier
            // field already wrote it, only its id appears here.
            WriteClassDesc(writer, objIdMap, knownTypes, m_classDesc, ar);

            writer.WriteEndElement();
            writer.Flush();
        }


        /// <summary>
        /// A negative id from the map means this class desc has not been written yet, so it is
        /// added, given a fresh id, and its full description is nested inside the classDesc
        /// element. Later references carry only the cd attribute. ReadClassDesc mirrors this.
        /// </summary>
        private void WriteClassDesc(XmlWriter writer, CyIdMap<object> objIdMap, List<Type> knownTypes, CyClassDesc cd, CyArchiver ar)
        {
            writer.WriteStartElement("classDesc");
            int cdid = objIdMap[cd];
            if (cdid >= 0)
            {
                writer.WriteAttributeString("cd", cdid.ToString());
            }
            else
            {
                objIdMap.Add(cd, out cdid);
                writer.WriteAttributeString("cd", cdid.ToString());
                cd.WriteXml(writer, objIdMap, knownTypes, ar);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Only these fourteen types have XML tags. Float and double are matched by type in
        /// WriteXmlObject and use their tags only as element names for the hex form.
        /// </summary>
        static CyInstanceDesc()
        {
            m_typeToXmlName = new CyDictionary<Type, string>();
            m_typeToXmlName[typeof(string)] = STRING_XMLNAME;
            m_typeToXmlName[typeof(uint)] = UINT_XMLNAME;
            m_typeToXmlName[typeof(int)] = INT_XMLNAME;
            m_typeToXmlName[typeof(sbyte)] = SBYTE_XMLNAME;            
            m_typeToXmlName[typeof(byte)] = BYTE_XMLNAME;
            m_typeToXmlName[typeof(char)] = CHAR_XMLNAME;
            m_typeToXmlName[typeof(short)] = SHORT_XMLNAME;
            m_typeToXmlName[typeof(ushort)] = USHORT_XMLNAME;
            m_typeToXmlName[typeof(long)] = LONG_XMLNAME;
            m_typeToXmlName[typeof(ulong)] = ULONG_XMLNAME;
            m_typeToXmlName[typeof(decimal)] = DECIMAL_XMLNAME;
            m_typeToXmlName[typeof(bool)] = BOOL_XMLNAME;
            m_typeToXmlName[typeof(float)] = FLOAT_XMLNAME;
            m_typeToXmlName[typeof(double)] = DOUBLE_XMLNAME;
        }
        
        /// <summary>
        /// Returns null for types outside the table, which WriteXmlObject turns into an exception.
        /// </summary>
        private static string GetXmlName(Type t)
        {
            string val;
            if (m_typeToXmlName.TryGetValue(t, out val))
            {
                return val;
            }

            return null;
        }

        /// <summary>
        /// Writes exactly one element per value. Null becomes an empty null element, a nested
        /// descriptor becomes instDesc, floats and doubles are written as raw bit patterns in hex,
        /// enums by GUID and name, and other primitives by their tag; anything else throws.
        /// </summary>
        private void WriteXmlObject(XmlWriter writer, object o, CyIdMap<object> objIdMap, List<Type> knownTypes, CyArchiver ar)
        {
            if (o == null)
            {
                writer.WriteStartElement("null");
                writer.WriteEndElement();
            }
            else
            {
                Type t = o.GetType();
                if (t == typeof(CyInstanceDesc))
                {
                    CyInstanceDesc inst = (CyInstanceDesc)o;
                    writer.WriteStartElement("instDesc");
                    // The id is added before the nested WriteXml call. If the nested object's
                    // fields lead back here, the recursion meets a known id and writes a reference
                    // instead of looping.
                    int id = objIdMap[inst];
                    if (id >= 0)
                    {
                        writer.WriteAttributeString("id", id.ToString());
                    }
                    else
                    {
                        objIdMap.Add(inst, out id);
                        writer.WriteAttributeString("id", id.ToString());
                        inst.WriteXml(writer, objIdMap, knownTypes, ar);
                    }
                }
                else if (t == typeof(float))
                {
                    // Floats and doubles are stored as their bit pattern rather than as text, so
                    // the value reads back with the same bits.
                    writer.WriteStartElement(GetXmlName(t));
                    byte[] bytes = BitConverter.GetBytes((float)o);
                    WriteHexValue(writer, bytes);
                }
                else if (t == typeof(double))
                {
                    writer.WriteStartElement(GetXmlName(t));
                    byte[] bytes = BitConverter.GetBytes((double)o);
                    WriteHexValue(writer, bytes);
                }
                else
                {
                    if (t.IsEnum)
                    {
                        // Write a guid so the type can be looked up on read.
                        writer.WriteStartElement("enum");
                        // An enum without GuidAttribute cannot be mapped back to its type on read,
                        // so writing it fails. The value is stored by its ToString name and
                        // restored with Enum.Parse.
                        if (t.IsDefined(typeof(GuidAttribute), false))
                        {
                            writer.WriteAttributeString("guid", t.GUID.ToString());
                            writer.WriteAttributeString("v", o.ToString());
                        }
                        else
                        {
                            string message = string.Format("Enum Type {0} does not have Guid Attribute", t.Name);
                            throw new CySerializationException(message);
                        }
                    }
                    else
                    {
                        // Assume we're a normal primitive CLR type. Mark the tag with the type.
                        string name = GetXmlName(t);
                        if (name == null)
                        {
                            string message = "Unknown object type found on m_pvt_values list";
                            throw new CySerializationException(message);
                        }
                        else
                        {
                            // Written with ToString; ReadXmlObject reverses this with the matching
                            // type's Parse.
                            writer.WriteStartElement(name);
                            writer.WriteAttributeString("v", o.ToString());
                        }
                    }
                }

                // Closes whichever single element the branch above opened.
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Packs the bytes first to last into a ulong, with the first byte most significant, and
        /// writes it in hex without leading zeros. On a little-endian machine 1.0f gives bytes 00
        /// 00 80 3F, which pack to 0x803F and are written as v=803F. GetFromHex restores the zeros
        /// by filling a fixed-width buffer from the end.
        /// </summary>
        private static void WriteHexValue(XmlWriter writer, byte[] bytes)
        {
            ulong pack = 0;
            for (int i = 0; i < bytes.Length; i++)
            {
                pack <<= 8;
                pack |= bytes[i];
            }
            writer.WriteAttributeString("v", pack.ToString("X"));
        }

        /// <summary>
        /// Expects the reader to reach an Inst element next and dispatches on its version
        /// attribute; the two versions differ only in how custom fields are stored. A missing
        /// attribute reads as null and falls to the unknown-version error.
        /// </summary>
        public void ReadXml(XmlReader reader, CyIdMap<object> objIdMap, Dictionary<int, Type> knownTypes)
        {
            XmlNodeType nt = CyInstanceDesc.ReadToNextContent(reader);
            if (XmlNodeType.Element == nt)
            {
                string version = reader["version"];
                switch (version)
                {
                    case "1":
                        DeserializeVersion1(reader, objIdMap, knownTypes);
                        break;
                    case "2":
                        DeserializeVersion2(reader, objIdMap, knownTypes);
                        break;
                    default:
                        string message = string.Format("Unknown version {0} of CyInstanceDesc, can't parse this item.", version);
                        throw new CySerializationException(message);
                }
            }
            else
            {
                string message = "Invalid file format.";
                throw new CySerializationException(message);
            }
        }

        /// <summary>
        /// Skips closing tags, so callers land on the next element or text node. The readers never
        /// check end tags and rely on the count and length attributes to know how many children
        /// follow.
        /// </summary>
        internal static XmlNodeType ReadToNextContent(XmlReader reader)
        {
            XmlNodeType nt;
            do
            {
                nt = CyXmlSerializableTools.ReadToContent(reader);
            }
            while (XmlNodeType.EndElement == nt);

            return nt;
        }

        // Version 1 stores custom fields without the class desc that contains them.
        private void DeserializeVersion1(XmlReader reader, CyIdMap<object> objIdMap, Dictionary<int, Type> knownTypes)
        {
            // Values
            ReadToNextContent(reader);
            // The reader now sits on pvt_values; each ReadXmlObject call advances to and consumes
            // one child value.
            int size = int.Parse(reader["count"]);

            m_pvt_values = new ArrayList();
            for (int i = 0; i < size; i++)
            {
                object o = this.ReadXmlObject(reader, objIdMap, knownTypes);
                m_pvt_values.Add(o);
            }

           // Dims
            ReadToNextContent(reader);
            // Each dimension element carries its length in v, read in rank order.
            size = int.Parse(reader["length"]);

            List<int> dims = new List<int>();
            for (int i = 0; i < size; i++)
            {
                ReadToNextContent(reader);
                dims.Add(int.Parse(reader["v"]));
            }
            m_pvt_dimensions = dims.ToArray();

            // Custom fields
            ReadToNextContent(reader);
            size = int.Parse(reader["count"]);

            // Version 1 stores a flat list of key/value pairs. They are collected into one
            // dictionary here and attached to class descs once the class desc has been read below.
            Dictionary<string, object> customValues = null;
            if (size > 0)
            {
                m_pvt_customMap = new Dictionary<CyClassDesc, Dictionary<string, object>>();
                customValues = new Dictionary<string, object>();
            }

            for (int i = 0; i < size; i++)
            {
                // The first step lands on the key element and the second on its v wrapper;
                // ReadXmlObject then steps into the value element inside.
                ReadToNextContent(reader);
                string key = reader["v"];

                ReadToNextContent(reader);
                object val = ReadXmlObject(reader, objIdMap, knownTypes);
                customValues.Add(key, val);
            }

            ReadToNextContent(reader);
            m_classDesc = this.ReadClassDesc(reader, objIdMap, knownTypes);

            // The same dictionary object is attached to the written class desc and to each base up
            // to, but not including, object. For C deriving from B deriving from object, C and B
            // both map to it, so a custom field is found whichever level asks. The do-while always
            // covers m_classDesc itself.
            if (m_pvt_customMap != null)
            {
                CyClassDesc key = m_classDesc;
                do
                {
                    m_pvt_customMap[key] = customValues;
                    key = key.BaseDesc;
                }
                while (key != null && key.ClassType != typeof(object));
            }
        }

        /// <summary>
        /// Reads the layout WriteXml produces, section by section in the same order.
        /// </summary>
        private void DeserializeVersion2(XmlReader reader, CyIdMap<object> objIdMap, Dictionary<int, Type> knownTypes)
        {
            // Values
            ReadToNextContent(reader);
            int size = int.Parse(reader["count"]);

            m_pvt_values = new ArrayList();
            for (int i = 0; i < size; i++)
            {
                object val = ReadXmlObject(reader, objIdMap, knownTypes);
                m_pvt_values.Add(val);
            }

            // Dims
            ReadToNextContent(reader);
            size = int.Parse(reader["length"]);

            List<int> dims = new List<int>();
            for (int i = 0; i < size; i++)
            {
                ReadToNextContent(reader);
                dims.Add(int.Parse(reader["v"]));
            }
            m_pvt_dimensions = dims.ToArray();

            // Custom fields
            ReadToNextContent(reader);
            size = int.Parse(reader["count"]);

            // With no entries the map stays null, matching a descriptor that never had custom
            // fields.
            if (size > 0)
            {
                this.m_pvt_customMap = new Dictionary<CyClassDesc, Dictionary<string, object>>();
            }

            for (int i = 0; i < size; i++)
            {
                // A map_entry gives its pair count, then its class desc, then the key and v pairs.
                ReadToNextContent(reader);
                int map_size = int.Parse(reader["count"]);

                ReadToNextContent(reader);
                CyClassDesc cd = ReadClassDesc(reader, objIdMap, knownTypes);

                for (int j = 0; j < map_size; j++)
                {
                    ReadToNextContent(reader);
                    string key = reader["v"];

                    ReadToNextContent(reader);
                    object val = ReadXmlObject(reader, objIdMap, knownTypes);

                    // A class desc may appear in more than one map_entry; its pairs are merged,
                    // and a repeated key makes Dictionary.Add throw.
                    if (!m_pvt_customMap.ContainsKey(cd))
                    {
                        m_pvt_customMap[cd] = new Dictionary<string, object>();
                    }

                    m_pvt_customMap[cd].Add(key, val);
                }
            }

            // Type Descriptor
            ReadToNextContent(reader);
            // Read last, matching WriteXml.
            m_classDesc = ReadClassDesc(reader, objIdMap, knownTypes);
        }

        /// <summary>
        /// The reader must be on a classDesc element. An id not yet in the map marks a first
        /// appearance: a new class desc is registered and then reads its inline description,
        /// mirroring WriteClassDesc, which adds the class desc to the map before writing its body.
        /// </summary>
        private CyClassDesc ReadClassDesc(XmlReader reader, CyIdMap<object> objIdMap, Dictionary<int, Type> knownTypes)
        {
            int cdId = int.Parse(reader["cd"]);
            CyClassDesc cd = (CyClassDesc)objIdMap.GetKeyById(cdId);
            if (cd == null)
            {
                objIdMap.Add(cd = new CyClassDesc());
                cd.ReadXml(reader, objIdMap, knownTypes);
            }
            return cd;
        }

        /// <summary>
        /// Steps to the next element and chooses by its name. The checks run in the order null,
        /// instDesc, float, double, enum, then the primitive tags, and an unmatched name throws.
        /// </summary>
        private object ReadXmlObject(XmlReader reader, CyIdMap<object> objIdMap, Dictionary<int, Type> knownTypes)
        {
            ReadToNextContent(reader);
            if (reader.LocalName == "null")
            {
                return null;
            }
            else if (reader.LocalName == "instDesc")
            {
                int instID = int.Parse(reader["id"]);
                CyInstanceDesc inst = (CyInstanceDesc)objIdMap.GetKeyById(instID);
                // On the first sight of an id, the descriptor is registered before its body is
                // read, in the same order in which WriteXmlObject registered it before writing.
                if (inst == null)
                {
                    objIdMap.Add(inst = new CyInstanceDesc());
                    inst.ReadXml(reader, objIdMap, knownTypes);
                }
                return inst;
            }
            else if (reader.LocalName == FLOAT_XMLNAME)
            {
                // The buffer size decides how many bytes GetFromHex fills: 4 for float and 8 for
                // double.
                byte[] bytes = new byte[4];
                GetFromHex(reader, bytes);
                float fl = BitConverter.ToSingle(bytes, 0);
                return fl;
            }
            else if (reader.LocalName == DOUBLE_XMLNAME)
            {
                byte[] bytes = new byte[8];
                GetFromHex(reader, bytes);
                double fl = BitConverter.ToDouble(bytes, 0);
                return fl;
            }
            else
            {
                if (reader.LocalName == "enum")
                {
                    // Look up type based on guid.
                    CyTypeMapper tm = CyTypeMapper.GetInstance();
                    // The GUID goes through CyTypeMapper to find the enum type; an unknown GUID
                    // throws rather than returning the raw name.
                    string strGuid = reader["guid"];
                    Type type = tm.MapType(new Guid(strGuid));
                    if (type == null)
                    {
                        string message = string.Format("Unable to find type for enum using saved GUID {0}.", strGuid);
                        throw new CySerializationException(message);
                    }
                    else
                    {
                        return Enum.Parse(type, reader["v"]);
                    }
                }
                else
                {
                    // Should be a primitive tag, read the val
                    string val = reader["v"];
                    // Each tag is parsed back with its type's Parse. char.Parse needs exactly one
                    // character, and bool.Parse accepts the True or False text that ToString
                    // wrote.
                    switch (reader.LocalName)
                    {
                        case STRING_XMLNAME:    return val;
                        case UINT_XMLNAME:      return uint.Parse(val);
                        case INT_XMLNAME:       return int.Parse(val);
                        case SBYTE_XMLNAME:     return sbyte.Parse(val);
                        case BYTE_XMLNAME:      return byte.Parse(val);
                        case CHAR_XMLNAME:      return char.Parse(val);
                        case SHORT_XMLNAME:     return short.Parse(val);
                        case USHORT_XMLNAME:    return ushort.Parse(val);
                        case LONG_XMLNAME:      return long.Parse(val);
                        case ULONG_XMLNAME:     return ulong.Parse(val);
                        case DECIMAL_XMLNAME:   return decimal.Parse(val);
                        case BOOL_XMLNAME:      return bool.Parse(val);
                    }
                }

                // Reached when a tag matches none of the cases above.
                string message2 = string.Format("Unexpected type tag {0} while reading XML object", reader.LocalName);
                throw new CySerializationException(message2);
            }
        }

        /// <summary>
        /// Parses the hex text and spreads it over the buffer from the last byte back. With v=803F
        /// and a 4-byte buffer, bytes[3]=3F, bytes[2]=80, and bytes[1] and bytes[0] are 00, which
        /// is the array WriteHexValue started from.
        /// </summary>
        private static void GetFromHex(XmlReader reader, byte[] bytes)
        {
            ulong pack = ulong.Parse(reader["v"], NumberStyles.HexNumber);
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[bytes.Length - (i + 1)] = (byte)(pack & 0xff);
                pack >>= 8;
            }
        }

        /// <summary>
        /// Binary counterpart of WriteXmlObject: one tag byte, then a payload that depends on the
        /// tag. Nested descriptors get the object tag and an id, with their full body only on first
        /// sight. Enums get the 16-byte GUID from Guid.ToByteArray followed by the name string.
        /// Everything else goes to CyBinaryTools.WritePrimitive, and a false result throws.
        /// </summary>
        private void WriteBinObject(Stream stream, object o, CyIdMap<object> objIdMap, List<Type> knownTypes)
        {
            if (o == null)
            {
                stream.WriteByte(BIN_TAG_NULL);
            }
            else
            {
                Type t = o.GetType();
                if (t == typeof(CyInstanceDesc))
                {
                    CyInstanceDesc inst = (CyInstanceDesc)o;
                    stream.WriteByte(BIN_TAG_OBJECT);
                    int id = objIdMap[inst];
                    if (id >= 0)
                    {
                        CyBinaryTools.WriteInt(stream, id);
                    }
                    else
                    {
                        // Registered before the body is written, so a cycle back to inst writes
                        // only the id.
                        objIdMap.Add(inst, out id);
                        CyBinaryTools.WriteInt(stream, id);
                        inst.WriteBin(stream, objIdMap, knownTypes);
                    }
                }
                else
                {
                    if (t.IsEnum)
                    {
                        // The tag byte is already written when a missing GuidAttribute throws
                        // below, so the stream is left partly written.
                        stream.WriteByte(BIN_TAG_ENUM);

                        // Write a guid so the type can be looked up on read.
                        if (t.IsDefined(typeof(GuidAttribute), false))
                        {
                            byte[] bytes = t.GUID.ToByteArray();
                            stream.Write(bytes, 0, bytes.Length);
                            CyBinaryTools.WriteString(stream, o.ToString());
                        }
                        else
                        {
                            string message = string.Format("Enum Type {0} does not have Guid Attribute", t.Name);
                            throw new CySerializationException(message);
                        }
                    }
                    else
                    {
                        // Assume we're a normal primitive CLR type. Mark the tag with the type.
                        if (!CyBinaryTools.WritePrimitive(stream, o))
                        {
                            string message = "Unknown object type found on m_pvt_values list";
                            throw new CySerializationException(message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same sections in the same order as WriteXml: tag, version string, value count and
        /// values, dimension count and lengths, and the custom map count. Each map entry then gives
        /// its pair count, its class desc and its name/value pairs, and the instance's own class
        /// desc comes last. A null list is written as a count of 0.
        /// </summary>
        public void WriteBin(Stream stream, CyIdMap<object> objIdMap, List<Type> knownTypes)
        {
            stream.WriteByte(BIN_TAG_INSTDESC);
            CyBinaryTools.WriteString(stream, IMPLEMENTATION_VERSION);

            if (m_pvt_values != null)
            {
                CyBinaryTools.WriteInt(stream, m_pvt_values.Count);
                for (int i = 0; i < m_pvt_values.Count; i++)
                {
                    WriteBinObject(stream, m_pvt_values[i], objIdMap, knownTypes);
                }
            }
            else
            {
                CyBinaryTools.WriteInt(stream, 0);
            }

            if (m_pvt_dimensions != null)
            {
                CyBinaryTools.WriteInt(stream, m_pvt_dimensions.Length);

                for (int i = 0; i < m_pvt_dimensions.Length; i++)
                {
                    CyBinaryTools.WriteInt(stream, m_pvt_dimensions[i]);
                }
            }
            else
            {
                CyBinaryTools.WriteInt(stream, 0);
            }

            if (m_pvt_customMap != null)
            {
                CyBinaryTools.WriteInt(stream, m_pvt_customMap.Count);

                foreach (KeyValuePair<CyClassDesc, Dictionary<string, object>> entry in m_pvt_customMap)
                {
                    CyClassDesc cd = entry.Key;
                    Dictionary<string, object> customEntries = entry.Value;
                    CyBinaryTools.WriteInt(stream, customEntries.Count);

                    // Write the classdesc that contains the custom field
                    WriteBinClassDesc(stream, objIdMap, knownTypes, cd);

                    foreach (KeyValuePair<string, object> customEntry in customEntries)
                    {
                        CyBinaryTools.WriteString(stream, customEntry.Key);
                        WriteBinObject(stream, customEntry.Value, objIdMap, knownTypes);
                    }
                }
            }
            else
                CyBinaryTools.WriteInt(stream, 0);

            WriteBinClassDesc(stream, objIdMap, knownTypes, m_classDesc);
            stream.Flush();
        }

        /// <summary>
        /// A negative id means first appearance: register the class desc, write the new id, then
        /// the full class desc body. Otherwise only the id is written.
        /// </summary>
        private void WriteBinClassDesc(Stream stream, CyIdMap<object> objIdMap, List<Type> knownTypes, CyClassDesc cd)
        {
            int cdid = objIdMap[cd];
            if (cdid >= 0)
            {
                CyBinaryTools.WriteInt(stream, cdid);
            }
            else
            {
                objIdMap.Add(cd, out cdid);
                CyBinaryTools.WriteInt(stream, cdid);
                cd.WriteBin(stream, objIdMap, knownTypes);
            }
        }

        private object ReadBinObject(Stream stream, CyIdMap<object> objIdMap, Dictionary<int, Type> knownTypes)
        {
            int tmp = stream.ReadByte();
            // At end of stream ReadByte returns -1, which the cast turns into 255. That tag is
            // none of the three checked here, so it goes on to GetPrimitiveFromStream like any
            // other.
            byte type = (byte)tmp;

            if (type == BIN_TAG_NULL)
            {
                return null;
            }
            else if (type == BIN_TAG_OBJECT)
            {
                int instID = CyBinaryTools.ReadInt(stream);
                CyInstanceDesc inst = (CyInstanceDesc)objIdMap.GetKeyById(instID);
                // A first-seen id is registered before ReadBin fills it, mirroring WriteBinObject.
                if (inst == null)
                {
                    objIdMap.Add(inst = new CyInstanceDesc());
                    inst.ReadBin(stream, objIdMap, knownTypes);
                }
                return inst;
            }
            else if (type == BIN_TAG_ENUM)
            {
                // Look up type based on guid.
                CyTypeMapper tm = CyTypeMapper.GetInstance();
                // GUID_SIZE bytes are read in full before the Guid is built from them; the name
                // string follows.
                byte[] guidBuf = new byte[CyBinaryTools.GUID_SIZE];
                CyBinaryTools.ReadAll(stream, guidBuf, CyBinaryTools.GUID_SIZE);
                Guid guid = new Guid(guidBuf);

                Type t = tm.MapType(guid);
                if (t == null)
                {
                    string message = string.Format("Unable to find type for enum using saved GUID {0}.", guid.ToString());
                    throw new CySerializationException(message);
                }
                else
                {
                    string s = CyBinaryTools.ReadString(stream);
                    return Enum.Parse(t, s);
                }
            }
            else
            {
                object o;
                // Any other tag is treated as a primitive tag. If the primitive reader does not
                // recognise it, the read fails with the tag value in the message.
                bool result = CyBinaryTools.GetPrimitiveFromStream(stream, type, out o);
                if (result)
                {
                    return o;
                }
                else
                {
                    string message = string.Format("Unexpected type found while reading binary object, {0}.", type);
                    throw new CySerializationException(message);
                }
            }
        }

        /// <summary>
        /// Consumes the descriptor tag byte without checking it, then the version string. Unlike
        /// ReadXml, only version 2 is accepted for binary.
        /// </summary>
        public void ReadBin(Stream stream, CyIdMap<object> objIdMap, Dictionary<int, Type> knownTypes)
        {
            int tmp = stream.ReadByte();
            string version = CyBinaryTools.ReadString(stream);

            switch (version)
            {
                case IMPLEMENTATION_VERSION:
                    DeserializeBinVersion2(stream, objIdMap, knownTypes);
                    break;
                default:
                    string message = string.Format("Unknown version {0} of CyInstanceDesc, can't parse this item.", version);
                    throw new CySerializationException(message);
            }
        }

        /// <summary>
        /// Reads exactly what WriteBin writes, section by section. There are no markers in between,
        /// so any change to WriteBin's order must be made here as well.
        /// </summary>
        private void DeserializeBinVersion2(Stream stream, CyIdMap<object> objIdMap, Dictionary<int, Type> knownTypes)
        {
            // Values
            int size = CyBinaryTools.ReadInt(stream);

            m_pvt_values = new ArrayList();
            for (int i = 0; i < size; i++)
            {
                object o = this.ReadBinObject(stream, objIdMap, knownTypes);
                m_pvt_values.Add(o);
            }

            // Dims
            size = CyBinaryTools.ReadInt(stream);

            List<int> dims = new List<int>();
            for (int i = 0; i < size; i++)
            {
                dims.Add(CyBinaryTools.ReadInt(stream));
            }
            m_pvt_dimensions = dims.ToArray();

            // Custom fields
            size = CyBinaryTools.ReadInt(stream);

            // No map is created when the count is zero, so HasCustomField sees null and answers
            // false.
            if (size > 0)
            {
                m_pvt_customMap = new Dictionary<CyClassDesc, Dictionary<string, object>>();
            }

            for (int i = 0; i < size; i++)
            {
                int map_size = CyBinaryTools.ReadInt(stream);
                CyClassDesc cd = ReadBinClassDesc(stream, objIdMap, knownTypes);
                for (int j = 0; j < map_size; j++)
                {
                    string key = CyBinaryTools.ReadString(stream);
                    object val = ReadBinObject(stream, objIdMap, knownTypes);

                    // Pairs for a class desc that appears twice are merged; a repeated key throws.
                    if (!m_pvt_customMap.ContainsKey(cd))
                    {
                        m_pvt_customMap[cd] = new Dictionary<string, object>();
                    }

                    m_pvt_customMap[cd].Add(key, val);
                }
            }

            // The instance's own class desc is read last, matching WriteBin.
            m_classDesc = ReadBinClassDesc(stream, objIdMap, knownTypes);
        }

        /// <summary>
        /// Binary mirror of ReadClassDesc: an unknown id means the full class desc body follows,
        /// and it is registered before being read.
        /// </summary>
        private CyClassDesc ReadBinClassDesc(Stream stream, CyIdMap<object> objIdMap, Dictionary<int, Type> knownTypes)
        {
            int cdId = CyBinaryTools.ReadInt(stream);
            CyClassDesc cd = (CyClassDesc)objIdMap.GetKeyById(cdId);
            if (cd == null)
            {
                objIdMap.Add(cd = new CyClassDesc());
                cd.ReadBin(stream, objIdMap, knownTypes);
            }
            return cd;
        }

        /// <summary>
        /// The whole graph must be constructed before any fix-up, because ResolveValues reads the
        /// m_instance of nested descriptors and FixupInstanceHelper needs m_newClassDesc, both set
        /// by pvt_MakeInstance.
        /// </summary>
        internal object pvt_GetFixupInstance(CyArchiver ar)
        {
            pvt_MakeInstance(ar);
            return FixupInstanceHelper(ar);
        }

        /// <summary>
        /// Declared void but always throws, so a call to it ends the calling method.
        /// </summary>
        private static void CustomFieldNotSupportedException(Type t)
        {
            string message = "Custom fields not supported in Version 2 of serialization regime. Type: " + t.FullName;
            throw new CySerializationException(message);
        }

        /// <summary>
        /// Always throws; used to stop field access while cloning.
        /// </summary>
        private static void FieldAccesNotSupportedException(System.Type t)
        {
            string message = "Access to fields during cloning not allowed. Type: " + t.FullName;
            throw new CySerializationException(message);
        }

        /// <summary>
        /// Does nothing once m_instance is set, and each branch assigns m_instance before building
        /// any nested descriptor. A cycle that leads back here therefore stops instead of recursing
        /// forever.
        /// </summary>
        private void pvt_MakeInstance(CyArchiver ar)
        {
            if (m_instance == null)
            {
                // v2 Serialization supports dynamic construction
                Type castType = m_classDesc.ClassType;
                // A replacement type, when set, is what gets built; the written class desc still
                // decides which values are read.
                if (m_classDesc.ReplacementType != null)
                {
                    castType = m_classDesc.ReplacementType;
                }

                // Original type is the ohnly thing we need to record in the archive object info, but that knowledge can change
                // for the ultimate instance based on the following circumstances
                m_newClassDesc = ar.pvt_GetClassDesc(castType);

                // Dispatch based on type, build up m_instance.
                if (castType == typeof(string))
                {
                    // We know first item in m_pvt_values is the actual string.
                    m_instance = (m_pvt_values[0] as string).Clone();
                }
                else if (castType.IsArray)
                {
                    // Checks that the rank lengths fit the stored elements before allocating. With
                    // dims {2,3} and 6 values, the running product goes 2 then 6, both within 6,
                    // and the array is built. With 5 values the product 6 exceeds 5 and the read
                    // fails. A negative length also fails.
                    if (m_pvt_dimensions != null)
                    {
                        long elementCount = 1;
                        foreach (int dim in m_pvt_dimensions)
                        {
                            elementCount *= dim;
                            if (dim < 0 || elementCount > m_pvt_values.Count)
                            {
                                throw new CySerializationException("Array dimensions do not match the number of stored elements.");
                            }
                        }
                    }
                    // Array.CreateInstance takes one length per rank, so dims {2,3} gives a 2 by 3
                    // array of the element type.
                    m_instance = Array.CreateInstance(castType.GetElementType(), m_pvt_dimensions);
                    Array arr = m_instance as Array;
                    CyTupleEnumerator idEnum = new CyTupleEnumerator(m_pvt_dimensions);
                    // i walks m_pvt_values in step with the tuples, so the k-th index tuple
                    // receives the k-th stored value.
                    int i = 0;
                    while (idEnum.MoveNext())
                    {
                        int[] tuple = (int[])(idEnum.Current);
                        object val = m_pvt_values[i++];
                        CyInstanceDesc instDesc = val as CyInstanceDesc;
                        if (instDesc != null)
                        {
                            // Elements that are descriptors are built first, so the array holds
                            // real objects rather than descriptors.
                            instDesc.pvt_MakeInstance(ar);
                            val = instDesc.m_instance;
                            // A struct goes in as a copy: it is copied again once its fix-up has
                            // filled it.
                            if (CyClassDesc.IsStructType(val.GetType()))
                            {
                                // The tuple is cloned so the deferred record keeps its own copy of
                                // the index.
                                ar.GetDeserFixupMgr().DeferElementAssignment(instDesc, arr, (int[])tuple.Clone());
                            }
                        }
                        arr.SetValue(val, tuple);
                    }
                }
                else
                {
                    // Check for our custom serialization constructor.
                    if (m_newClassDesc.DeserCtor != null)
                    {
                        // The deserialization constructor receives the archiver as its single
                        // argument. Without one, Activator.CreateInstance needs a public
                        // parameterless constructor or a value type.
                        m_instance = m_newClassDesc.DeserCtor.Invoke(new object[] { ar as object });
                    }
                    else
                    {
                        m_instance = Activator.CreateInstance(castType);
                    }

                    // Post CTOR, pre fixup, make the instances of all values and custom fields that are
                    // instance descriptors.
                    foreach (object o in m_pvt_values)
                    {
                        if (o is CyInstanceDesc)
                        {
                            ((CyInstanceDesc)o).pvt_MakeInstance(ar);
                        }
                    }
                    // Custom field descriptors are built as well, so GetCustomField can hand out
                    // real objects during fix-up.
                    if (m_pvt_customMap != null)
                    {
                        foreach (KeyValuePair<CyClassDesc, Dictionary<string, object>> entry in m_pvt_customMap)
                        {
                            foreach (KeyValuePair<string, object> kvp in entry.Value)
                            {
                                if (kvp.Value is CyInstanceDesc)
                                {
                                    ((CyInstanceDesc)kvp.Value).pvt_MakeInstance(ar);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks this descriptor done before visiting children, so cycles and shared children are
        /// fixed up once; a repeat call only logs FIXUP_SKIP and returns the object. Children are
        /// fixed up before this object's own fields are resolved.
        /// </summary>
        private object FixupInstanceHelper(CyArchiver ar)
        {
            if (m_isFixedUp)
            {
                ar.pct_DeserDebug(this, CyArchiver.DeserEventType.FIXUP_SKIP, null);
                return m_instance;
            }
            m_isFixedUp = true;
            ar.pct_DeserDebug(this, CyArchiver.DeserEventType.FIXUP_START, null);

            // Instance will already exist, but the values under it will need to be fixed up.
            foreach (object o in m_pvt_values)
            {
                if (o is CyInstanceDesc)
                {
                    ((CyInstanceDesc)o).FixupInstanceHelper(ar);
                }
            }
            if (m_pvt_customMap != null)
            {
                foreach (KeyValuePair<CyClassDesc, Dictionary<string, object>> entry in m_pvt_customMap)
                {
                    foreach (KeyValuePair<string, object> kvp in entry.Value)
                    {
                        if (kvp.Value is CyInstanceDesc)
                        {
                            ((CyInstanceDesc)kvp.Value).FixupInstanceHelper(ar);
                        }
                    }
                }
            }

            // Resolve all pvt_values based on class descs, deferring structs that need fixups.
            ar.pct_DeserDebug(this, CyArchiver.DeserEventType.FIXUP_RESOLVE, null);
            ResolveValues(ar, m_classDesc, m_newClassDesc);

            ar.pct_DeserDebug(this, CyArchiver.DeserEventType.FIXUP_END, null);
            return m_instance;
        }

        private static CyClassDesc IsStructTypeWithFixup(Type t, CyArchiver ar)
        {
            // Returns the classDesc of a struct type that has a deserialization fixup handler, otherwise null.
            CyClassDesc cd = null;

            if (CyClassDesc.IsStructType(t))
            {
                cd = ar.pvt_GetClassDesc(t);
                if (cd.OnDeserializationFixupHandler == null)
                {
                    return null;
                }
            }

            // A type that is not a struct skips the lookup and returns null here.
            return cd;
        }

        /// <summary>
        /// This could be a recursive function because the base class fields must get resolved before subclasses. Values for
        /// class X will have no relationship to field names in class Y except that all of X's field names will occur before
        /// any of subclass Y's. This means that fields can span subclasses and supers, but m_pvt_field indexes have a different
        /// value from a certain point in a chain.
        /// </summary>
        /// <param name="oldCD">ClassDesc written to the file.</param>
        /// <param name="newCD">ClassDesc of the current deserialization destination.</param>
        private void ResolveValues(CyArchiver ar, CyClassDesc oldCD, CyClassDesc newCD)
        {
            // New base, old base.
            CyClassDesc oldBase = oldCD.BaseDesc;
            // Bases are resolved first by recursion, so base fields are set before subclass fields
            // and base fixup handlers are queued before subclass ones. Both chains must have the
            // same depth; if one ends while the other goes on, the read throws.
            CyClassDesc newBase = newCD.BaseDesc;
            if (oldBase != null && newBase != null)
            {
                ResolveValues(ar, oldBase, newBase);
            }
            else if ((oldBase == null && newBase != null) || (oldBase != null && newBase == null))
            {
                throw new CySerializationException("Type hierarchy mismatch during value resolve.");
            }

            FieldInfo fi;
            // Walks the current type's fields and copies one only if the written layout has the
            // same name with an equal type. New fields and fields whose type changed keep whatever
            // the constructor gave them, and written fields that no longer exist are ignored.
            foreach (KeyValuePair<string, Type> kvp in newCD)
            {
                string key = kvp.Key;
                Type newType = kvp.Value;

                Type oldType = oldCD.LookupType(key);
                if (oldType != null)
                {
                    if (newType.Equals(oldType))
                    {
                        // DeclaredOnly limits the lookup to this class level, which matches
                        // resolving one level per recursion step.
                        fi = newCD.ClassType.GetField(key, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);

                        CyInstanceDesc pvtInst = null;
                        object val = GetFieldValue(key, oldCD, ref pvtInst);
                        CyClassDesc cd = IsStructTypeWithFixup(newType, ar);

                        // We're assigning a struct that has a fixup handler that would need to be called. Defer this to our deferred
                        // assignment routine, so the struct gets assigned before the handler is called.
                        if (cd != null)
                        {
                            // Walks the nested descriptor's written class chain up to the level
                            // whose type equals the field's declared type, and hands that level to
                            // the deferred struct assignment. matchCD is null if no level matches.
                            CyClassDesc matchCD = pvtInst.m_classDesc;
                            while (matchCD != null)
                            {
                                // Match the field test
                                if (fi.FieldType == matchCD.ClassType)
                                {
                                    break;
                                }
                                matchCD = matchCD.BaseDesc;
                            }
                            ar.GetDeserFixupMgr().DeferStructAssignment(pvtInst, matchCD, this, fi);
                        }

                        // The field is set here in every case, deferred structs included.
                        fi.SetValue(this.m_instance, val);
                    }
                }
            }

            // Once all the members have been fixed up, trigger this instance's On Fixup method for this subclass
            // if it has one.
            if (newCD.OnDeserializationFixupHandler != null)
            {
                // The handler is queued with oldCD, the written layout at this level, rather than
                // run now.
                ar.GetDeserFixupMgr().Add(newCD.OnDeserializationFixupHandler, this, oldCD);
            }
        }

        /// <summary>
        /// True if any level of the written class chain has a fixup handler.
        /// </summary>
        private static bool HasFixup(CyInstanceDesc id)
        {
            CyClassDesc cd = id.m_classDesc;
            while (cd != null)
            {
                if (cd.OnDeserializationFixupHandler != null)
                {
                        return true;
                }
                cd = cd.BaseDesc;
            }
            return false;
        }

        /// <summary>
        /// Looks one level down only: it collects direct values and custom fields that are
        /// descriptors with a fixup handler somewhere in their chain. Descriptors nested deeper are
        /// not visited.
        /// </summary>
        internal void FindFixupDependents(CyVector<CyInstanceDesc> dependents)
        {
            foreach (object o in m_pvt_values)
            {
                if (o is CyInstanceDesc && HasFixup((CyInstanceDesc)o))
                {
                    dependents.Add((CyInstanceDesc)o);
                }
            }

            if (m_pvt_customMap != null)
            {
                foreach (KeyValuePair<CyClassDesc, Dictionary<string, object>> entry in m_pvt_customMap)
                {
                    foreach (KeyValuePair<string, object> kvp in entry.Value)
                    {
                        if (kvp.Value is CyInstanceDesc && HasFixup((CyInstanceDesc)kvp.Value))
                        {
                            dependents.Add((CyInstanceDesc)kvp.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prints the graph to the console in two passes. The first walks every reachable
        /// descriptor depth first and numbers each one on its first visit in loopStop, so the
        /// second pass can print a reference as {CyInstanceDesc #n} even before that object is
        /// printed.
        /// </summary>
        internal void pvt_Dump()
        {
            Dictionary<CyInstanceDesc, int> loopStop = new Dictionary<CyInstanceDesc, int>();
            int nextLoopStopValue = 0;
            LinkedList<CyInstanceDesc> l = new LinkedList<CyInstanceDesc>();

            Console.WriteLine("\nStarting object graph dump...");

            l.AddFirst(this);
            while (l.Count != 0)
            {
                CyInstanceDesc inst = l.First.Value;
                l.RemoveFirst();
                // loopStop doubles as the visited set, so cycles end.
                if (!loopStop.ContainsKey(inst))
                {
                    loopStop[inst] = nextLoopStopValue++;

                    CyClassDesc classDesc = inst.m_classDesc;
                    while (classDesc != null)
                    {
                        foreach (KeyValuePair<string, Type> kvp in classDesc)
                        {
                            // Values are fetched through pvt_GetNameIdx, the same slot lookup that
                            // GetFieldValue uses.
                            object val = inst.m_pvt_values[classDesc.pvt_GetNameIdx(kvp.Key)];
                            if (val is CyInstanceDesc)
                            {
                                l.AddFirst(val as CyInstanceDesc);
                            }
                        }
                        classDesc = classDesc.BaseDesc;
                    }
                }
            }

            // The second pass prints each descriptor; completed keeps already printed descriptors
            // from being queued again.
            Dictionary<CyInstanceDesc, bool> completed = new Dictionary<CyInstanceDesc, bool>();
            l.AddFirst(this);
            while (l.Count != 0)
            {
                CyInstanceDesc inst = l.First.Value;
                l.RemoveFirst();
                completed[inst] = true;

                Console.WriteLine("=== CyInstanceDesc #" + loopStop[inst] + " (Type " + inst.m_classDesc.ClassType.Name + ") === ");

                // Special case strings.
                if (inst.m_classDesc.ClassType == typeof(string))
                {
                    // A string prints its single stored value. Array elements below are printed
                    // with ToString, so nested descriptors appear as Type:Instance:<id> and are
                    // not followed.
                    string s = "    string value = \"" + inst.m_pvt_values[0] + "\"";
                    Console.WriteLine(s);
                }
                // Special case arrays (dims aren't dumped).
                else if (inst.m_classDesc.ClassType.IsArray)
                {
                    Console.WriteLine("    array of " + inst.m_pvt_values.Count + " elements:");
                    for (int i = 0; i < inst.m_pvt_values.Count; i++)
                    {
                        object fieldVal = inst.m_pvt_values[i];
                        Console.WriteLine("        [{0}]: " + (fieldVal == null ? "null" : fieldVal.ToString()), i);
                    }
                }
                // Field details.
                else
                {
                    CyClassDesc classDesc = inst.m_classDesc;
                    while (classDesc != null)
                    {
                        foreach (KeyValuePair<string, Type> kvp in classDesc)
                        {
                            string str = "    [" + kvp.Value.Name + " " + kvp.Key + " = ";
                            object val = inst.m_pvt_values[classDesc.pvt_GetNameIdx(kvp.Key)];
                            if (val != null)
                            {
                                if (val is CyInstanceDesc)
                                {
                                    CyInstanceDesc valInst = val as CyInstanceDesc;
                                    if (!completed.ContainsKey(valInst))
                                    {
                                        l.AddFirst(valInst);
                                    }
                                    // The number comes from loopStop, which the first pass filled.
                                    str += "{CyInstanceDesc #" + loopStop[valInst] + "} ]";
                                }
                                else
                                {
                                    str += val + "]";
                                }
                            }
                            else
                            {
                                str += "null]";
                            }

                            Console.WriteLine(str);
                        }
                        classDesc = classDesc.BaseDesc;
                    }
                }
            }

            Console.WriteLine("... object dump complete.");
        }
    }
}
