/*
 * CyDeserializeAs names a substitute type by string, which HasAttribute resolves with
 * Type.GetType. CyBlockInst is a node in a block/register map built from XML. The parser creates
 * it through CreateHandler, then passes each child element to ChildAddedHandler, which sets the
 * child's BaseName prefix and stores it in m_elements keyed by Name. Define names are FullName
 * plus the _BASE or _SIZE suffix. A block with GenerateName false adds no prefix of its own, and
 * the name lookups search through it as if its children belonged to its parent.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false)]
    public class CyDeserializeAs : Attribute
    {
        private string m_name;
        public CyDeserializeAs(String str)
        {
            this.m_name = str;
        }

        /// <summary>
        /// Returns null when the attribute is absent or its name does not resolve. Because
        /// AllowMultiple is false, only attrs[0] can exist.
        /// </summary>
        public static Type HasAttribute(Type type)
        {
            Type rtype = null;
            if (type.IsDefined(typeof(CyDeserializeAs), false))
            {
                object[] attrs = type.GetCustomAttributes(typeof(CyDeserializeAs), false);
                if (attrs.Length > 0)
                {
                    string cypreserve_name = ((CyDeserializeAs)attrs[0]).m_name;
                    rtype = Type.GetType(cypreserve_name);
                }
            }
            return rtype;
        }
    }

    [CySerializable]
    [CyTypeMapperAttribute]
    [System.Runtime.InteropServices.Guid("A81F1CCF-FB33-4c06-80C3-249F18619698")]
    [CyXmlChildTypes(new Type[] { typeof(CyBlockInst), typeof(CyMemory), typeof(CyRegister) })]
    [CyXmlElementName(XML_ELEMENT)]
    [CyXmlUseDefaultAttrMapper]
    [System.Diagnostics.DebuggerDisplay("Name={GenerateName?ShortDefineAddress:Name} ElementCount={ElementCount}")]
    public class CyBlockInst : CyBlockElement, ICyBlockContainer
    {
        // Suffixes appended to FullName by AddressName and SizeName.
        [CyNonSerializable]
        internal const string BASE_DEFINE_TAG = "_BASE";
        [CyNonSerializable]
        internal const string SIZE_DEFINE_TAG = "_SIZE";

        [CyNonSerializable]
        public const string XML_ELEMENT = "block";

        // Keys are each child's Name. ChildAddedHandler lets an exception from Add propagate,
        // while AddSubBlock converts an ArgumentException into a CyErr.
        CyDictionary<string, CyBlockElement> m_elements;
        bool m_visible;
        bool m_unique_name_space = false;
        bool m_generate_name = true;
        public bool UniqueNameSpace 
        { 
            get 
            { 
                return m_unique_name_space; 
            } 
        }
        public bool GenerateName
        {
            get
            {
                return m_generate_name;
            }
        }
        // With GenerateName false this returns BaseName, which is the parent's prefix. Example:
        // parent FullName "A" and child block "B" with GenerateName false give B.BaseName = "A"
        // and B.FullName = "A". B's own children then also receive BaseName "A".
        public override string FullName
        {
            get
            {
                if (!this.GenerateName)
                {
                    return this.BaseName;
                }
                else
                {
                    return base.FullName;
                }
            }
        }
        string us;
        public string UnnumberedName
        {
            get
            {
                return us;
            }
            private set
            {
                us = value;
            }
        }
        // Used as the address and size text of a block that generates no name, in place of a
        // define name.
        string ErrorName 
        {
            get
            {
                return string.Format("(<error: unprefixed block \"{0}\">)",                    
                    this.Name);
            }
        }
        // Example: FullName "X" gives "X_BASE", and ShortDefineAddress prepends CyDevPrefix to
        // that.
        public override string AddressName
        {
            get 
            {
                if (!this.GenerateName)
                {
                    return this.ErrorName;
                }
                else
                {
                    return FullName + BASE_DEFINE_TAG; 
                }
            }
        }
        public override string SizeName
        {
            get 
            {
                if (!this.GenerateName)
                {
                    return this.ErrorName;
                }
                else
                {
                    return FullName + SIZE_DEFINE_TAG; 
                }
            }
        }
        public override string ShortDefineAddress 
        {
            get
            {
                return CyDevPrefix + AddressName;
            }
        }
        public override string ShortDefineSize
        {
            get
            {
                return CyDevPrefix + SizeName;
            }
        }
        // Counts direct children only, not descendants.
        public int ElementCount
        {
            get
            {
                return m_elements.Count;
            }
        }
        public IEnumerable<CyBlockElement> Elements
        {
            get
            {
                return this.m_elements.Values;
            }
        }
        // Blocks, Registers and Memories each lazily filter the direct children by runtime type,
        // re-running the filter on every enumeration.
        public IEnumerable<CyBlockInst> Blocks
        {
            get
            {
                foreach (CyBlockElement e in this.m_elements.Values)
                {
                    if (e is CyBlockInst)
                    {
                        yield return (CyBlockInst)e;
                    }
                }
            }
        }
        public IEnumerable<CyRegister> Registers
        {
            get
            {
                foreach (CyBlockElement e in this.m_elements.Values)
                {
                    if (e is CyRegister)
                    {
                        yield return (CyRegister)e;
                    }
                }
            }
        }
        public IEnumerable<CyMemory> Memories
        {
            get
            {
                foreach (CyBlockElement e in this.m_elements.Values)
                {
                    if (e is CyMemory)
                    {
                        yield return (CyMemory)e;
                    }
                }
            }
        }
        public bool Visible
        {
            get
            {
                return m_visible;
            }
        }
        protected CyBlockInst(CyArchiver ar)
            : base(ar)
        {
        }
        // The elements dictionary is stored by reference, so later additions are visible to
        // whoever passed it in.
        public CyBlockInst(String baseName, String name, String unnumberedName,
            CyDictionary<string, CyBlockElement> elements,
            string desc, uint baseAddr, uint size, bool visible, bool hidden,
            bool uniquedNameSpace, bool generateName)
            : base(baseName, name, desc, baseAddr, size, hidden)
        {
            m_elements = elements;
            m_visible = visible;
            m_unique_name_space = uniquedNameSpace;
            m_generate_name = generateName;
            UnnumberedName = unnumberedName;
        }
        // Defaults are visible, not hidden, no unique name space, and names generated.
        protected CyBlockInst()
            : this(string.Empty, null, null, new CyDictionary<string, CyBlockElement>(), string.Empty, 0, 0, true, false, false, true)
        {
            m_elements = new CyDictionary<string, CyBlockElement>();
        }

        // The parser arguments are unused, so the block starts with the default values.
        private CyBlockInst(CyXmlParser p, System.Xml.XmlReader r, object parent)
            : this()
        {

        }
        public override void Visit(ICyBlockRegMapVisitor visitor)
        {
            visitor.Visit(this);
        }

        // An invisible block accepts every child, including unknown element names, and keeps none.
        // In a visible block, a register or memory carrying a ParseError, or any unexpected
        // element name, aborts the parser and returns false.
        [CyXmlChildAddedHandler]
        public override bool ChildAddedHandler(CyXmlParser p, object child, String childElement)
        {
            CyBlockRegMap.CyParserContext ctx = ((CyBlockRegMap.CyParserContext)p.Context);

            if (this.Visible)
            {
                switch (childElement)
                {
                    case XML_ELEMENT:
                        CyBlockInst childBlock = (CyBlockInst)child;
                        // Children of a name-generating block are prefixed with its FullName.
                        // Otherwise they inherit this block's own BaseName unchanged.
                        childBlock.BaseName = GenerateName ? FullName : BaseName;
                        if (childBlock.Visible)
                        {
                            // An invisible child block is still accepted but left out of the map.
                            m_elements.Add(childBlock.Name, childBlock);
                        }
                        return true;
                    case "register":
                        CyRegister reg = (CyRegister)child;
                        if (reg.ParseError != null)
                        {
                            CyXmlParser.AbortParser(ctx.Reader, reg.ParseError);
                            return false;
                        }
                        reg.BaseName = GenerateName ? FullName : BaseName;
                        m_elements.Add(reg.Name, reg);
                        return true;
                    case "memory":
                        CyMemory memory = (CyMemory)child;
                        if (memory.ParseError != null)
                        {
                            CyXmlParser.AbortParser(ctx.Reader, memory.ParseError);
                            return false;
                        }
                        memory.BaseName = GenerateName ? FullName : BaseName;
                        m_elements.Add(memory.Name, memory);
                        return true;

                    case null:
                    default:
                        CyXmlParser.AbortParser(((CyBlockRegMap.CyParserContext)p.Context).Reader, String.Format("Unexpected child element '{0}'.", childElement));
                        return false;
                }
            }
            else
            {
                return true;
            }
        }

        // Returns false for every attribute, so this class maps no XML attribute itself.
        [CyXmlAttrMapper]
        public override bool MapXmlAttribute(CyXmlParser p, System.Xml.XmlReader r)
        {
            return false;
        }
        [CyXmlCreateHandler]
        private static Object CreateHandler(CyXmlParser p, System.Xml.XmlReader r, object parent)
        {
            return new CyBlockInst(p, r, parent);
        }

        // Depth-first search. It descends into a child when the child's FullName is a prefix of
        // the target, or when the child is a block with GenerateName false, whose FullName is only
        // its parent's prefix. The && binds before ||. Example: target "CPU_REG1" and child "CPU"
        // match by prefix, so the search recurses into "CPU". A prefix hit that finds nothing
        // falls through to the next child.
        public override CyBlockElement GetElementByFullName(string fullName)
        {
            foreach (CyBlockElement e in m_elements.Values)
            {
                if (e.FullName == fullName)
                {
                    return e;
                }
                else if (e is CyBlockInst && !((CyBlockInst)e).GenerateName ||
                    fullName.StartsWith(e.FullName, StringComparison.Ordinal))
                {
                    CyBlockElement temp = e.GetElementByFullName(fullName);
                    if (temp != null)
                    {
                        return temp;
                    }
                }
            }
            return null;
        }
        // Tries a direct key lookup first. On a miss it recurses only into child blocks with
        // GenerateName false and returns the first hit. TryGetValue leaves ret null, so a
        // fruitless search returns null.
        public CyBlockElement GetElementByName(string name)
        {
            CyBlockElement ret = null;
            if (m_elements.TryGetValue(name, out ret))
            {
                return ret;
            }
            else
            {
                foreach (CyBlockElement e in m_elements.Values)
                {
                    CyBlockInst temp = e as CyBlockInst;
                    if (temp != null && !temp.GenerateName &&
                        (ret = temp.GetElementByName(name)) != null)
                    {
                        break;
                    }
                }
            }
            return ret;
        }
        // These as-casts give null both when nothing is found and when the element found is of
        // another kind.
        public CyBlockInst GetBlockByName(string name)
        {
            return GetElementByName(name) as CyBlockInst;
        }
        public CyRegister GetRegisterByName(string name)
        {
            return GetElementByName(name) as CyRegister;
        }
        public CyMemory GetMemoryByName(string name)
        {
            return GetElementByName(name) as CyMemory;
        }
        // Unlike ChildAddedHandler, this sets no BaseName and ignores Visible. It returns
        // CyErr.OK, or a CyErr wrapping the ArgumentException that Add raised.
        public CyErr AddSubBlock(CyBlockInst subBlock)
        {
            CyErr err;
            try
            {
                m_elements.Add(subBlock.Name, subBlock);
                err = CyErr.OK;
            }
            catch (ArgumentException ae)
            {
                err = new CyErr(ae);
            }
            return err;
        }
    }
}
