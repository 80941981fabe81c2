using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;

#pragma warning disable 1591
namespace NorleNo.Common.Base
{
    /// <summary>
    /// Parses an XML file to produce a C# object tree.
    /// </summary>
    public class CyXmlParser
    {
        /// <summary>
        /// The root-level element of the parsed XML tree.  This will be the object
        /// that is constructed from the attributes on the root XML element and its
        /// child elements.  
        /// </summary>
        public object RootNode
        {
            get { return m_rootNode; }
        }

        /// <summary>
        /// Version of XML file read.  The version is assumed to be on the root
        /// element of the xml file with the "version" attribute.
        /// </summary>
        public int ParsedVersion
        {
            get { return m_version; }
        }

        /// <summary>
        /// Gets the context object that was passed to the parser at construction.  This
        /// object is guaranteed to be set before the parse begins, and the parser has
        /// no knowledge of its contents or use.
        /// </summary>
        public object Context
        {
            get { return m_context; }
        }

        /// <summary>
        /// Constructor: Target class that is root element in XML file.
        /// </summary>
        /// <param name="rootType">Target class that is root element in XML file.</param>
        public CyXmlParser(Type rootType)
            : this(rootType, null)
        { }

        /// <summary>
        /// Constructor: Target class that is root element in XML file, with context on which
        /// the load is operating.
        /// </summary>
        /// <param name="rootType">The type of the object at the root of the persisted tree.</param>
        /// <param name="context">An optional context object that is available to anybody to use
        /// during parsing.</param>
        public CyXmlParser(Type rootType, object context)
        {
            m_context = context;

            Initialize();
            // The root type always has its child-element types followed, so every type reachable
            // through its descriptors gets registered before any XML is read.
            ProcessType(rootType, true);
        }

        /// <summary>
        /// Constructor: XML may have multiple root elements
        /// </summary>
        /// <param name="srcTypes">Element types that can appear in XML.</param>
        /// <param name="honorChildAttr">HonorChildAttr.  If true then the CyChildElemAttribute
        /// will imply that the indicated type is a source type.</param>
        public CyXmlParser(IEnumerable<Type> srcTypes, bool honorChildAttr)
            : this(srcTypes, honorChildAttr, null)
        { }
        /// <summary>
        /// Constructor: XML may have multiple root elements, with context on which the
        /// load is operating.
        /// </summary>
        /// <param name="srcTypes">Element types that can appear in XML.</param>
        /// <param name="honorChildAttr">HonorChildAttr.  If true then the CyChildElemAttribute
        /// will imply that the indicated type is a source type.</param>
        /// <param name="context">An optional context object that is available to anybody to use
        /// during parsing.</param>
        public CyXmlParser(IEnumerable<Type> srcTypes, bool honorChildAttr, object context)
        {
            // store the context for later retrieval
            m_context = context;

            Initialize();

            foreach (Type type in srcTypes)
            {
                ProcessType(type, honorChildAttr);
            }
        }

        /// <summary>
        /// Breadth-first walk of the type graph. The queue lets child types register without
        /// recursion, and the element-name check stops cycles between types that name each other as
        /// children.
        /// </summary>
        private void ProcessType(Type tgt, bool honorChildAttr)
        {
            Queue<Type> tgts = new Queue<Type>();
            tgts.Enqueue(tgt);

            while (tgts.Count > 0)
            {
                tgt = tgts.Dequeue();
                // Aliases are gathered before the class check, so interfaces and value types can
                // still contribute aliases even though they never get a descriptor.
                FindTypeAliases(tgt, honorChildAttr);
                if (!tgt.IsClass)
                    continue;

                CyXmlClassDescr descr = new CyXmlClassDescr(tgt);
                // The first type registered under an element name wins; a later type with the same
                // element name is skipped silently rather than replacing it.
                if (m_classDescrs.ContainsKey(descr.ElementName))
                    continue;

                m_classDescrs.Add(descr.ElementName, descr);

                if (honorChildAttr)
                {
                    foreach (Type childType in descr.ChildTypes)
                    {
                        tgts.Enqueue(childType);
                    }
                }
            }
        }

        private void FindTypeAliases(Type tgt, bool followChildTypeAttribute)
        {
            CyXmlTypeAliasAttribute[] attrs = CyXmlClassDescr.GetAttrs<CyXmlTypeAliasAttribute>(tgt);
            if (attrs != null && attrs.Length > 0)
            {
                // Only the first alias attribute on a type is used. An alias name already taken by
                // another type returns early, which also skips that type's generic arguments and
                // child-type attributes.
                if (m_typeAliases.ContainsKey(attrs[0].AliasName))
                    return; // all done if already have it

                m_typeAliases.Add(attrs[0].AliasName, tgt.AssemblyQualifiedName);
            }
            {
                Type[] genericArguments = tgt.GetGenericArguments();
                foreach (Type t in genericArguments)
                {
                    FindTypeAliases(t, followChildTypeAttribute);
                }
            }
            // Child-type attributes are followed here only for non-class types; for classes,
            // ProcessType reaches children through the descriptor instead.
            if (followChildTypeAttribute && !tgt.IsClass)
            {
                CyXmlChildTypesAttribute[] childTypesAttrs = CyXmlClassDescr.GetAttrs<CyXmlChildTypesAttribute>(tgt);
                if (childTypesAttrs != null)
                {
                    foreach (CyXmlChildTypesAttribute attr in childTypesAttrs)
                    {
                        Type[] types = attr.Types;
                        foreach (Type t in types)
                        {
                            FindTypeAliases(t, followChildTypeAttribute);
                        }
                    }
                }
            }
        }

        private void Initialize()
        {
            m_classDescrs = new CyDictionary<string, CyXmlClassDescr>();
            m_typeAliases = new CyDictionary<string, string>();
            // Replicate elements are pushed to the front as they are created, so the list works as
            // a stack: the most recently loaded replicate is handled first.
            m_repElemStack = new CyLinkedList<CyXmlReplicateElem>();

            // -1 marks that no version attribute has been read yet; it stays -1 if the root
            // element has none or it does not parse as an int.
            m_version = -1;
        }


        /// <summary>
        /// Get the XML element name for the given type.
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static string GetNodeNameForType(Type t)
        {
            // Expects the type to carry the element-name attribute; with none, indexing the empty
            // array throws.
            object[] attrs = t.GetCustomAttributes(typeof(CyXmlElementNameAttribute), false);
            CyXmlElementNameAttribute xEnAttr = attrs[0] as CyXmlElementNameAttribute;

            return xEnAttr.ElementName;
        }

        /// <summary>
        /// Throws an exception, with location information from the xml reader, when something bad happens.
        /// </summary>
        /// <param name="r"></param>
        /// <param name="msg"></param>
        /// <param name="exception">An optional exception to be embedded inside a CyXmlParserAbortException. Make sure it is not 
        /// a null reference to avoid confusion.</param>
        public static void AbortParser(XmlReader r, string msg, Exception exception)
        {
            IXmlLineInfo lineInfo = r as IXmlLineInfo;
            if (lineInfo != null)
            {
                // Produces the "error at (line:col): " prefix that
                // TryParseFileLocFromAbortParserMsg matches, so both format strings must change
                // together.
                msg = string.Format("error at ({0}:{1}): {2}", lineInfo.LineNumber, lineInfo.LinePosition, msg);
            }
            else if (exception is System.Xml.Schema.XmlSchemaException)
            {
                var xmlSchemaException = exception as System.Xml.Schema.XmlSchemaException;
                msg = string.Format("error at ({0}:{1}): {2}", xmlSchemaException.LineNumber, xmlSchemaException.LinePosition, msg);
            }

            throw new CyXmlParserAbortException(msg, exception);
        }

        /// <summary>
        /// Parses an exception message for line and column information.  The message is expected
        /// to have been produced by a call to AbortParser.
        /// </summary>
        /// <param name="file">The file that would be referenced by the location information.</param>
        /// <param name="msg">The message to be parsed for location information.s</param>
        /// <returns>An instance of CyFileLocation1, or null if no line and column information
        /// is found within the exception message.</returns>
        public static CyFileLocation1 TryParseFileLocFromAbortParserMsg(string file, string msg)
        {
            // Example: "error at (12:5): bad" yields line 12, offset 5. Numbers too large for uint
            // fail TryParse and give null.
            Match m = System.Text.RegularExpressions.Regex.Match(msg, @"error at \((?<line>[0-9]+):(?<offset>[0-9]+)\):");
            uint line, offset;
            if (m.Success &&
                uint.TryParse(m.Groups["line"].Value, out line) &&
                uint.TryParse(m.Groups["offset"].Value, out offset))
            {

                return new CyFileLocation1(file, line, offset);
            }
            else
                return null;
        }

        /// <summary>
        /// Throws an exception, with location information from the xml reader, when something bad happens.
        /// </summary>
        /// <param name="r"></param>
        /// <param name="msg"></param>
        public static void AbortParser(XmlReader r, string msg)
        {
            AbortParser(r, msg, null);
        }

        /// <summary>
        /// Load our XML element
        /// </summary>
        /// <param name="r"></param>
        public void Load(XmlReader r)
        {
            try
            {
                LoadInternal(r, null, null);
                // Replicates run only after the whole tree is loaded, so every parent they copy
                // into is complete.
                HandleReplicates();
            }
            catch (System.Xml.Schema.XmlSchemaException e)
            {
                // Schema errors are rethrown as the parser's own abort exception, with location
                // prefixed.
                AbortParser(r, e.Message, e);
            }
        }

        /// <summary>
        /// LoadXml with target parent object
        /// </summary>
        /// <param name="r"></param>
        /// <param name="parent"></param>
        private void LoadInternal(XmlReader r, CyXmlClassDescr parentDescr, object parent)
        {
            // Each recursion level consumes nodes until its own end element, so the reader returns
            // positioned just after the element that started the level.
            while (r.Read())
            {
                switch (r.NodeType)
                {
                case XmlNodeType.Element:
                case XmlNodeType.Text:
                case XmlNodeType.CDATA:
                    // Text and CDATA nodes go through the same path as elements, so they must map
                    // to a descriptor or be taken by the parent's default child handler, or
                    // parsing aborts.
                    LoadElement(r, parentDescr, parent);
                    break;
                case XmlNodeType.EndElement:
                    // back out of recursion
                    return;
                case XmlNodeType.Attribute:
                    break;
                }
            }
        }

        private void HandleReplicates()
        {
            if (m_repElemStack.Count == 0)
                return;

            // we'll do the replicate in the opposite order starting with root object and working up
            // this is similar to how custom children actions are added which depends on whether the
            // child was marked replicateable or not.
            while (m_repElemStack.Count > 0)
            {
                // Taking from the front pops the last replicate added, which is the most deeply
                // nested or latest one loaded.
                CyXmlReplicateElem repElem = m_repElemStack.First.Value;
                m_repElemStack.RemoveFirst();

                repElem.ReplicateChildren();
            }
        }

        /// <summary>
        /// Default method to apply an xml attribute to the target object.  The attribute name is interpreted
        /// as the private field to assign the parsed value to.  The c# private field names begin with "m_", so
        /// an attribute called "StateID" will look for a private field called "m_StateID".  The field type
        /// must be a primitive type, string, or enum (or anything trivial from string, like guid).
        /// </summary>
        /// <param name="attr">An xml attribute to use against the target object.</param>
        /// <param name="tgt">The object to be processed.</param>
        /// <returns>Returns true if the attribute was handled.  This is intended to be called by a
        /// custom attribute mapper when it has done it's own stuff and still wants to map as much of
        /// the has default attribute handler done for it.  Without this return value, the outside
        /// caller could not tell if this default handler was ever executed (just searching for the
        /// field could succeed but the setting may fail).  If a field is not found or there was a
        /// parse issue, the method will return false.  So only return true here if the entire attribute
        /// was consumed and no exception was thrown.</returns>
        private bool DefaultAttrMapper(XmlReader r, Type classType, object tgt, CyXmlClassDescr descr)
        {
            bool bRes = false;

            // Walk up the inheritance tree looking for the private field, and stop if we get
            // to object or if we find the field.
            FieldInfo finfo = null;
            // Stops at the first class up the hierarchy that declares "m_" plus the attribute
            // name, so a derived field hides a base field of the same name.
            for (Type baseType = classType; (finfo == null) && (baseType != typeof(object)); baseType = baseType.BaseType)
            {
                finfo = baseType.GetField("m_" + r.Name, (BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance));
            }

            if (finfo != null)
            {
                // Set before conversion: a found field counts as handled even though a bad value
                // aborts parsing through the catch below.
                bRes = true; 
                try
                {
                    finfo.SetValue(tgt, CyBasic.CreateObjFromString(finfo.FieldType, r.Value));
                }
                catch (FormatException fex)
                {
                    AbortParser(r, fex.Message, fex);
                }
            }

            return bRes;
        }

        /// <summary>
        /// Loads all the attributes on an XML element, passes them off to the target for processing,
        /// and defaults to a simple private-field-fill-in mechanism when the target doesn't handle it.
        /// </summary>
        /// <param name="r">XML-reader for an element.</param>
        /// <param name="tgt">The object that will be mapped based on the xml element.</param>
        /// <param name="descr">The descriptor for the object type being passed in.</param>
        private void LoadAttrs(XmlReader r, object tgt, CyXmlClassDescr descr)
        {
            if (r.HasAttributes)
            {
                Type classType = tgt.GetType();

                r.MoveToFirstAttribute();
                do
                {
                    bool bRes = false;
                    // Any attribute whose name starts with "xml" is treated as handled and never
                    // assigned to a field.
                    if ((r.Name.StartsWith("xml")))
                    {
                        // Allowing default handling of xml attributes oftentimes leads to system exceptions and their
                        // arbitrary chronology leads to irreproducible behavior
                        bRes = true;
                    }
                    if ((r.NamespaceURI == "http://www.w3.org/2001/XMLSchema-instance" && r.Name.EndsWith("schemaLocation")))
                    {
                        // Ignore schemaLocation attributes from autogenerated xsi schema attributes from editors that generate
                        // xsi attributes.  Otherwise we'd get exceptions for "unmapped attributes".
                        bRes = true;
                    }
                    
                    // Let it be known that this original "bRes" business makes it hard to tell if the attribute
                    // was actually handled, so we're going to add another test to see if an exception is thrown
                    // for unhandled attributes.
                    if (!bRes &&  descr.UseDefaultAttrMapper)
                        bRes = DefaultAttrMapper(r, classType, tgt, descr);

                    // The custom mapper runs only if the default mapper did not take the
                    // attribute; a class that uses both gets first handling from the field mapper.
                    if (!bRes && descr.HasAttrMapper)
                        bRes = descr.InvokeAttrMapper(tgt, this, r);

                    // version is a special thing we want to get to the root element.
                    if (!bRes && r.Name == "version")
                        bRes = true;

                    // It looks like the bRes is effectively both status and handled for attributes, so let's handle
                    // unhandled cases here.
                    if (!bRes)
                        AbortParser(r, String.Format("Unexpected attribute '{0}' " +
                                                     "on element '{1}'.", r.Name, descr.ElementName));

                } while (r.MoveToNextAttribute());
                // Returns the reader to the element, so IsEmptyElement and later reads refer to
                // the element and not to its last attribute.
                r.MoveToElement();
            }
        }

        /// <summary>
        /// Read the xml and load it into our object
        /// </summary>
        /// <param name="r"></param>
        private void LoadElement(XmlReader r, CyXmlClassDescr parentDescr, object parent)
        {
            string strVersion;
            object objVersion;

            // The version is read only while no root object exists, so only the root element's
            // version attribute counts.
            if (m_rootNode == null)
            {
                strVersion = r.GetAttribute("version");
                if (strVersion != null)
                {
                    objVersion = CyBasic.CreateObjFromString(typeof(int), strVersion);
                    if (objVersion is int)
                        m_version = (int)objVersion;
                }
            }

            // the descr is describing the type of the object we're about to create
            CyXmlClassDescr descr = null;
            // Elements are matched by r.Name, so a namespace prefix must match the registered
            // element name exactly.
            if (!m_classDescrs.TryGetValue(r.Name, out descr))
            {
                bool bRes = false;

                // No class descriptor, but parent might have a descriptor and a child handler.
                if (parentDescr != null && parentDescr.HasDefaultChildHandler)
                    bRes = parentDescr.InvokeChildContentHandler(parent, parentDescr, this, r);

                if (!bRes)
                {
                    AbortParser(r, string.Format("Unable to map element {0} to a C# type", r.Name));
                }
                else
                {
                    // It looks like we're going to handle this unknown element, so we're going to allow
                    // the parser to keep trying to stick it onto the parent object.  Whether the parent
                    // can handle it is on it.  Fallthrough.
                }
            }
            else
            {
                // Created before attributes are applied, so the object's state during CreateObject
                // reflects no attributes yet.
                object obj = descr.CreateObject(this, r, parent);

                if (parent == null)
                {
                    // set the root node as we just constructed it.
                    m_rootNode = obj;
                }

                // Attributes are applied before the object is given to its parent, so the
                // child-added handler sees a filled-in object.
                LoadAttrs(r, obj, descr);

                // add the new element to the children of our parent object if one is provided
                if (parent != null)
                {
                    if (obj is CyXmlReplicateElem)
                    {
                        // we need to delay processing these until the stack of replicate parents is established
                        // so that we don't process this replicate until it's parent is processed.
                        m_repElemStack.AddFirst(obj as CyXmlReplicateElem);
                    }
                    else
                    {
                        parentDescr.InvokeChildAddedHandler(parent, this, obj, r.Name, descr, r);
                    }
                }

                // An empty element has no end-element node, so recursing on it would swallow the
                // parent's closing tag.
                if (!r.IsEmptyElement)
                {
                    LoadInternal(r, descr, obj);
                }

                // no need to restore r, as we detect when the end-element matching the input 
                // element is encountered by its type, not by its name.
            }
        }

        /// <summary>
        /// Resolves a type alias defined by the attributes on a class.
        /// </summary>
        /// <param name="aliasName">The alias name to be resolved.</param>
        /// <returns>A valid assembly qualified type name.</returns>
        public string ResolveTypeAlias(string aliasName)
        {
            string aqTypeName;
            // Registered aliases take priority over built-in names, so an alias called "int" would
            // shadow the System type.
            if (!m_typeAliases.TryGetValue(aliasName, out aqTypeName))
            {
                // There are some legacy system types for which we'll look for.
                Type type = Type.GetType("System." + aliasName);
                if (type != null)
                {
                    aqTypeName = type.AssemblyQualifiedName;
                }
                else
                {
                    switch (aliasName)
                    {
                    case "object": aqTypeName = (typeof(object)).AssemblyQualifiedName; break;
                    case "char": aqTypeName = (typeof(char)).AssemblyQualifiedName; break;
                    case "bool": aqTypeName = (typeof(bool)).AssemblyQualifiedName; break;
                    case "byte": aqTypeName = (typeof(byte)).AssemblyQualifiedName; break;
                    case "sbyte": aqTypeName = (typeof(sbyte)).AssemblyQualifiedName; break;
                    case "short": aqTypeName = (typeof(short)).AssemblyQualifiedName; break;
                    case "ushort": aqTypeName = (typeof(ushort)).AssemblyQualifiedName; break;
                    case "int": aqTypeName = (typeof(int)).AssemblyQualifiedName; break;
                    case "uint": aqTypeName = (typeof(uint)).AssemblyQualifiedName; break;
                    case "long": aqTypeName = (typeof(long)).AssemblyQualifiedName; break;
                    case "ulong": aqTypeName = (typeof(ulong)).AssemblyQualifiedName; break;
                    case "float": aqTypeName = (typeof(float)).AssemblyQualifiedName; break;
                    case "double": aqTypeName = (typeof(double)).AssemblyQualifiedName; break;
                    case "decimal": aqTypeName = (typeof(decimal)).AssemblyQualifiedName; break;
                    case "string": aqTypeName = (typeof(string)).AssemblyQualifiedName; break;
                    // Unknown names return null and do not throw; the caller has to check.
                    default: aqTypeName = null; break;
                    }
                }
            }

            return aqTypeName;
        }

        // This class is for parsing XML files.
        private object m_rootNode = null;
        private CyDictionary<string, CyXmlClassDescr> m_classDescrs;
        private CyDictionary<string, string> m_typeAliases;
        private CyLinkedList<CyXmlReplicateElem> m_repElemStack;
        private int m_version;
        private object m_context;
    }
}
#pragma warning restore 1591
