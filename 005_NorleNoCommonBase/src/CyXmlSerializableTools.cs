using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Exception that is thrown when an unexpected type is written or read.
    /// </summary>
    public class CyXmlUnexpectedType : CyXmlDeserializationException
    {
        /// <summary>
        /// Depth is 0 when the parameterless constructor is used.
        /// </summary>
        public int m_depth;     // Xml read depth of when this occurred

        public CyXmlUnexpectedType()
            : base(MiroVikResources.XmlUnexpectedTypeDefault)
        {
            m_depth = 0;
        }

        public CyXmlUnexpectedType(String found, String expected, int depth)
            : base(string.Format(MiroVikResources.XmlUnexpectedTypeCustom, found, expected))
        {
            m_depth = depth;
        }
    }


    /// <summary>
    /// CyXmlSerializableTools provides many various functions that can be used when
    /// a class is being serialized to and from Xml.
    /// </summary>
    public static class CyXmlSerializableTools
    {
        // Common XML tag strings
        public const string BootComponent = "boot_component";
        public const string BuildAction = "build_action";
        public const string Config = "config";
        public const string CurrentConfig = "current_config";
        public const string CurrentPlatform = "current_platform";
        public const string CurrentProject = "current_project";
        public const string CustomData = "custom_data";
        public const string Dependency = "dependency";
        public const string Dependencies = "dependencies";
        public const string EnumType = "enumeration_type";
        public const string EnumList = "enumerator_list";
        public const string Files = "files";
        public const string Filter = "filter";
        public const string Filters = "filters";
        public const string ItemCount = "item_count";
        public const string IgnoredDeps = "ignored_deps";
        public const string LibDeps = "library_deps";
        public const string LibDep = "library_dep";
        public const string MainFile = "main_file";
        public const string Name = "name";
        public const string Persistent = "persistent";
        public const string Pair = "name_val_pair";
        /// <summary>
        /// ToolchainName and Toolchain share the value "platform", so either name writes and
        /// matches the same tag.
        /// </summary>
        public const string ToolchainName = "platform";
        public const string Platforms = "platforms";
        public const string Toolchain = "platform";
        public const string Project = "project";
        public const string ProjectCurrentConfig = "project_current_config";
        public const string ProjectCurrentToolchain = "project_current_platform";
        public const string ProjectCurrentProcessorType = "project_current_processor";
        public const string ProjectID = "project_id";
        public const string GENERATE_DESCRIPTION_FILES_XML_KEY = "GenerateDescriptionFiles";
        public const string Projects = "projects";
        public const string Properties = "properties";
        public const string PropertyPage = "property_page";
        public const string PropertyPages = "property_pages";
        public const string Property = "property";
        public const string QualifiedName = "qualified_name";
        public const string SelectedDevice = "selected_device";
        public const string PdlPath = "pdl_path";
        public const string IncludePaths = "include_paths";
        public const string IncludePath = "include_path";
        public const string SelectedDeviceRevision = "selected_device_revision";
        public const string SerializationMode = "serial_mode";
        public const string Settings = "settings";
        public const string ToolChainName = "toolchain";
        public const string Toolchains = "toolchains";
        public const string TopComponent = "top_block";
        public const string SoftwarePackName = "software_pack_name";
        public const string TypeName = "type_name";
        public const string Value = "v";
        public const string Version = "version";
        public const string WorkspaceDependencies = "wrkspc_dependencies";
        public const string WorkspaceDependency = "wrkspc_dependency";
        public const string WorkspaceID = "workspace_id";
        public const string WrkspcFolders = "wrkspc_folders";
        public const string CompGeneration = "component_generation";
        public const string LastSelectedTab = "last_selected_tab";
        public const string AppVersionLastSavedWith = "WriteAppVersionLastSavedWith";
        public const string AppVersionLastSavedWithPretty = "WriteAppMarketingVersionLastSavedWith";
        public const string CompDependentProjsGeneration = "component_dependent_projects_generation";
        public const string XmlContentsVersion = "xml_contents_version";

        // Common Guid Prefix for tags that denote types in the type map
        private const string GuidPrefix = "CyGuid_";

        public const string Component = "component";               // Tag for possible top-level "component" node
        public const string TimeTag = "deps_time";                  // Tag to indicate component dependency stat time

        // This is public for use in modelers
        // Moves the reader forward to the next content node
        public static XmlNodeType ReadToContent(XmlReader reader)
        {
            // Always advances one node first, so a reader already on content still moves past it
            // before skipping whitespace and comments.
            reader.Read();
            return reader.MoveToContent();
        }

        // Helper function to specifically read a type start with checking for expected type
        public static bool ReadTypeStartElement(XmlReader reader, Type expectedType, out string expectedTag, out int version)
        {
            CyTypeMapper mapper = CyTypeMapper.GetInstance();

            // Get expected tag
            Guid idGuid;
            mapper.GetGuid(expectedType, out idGuid);
            Type t;
            // Any failure to map the GUID back, including a mapper exception, is reported as an
            // invalid GUID attribute for the expected type.
            try
            {
                t = mapper.MapType(idGuid);
                if (!expectedType.Equals(t))
                    throw new CyXmlInvalidGuidAttr(expectedType.ToString(), reader.Depth);
            }
            catch (Exception e)
            {
                CyDebug.SuppressUnusedForDebug(e);
                throw new CyXmlInvalidGuidAttr(expectedType.ToString(), reader.Depth);
            }

            expectedTag = CreateGuidString(idGuid);

            // Read start
            XmlNodeType t1 = reader.MoveToContent();
            // The element must be named after the type's GUID tag, such as CyGuid_ followed by the
            // GUID text.
            if (XmlNodeType.Element != t1 || reader.LocalName != expectedTag)
                throw new CyXmlUnexpectedElement(reader.LocalName, expectedTag, reader.Depth);

            // A missing version attribute gives null, and int.Parse then throws
            // ArgumentNullException, which is not turned into the ill-formed version exception.
            string s = reader[Version];
            try
            {
                version = int.Parse(s);
            }
            catch (FormatException)
            {
                throw new CyXmlIllFormedVersionException(expectedTag, s, reader.Depth);
            }
            return true;
        }

        // Common element/attribute writing function for classes
        public static void WriteTypeStartElement(XmlWriter writer, Type theType, int version)
        {
            // Exactly one GuidAttribute is required on the type; zero or several both throw before
            // anything is written.
            object[] guidAttributes = theType.GetCustomAttributes(typeof(GuidAttribute), false);
            if (1 != guidAttributes.Length)
                throw new CyXmlInvalidGuidAttr();

            Guid typeId;
            CyTypeMapper.GetInstance().GetGuid(theType, out typeId);
            string tag = CreateGuidString(typeId);
            writer.WriteStartElement(tag);
            writer.WriteAttributeString(TypeName, theType.ToString());
            writer.WriteAttributeString(Version, version.ToString());
        }

        // Creates the tags that denote GUIDs. This is public for use in modelers.
        public static string CreateGuidString(Guid theGuid)
        {
            // Guid.ToString() uses the default hyphenated form without braces, and ReadType parses
            // that same form back.
            return GuidPrefix + theGuid.ToString();
        }

        // Reads a type/element to pull the object out of the XML
        public static Type ReadType(XmlReader reader)
        {
            // Verify correct node type
            if (!(XmlNodeType.Element == reader.NodeType))
                throw new CyXmlUnexpectedNodeType(reader.NodeType.ToString(), XmlNodeType.Element.ToString(), reader.Depth);

            // Verify for the first few characters
            string guidTest = reader.LocalName.Substring(0, Math.Min(GuidPrefix.Length, reader.LocalName.Length));
            // Names shorter than the prefix are cut to their full length, so they fail this
            // comparison instead of throwing in Substring.
            if (GuidPrefix != guidTest)
                throw new CyXmlUnexpectedNodeType(guidTest, GuidPrefix, reader.Depth);

            // Cut out the GUID and map into the type
            string guidStr = reader.LocalName.Replace(GuidPrefix, "");
            Guid typeID = new Guid(guidStr);
            CyTypeMapper mapper = CyTypeMapper.GetInstance();
            return mapper.MapType(typeID);
        }

        // This delegate is used by ReadXmlList below.
        // Reads to the point within the list entry where we have valid content.
        public delegate void CyXmlListReadEntryDelegate(XmlReader reader);

        // Helper function to read an XML list, expected to contain tag listTag with attribute
        // item_count specifying how many items are in the list.  Each item is assumed to
        // have class attribute and version attribute.  The CyXmlListReadEntryDelegate function
        // handles the reading of a single entry in the list.
        // Returns the number of items that were read in the list.
        public static int ReadXmlList(XmlReader reader, string listTag, string itemTag, CyXmlListReadEntryDelegate entryDel)
        {
            // Verify correct node type for start
            if (XmlNodeType.Element != reader.NodeType || (!string.IsNullOrEmpty(listTag) && reader.LocalName != listTag))
            {
                throw new CyXmlUnexpectedElement(reader.LocalName, listTag, reader.Depth);
            }
            // Get the number of index files
            int numFiles = int.Parse(reader[CyXmlSerializableTools.ItemCount]);
            // An empty list returns at once without moving the reader past the list element.
            if (numFiles == 0)
                return numFiles;

            for (int i = 0; i < numFiles; ++i)
            {
                XmlNodeType t2 = CyXmlSerializableTools.ReadToContent(reader);
                if (XmlNodeType.Element != t2 && reader.LocalName == itemTag)
                {
                    throw new CyXmlUnexpectedElement(reader.LocalName, itemTag, reader.Depth);
                }
                // The delegate must leave the reader on the item's last node, because the next
                // pass reads forward from there.
                entryDel.Invoke(reader);
            }

            XmlNodeType endListNodeType = CyXmlSerializableTools.ReadToContent(reader);
            // Here a null listTag skips the name check, but an empty string does not, unlike the
            // start check, which treats null and empty the same.
            if (endListNodeType != XmlNodeType.EndElement || (null != listTag && reader.LocalName != listTag))
            {
                throw new CyXmlUnexpectedElement(reader.LocalName, listTag, reader.Depth);
            }
            return numFiles;
        }

        // Helper function to read a list without a count, but with tags surrounding
        // each entry giving class info.  This function will require that a few
        // expected things exist: there is a <custom> tag, tag "file", file class tags
        // for each file list entry.
        // Example:
        //<files>
        //	<00000002-5F77-4E1F-A047-1F7D16819984>
        //		<file>
        //			<full_path>C:\ExampleDir\settings\edit1.xml</full_path>
        public static void ReadXmlListNoCount<T>(XmlReader reader, string expectedListTag, ICollection<T> list) where T : System.Xml.Serialization.IXmlSerializable
        {
            // Verify correct node type for start
            if (XmlNodeType.Element != reader.NodeType || reader.LocalName != expectedListTag)
            {
                throw new CyXmlUnexpectedElement(reader.LocalName, expectedListTag, reader.Depth);
            }
            // An empty list element has no end tag, so the reader simply moves past it.
            if (reader.IsEmptyElement)
            {
                CyXmlSerializableTools.ReadToContent(reader);
                return;
            }
            CyXmlSerializableTools.ReadToContent(reader);
            // The marker bounds the loop to the children of the list element.
            CyXmlSubtreeMarker outerMostLoopMarker = new CyXmlSubtreeMarker(reader);
            while (!outerMostLoopMarker.IsDone())
            {
                // Does not have the item tag, but we know this is a file, so
                // let us make the file to read in the XML.
                Type t = ReadType(reader);

                Object o = null;
                // Do not catch the unknown class error so it will go to the parent
                // reader, which currently is CyProject, which knows what to do with
                // this exception.
                try
                {
                    // Passing true allows non-public parameterless constructors.
                    o = Activator.CreateInstance(t, true);
                }
                catch (MissingMethodException)
                {
                    // No usable constructor; the check below reports the type.
                }

                if ((null == o) || !(o is IXmlSerializable))
                    throw new CyXmlUnexpectedType(reader.LocalName, "IXmlSerializable", reader.Depth);


                IXmlSerializable newT = (IXmlSerializable)o;
                // If a user created file type is an unknown file we should
                // try to read it anyway.
                newT.ReadXml(reader);
                list.Add((T)newT);

                // We could have messed up the reading of the subsequent file list entries
                if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName != expectedListTag)
                    CyXmlSerializableTools.ReadToContent(reader);
            }//while
        }

        // This returns a list of generic class types.  The templated method above should
        // be used instead. This remains for previous code that has not been changed.
        public static List<IXmlSerializable> ReadXmlListNoCount(XmlReader reader, string expectedListTag)
        {
            List<IXmlSerializable> tempList = new List<IXmlSerializable>();
            ReadXmlListNoCount<IXmlSerializable>(reader, expectedListTag, tempList);
            return tempList;
        }

        // Helper function to read a list of simple values items from a file managed by CyExtendedXmlWriter
        public static ICollection<string> ReadStringListNoCount(XmlReader reader, string expectedListTag)
        {
            List<string> items = new List<string>();

            // Verify correct node type for start
            if (XmlNodeType.Element != reader.NodeType || reader.LocalName != expectedListTag)
            {
                throw new CyXmlUnexpectedElement(reader.LocalName, expectedListTag, reader.Depth);
            }
            // An empty element is returned as an empty list without advancing the reader.
            if (reader.IsEmptyElement)
            {
                return items;
            }

            CyXmlSerializableTools.ReadToContent(reader);
            while (!(XmlNodeType.EndElement == reader.NodeType))
            {
                // ReadString takes the text of each value element and leaves the reader on its end
                // tag, so ReadToContent then moves to the next item or the list's end tag.
                items.Add(reader.ReadString());
                CyXmlSerializableTools.ReadToContent(reader);
            }
            return items;
        }

        public static void WriteStringListNoCount(XmlWriter writer, string listTag, IEnumerable<string> items)
        {
            writer.WriteStartElement(listTag);
            foreach (string item in items)
            {
                writer.WriteStartElement(Value);
                writer.WriteString(item);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        // Helper function to write a list of IXmlSerializable items with CyExtendedWriter.
        public static void WriteSerializableListNoCount<T>(XmlWriter writer, string listTag, IEnumerable<T> items) where T : IXmlSerializable
        {
            writer.WriteStartElement(listTag);
            foreach (T item in items)
            {
                IXmlSerializable currItem = item;
                currItem.WriteXml(writer);	// Will serialize the type of T and its data just fine
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Each type's full name is written only the first time it appears; later uses write only
        /// the typeID, its index in knownTypes. For example, the first type seen is written with
        /// its name and typeID 0, and a repeat writes typeID 0 alone.
        /// </summary>
        internal static void WriteTypeInfo(XmlWriter writer, List<Type> knownTypes, string typeAttrName, Type t)
        {
            int index = knownTypes.IndexOf(t);
            if (-1 == index)
            {
                index = knownTypes.Count;
                knownTypes.Add(t);
                writer.WriteAttributeString(typeAttrName, t.AssemblyQualifiedName.ToString());
            }

            writer.WriteAttributeString("typeID", index.ToString());
        }

        /// <summary>
        /// Same scheme as WriteTypeInfo, but the first use writes the mapper's GUID string instead
        /// of the type name.
        /// </summary>
        internal static void WriteCyTypeInfo(XmlWriter writer, List<Type> knownTypes, string guidAttrName, Type t)
        {
            int index = knownTypes.IndexOf(t);
            if (-1 == index)
            {
                index = knownTypes.Count;
                knownTypes.Add(t);
                string guid;
                CyTypeMapper.GetInstance().GetGuid(t, out guid);
                writer.WriteAttributeString(guidAttrName, guid);
            }

            writer.WriteAttributeString("typeID", index.ToString());
        }

        /// <summary>
        /// Readers rebuild the index-to-type map in the same order as the writer, so a typeID
        /// missing from knownTypes must carry the GUID or name attribute.
        /// </summary>
        internal static Type GetCyTypeInfo(XmlReader reader, Dictionary<int, Type> knownTypes, string expectedGuidString, string expectedTypeString, CyTypeMapper mapper)
        {
            int index = int.Parse(reader["typeID"]);
            Type t;
            // See if we have it in the typeID to schema map
            if (!knownTypes.TryGetValue(index, out t))
            {
                string guidString = reader[expectedGuidString];
                if (null == guidString)
                {
                    // With no GUID attribute, this falls back to the plain type-name form and
                    // caches the result there.
                    t = GetTypeInfo(reader, knownTypes, expectedTypeString);
                }
                else
                {
                    t = mapper.MapType(new Guid(guidString));
                    if (null == t)
                        throw new Exception();
                    knownTypes.Add(index, t);
                }
            }
            else if (null != reader[expectedTypeString])
            {
                throw new CyXmlUnexpectedElement(reader[expectedTypeString], string.Empty, reader.Depth);
            }

            return t;
        }

        internal static Type GetTypeInfo(XmlReader reader, Dictionary<int, Type> knownTypes, string expectedTypeString)
        {
            int index = int.Parse(reader["typeID"]);
            Type t;

            // See if we have it in the typeID to schema map
            if (!knownTypes.TryGetValue(index, out t))
            {
                CyTypeMapper mapper = CyTypeMapper.GetInstance();
                string givenTypeName = reader[expectedTypeString];
                givenTypeName = MapNewTypeName(givenTypeName);
                // An unresolvable name gives a null type, which is still cached for that index.
                t = Type.GetType(givenTypeName);
                knownTypes.Add(index, t);
            }
            return t;
        }

        public static void WriteNameValPairList<T, U>(XmlWriter writer, IEnumerable<KeyValuePair<T, U>> nameValList)
        {
            foreach (KeyValuePair<T, U> kvp in nameValList)
            {
                T key = kvp.Key;
                string keyStr = key.ToString();
                U value = kvp.Value;
                // Keys and values are written with ToString, so a null value throws.
                CyXmlSerializableTools.WriteNameValueItem(writer, keyStr, value.ToString());
            }
        }

        public static void WriteNameValueItem(XmlWriter writer, string name, string value)
        {
            writer.WriteStartElement(Pair);
            writer.WriteAttributeString(Name, name);
            writer.WriteAttributeString(Value, value);
            writer.WriteEndElement();
        }

        public static Dictionary<string, string> ReadNameValList(XmlReader reader)
        {
            Dictionary<string, string> nameValList = new Dictionary<string, string>();

            // Verify correct node type for start
            XmlNodeType t1 = CyXmlSerializableTools.ReadToContent(reader);
            if (XmlNodeType.Element != t1 || reader.LocalName != CyXmlSerializableTools.Pair)
            {
                throw new CyXmlUnexpectedElement(t1.ToString(), CyXmlSerializableTools.Pair, reader.Depth);
            }

            // Reads successive pair elements until a node with another name; a repeated name makes
            // Dictionary.Add throw.
            while (reader.LocalName == CyXmlSerializableTools.Pair)
            {
                nameValList.Add(reader[CyXmlSerializableTools.Name], reader[CyXmlSerializableTools.Value]);
                t1 = CyXmlSerializableTools.ReadToContent(reader);
            }
            return nameValList;
        }

        private static string MapNewTypeName(string givenTypeName)
        {
            string typeString = givenTypeName;
            // The .designwr file contains a .jalnebex that has <device_resource type = blah, where
            // blah is the full assembly string of a type that no longer lives in that assembly.
            // What we try to do here is to manually change the reference to the type, if such
            // an assembly string is given.

            int idx = givenTypeName.IndexOf("NorleNo.Common.ProjMgmt.DWR.JalneBexDataEntry, CyPrjMgmt");
            if (idx >= 0)
            {
                // Keeps the text before the old type name and the text from the next closing
                // bracket onward, so it works on a type name nested inside a generic argument
                // list.
                typeString = givenTypeName.Substring(0, idx);
                typeString += "NorleNo.Common.Db.DeviceDb.Catalog.CyResourceEntry, cydevicedb";
                idx = givenTypeName.IndexOf(']', idx);
                typeString += givenTypeName.Substring(idx);
            }
            return typeString;
        }

        // Helper function to verify the end of a type
        public static void CheckEndElement(XmlReader reader, string expectedTag)
        {
            if (reader.LocalName != expectedTag)
                throw new CyXmlUnexpectedElement(reader.LocalName, expectedTag, reader.Depth);
            // Accepts either an end tag or an empty element with the expected name.
            if (!reader.IsEmptyElement && reader.NodeType != XmlNodeType.EndElement)
                throw new CyXmlUnexpectedNodeType(reader.NodeType.ToString(), XmlNodeType.EndElement.ToString(), reader.Depth);
        }
    }
}
