/*
 * Provides three serializable types. The first wraps a date-time and carries its value through a
 * 64-bit binary form during archiving. The second is a register map: a name-keyed set of block
 * instances built from XML, from a binary archive, or by adding blocks in code. The third is a
 * component name that is split into a base name and an encoded version suffix. The map's lookups
 * search the top-level blocks and descend into blocks whose GenerateName is false, treating those
 * blocks as transparent containers. Parsing needs a schema file under the application's install
 * location and runs a short-name pass when it finishes. Each output format (XML, SVD, DDF) is
 * written by its own visitor.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base {

    /// <summary>
    /// Wraps a DateTime for the archiver. The DateTime field is excluded from the archive, and its
    /// value travels as the long from DateTime.ToBinary, which encodes both ticks and Kind. The
    /// version 1 hooks store that long as a custom field; the V2 hooks stage it in m_serData.
    /// </summary>
    [CyTypeMapper()]
    [Guid("EE585D3A-8243-4dd8-A703-8B4EA7432EDD")]
    [CySerializable(Version = 1)]
    public struct CyDateTime : IEquatable<CyDateTime> {
        /// <summary>
        /// Excluded because the serialization hooks carry this value as a long instead.
        /// </summary>
        [CyNonSerializable()]
        private DateTime m_dateTime;
        /// <summary>
        /// Staging field for the V2 archive format. It holds the ToBinary value only between the
        /// before- and after-serialization hooks, or between reading the archive and the fixup
        /// hook, and is reset to zero by each of those hooks.
        /// </summary>
        private long m_serData;

        public DateTime DateTime {
            get { return m_dateTime; }
            set { m_dateTime = value; }
        }

        /// <summary>
        /// Archiver constructor: starts from default(DateTime), and the real value is restored
        /// later by one of the fixup hooks.
        /// </summary>
        private CyDateTime(CyArchiver ar)
            : this(default(DateTime)) {
        }

        /// <summary>
        /// This and the following constructors forward their arguments to the matching DateTime
        /// constructor, so range checks and exceptions come from DateTime. Each also zeroes
        /// m_serData.
        /// </summary>
        public CyDateTime(DateTime dateTime) {
            m_dateTime = dateTime;
            m_serData = 0L;
        }

        public CyDateTime(long ticks) {
            m_dateTime = new DateTime(ticks);
            m_serData = 0L;
        }

        public CyDateTime(long ticks, DateTimeKind kind) {
            m_dateTime = new DateTime(ticks, kind);
            m_serData = 0L;
        }

        public CyDateTime(int year, int month, int day) {
            m_dateTime = new DateTime(year, month, day);
            m_serData = 0L;
        }

        public CyDateTime(int year, int month, int day, System.Globalization.Calendar calendar) {
            m_dateTime = new DateTime(year, month, day, calendar);
            m_serData = 0L;
        }

        public CyDateTime(int year, int month, int day, int hour, int minute, int second) {
            m_dateTime = new DateTime(year, month, day, hour, minute, second);
            m_serData = 0L;
        }

        public CyDateTime(int year, int month, int day, int hour, int minute, int second, DateTimeKind kind) {
            m_dateTime = new DateTime(year, month, day, hour, minute, second, kind);
            m_serData = 0L;
        }

        public CyDateTime(int year, int month, int day, int hour, int minute, int second, int millisecond) {
            m_dateTime = new DateTime(year, month, day, hour, minute, second, millisecond);
            m_serData = 0L;
        }

        public CyDateTime(int year, int month, int day, int hour, int minute, int second, System.Globalization.Calendar calendar) {
            m_dateTime = new DateTime(year, month, day, hour, minute, second, calendar);
            m_serData = 0L;
        }

        public CyDateTime(int year, int month, int day, int hour, int minute, int second, int millisecond, DateTimeKind kind) {
            m_dateTime = new DateTime(year, month, day, hour, minute, second, millisecond, kind);
            m_serData = 0L;
        }

        public CyDateTime(int year, int month, int day, int hour, int minute, int second, int millisecond, System.Globalization.Calendar calendar) {
            m_dateTime = new DateTime(year, month, day, hour, minute, second, millisecond, calendar);
            m_serData = 0L;
        }

        public CyDateTime(int year, int month, int day, int hour, int minute, int second, int millisecond, System.Globalization.Calendar calendar, DateTimeKind kind) {
            m_dateTime = new DateTime(year, month, day, hour, minute, second, millisecond, calendar, kind);
            m_serData = 0L;
        }

        public override string ToString() {
            // The default value (zero ticks) counts as unset and renders as an empty string
            // instead of a date.
            if (m_dateTime == default(DateTime)) {
                return string.Empty;
            }
            // Formatted with the current culture's default pattern.
            return m_dateTime.ToString();
        }

        [CyOnBeforeSerialization()]
        private void BeforeSerialize(CyInstanceDesc id, CyClassDesc cd) {
            // Version 1 hook: stores the binary form under the custom field "binary" on this
            // class's descriptor. Fixup reads the same name back, so the two strings must stay
            // identical.
            id.SetCustomField(cd, "binary", m_dateTime.ToBinary());
        }

        [CyOnDeserializationFixup()]
        private void Fixup(CyInstanceDesc id, CyClassDesc cd) {
            // Restores the value that BeforeSerialize stored under "binary".
            m_dateTime = DateTime.FromBinary((long)id.GetCustomField(cd, "binary"));
        }

        [CyOnBeforeSerializationV2()]
        private void BeforeSerializationHookV2(CyArchiver ar) {
            // Copies the binary form into the staging field just before the archiver writes
            // fields, so the archived long carries the date.
            m_serData = m_dateTime.ToBinary();
        }

        [CyOnAfterSerializationV2()]
        private void AfterSerializationHookV2(CyArchiver ar) {
            // Clears the staging field after writing so the in-memory struct returns to its zeroed
            // state.
            m_serData = 0L;
        }

        [CyOnDeserializationFixupV2()]
        private void DeserializationFixupV2(CyInstanceDesc inst, CyClassDesc oldCD) {
            // By this point the archiver has filled m_serData; it is decoded and then cleared. A
            // value written with Kind Utc comes back as Utc because ToBinary encodes the kind.
            m_dateTime = DateTime.FromBinary(m_serData);
            m_serData = 0L;
        }

        public bool Equals(CyDateTime other) {
            // Compares only the wrapped DateTime. DateTime's == compares ticks and ignores Kind,
            // so a Utc value and a Local value with the same ticks are equal.
            return m_dateTime == other.m_dateTime;
        }
    }

    /// <summary>
    /// Root of a register map: top-level block instances keyed by Name. It is created by the XML
    /// parser through CreateHandler and ChildAddedHandler, by the archiver, or in code, and callers
    /// traverse it with visitors.
    /// </summary>
    [CyXmlElementName("blockRegMap")]
    [CyXmlUseDefaultAttrMapper]
    [System.Diagnostics.DebuggerDisplay("BlockCount={BlockCount}")]
    [Guid("FAB7CE90-9AD1-46B7-87A6-3CED57A2F74C")]
    [CyTypeMapper()]
    [CyXmlChildTypes(new Type [] { typeof(CyBlockInst) })]
    [CySerializable()]
    public class CyBlockRegMap : ICyXmlChildAddedHandler, ICyBlockContainer, ICyBlockRegMapVisitable{
        [CyNonSerializable()]
        public const string XML_ELEMENT_NAME = "blockRegMap";
        [CyNonSerializable()]
        public const int DEFAULT_VERSION = 1;

        // Set at construction; the parameterless constructor uses DEFAULT_VERSION.
        private readonly int m_version;
        // Top-level blocks keyed by each block's Name.
        private CyDictionary<string, CyBlockInst> m_blocks;

        protected internal int Version {
            get { return m_version; }
        }

        // The root adds no name prefix, so it reports an empty full name.
        public string FullName {
            get { return string.Empty; }
        }

        public int BlockCount {
            get { return m_blocks.Count;}
        }

        public IEnumerable<CyBlockInst> Blocks {
            get { return m_blocks.Values; }
        }

        // Archiver constructor; it assigns no fields itself.
        protected CyBlockRegMap(CyArchiver ar) {
        }

        public CyBlockRegMap()
            : this(DEFAULT_VERSION, new CyDictionary<string, CyBlockInst>()) {
        }

        // Stores the given dictionary reference without copying it, so changes through either
        // reference are shared.
        public CyBlockRegMap(int version, CyDictionary<string, CyBlockInst> blocks) {
            m_blocks = blocks;
            m_version = version;
        }

        // Writes this map to the file in the BINARY_V2 archive format. Any exception, including
        // one from opening the file, is returned as a CyErr rather than thrown.
        public CyErr Serialize(string file) {
            CyErr err = CyErr.Ok;
            try {
                // FileMode.Create replaces an existing file. The using block closes the stream
                // even if serialization throws.
                using (System.IO.Stream s = new System.IO.FileStream(file, System.IO.FileMode.Create, System.IO.FileAccess.Write)) {
                    CyArchiver ca = new CyArchiver(s, CyArchiveType.BINARY_V2);
                    ca.BeginSession();
                    ca.Serialize(this);
                    ca.EndSession();
                }
            } catch (Exception ex) {
                err = new CyErr(ex);
            }
            return err;
        }

        // Reads a map archived by Serialize, starting at the stream's current position, and leaves
        // the stream open for the caller. On any exception, including a failed cast when the root
        // object is not a CyBlockRegMap, regMap is null and the error is returned.
        public static CyErr Deserialize(System.IO.Stream s, out CyBlockRegMap regMap) {
            CyErr err = CyErr.Ok;
            try {
                CyArchiver ca = new CyArchiver(s, CyArchiveType.BINARY_V2);
                ca.BeginSession();
                regMap = (CyBlockRegMap)ca.Deserialize();
                ca.EndSession();   
            } catch (Exception ex) {
                err = new CyErr(ex);
                regMap = null;
            }
            return err;
        }

        // Tries the top-level names first. If there is no match, it asks each block whose
        // GenerateName is false to search itself and stops at the first hit. Named blocks are not
        // searched here, so a block nested under a named block can be found only through that
        // block's own lookup.
        public CyBlockInst GetBlockByName(string name) {
            CyBlockInst block;
            if (m_blocks.TryGetValue(name, out block)) {
                return block;
            }
            foreach (CyBlockInst b in m_blocks.Values) {
                // Short-circuit evaluation: only anonymous blocks are searched, and a non-null
                // result ends the loop.
                if (!b.GenerateName && (block = b.GetBlockByName(name)) != null) {
                    break;
                }
            }
            return block;
        }

        // Turns a header define name into an element full name by stripping "CYDEV_" plus an
        // optional "_BASE" suffix, or "CYREG_". For example, "CYDEV_UDB_BASE" becomes "UDB" and
        // "CYREG_UDB_CTL" becomes "UDB_CTL". A name with neither prefix is looked up unchanged.
        public CyBlockElement GetElementByDefineAddress(string fullName) {
            if (fullName.StartsWith("CYDEV_", StringComparison.Ordinal)) {
                fullName = fullName.Substring("CYDEV_".Length);
                // The "_BASE" suffix is removed only in the "CYDEV_" branch.
                if (fullName.EndsWith("_BASE", StringComparison.Ordinal)) {
                    fullName = fullName.Substring(0, fullName.Length - "_BASE".Length);
                }
            } else if (fullName.StartsWith("CYREG_", StringComparison.Ordinal)) {
                fullName = fullName.Substring("CYREG_".Length);
            }
            return GetElementByFullName(fullName);
        }

        public CyBlockElement GetElementByAddress(uint address, bool stopAtBlock) {
            return GetElementByAddressRecursive(m_blocks.Values, address, stopAtBlock);
        }

        // Depth-first search over the elements, with anonymous blocks flattened away. A non-block
        // whose Address equals the target is returned. When stopAtBlock is true, a block at that
        // exact address is returned too; when it is false, that block is searched instead, so the
        // deepest non-block match wins. The first non-null result ends the search.
        static private CyBlockElement GetElementByAddressRecursive<T>(IEnumerable<T> elements, uint address, bool stopAtBlock) where T : CyBlockElement {
            CyBlockElement b = null;
            CyBlockInst block;
            foreach (CyBlockElement e in FlattenAnonBlocks(elements)) {
                block = e as CyBlockInst;
                if (e.Address == address && (stopAtBlock || block == null)) {
                    b = e;
                } else if (block != null && block.Address <= address && (block.Address + block.Size) >= address) {
                    b = GetElementByAddressRecursive(block.Elements, address, stopAtBlock);
                }
                if (b != null) {
                    break;
                }
            }
            return b;
        }

        // Lazily yields the elements in order, replacing each block whose GenerateName is false
        // with its own flattened contents. Non-blocks and named blocks are yielded as they are.
        // For example, [A, anon{B, anon{C}}, N{D}] yields A, B, C, N.
        internal static IEnumerable<CyBlockElement> FlattenAnonBlocks<T>(IEnumerable<T> elements) where T : CyBlockElement {
            foreach (T item in elements) {
                CyBlockElement element = item;
                CyBlockInst block = element as CyBlockInst;
                if (block == null) {
                    yield return element;
                } else if (block.GenerateName) {
                    yield return block;
                } else {
                    // Recursing on the anonymous block's own elements flattens nested anonymous
                    // blocks to any depth.
                    foreach (CyBlockElement sub in FlattenAnonBlocks<CyBlockElement>(block.Elements)) {
                        yield return sub;
                    }
                }
            }
        }

        // Returns the first top-level block whose FullName matches exactly. Otherwise it searches
        // inside a block only when the block is anonymous or its FullName is an ordinal prefix of
        // fullName, which skips named blocks with an unrelated prefix. Returns null when no block
        // yields a match.
        public CyBlockElement GetElementByFullName(string fullName) {
            foreach (CyBlockInst b in m_blocks.Values) {
                if (b.FullName == fullName) {
                    return b;
                }
                if (!b.GenerateName || fullName.StartsWith(b.FullName, StringComparison.Ordinal)) {
                    CyBlockElement ele = b.GetElementByFullName(fullName);
                    if (ele != null) {
                        return ele;
                    }
                }
            }
            return null;
        }

        // Adds the block under its Name. An ArgumentException from the add, such as for a
        // duplicate name, is returned as a CyErr instead of thrown.
        public CyErr AddSubBlock(CyBlockInst subBlock) {
            CyErr oef = CyErr.OK;
            try {
                m_blocks.Add(subBlock.Name, subBlock);
            } catch(ArgumentException ex) {
                oef = new CyErr(ex);
            }
            return oef;
        }

        // Parses a plain register map with no alias table and no address resolver.
        public static CyBlockRegMap Parse(System.IO.TextReader src, out CyErr err) {
            return CyBlockRegMap.ParseInternal(typeof(CyBlockRegMap), src, null, null, out err);
        }

        // Shared parser for this class and its subclasses; parseType selects the root type the XML
        // parser creates. If the schema file is missing, it returns null with an error. Aliases,
        // the address resolver and a new expression evaluator reach the element handlers through
        // the parser context. After loading, short names are generated for the whole tree. Any
        // exception becomes err, with a null result.
        protected static CyBlockRegMap ParseInternal(Type parseType, System.IO.TextReader src, ICyTryGet<string, string> aliases, Converter<string, CyBlockElement> addrResolver, out CyErr err) {
            err = CyErr.Ok;
            string scInstallLocation = CyApp.GetCurrentApp().InstallLocation;
            string schemaFile = scInstallLocation + "/dtd/cyblockregmap.xsd";
            // Checked up front so a missing install gives a named-file message instead of an
            // exception from the schema set.
            if (!System.IO.File.Exists(schemaFile)) {
                err = new CyErr("Unable to find XML Schema '{0}'", schemaFile);
                return null;
            }
            CyBlockRegMap brm;
            try {
                System.Xml.Schema.XmlSchemaSet sset = new System.Xml.Schema.XmlSchemaSet();
                sset.XmlResolver = new CyXmlResolver();
                sset.Add("http://cypress.com/xsd/cyblockregmap", schemaFile);

                // With ValidationType.None the reader does not validate; the schema set is only
                // attached to the settings.
                var settings = new System.Xml.XmlReaderSettings {
                    ValidationType = System.Xml.ValidationType.None,
                    Schemas = sset
                };
                using (System.Xml.XmlReader r = System.Xml.XmlReader.Create(src, settings)) {
                    // One context per parse, shared by every create and child-added handler.
                    // ChildAddedHandler uses its Reader to abort the parse.
                    CyBlockRegMap.CyParserContext ctx = new CyParserContext {
                        Reader = r,
                        Aliases = aliases,
                        AddressResolver = addrResolver,
                        ExprEval = CyExprEval.Create(new CyExprTypeMgr(string.Empty))
                    };
                    CyXmlParser p = new CyXmlParser(parseType, ctx);
                    p.Load(r);
                    // A root of any other type throws on this cast and is reported through err.
                    brm = (CyBlockRegMap)p.RootNode;
                }
                // Runs after the reader is disposed, over the fully built tree.
                brm.GenerateShortNames();
            } catch (Exception ex) {
                err = new CyErr(ex);
                return null;
            }
            return brm;
        }

        // Parser constructor: starts with the default version and an empty dictionary, and
        // children arrive through ChildAddedHandler.
        private CyBlockRegMap(CyXmlParser p, System.Xml.XmlReader r, object parent) : this() {
        }

        [CyXmlChildAddedHandler()]
        bool ICyXmlChildAddedHandler.ChildAddedHandler(CyXmlParser p, object child, string childElement) {
            // Accepts only "block" children, each added under its Name. Any other child, including
            // one with a null element name, aborts the parse.
            if (childElement != null && childElement == "block") {
                CyBlockInst b = (CyBlockInst)child;
                m_blocks.Add(b.Name, b);
                return true;
            } else {
                CyXmlParser.AbortParser(((CyParserContext)p.Context).Reader, string.Format("Unexpected child element '{0}'.", childElement));
                return false;
            }
        }

        [CyXmlCreateHandler()]
        static private object CreateHandler(CyXmlParser p, System.Xml.XmlReader r, object parent) {
            return new CyBlockRegMap(p, r, parent);
        }

        // Runs the short-name visitor over the tree. ParseInternal calls it after parsing, but
        // Deserialize and AddSubBlock do not.
        public void GenerateShortNames() {
            var visitor = new CyBlockRegMapShortNameVisitor(this);
            visitor.Run();
        }

        public void GenerateXML(string filename) {
            // UTF-8 without a byte order mark.
            var settings = new System.Xml.XmlWriterSettings {
                        Encoding = new UTF8Encoding(false),
                    };

            using (var writer = System.Xml.XmlWriter.Create(filename, settings)) {
                GenerateXML(writer);
            }
        }

        public void GenerateXML(System.Xml.XmlWriter writer) {
            var visitor = new CyBlockRegMapXmlGenVisitor(this, writer);
            visitor.Run();
        }

        public void GenerateSVD(System.Xml.XmlWriter writer, string deviceName, string deviceDesc) {
            var visitor = new CyBlockRegMapSvdGenVisitor(this, writer, deviceName, deviceDesc);
            visitor.Run();
        }

        public void GenerateDDF(System.IO.StreamWriter writer, string deviceName) {
            var visitor = new CyBlockRegMapDDFGenVisitor(this, writer, deviceName);
            visitor.Run();
        }

        // Reads name=value lines into extraContents, splitting only at the first '=', so
        // "A=0x40=1" gives name "A" and value "0x40=1". Lines without '=' are skipped, and neither
        // part is trimmed. If the file cannot be opened, a message is posted and the read error
        // returned. An IOException is reported and returned the same way; other exceptions
        // propagate.
        public static CyErr LoadRegisterAliases(string filename, IList<CyHeaderDefine> extraContents) {
            try {
                CyErr err;
                using (System.IO.Stream aliasesFStream = CyDataFile.ReadFile(filename, out err)) {
                    if (err.IsNotOk) {
                        CyBlockRegMapMsgHelper.UnableToOpenFileForRead(CyApp.CurrentMsgMgr, filename, "");
                        return err;
                    }
                    using (System.IO.StreamReader textReader = new System.IO.StreamReader(aliasesFStream)) {
                        char[] split = new char[] { '=' };
                        // The pattern assigns each line to str, and the loop ends when ReadLine
                        // returns null at end of stream.
                        while (textReader.ReadLine() is var str && str != null) {
                            var arry = str.Split(split, 2);
                            if (arry.Length == 2) {
                                extraContents.Add(new CyHeaderDefine(arry[0], arry[1]));
                            }
                        }
                    }
                }
                return CyErr.Ok;
            } catch (System.IO.IOException ex) {
                CyBlockRegMapMsgHelper.UnableToOpenFileForRead(CyApp.CurrentMsgMgr, filename, ex.Message);
                return new CyErr(ex);
            }
        }

        #region ICyBlockRegMapVisitable Members

        // Double dispatch: the visitor receives this root and drives its own traversal.
        public void Visit(ICyBlockRegMapVisitor visitor) {
            visitor.Visit(this);
        }

        #endregion

        // Per-parse state handed to the XML parser; ParseInternal builds a new one for each call.
        protected internal class CyParserContext {
            private System.Xml.XmlReader m_reader;
            private ICyTryGet<string, string> m_aliases;
            private Converter<string, CyBlockElement> m_addrResolver;
            private ICyExprEval m_ee;

            public System.Xml.XmlReader Reader {
                get { return m_reader; }
                set { m_reader = value; }
            }
            public ICyTryGet<string, string> Aliases {
                get { return m_aliases; }
                set { m_aliases = value; }
            }
            public Converter<string, CyBlockElement> AddressResolver {
                get { return m_addrResolver; }
                set { m_addrResolver = value; }
            }
            public ICyExprEval ExprEval {
                get { return m_ee; }
                set { m_ee = value; }
            }

            public CyParserContext() {
            }
        }
    }

    /// <summary>
    /// Register map whose root XML element is deviceData. It adds no state; it differs only in the
    /// root type passed to ParseInternal and in accepting aliases and an address resolver.
    /// </summary>
    [CyTypeMapper()]
    [Guid("D19FC938-3F6C-4910-ADD0-FDA38513E3A3")]
    [CySerializable()]
    [CyXmlChildTypes(new Type[] { typeof(CyBlockInst) })]
    [CyXmlElementName("deviceData")]
    [CyXmlUseDefaultAttrMapper]
    public class CyComponentDebugRegMap : CyBlockRegMap {
        [CyNonSerializable()]
        public const string ELEMENT_NAME = "deviceData";

        // Same as the base Parse, but the root is created as this type and the context carries the
        // given aliases and resolver. The result is still typed as the base class.
        public static CyBlockRegMap Parse(System.IO.TextReader src, ICyTryGet<string, string> aliases, Converter<string, CyBlockElement> addrResolver, out CyErr err) {
            return CyBlockRegMap.ParseInternal(typeof(CyComponentDebugRegMap), src, aliases, addrResolver, out err);
        }

        private CyComponentDebugRegMap() {
        }

        // Archiver constructor; it chains to the base archiver constructor.
        private CyComponentDebugRegMap(CyArchiver ar) : base(ar) { }
        private CyComponentDebugRegMap(CyXmlParser p, System.Xml.XmlReader r, object parent) : this() {
        }
    }

    /// <summary>
    /// Component name split into a base name and a version encoded as a
    /// "_v&lt;major&gt;_&lt;minor&gt;" suffix. Ordering compares the base name, then the version.
    /// Equality and hashing compare the full ComponentName text ordinally.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("ComponentName={ComponentName}")]
    public class CyCompName
        : IComparable<CyCompName> {
        /// <summary>
        /// Removed case-insensitively when building keyword variants.
        /// </summary>
        private const string m_cypressPrefix = "cy_"; 
        private readonly string m_basename;
        private readonly CyVersion m_version;
        /// <summary>
        /// Full name: set directly when constructed from a full string, otherwise built on first
        /// access.
        /// </summary>
        private string m_componentName;

        public string BaseName {
            get { return m_basename; }
        }

        public string ComponentName {
            get {
                // Built from the base name plus the version's AsComponentVersion text and cached.
                // An empty result is rebuilt on every access.
                if (string.IsNullOrEmpty(m_componentName)) {
                    StringBuilder componentNameBuilder = new StringBuilder(m_basename);
                    componentNameBuilder.Append(m_version.AsComponentVersion);
                    m_componentName = componentNameBuilder.ToString();
                }

                return m_componentName;
            }
        }

        public string BracketedVersion {
            get { return m_version.AsBracketedString; }
        }

        public string DottedVersion {
            get { return m_version.AsDottedString; }
        }

        public CyVersion Version {
            get { return m_version; }
        }

        /// <summary>
        /// Returns up to eight search terms: the base name and the full name, each with and without
        /// the prefix, and each also with underscores replaced by spaces. The set drops duplicates;
        /// for example, base "cy_pwm" contributes "cy_pwm", "cy pwm", "pwm" and "pwm" once more
        /// with spaces, which is the same string.
        /// </summary>
        public ISet<string> CreateKeywordList() {
            HashSet<string> keywords = new HashSet<string>();
            // full-length versions with and without underscores
            keywords.Add(BaseName);
            keywords.Add(BaseName.Replace("_", " "));
            string baseName = TrimCypressPrefix(BaseName);
            keywords.Add(baseName);
            keywords.Add(baseName.Replace("_", " "));

            keywords.Add(ComponentName);
            keywords.Add(ComponentName.Replace("_", " "));
            string componentName = TrimCypressPrefix(ComponentName);
            keywords.Add(componentName);
            keywords.Add(componentName.Replace("_", " "));

            return keywords;
        }

        /// <summary>
        /// Keeps compName exactly as given for ComponentName, so equality compares the original
        /// text rather than a rebuilt one.
        /// </summary>
        public CyCompName(string compName) {
            ParseCompName(compName, out m_basename, out m_version);
            m_componentName = compName;
        }

        public CyCompName(string baseName, int major, int minor) {
            m_basename = baseName;
            m_version = new CyVersion(major, minor);
        }

        /// <summary>
        /// If CyVersion.Create returns null for the string, a default CyVersion is used instead.
        /// </summary>
        public CyCompName(string baseName, string versionString) {
            m_version = CyVersion.Create(versionString);
            if (m_version == null) {
                m_version = new CyVersion();
            }

            m_basename = baseName;
        }

        private static string TrimCypressPrefix(string inputString) {
            string returnValue = inputString;
            if (inputString.StartsWith(m_cypressPrefix, StringComparison.OrdinalIgnoreCase )) {
                returnValue = inputString.Substring(m_cypressPrefix.Length);
            }

            return returnValue;
        }

        /// <summary>
        /// Splits at the last "_v". The text after it must be non-empty, contain only digits and at
        /// most one underscore, and not start with an underscore; otherwise the whole name is the
        /// base and the version is the default. For example, "uart_v2_30" gives base "uart" with
        /// major 2 and minor 30, "uart_v2_" gives major 2 and minor 0, and "uart_va" and "uart_v"
        /// stay whole.
        /// </summary>
        public static void ParseCompName(string componentName, out string baseName, out CyVersion version) {
            int indexPos = componentName.LastIndexOf("_v", StringComparison.InvariantCulture);
            int underscoreCount = 0;

            // To satisfy FxCop Rule, this variable needs to be named isValidFormat and not proper camel-cased..
            bool isValidFormat = true;

            if (indexPos >= 0) {
                // Iterate component version starting at "_v"
                for (int i = indexPos + 2; i < componentName.Length; i++) {
                    if (componentName[i] == '_') {
                        // Detected Encoded '.'
                        // The first character after _v cannot be '_'.
                        if (i == indexPos + 2) {
                            isValidFormat = false;
                            break;
                        }
                        underscoreCount++;
                        // If underscore count greater than 1
                        // invalidate version.
                        if (underscoreCount > 1) {
                            isValidFormat = false;
                            break;
                        }
                    } else if (!Char.IsDigit(componentName[i])) {
                        isValidFormat = false;
                        break;
                    }
                }
            } else {
                isValidFormat = false;
            }

            // If existing version is valid, parse.
            if (isValidFormat && componentName.Length > indexPos + 2) {
                baseName = componentName.Substring(0, indexPos);
                string[] encodedVersion = componentName.Substring(indexPos + 2).Split('_');
                int minorVersion = 0;
                int majorVersion;
                // TryParse yields 0 on failure. Since only digits reach here, that happens only
                // when a part overflows int, so an overflow gives a 0 part instead of an
                // exception.
                Int32.TryParse(encodedVersion[0], out majorVersion);
                if (encodedVersion.Length > 1) {
                    Int32.TryParse(encodedVersion[1], out minorVersion);
                }
                version = new CyVersion(majorVersion, minorVersion);
            } else {
                baseName = componentName;
                version = new CyVersion();
            }
        }

        public static bool IsValidName(string componentName) {
            return CyBasic.IsValidIdentifierName(componentName).IsOk;
        }

        #region IComparable<CyCompName> Members

        /// <summary>
        /// A null argument sorts before this instance. Base names compare with culture-sensitive
        /// string.CompareTo, whereas Equals compares ComponentName ordinally.
        /// </summary>
        public int CompareTo(CyCompName other) {
            if (other == null) {
                return 1;
            }

            int returnValue = BaseName.CompareTo(other.BaseName);
            if (returnValue == 0) {
                returnValue = Version.CompareTo(other.Version);
            }
            return returnValue;
        }

        #endregion

        public string GetPdfNamedDest() {
            // The base name is lower-cased with the current culture.
            return "nameddest=cycomp_" + BaseName.ToLower();
        }

        public override int GetHashCode() {
            // Hashes the same text that Equals compares, so equal instances hash alike.
            return ComponentName.GetHashCode();
        }

        public override bool Equals(object obj) {
            // A null argument or a non-CyCompName is unequal. A name built from parts equals one
            // parsed from a string only if the base name plus AsComponentVersion reproduces that
            // string exactly.
            bool result = obj != null && obj is CyCompName;
            if (result) {
                result = String.CompareOrdinal((obj as CyCompName).ComponentName, ComponentName) == 0;
            }
            return result;
        }
    }

}
