using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.GZip;
using System.Runtime.Serialization.Formatters.Binary;
using System.Diagnostics;
using System.Security.Cryptography;

#if READ_GUIDS
using System.Resources;
#endif


namespace NorleNo.Common.Base
{
    public delegate void PostDeSerializeFixups(CyArchiver ar, object data);
    
    
    public enum CyArchiveType
    {
        XML,
        GZIP_XML, 
        BINARY,
        BINARY_V2,
    }

    // ------------------------------------------------------------------------
    // Serialization mode of custom data
    // ------------------------------------------------------------------------
    public enum CySerializationMode
    {
        STANDARD,
        USER,
        ZZZ,
    }

    // ------------------------------------------------------------------------
    // List of delegates
    // ------------------------------------------------------------------------
    public delegate void DnyamicSerDelegateV2(CyArchiver ar, object obj);
    public delegate object DnyamicDeSerDelegateV2(CyArchiver ar, object obj, CyInstanceDesc inst);
    public delegate object DnyamicCloneDelegateV2(CyArchiver ar, object dst, object src);
    public delegate object DnyamicFastCloneDelegateV2(ICyCloneHelper ar, object src);
    // ------------------------------------------------------------------------
    // CyArchiveDbg
    // 
    // Debug levels for archiver
    // ------------------------------------------------------------------------
    public enum CyArchiveDbgLevel
    {
        None,
        BasicStats,
        AdvancedStats,
        DbgTrace,
    }


    // ------------------------------------------------------------------------
    // Archiver interface
    // This set of interfcae allows custom data objects to have
    // functions which will be called by the archiver pre and post 
    // serailization hooks
    // ------------------------------------------------------------------------
    public interface ICyArchiverHooks
    {
        void BeforeSerializationHook(CyInstanceDesc inst, CyClassDesc cd);
        void DeserializationFixup(CyInstanceDesc inst, CyClassDesc oldCD);
    }


    // ------------------------------------------------------------------------
    // Version 2 Archiver interface
    // ------------------------------------------------------------------------
    public interface ICyArchiverHooksV2
    {
        void BeforeSerializationHookV2(CyArchiver ar);
        void AfterSerializationHookV2(CyArchiver ar);
        void DeserializationFixupV2(CyInstanceDesc inst, CyClassDesc oldCD);
    }


    // ------------------------------------------------------------------------
    // Custom data that can be serialized and cloned
    // ------------------------------------------------------------------------
    public interface ICyCustomData : IXmlSerializable, ICyCloneable<ICyCustomData>
    {
        CySerializationMode DataType
        {
            get;
        }

        string CanonicalAnchor
        {
            set;
        }

        CyErr DeserializationCleanup(CyAbsPath canonicalAnchor);
    }


    // ------------------------------------------------------------------------
    // Converts enum values of a given type to and from strings
    // ------------------------------------------------------------------------
    public interface ICyEnumArchiver
    {
        Type ForType
        {
            get;
        }

        ushort Version
        {
            get;
        }

        string Serialize(object obj);
        object DeSerialize(string str, ushort version);
    }


    // -----------------------------------------------------------------------
    public delegate object InstanceCreator(CyArchiver ar);
    public delegate object OnDeSerDelegateV2(object obj, CyInstanceDesc inst, CyClassDesc cd);
    public delegate object OnSerDelegateV2(object obj, CyArchiver ar);


    // ------------------------------------------------------------------------
    // CyArchiver
    //
    // Writes object graphs to a stream and reads them back; also clones
    // graphs. An archive starts with a header: the letters CYAR and the
    // archive type. BINARY_V2 writes each object when it is given, with class
    // and enum descriptors written once per session and referred to by id.
    // The other kinds gather the objects of a session as instance descriptors
    // and write them at EndSession.
    // ------------------------------------------------------------------------
    public class CyArchiver : ICyCloneHelper
    {
        /// <summary>
        /// Item headers of the V2 format. tBool to tString are the special types that carry a
        /// fixed system type.
        /// </summary>
        public enum SerV2Types : byte
        {
            tNull,
            tObjectRef,
            tBool,
            tByte,
            tSByte,
            tChar,
            tInt16,
            tUInt16,
            tInt32,
            tUInt32,
            tInt64,
            tUInt64,
            tSingle,
            tDouble,
            tDecimal,
            tString,
            tEnumValue,
            tInstance,
            tPlainObject,
            tArrayObject,
            tEnumDesc,
            tClassDesc,
        }

        public enum DeserEventType
        {
            FIXUP_START,
            FIXUP_SKIP,
            FIXUP_RESOLVE,
            FIXUP_END,
        }

        private static readonly byte[] m_magic = { (byte)'C', (byte)'Y', (byte)'A', (byte)'R' };
        private static readonly Type[] m_specialTypes =
        {
            typeof(bool), typeof(byte), typeof(sbyte), typeof(char), typeof(short), typeof(ushort), typeof(int),
            typeof(uint), typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal), typeof(string),
        };
        private const BindingFlags ALL_INSTANCE = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly MethodInfo m_serObj = typeof(CyArchiver).GetMethod("SerializeV2Object", ALL_INSTANCE);
        private static readonly MethodInfo m_deSerObj = typeof(CyArchiver).GetMethod("DeSerializeV2Object", ALL_INSTANCE);
        private static readonly MethodInfo m_clonedItem = typeof(CyArchiver).GetMethod("GetClonedItem", ALL_INSTANCE);
        private static readonly MethodInfo m_dbgField = typeof(CyArchiver).GetMethod("DbgTraceField", ALL_INSTANCE);

        private Stream m_stream;
        private CyArchiveType m_archiveType;
        private bool m_isCloning;
        private CyArchiveDbgLevel m_dbgLevel = CyArchiveDbgLevel.None;
        private TextWriter m_dbgStream;
        private HashAlgorithm m_hashAlgorithm;
        internal string m_dbgIndent = string.Empty;
        internal CyMiscStats m_miscStats;

        // Session state
        private bool m_headerDone;
        private bool m_isWriting;
        private int m_nextId;
        private int m_nextRoot;
        private PVTArrayList m_roots;
        private Dictionary<Type, CyClassDesc> m_classDescs;
        private Dictionary<Type, CyClassDesc> m_writtenClassDescs;
        private Dictionary<int, CyClassDesc> m_readClassDescs;
        private Dictionary<Type, CyEnumDesc> m_enumDescs;
        private Dictionary<int, CyEnumDesc> m_readEnumDescs;
        private Dictionary<object, int> m_writtenObjs;
        private Dictionary<int, object> m_readObjs;
        private Dictionary<object, object> m_cloneMap;
        private HashSet<object> m_inProgress;
        private HashSet<CyClassDesc> m_clonePrepared;
        private CyDeserFixupMgr m_fixupMgr;

        /// <summary>
        /// For reading: the archive type is taken from the stream's header.
        /// </summary>
        public CyArchiver(Stream stream)
            : this(stream, CyArchiveType.BINARY_V2)
        {
        }

        public CyArchiver(Stream stream, CyArchiveType type)
        {
            m_stream = stream;
            m_archiveType = type;
            BeginSession();
        }

        public Stream Stream
        {
            get { return m_stream; }
        }

        public bool IsCloning
        {
            get { return m_isCloning; }
        }

        public CyArchiveDbgLevel DebugLevel
        {
            get { return m_dbgLevel; }
            set { m_dbgLevel = value; }
        }

        public TextWriter DbgStream
        {
            get { return m_dbgStream; }
            set { m_dbgStream = value; }
        }

        public bool DetailedDebugEnabled
        {
            get { return m_dbgLevel >= CyArchiveDbgLevel.DbgTrace && m_dbgStream != null; }
        }

        public HashAlgorithm HashAlgorithm
        {
            get
            {
                if (m_hashAlgorithm == null)
                    m_hashAlgorithm = MD5.Create();
                return m_hashAlgorithm;
            }
        }

        internal void IncreaseDbgIndent()
        {
            m_dbgIndent += "  ";
        }

        internal void DecreaseDbgIndent()
        {
            if (m_dbgIndent.Length >= 2)
                m_dbgIndent = m_dbgIndent.Substring(2);
        }

        #region Sessions

        /// <summary>
        /// Starts a session: descriptors and object ids are shared by all objects of one session.
        /// </summary>
        public void BeginSession()
        {
            m_headerDone = false;
            m_isWriting = false;
            m_nextId = 1;
            m_nextRoot = 0;
            m_roots = new PVTArrayList(this);
            m_classDescs = new Dictionary<Type, CyClassDesc>();
            m_writtenClassDescs = new Dictionary<Type, CyClassDesc>();
            m_readClassDescs = new Dictionary<int, CyClassDesc>();
            m_enumDescs = new Dictionary<Type, CyEnumDesc>();
            m_readEnumDescs = new Dictionary<int, CyEnumDesc>();
            m_writtenObjs = new Dictionary<object, int>(CyRefComparer.Instance);
            m_readObjs = new Dictionary<int, object>();
            m_cloneMap = new Dictionary<object, object>(CyRefComparer.Instance);
            m_inProgress = new HashSet<object>(CyRefComparer.Instance);
            m_clonePrepared = new HashSet<CyClassDesc>();
            m_fixupMgr = new CyDeserFixupMgr();
            m_miscStats = new CyMiscStats();
        }

        /// <summary>
        /// Ends a session; the XML and BINARY kinds write the session's objects here.
        /// </summary>
        public void EndSession()
        {
            if (m_isWriting && m_archiveType != CyArchiveType.BINARY_V2)
            {
                WriteHeader();
                if (m_archiveType == CyArchiveType.BINARY)
                {
                    m_roots.WriteBin(m_stream);
                }
                else
                {
                    GZipOutputStream gz = null;
                    if (m_archiveType == CyArchiveType.GZIP_XML)
                        gz = new GZipOutputStream(m_stream) { IsStreamOwner = false };
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.CloseOutput = false;
                    using (XmlWriter writer = XmlWriter.Create(gz != null ? gz : m_stream, settings))
                    {
                        m_roots.WriteXml(writer);
                    }
                    if (gz != null)
                        gz.Finish();
                }
            }
            if (m_isWriting)
                m_stream.Flush();
            if (m_dbgLevel >= CyArchiveDbgLevel.BasicStats && m_dbgStream != null)
                m_dbgStream.WriteLine("Type descriptors: {0}", m_miscStats.m_typeDescTimer.TotalTimeString(""));
            m_isWriting = false;
        }

        public void Serialize(object obj)
        {
            m_isWriting = true;
            if (m_archiveType != CyArchiveType.BINARY_V2)
            {
                Type type = obj.GetType();
                CyClassDesc.CheckValidAttr(type);
                m_roots.Add(pvt_GetClassDesc(type).pvt_GetInstDesc(obj, this));
                return;
            }
            WriteHeader();
            SerializeV2Object(obj);
        }

        public object Deserialize()
        {
            if (!m_headerDone)
                ReadHeader();

            object obj;
            if (m_archiveType == CyArchiveType.BINARY_V2)
            {
                obj = DeSerializeV2Object();
            }
            else
            {
                if (m_nextRoot >= m_roots.Count)
                    throw new CySerializationException("No more objects in the archive session.");
                obj = ((CyInstanceDesc)m_roots[m_nextRoot++]).pvt_GetFixupInstance(this);
            }
            m_fixupMgr.Run();
            return obj;
        }

        /// <summary>
        /// Returns a deep copy of the graph under src, made with the V2 cloning delegates.
        /// </summary>
        public static object Clone(object src)
        {
            CyArchiver ar = new CyArchiver(null, CyArchiveType.BINARY_V2);
            ar.m_isCloning = true;
            object dst = ar.GetClonedItem(src);
            ar.m_fixupMgr.Run();
            return dst;
        }

        private void WriteHeader()
        {
            if (m_headerDone)
                return;
            m_stream.Write(m_magic, 0, m_magic.Length);
            m_stream.WriteByte((byte)m_archiveType);
            m_headerDone = true;
        }

        private void ReadHeader()
        {
            byte[] head = ReadBytes(m_magic.Length + 1);
            for (int i = 0; i < m_magic.Length; ++i)
            {
                if (head[i] != m_magic[i])
                    throw new CySerializationException("The stream does not hold an archive.");
            }
            m_archiveType = (CyArchiveType)head[m_magic.Length];
            m_headerDone = true;

            switch (m_archiveType)
            {
            case CyArchiveType.BINARY_V2:
                break;
            case CyArchiveType.BINARY:
                m_roots.ReadBin(m_stream);
                break;
            case CyArchiveType.XML:
            case CyArchiveType.GZIP_XML:
                Stream src = m_stream;
                if (m_archiveType == CyArchiveType.GZIP_XML)
                    src = new GZipInputStream(m_stream) { IsStreamOwner = false };
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.CloseInput = false;
                using (XmlReader reader = XmlReader.Create(src, settings))
                {
                    m_roots.ReadXml(reader);
                }
                break;
            default:
                throw new CySerializationException("Unknown archive type " + head[m_magic.Length]);
            }
        }

        #endregion

        #region Descriptors

        /// <summary>
        /// The session's descriptor of a type, with its chain of bases. Bases without the
        /// CySerializable attribute are skipped, and so is ValueType: structs rest on object.
        /// </summary>
        internal CyClassDesc pvt_GetClassDesc(Type type)
        {
            CyClassDesc cd;
            if (!m_classDescs.TryGetValue(type, out cd))
            {
                Type baseType = type.BaseType;
                while (baseType != null && (baseType == typeof(ValueType) || CySerializable.HasAttribute(baseType) == null))
                    baseType = baseType.BaseType;
                CyClassDesc baseDesc = baseType != null ? pvt_GetClassDesc(baseType) : null;
                CySerializable attr = CySerializable.HasAttribute(type);
                cd = new CyClassDesc(type, attr != null ? attr.Version : 1, baseDesc, m_nextId++);
                m_classDescs[type] = cd;
            }
            return cd;
        }

        internal CyClassDesc GetClassDesc(int id)
        {
            CyClassDesc cd;
            if (!m_readClassDescs.TryGetValue(id, out cd))
                throw new CySerializationException(string.Format("Unknown class descriptor id {0} in the archive.", id));
            return cd;
        }

        /// <summary>
        /// The descriptor of the type when it is already written in this session, else null.
        /// </summary>
        internal CyClassDesc TryGetClassDesc(Type type)
        {
            CyClassDesc cd;
            m_writtenClassDescs.TryGetValue(type, out cd);
            return cd;
        }

        internal CyEnumDesc GetEnumDesc(int id)
        {
            CyEnumDesc ed;
            if (!m_readEnumDescs.TryGetValue(id, out ed))
                throw new CySerializationException(string.Format("Unknown enum descriptor id {0} in the archive.", id));
            return ed;
        }

        internal CyEnumDesc TryGetEnumDesc(Type type)
        {
            CyEnumDesc ed;
            m_enumDescs.TryGetValue(type, out ed);
            return ed;
        }

        private CyClassDesc GetWrittenClassDesc(Type type)
        {
            CyClassDesc cd = TryGetClassDesc(type);
            if (cd == null)
            {
                CyClassDesc.CheckValidAttr(type);
                CyClassDesc.CheckValidLayout(type);
                cd = pvt_GetClassDesc(type);
                // A base is written before the classes that refer to it.
                if (cd.BaseDesc != null)
                    GetWrittenClassDesc(cd.BaseDesc.ClassType);
                cd.SerializeV2(this);
                m_writtenClassDescs[type] = cd;
            }
            return cd;
        }

        private CyEnumDesc GetWrittenEnumDesc(Type type)
        {
            CyEnumDesc ed = TryGetEnumDesc(type);
            if (ed == null)
            {
                ed = new CyEnumDesc(type, m_nextId++);
                ed.SerializeV2(this);
                m_enumDescs[type] = ed;
            }
            return ed;
        }

        /// <summary>
        /// The class chain of a descriptor, base first.
        /// </summary>
        private static List<CyClassDesc> Levels(CyClassDesc cd)
        {
            List<CyClassDesc> levels = new List<CyClassDesc>();
            for (; cd != null; cd = cd.BaseDesc)
                levels.Insert(0, cd);
            return levels;
        }

        #endregion

        #region V2 items

        public static SerV2Types GetV2ArchiverType(Type type)
        {
            int idx = Array.IndexOf(m_specialTypes, type);
            if (idx >= 0)
                return (SerV2Types)(idx + (int)SerV2Types.tBool);
            if (type.IsEnum)
                return SerV2Types.tEnumValue;
            if (type.IsArray)
                return SerV2Types.tArrayObject;
            if (type == typeof(object) || type.IsInterface)
                return SerV2Types.tPlainObject;
            return SerV2Types.tInstance;
        }

        public static bool IsSerV2Special(SerV2Types type)
        {
            return type >= SerV2Types.tBool && type <= SerV2Types.tString;
        }

        public static Type TryGetSpecialType(SerV2Types type)
        {
            return IsSerV2Special(type) ? m_specialTypes[type - SerV2Types.tBool] : null;
        }

        public static void SerializeItemV2Byte(CyArchiver ar, byte value)
        {
            ar.m_stream.WriteByte(value);
        }

        public static void SerializeItemV2Int32(CyArchiver ar, int value)
        {
            ar.m_stream.Write(BitConverter.GetBytes(value), 0, 4);
        }

        public static byte DeSerializeItemV2Byte(CyArchiver ar)
        {
            return ar.ReadBytes(1)[0];
        }

        public static int DeSerializeItemV2Int32(CyArchiver ar)
        {
            return BitConverter.ToInt32(ar.ReadBytes(4), 0);
        }

        internal void SerializeV2Header(SerV2Types type)
        {
            SerializeItemV2Byte(this, (byte)type);
        }

        internal SerV2Types DeSerializeV2Header()
        {
            return (SerV2Types)DeSerializeItemV2Byte(this);
        }

        private byte[] ReadBytes(int count)
        {
            byte[] buf = new byte[count];
            int done = 0;
            while (done < count)
            {
                int n = m_stream.Read(buf, done, count - done);
                if (n <= 0)
                    throw new CySerializationException("Unexpected end of the archive stream.");
                done += n;
            }
            return buf;
        }

        /// <summary>
        /// Writes any value with its header. Descriptors it needs are written first; an object
        /// already written in this session is written as a reference to its id.
        /// </summary>
        internal void SerializeV2Object(object obj)
        {
            if (obj == null)
            {
                SerializeV2Header(SerV2Types.tNull);
                return;
            }
            Type type = obj.GetType();
            SerV2Types st = GetV2ArchiverType(type);
            if (IsSerV2Special(st))
            {
                SerializeV2Header(st);
                WriteSpecial(st, obj);
                return;
            }
            if (st == SerV2Types.tEnumValue)
            {
                CyEnumDesc ed = GetWrittenEnumDesc(type);
                SerializeV2Header(st);
                SerializeItemV2Int32(this, ed.ID);
                SerializeV2Object(ed.Handler != null ? ed.Handler.Serialize(obj) : Convert.ChangeType(obj, Enum.GetUnderlyingType(type)));
                return;
            }
            int id;
            if (!type.IsValueType && m_writtenObjs.TryGetValue(obj, out id))
            {
                SerializeV2Header(SerV2Types.tObjectRef);
                SerializeItemV2Int32(this, id);
                return;
            }
            CyClassDesc cd = st == SerV2Types.tInstance ? GetWrittenClassDesc(type) : null;
            SerializeV2Header(st);
            if (cd != null)
                SerializeItemV2Int32(this, cd.ID);
            if (!type.IsValueType)
            {
                id = m_nextId++;
                m_writtenObjs[obj] = id;
                SerializeItemV2Int32(this, id);
            }
            if (st == SerV2Types.tArrayObject)
            {
                Array arr = (Array)obj;
                CyClassDesc.SerializeTypeInfoV2(this, type, false);
                SerializeItemV2Int32(this, arr.Rank);
                for (int r = 0; r < arr.Rank; ++r)
                    SerializeItemV2Int32(this, arr.GetLength(r));
                CyTupleEnumerator tuples = CyTupleEnumerator.Create(arr);
                while (tuples.MoveNext())
                    SerializeV2Object(arr.GetValue((int[])tuples.Current));
            }
            else if (cd != null)
            {
                List<CyClassDesc> levels = Levels(cd);
                m_inProgress.Add(obj);
                foreach (CyClassDesc l in levels)
                {
                    if (l.OnBeforeSerializationV2 != null)
                        obj = l.OnBeforeSerializationV2(obj, this);
                }
                foreach (CyClassDesc l in levels)
                    (DetailedDebugEnabled ? l.DynamicSerDbgV2 : l.DynamicSerV2)(this, obj);
                foreach (CyClassDesc l in levels)
                {
                    if (l.OnAfterSerializationV2 != null)
                        obj = l.OnAfterSerializationV2(obj, this);
                }
                m_inProgress.Remove(obj);
            }
        }

        /// <summary>
        /// Reads one value written by SerializeV2Object, taking in the descriptors met before it.
        /// The V2 fixups of a struct run at once; those of other objects wait for the end of
        /// Deserialize.
        /// </summary>
        internal object DeSerializeV2Object()
        {
            while (true)
            {
                SerV2Types st = DeSerializeV2Header();
                int id;
                switch (st)
                {
                case SerV2Types.tClassDesc:
                    CyClassDesc newCd = new CyClassDesc().DeSerializeV2(this);
                    m_readClassDescs[newCd.ID] = newCd;
                    continue;
                case SerV2Types.tEnumDesc:
                    CyEnumDesc newEd = new CyEnumDesc().DeSerializeV2(this);
                    m_readEnumDescs[newEd.ID] = newEd;
                    continue;
                case SerV2Types.tNull:
                    return null;
                case SerV2Types.tObjectRef:
                    id = DeSerializeItemV2Int32(this);
                    object known;
                    if (!m_readObjs.TryGetValue(id, out known))
                        throw new CySerializationException(string.Format("Unknown object id {0} in the archive.", id));
                    return known;
                case SerV2Types.tEnumValue:
                    CyEnumDesc ed = GetEnumDesc(DeSerializeItemV2Int32(this));
                    object raw = DeSerializeV2Object();
                    if (ed.Handler != null)
                        return ed.Handler.DeSerialize((string)raw, ed.EnumVersion);
                    return Enum.ToObject(ed.EnumType, raw);
                case SerV2Types.tPlainObject:
                    object plain = new object();
                    m_readObjs[DeSerializeItemV2Int32(this)] = plain;
                    return plain;
                case SerV2Types.tArrayObject:
                    id = DeSerializeItemV2Int32(this);
                    Type arrType = CyClassDesc.DeSerializeTypeInfoV2(this);
                    int[] dims = new int[DeSerializeItemV2Int32(this)];
                    for (int r = 0; r < dims.Length; ++r)
                        dims[r] = DeSerializeItemV2Int32(this);
                    Array arr = Array.CreateInstance(arrType.GetElementType(), dims);
                    m_readObjs[id] = arr;
                    CyTupleEnumerator tuples = new CyTupleEnumerator(dims);
                    while (tuples.MoveNext())
                        arr.SetValue(DeSerializeV2Object(), (int[])tuples.Current);
                    return arr;
                case SerV2Types.tInstance:
                    CyClassDesc cd = GetClassDesc(DeSerializeItemV2Int32(this));
                    bool isRef = !cd.ClassType.IsValueType;
                    id = isRef ? DeSerializeItemV2Int32(this) : 0;
                    if (cd.DeserCtorDel == null)
                        throw new CySerializationException("Cannot create an instance of type " + cd.ClassType.FullName);
                    object obj = cd.DeserCtorDel(this);
                    if (isRef)
                        m_readObjs[id] = obj;
                    CyInstanceDesc inst = new CyInstanceDesc(cd, null, true, this);
                    List<CyClassDesc> levels = Levels(cd);
                    foreach (CyClassDesc l in levels)
                        obj = (DetailedDebugEnabled ? l.DynamicDeSerDbgV2 : l.DynamicDeSerV2)(this, obj, inst);
                    inst.m_instance = obj;
                    return AddFixupsV2(levels, inst, isRef);
                default:
                    if (IsSerV2Special(st))
                        return ReadSpecial(st);
                    throw new CySerializationException(string.Format("Unknown item type {0} in the archive.", (byte)st));
                }
            }
        }

        private object AddFixupsV2(List<CyClassDesc> levels, CyInstanceDesc inst, bool deferred)
        {
            foreach (CyClassDesc l in levels)
            {
                if (l.OnDeserializationFixupHandlerV2 == null)
                    continue;
                if (deferred)
                    m_fixupMgr.Add(l, inst);
                else
                    inst.m_instance = l.OnDeserializationFixupHandlerV2(inst.m_instance, inst, l);
            }
            return inst.m_instance;
        }

        private void WriteSpecial(SerV2Types st, object obj)
        {
            byte[] bytes;
            switch (st)
            {
            case SerV2Types.tBool:      bytes = new byte[] { (byte)((bool)obj ? 1 : 0) }; break;
            case SerV2Types.tByte:      bytes = new byte[] { (byte)obj }; break;
            case SerV2Types.tSByte:     bytes = new byte[] { unchecked((byte)(sbyte)obj) }; break;
            case SerV2Types.tChar:      bytes = BitConverter.GetBytes((char)obj); break;
            case SerV2Types.tInt16:     bytes = BitConverter.GetBytes((short)obj); break;
            case SerV2Types.tUInt16:    bytes = BitConverter.GetBytes((ushort)obj); break;
            case SerV2Types.tInt32:     bytes = BitConverter.GetBytes((int)obj); break;
            case SerV2Types.tUInt32:    bytes = BitConverter.GetBytes((uint)obj); break;
            case SerV2Types.tInt64:     bytes = BitConverter.GetBytes((long)obj); break;
            case SerV2Types.tUInt64:    bytes = BitConverter.GetBytes((ulong)obj); break;
            case SerV2Types.tSingle:    bytes = BitConverter.GetBytes((float)obj); break;
            case SerV2Types.tDouble:    bytes = BitConverter.GetBytes((double)obj); break;
            case SerV2Types.tDecimal:
                int[] bits = decimal.GetBits((decimal)obj);
                bytes = new byte[16];
                for (int i = 0; i < 4; ++i)
                    BitConverter.GetBytes(bits[i]).CopyTo(bytes, i * 4);
                break;
            default:
                bytes = Encoding.UTF8.GetBytes((string)obj);
                SerializeItemV2Int32(this, bytes.Length);
                break;
            }
            m_stream.Write(bytes, 0, bytes.Length);
        }

        private object ReadSpecial(SerV2Types st)
        {
            switch (st)
            {
            case SerV2Types.tBool:      return ReadBytes(1)[0] != 0;
            case SerV2Types.tByte:      return ReadBytes(1)[0];
            case SerV2Types.tSByte:     return unchecked((sbyte)ReadBytes(1)[0]);
            case SerV2Types.tChar:      return BitConverter.ToChar(ReadBytes(2), 0);
            case SerV2Types.tInt16:     return BitConverter.ToInt16(ReadBytes(2), 0);
            case SerV2Types.tUInt16:    return BitConverter.ToUInt16(ReadBytes(2), 0);
            case SerV2Types.tInt32:     return BitConverter.ToInt32(ReadBytes(4), 0);
            case SerV2Types.tUInt32:    return BitConverter.ToUInt32(ReadBytes(4), 0);
            case SerV2Types.tInt64:     return BitConverter.ToInt64(ReadBytes(8), 0);
            case SerV2Types.tUInt64:    return BitConverter.ToUInt64(ReadBytes(8), 0);
            case SerV2Types.tSingle:    return BitConverter.ToSingle(ReadBytes(4), 0);
            case SerV2Types.tDouble:    return BitConverter.ToDouble(ReadBytes(8), 0);
            case SerV2Types.tDecimal:
                byte[] b = ReadBytes(16);
                return new decimal(new int[] { BitConverter.ToInt32(b, 0), BitConverter.ToInt32(b, 4), BitConverter.ToInt32(b, 8), BitConverter.ToInt32(b, 12) });
            default:
                return Encoding.UTF8.GetString(ReadBytes(DeSerializeItemV2Int32(this)));
            }
        }

        #endregion

        #region Cloning

        public void AddToMap(object src, object clonedObj)
        {
            m_cloneMap[src] = clonedObj;
        }

        /// <summary>
        /// The clone of item: its existing clone when it was met before, else a new deep copy.
        /// Strings, primitives and enum values are shared.
        /// </summary>
        public object GetClonedItem(object item)
        {
            if (item == null)
                return null;
            Type type = item.GetType();
            SerV2Types st = GetV2ArchiverType(type);
            if (IsSerV2Special(st) || st == SerV2Types.tEnumValue)
                return item;
            object dst;
            if (!type.IsValueType && m_cloneMap.TryGetValue(item, out dst))
                return dst;

            if (st == SerV2Types.tPlainObject)
            {
                dst = new object();
                AddToMap(item, dst);
                return dst;
            }
            if (st == SerV2Types.tArrayObject)
            {
                Array arr = (Array)item;
                int[] dims = new int[arr.Rank];
                for (int r = 0; r < dims.Length; ++r)
                    dims[r] = arr.GetLength(r);
                Array copy = Array.CreateInstance(type.GetElementType(), dims);
                AddToMap(item, copy);
                CyTupleEnumerator tuples = new CyTupleEnumerator(dims);
                while (tuples.MoveNext())
                    copy.SetValue(GetClonedItem(arr.GetValue((int[])tuples.Current)), (int[])tuples.Current);
                return copy;
            }

            CyClassDesc.CheckValidAttr(type);
            CyClassDesc cd = pvt_GetClassDesc(type);
            List<CyClassDesc> levels = Levels(cd);
            foreach (CyClassDesc l in levels)
            {
                if (m_clonePrepared.Add(l))
                    l.PrepareForCloningV2();
            }
            CyInstanceDesc inst = new CyInstanceDesc(cd, null, true, this);
            bool isRef = !type.IsValueType;

            if (cd.FastClonerV2 != null)
            {
                dst = cd.FastClonerV2(this, item);
                if (isRef && !m_cloneMap.ContainsKey(item))
                    AddToMap(item, dst);
                inst.m_instance = dst;
                return cd.FastClonerFixups != null ? AddFixupsV2(new List<CyClassDesc>(cd.FastClonerFixups), inst, isRef) : dst;
            }

            if (cd.DeserCtorDel == null)
                throw new CySerializationException("Cannot create an instance of type " + type.FullName);
            dst = cd.DeserCtorDel(this);
            if (isRef)
                AddToMap(item, dst);
            foreach (CyClassDesc l in levels)
            {
                if (l.OnBeforeSerializationV2 != null)
                    item = l.OnBeforeSerializationV2(item, this);
            }
            foreach (CyClassDesc l in levels)
                dst = (DetailedDebugEnabled ? l.ClonerDbgV2 : l.ClonerV2)(this, dst, item);
            foreach (CyClassDesc l in levels)
            {
                if (l.OnAfterSerializationV2 != null)
                    item = l.OnAfterSerializationV2(item, this);
            }
            inst.m_instance = dst;
            return AddFixupsV2(levels, inst, isRef);
        }

        #endregion

        #region Fixups and debug

        internal CyDeserFixupMgr GetDeserFixupMgr()
        {
            return m_fixupMgr;
        }

        /// <summary>
        /// True while obj is being written; a dictionary uses it to find keys that lead back to it.
        /// </summary>
        internal bool IsBeingSerialized(object obj)
        {
            return m_inProgress.Contains(obj);
        }

        internal void pct_DeserDebug(CyInstanceDesc inst, DeserEventType eventType, object data)
        {
            if (DetailedDebugEnabled)
                m_dbgStream.WriteLine("{0}{1} {2} {3}", m_dbgIndent, eventType, inst, data);
        }

        internal void DbgTraceField(string name)
        {
            if (DetailedDebugEnabled)
                m_dbgStream.WriteLine("{0}field {1}", m_dbgIndent, name);
        }

        /// <summary>
        /// Fixup calls gathered while reading, run in the order they were added, children before
        /// the objects that hold them. A struct held in a field or an array is assigned again after
        /// its fixup.
        /// </summary>
        internal class CyDeserFixupMgr
        {
            private List<CyInstanceDesc> m_insts = new List<CyInstanceDesc>();
            private List<CyClassDesc> m_cds = new List<CyClassDesc>();
            private List<MethodInfo> m_handlers = new List<MethodInfo>();
            private Dictionary<CyInstanceDesc, List<KeyValuePair<CyInstanceDesc, FieldInfo>>> m_structAssignments =
                new Dictionary<CyInstanceDesc, List<KeyValuePair<CyInstanceDesc, FieldInfo>>>();
            private List<Tuple<CyInstanceDesc, Array, int[]>> m_elementAssignments = new List<Tuple<CyInstanceDesc, Array, int[]>>();

            /// <summary>
            /// Queues a CyOnDeserializationFixup handler of the older formats.
            /// </summary>
            internal void Add(MethodInfo handler, CyInstanceDesc inst, CyClassDesc oldCD)
            {
                m_handlers.Add(handler);
                m_insts.Add(inst);
                m_cds.Add(oldCD);
            }

            /// <summary>
            /// Queues the V2 fixup delegate of cd.
            /// </summary>
            internal void Add(CyClassDesc cd, CyInstanceDesc inst)
            {
                Add(null, inst, cd);
            }

            internal void DeferStructAssignment(CyInstanceDesc structInst, CyClassDesc cd, CyInstanceDesc owner, FieldInfo fi)
            {
                List<KeyValuePair<CyInstanceDesc, FieldInfo>> owners;
                if (!m_structAssignments.TryGetValue(structInst, out owners))
                    m_structAssignments[structInst] = owners = new List<KeyValuePair<CyInstanceDesc, FieldInfo>>();
                owners.Add(new KeyValuePair<CyInstanceDesc, FieldInfo>(owner, fi));
            }

            /// <summary>
            /// Queues the copy of a struct into its array element, made after every fixup.
            /// </summary>
            internal void DeferElementAssignment(CyInstanceDesc structInst, Array arr, int[] index)
            {
                m_elementAssignments.Add(new Tuple<CyInstanceDesc, Array, int[]>(structInst, arr, index));
            }

            internal void Run()
            {
                for (int i = 0; i < m_insts.Count; ++i)
                {
                    CyInstanceDesc inst = m_insts[i];
                    if (m_handlers[i] != null)
                        m_handlers[i].Invoke(inst.m_instance, new object[] { inst, m_cds[i] });
                    else
                        inst.m_instance = m_cds[i].OnDeserializationFixupHandlerV2(inst.m_instance, inst, m_cds[i]);

                    List<KeyValuePair<CyInstanceDesc, FieldInfo>> owners;
                    if (m_structAssignments.TryGetValue(inst, out owners))
                    {
                        foreach (KeyValuePair<CyInstanceDesc, FieldInfo> owner in owners)
                            owner.Value.SetValue(owner.Key.m_instance, inst.m_instance);
                    }
                }
                m_insts.Clear();
                m_cds.Clear();
                m_handlers.Clear();
                m_structAssignments.Clear();
                foreach (Tuple<CyInstanceDesc, Array, int[]> element in m_elementAssignments)
                {
                    element.Item2.SetValue(element.Item1.m_instance, element.Item3);
                }
                m_elementAssignments.Clear();
            }
        }

        internal class CyMiscStats
        {
            internal CyProfTimer m_typeDescTimer = new CyProfTimer("Type descriptors");

            internal CyMiscStats()
            {
                m_typeDescTimer.SuspendAndClear();
            }
        }

        private class CyRefComparer : IEqualityComparer<object>
        {
            internal static readonly CyRefComparer Instance = new CyRefComparer();

            bool IEqualityComparer<object>.Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }

        #endregion

        #region IL emitters used by CySerializationHandlers

        private static ILGenerator NewMethod(string name, Type ret, Type[] args, out DynamicMethod dm)
        {
            dm = new DynamicMethod(name, ret, args, typeof(CyArchiver).Module, true);
            return dm.GetILGenerator();
        }

        /// <summary>
        /// Loads argument arg as a type reference, or as a pointer into the box for a struct, so
        /// that field stores and calls change the boxed value.
        /// </summary>
        private static void EmitLoadAs(ILGenerator il, int arg, Type type)
        {
            il.Emit(OpCodes.Ldarg_S, (byte)arg);
            il.Emit(type.IsValueType ? OpCodes.Unbox : OpCodes.Castclass, type);
        }

        private static void EmitDbgField(ILGenerator il, bool dbg, string name)
        {
            if (!dbg)
                return;
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldstr, name);
            il.Emit(OpCodes.Call, m_dbgField);
        }

        private static void EmitCall(ILGenerator il, Type type, MethodInfo mi)
        {
            il.Emit(mi.IsVirtual && !type.IsValueType ? OpCodes.Callvirt : OpCodes.Call, mi);
        }

        /// <summary>
        /// Writes the fields the type itself declares, in the order of its class descriptor.
        /// </summary>
        internal static DnyamicSerDelegateV2 EmitSerializationCode(Type type, bool dbg)
        {
            DynamicMethod dm;
            ILGenerator il = NewMethod(type.Name + ".Ser", null, new Type[] { typeof(CyArchiver), typeof(object) }, out dm);
            foreach (KeyValuePair<string, Type> kvp in CyClassDesc.MakeNameMap(type))
            {
                FieldInfo fi = type.GetField(kvp.Key, CyClassDesc.BINDING_FLAGS);
                EmitDbgField(il, dbg, kvp.Key);
                il.Emit(OpCodes.Ldarg_0);
                EmitLoadAs(il, 1, type);
                il.Emit(OpCodes.Ldfld, fi);
                if (fi.FieldType.IsValueType)
                    il.Emit(OpCodes.Box, fi.FieldType);
                il.Emit(OpCodes.Call, m_serObj);
            }
            il.Emit(OpCodes.Ret);
            return (DnyamicSerDelegateV2)dm.CreateDelegate(typeof(DnyamicSerDelegateV2));
        }

        /// <summary>
        /// Reads the fields in the layout of the stored descriptor. A stored field is set when the
        /// type still has it with the same type (an interface field is stored as object);
        /// otherwise its value is read and dropped.
        /// </summary>
        internal static DnyamicDeSerDelegateV2 EmitDeSerializationCode(CyClassDesc cd, bool dbg)
        {
            Type type = cd.ReplacementType != null ? cd.ReplacementType : cd.ClassType;
            DynamicMethod dm;
            ILGenerator il = NewMethod(type.Name + ".DeSer", typeof(object), new Type[] { typeof(CyArchiver), typeof(object), typeof(CyInstanceDesc) }, out dm);
            foreach (KeyValuePair<string, Type> kvp in cd.pvt_Map)
            {
                FieldInfo fi = type.GetField(kvp.Key, CyClassDesc.BINDING_FLAGS);
                bool assign = fi != null && !CyNonSerializable.HasAttribute(fi)
                    && (fi.FieldType == kvp.Value || (kvp.Value == typeof(object) && fi.FieldType.IsInterface));
                EmitDbgField(il, dbg, kvp.Key);
                if (assign)
                    EmitLoadAs(il, 1, type);
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Call, m_deSerObj);
                if (assign)
                {
                    il.Emit(OpCodes.Unbox_Any, fi.FieldType);
                    il.Emit(OpCodes.Stfld, fi);
                }
                else
                {
                    il.Emit(OpCodes.Pop);
                }
            }
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ret);
            return (DnyamicDeSerDelegateV2)dm.CreateDelegate(typeof(DnyamicDeSerDelegateV2));
        }

        /// <summary>
        /// Copies the fields the type declares from src to dst, each through GetClonedItem.
        /// </summary>
        internal static DnyamicCloneDelegateV2 EmitCloningCode(Type type, bool dbg)
        {
            DynamicMethod dm;
            ILGenerator il = NewMethod(type.Name + ".Clone", typeof(object), new Type[] { typeof(CyArchiver), typeof(object), typeof(object) }, out dm);
            foreach (KeyValuePair<string, Type> kvp in CyClassDesc.MakeNameMap(type))
            {
                FieldInfo fi = type.GetField(kvp.Key, CyClassDesc.BINDING_FLAGS);
                EmitDbgField(il, dbg, kvp.Key);
                EmitLoadAs(il, 1, type);
                il.Emit(OpCodes.Ldarg_0);
                EmitLoadAs(il, 2, type);
                il.Emit(OpCodes.Ldfld, fi);
                if (fi.FieldType.IsValueType)
                    il.Emit(OpCodes.Box, fi.FieldType);
                il.Emit(OpCodes.Call, m_clonedItem);
                il.Emit(OpCodes.Unbox_Any, fi.FieldType);
                il.Emit(OpCodes.Stfld, fi);
            }
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ret);
            return (DnyamicCloneDelegateV2)dm.CreateDelegate(typeof(DnyamicCloneDelegateV2));
        }

        /// <summary>
        /// Calls the type's CyClonerV2 method, an instance method taking the clone helper and
        /// returning the clone.
        /// </summary>
        internal static DnyamicFastCloneDelegateV2 EmitFastCloningCode(Type type, MethodInfo cloner)
        {
            DynamicMethod dm;
            ILGenerator il = NewMethod(type.Name + ".FastClone", typeof(object), new Type[] { typeof(ICyCloneHelper), typeof(object) }, out dm);
            EmitLoadAs(il, 1, type);
            il.Emit(OpCodes.Ldarg_0);
            EmitCall(il, type, cloner);
            if (cloner.ReturnType.IsValueType)
                il.Emit(OpCodes.Box, cloner.ReturnType);
            il.Emit(OpCodes.Ret);
            return (DnyamicFastCloneDelegateV2)dm.CreateDelegate(typeof(DnyamicFastCloneDelegateV2));
        }

        /// <summary>
        /// Creates an instance through the deserialization constructor (or the parameterless one);
        /// a struct without either starts zeroed. Abstract types give null.
        /// </summary>
        internal static InstanceCreator EmitCtorCall(Type type, ConstructorInfo ci)
        {
            if (type.IsAbstract || (ci == null && !type.IsValueType))
                return null;
            DynamicMethod dm;
            ILGenerator il = NewMethod(type.Name + ".Ctor", typeof(object), new Type[] { typeof(CyArchiver) }, out dm);
            if (ci == null)
            {
                LocalBuilder tmp = il.DeclareLocal(type);
                il.Emit(OpCodes.Ldloca_S, tmp);
                il.Emit(OpCodes.Initobj, type);
                il.Emit(OpCodes.Ldloc, tmp);
            }
            else
            {
                if (ci.GetParameters().Length == 1)
                    il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Newobj, ci);
            }
            if (type.IsValueType)
                il.Emit(OpCodes.Box, type);
            il.Emit(OpCodes.Ret);
            return (InstanceCreator)dm.CreateDelegate(typeof(InstanceCreator));
        }

        /// <summary>
        /// Calls a before or after serialization hook, which takes the archiver.
        /// </summary>
        internal static OnSerDelegateV2 EmitSerHookDelegate(Type type, MethodInfo hook, string suffix)
        {
            DynamicMethod dm;
            ILGenerator il = NewMethod(type.Name + suffix, typeof(object), new Type[] { typeof(object), typeof(CyArchiver) }, out dm);
            EmitLoadAs(il, 0, type);
            il.Emit(OpCodes.Ldarg_1);
            EmitCall(il, type, hook);
            if (hook.ReturnType != typeof(void))
                il.Emit(OpCodes.Pop);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ret);
            return (OnSerDelegateV2)dm.CreateDelegate(typeof(OnSerDelegateV2));
        }

        /// <summary>
        /// Calls a deserialization fixup hook, which takes the instance and class descriptors.
        /// </summary>
        internal static OnDeSerDelegateV2 EmitDeSerHookDelegate(Type type, MethodInfo hook)
        {
            DynamicMethod dm;
            ILGenerator il = NewMethod(type.Name + ".Fixup", typeof(object), new Type[] { typeof(object), typeof(CyInstanceDesc), typeof(CyClassDesc) }, out dm);
            EmitLoadAs(il, 0, type);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ldarg_2);
            EmitCall(il, type, hook);
            if (hook.ReturnType != typeof(void))
                il.Emit(OpCodes.Pop);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ret);
            return (OnDeSerDelegateV2)dm.CreateDelegate(typeof(OnDeSerDelegateV2));
        }

        #endregion
    }

} // namespace NorleNo.Common.Base
