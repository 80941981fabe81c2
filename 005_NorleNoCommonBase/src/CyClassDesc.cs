/*
 * Describes the serializable instance fields of one class for an archiver and links to a
 * descriptor of its base class, so that an object's values form one flat list with base fields
 * first. A descriptor is built from a Type through reflection, copied from a per-type cache, or
 * read back from a V2 archiver stream, XML or a binary stream; each path sets the field map,
 * per-field archive types and serialization handlers. The V2 path writes and reads a header, the
 * field names and recursive type info: inline names or guids, or ids of descriptors the archiver
 * already knows, plus generic arguments. On read it reuses emitted deserializer delegates, cached
 * by class type and a layout hash. Instance descriptors for an object graph are collected by
 * walking fields, arrays and custom maps recursively, and each static cache is read and written
 * under a lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace NorleNo.Common.Base
{
	/// <summary>
	/// Each descriptor covers only the fields its own class declares; inherited fields are reached
	/// through BaseDesc, and ValueBase shifts this class's field indices past them.
	/// </summary>
	[Serializable]
	[CyTypeMapper]
	[Guid("A32BD59F-D2AE-4c7c-9F8D-C46859749073")]
	public class CyClassDesc
	{

		#region New in Version 2

		/// <summary>
		/// Written first in each V2 class descriptor record and mixed into the deserializer cache
		/// hash, so records of a different subversion never reuse code emitted for this one.
		/// </summary>
		[NonSerialized]
		private const int SERIALIZATION_V2_SUBVERSION = 1;

		/// <summary>
		/// DeclaredOnly keeps inherited fields out of this class's map; public and non-public
		/// instance fields are both included, and MakeNameMap and GetInstDescHelper use these same
		/// flags so a name in the map is looked up the way it was found.
		/// </summary>
		public const BindingFlags BINDING_FLAGS = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		[NonSerialized]
		private const string IMPLEMENTATION_VERSION = "1";
		/// <summary>
		/// Number the archiver uses to refer to this descriptor in the V2 stream, as a base
		/// reference or under ExistingTypeId.ClassId; -1 when built through the three-argument
		/// constructor.
		/// </summary>
		[NonSerialized]
		private int m_id;
		/// <summary>
		/// True when this class or any class up its base chain has a V2 deserialization fixup
		/// handler; recomputed by SetFixupNeeded.
		/// </summary>
		[NonSerialized]
		private bool m_needsFixupV2=false;
		/// <summary>
		/// Descriptors whose fast-cloner fixup must run, base classes first and this class last
		/// when it asks for one; null when no class in the chain does.
		/// </summary>
		[NonSerialized]
		private CyClassDesc[] m_fastClonerFixupsV2;

		/// <summary>
		/// Archive type of each field, parallel to m_map: entry i belongs to the i-th key in sorted
		/// order.
		/// </summary>
		[NonSerialized]
		private CyArchiver.SerV2Types[] m_fieldSerTypes;

		/// <summary>
		/// Field name to declared field type, sorted by name; a field's sorted position plus
		/// m_valueBase is its index in an instance's value list. When built from a Type this list
		/// is the one held in MakeNameMap's cache, shared with every other descriptor for that
		/// type.
		/// </summary>
		private SortedList<string, Type> m_map;
		private uint m_version;
		private Type m_classType;
		/// <summary>
		/// Either the literal "builtIn" for types treated as built in, or the guid string from the
		/// type mapper; the XML and binary writers choose the type-info encoding from it.
		/// </summary>
		private string m_classTypeGuid;
		private Type m_replacementType;
		private CyClassDesc m_baseDesc;
		/// <summary>
		/// Number of values the base chain contributes before this class's fields; 0 without a
		/// base.
		/// </summary>
		private int m_valueBase;
		[NonSerialized]
		internal CySerializationHandlers m_handlers;
		[NonSerialized]
		internal DnyamicDeSerDelegateV2 m_dynamicDeSerV2;
		[NonSerialized]
		internal DnyamicDeSerDelegateV2 m_dynamicDeSerDbgV2;
		/// <summary>
		/// Instance descriptors already produced by this class descriptor, keyed by the described
		/// object.
		/// </summary>
		[NonSerialized]
		private Dictionary<object, CyInstanceDesc> m_instDescs;

		internal int ID
		{
			get { return m_id; }
		}
		internal bool NeedsFixupV2
		{
			get	{	return m_needsFixupV2; }
		}

		internal CyClassDesc[] FastClonerFixups
		{
			get { return m_fastClonerFixupsV2; }
		}
		internal CyArchiver.SerV2Types[] SerTypes
		{
			get { return m_fieldSerTypes; }
		}

		public Type ClassType
		{
			get { return m_classType; }
		}

		public CyClassDesc BaseDesc
		{
			get { return m_baseDesc; }
		}

		/// <summary>
		/// This and the following handler properties forward to m_handlers, which the parameterless
		/// constructor leaves null until ReadXml, ReadBin or DeSerializeV2 fills it, so reading
		/// them earlier throws a NullReferenceException.
		/// </summary>
		public MethodInfo OnBeforeSerializationHandler
		{
			get { return m_handlers.OnBeforeSerializationHandler; }
		}

		public MethodInfo OnDeserializationFixupHandler
		{
			get { return m_handlers.OnDeserializationFixupHandler; }
		}

		public OnDeSerDelegateV2 OnDeserializationFixupHandlerV2
		{
			get{	return m_handlers.OnDeserializationFixupHandlerV2; }
		}
		public OnSerDelegateV2 OnBeforeSerializationV2
		{
			get {	return m_handlers.OnBeforeSerializationHandlerV2;}
		}
		public OnSerDelegateV2 OnAfterSerializationV2
		{
			get{	return m_handlers.OnAfterSerializationHandlerV2; }
		}
		public DnyamicSerDelegateV2 DynamicSerV2
		{
			get { return m_handlers.DynamicSerV2; }
		}
		public DnyamicSerDelegateV2 DynamicSerDbgV2
		{
			get{	return m_handlers.DynamicSerDbgV2; }
		}

		public DnyamicCloneDelegateV2 ClonerV2
		{
			get { return m_handlers.ClonerV2; }
		}

		public DnyamicCloneDelegateV2 ClonerDbgV2
		{
			get { return m_handlers.ClonerDbgV2; }
		}

		public DnyamicFastCloneDelegateV2 FastClonerV2
		{
			get	{ return m_handlers.FastClonerV2;}
		}

		public bool CallFixupForFastClonerV2
		{
			get{	return m_handlers.CallFixupForFastClonerV2;}
		}

		public ConstructorInfo DeserCtor
		{
			get { return m_handlers.DeserCtor;}
		}
		public InstanceCreator DeserCtorDel
		{
			get{ return m_handlers.DeserCtorDel; }
		}

		/// <summary>
		/// Filled by DeSerializeV2, either freshly emitted or taken from the shared cache for an
		/// identical layout.
		/// </summary>
		public DnyamicDeSerDelegateV2 DynamicDeSerV2
		{
			get{	return m_dynamicDeSerV2; }
		}

		public DnyamicDeSerDelegateV2 DynamicDeSerDbgV2
		{
			get{	return m_dynamicDeSerDbgV2; }
		}

		public int ValueBase
		{
		get
		{
			return m_valueBase;
		}
		}

		/// <summary>
		/// Total values for an instance up to and including this class. Example: a base with 3
		/// fields gives the derived descriptor ValueBase 3, and with 2 fields of its own its
		/// ValueCount is 3 + 2 = 5.
		/// </summary>
		public int ValueCount
		{
			get
			{
				return m_valueBase + m_map.Count;
			}
		}
		public Type ReplacementType
		{
			get
			{
				return m_replacementType;
			}
		}
		public uint Version
		{
			get
			{
				return m_version;
			}
		}

		/// <summary>
		/// Exposes the live map, not a copy; descriptors built from a Type share it with every
		/// other descriptor for that type.
		/// </summary>
		internal SortedList<string, Type> pvt_Map
		{
			get
			{
				return m_map;
			}
		}

		/// <summary>
		/// Derives each field's archive type from its declared type and takes the value base from
		/// the base descriptor, whose ValueCount must already be final when this runs. Example: a
		/// map {a:int, b:Foo} yields two archive types in key order a, b.
		/// </summary>
		private void InitV2()
		{
			m_fieldSerTypes = new CyArchiver.SerV2Types[m_map.Count];
			for(int i = 0;i < m_map.Count;++i)
			{
				Type currType = m_map.Values[i];
				CyArchiver.SerV2Types serType = CyArchiver.GetV2ArchiverType(currType);
				m_fieldSerTypes[i] = serType;
			}
			if(BaseDesc != null)
			{
				m_valueBase = BaseDesc.ValueCount;
			}
		}

		/// <summary>
		/// Handlers are prepared first because SetFixupNeeded reads the fixup handler and
		/// CallFixupForFastClonerV2 from them.
		/// </summary>
		internal void PrepareForCloningV2()
		{
			m_handlers.PrepareForCloningV2();
			SetFixupNeeded();
		}

		/// <summary>
		/// Writes to the debug stream only when detailed debugging is on; it raises the indent, so
		/// it must be paired with DbgSerV2End, which lowers it again.
		/// </summary>
		private void DbgSerV2Start(CyArchiver ar)
		{
			if(! ar.DetailedDebugEnabled)
				return;

			var dbgStream = ar.DbgStream;
			dbgStream.WriteLine("{0}<<Ser-ClassDesc>>",ar.m_dbgIndent);
			ar.IncreaseDbgIndent();
			dbgStream.WriteLine("{0}Stream-pos = {1}",ar.m_dbgIndent, ar.Stream.Position);
			dbgStream.WriteLine ("{0}Class-type = {1}",ar.m_dbgIndent, this.ClassType.FullName);
			dbgStream.WriteLine ("{0}Class-id   = {1}",ar.m_dbgIndent, this.ID);
			dbgStream.WriteLine ("{0}...", ar.m_dbgIndent);
			dbgStream.Flush();
		}

		private void DbgSerV2End(CyArchiver ar)
		{
			if(!ar.DetailedDebugEnabled)
				return;

			var dbgStream = ar.DbgStream;
			dbgStream.WriteLine("{0}Stream-pos = {1}",ar.m_dbgIndent, ar.Stream.Position);
			ar.DecreaseDbgIndent();
			dbgStream.WriteLine("{0}<<ClassDesc-End>>",ar.m_dbgIndent);
			dbgStream.Flush();
		}

		/// <summary>
		/// Only the stream position is known at this point; class type and id are printed by
		/// DbgDeSerV2End once they have been read.
		/// </summary>
		private void DbgDeSerV2Start(CyArchiver ar)
		{
			if(! ar.DetailedDebugEnabled)
				return;
			var dbgStream = ar.DbgStream;
			dbgStream.WriteLine("{0}<<DeSer-ClassDesc>>",ar.m_dbgIndent);
			ar.IncreaseDbgIndent();
			dbgStream.WriteLine("{0}Stream-pos = {1}",ar.m_dbgIndent, ar.Stream.Position);
			dbgStream.WriteLine ("{0}...", ar.m_dbgIndent);
			dbgStream.Flush();
		}

		private void DbgDeSerV2End(CyArchiver ar)
		{
			if(!ar.DetailedDebugEnabled)
				return;
			var dbgStream = ar.DbgStream;
			dbgStream.WriteLine ("{0}Class-type = {1}",ar.m_dbgIndent, this.ClassType.FullName);
			dbgStream.WriteLine ("{0}Class-id   = {1}",ar.m_dbgIndent, this.ID);

			dbgStream.WriteLine("{0}Stream-pos = {1}",ar.m_dbgIndent, ar.Stream.Position);
			ar.DecreaseDbgIndent();
			dbgStream.WriteLine("{0}<<ClassDesc-End>>",ar.m_dbgIndent);
			dbgStream.Flush();
		}

		/// <summary>
		/// Writes one class descriptor record in exactly the order DeSerializeV2 reads it: header,
		/// subversion, version, id, value base, base id, class name, full type info, then the field
		/// count and, for each field, its name, archive-type byte and type info. The
		/// type-description timer is resumed on entry and suspended at the end.
		/// </summary>
		internal void SerializeV2(CyArchiver ar)
		{
			ar.m_miscStats.m_typeDescTimer.Resume();
			m_handlers.PrepareForSerializationV2();
			CheckForHooks();

			DbgSerV2Start(ar);

			ar.SerializeV2Header(CyArchiver.SerV2Types.tClassDesc);
			
			ar.SerializeV2Object(SERIALIZATION_V2_SUBVERSION);
			ar.SerializeV2Object(this.Version);
			ar.SerializeV2Object(ID);
			ar.SerializeV2Object(ValueBase);
			// Int32.MinValue marks a missing base, and DeSerializeV2 turns it back into null; any
			// other value is a descriptor id the archiver must already know when reading.
			ar.SerializeV2Object(BaseDesc != null ? BaseDesc.ID : Int32.MinValue);
			ar.SerializeV2Object(this.ClassType.FullName);

			// fullSerialize is true so the class's own type is written inline, never as a
			// reference to a descriptor id.
			SerializeTypeInfoV2(ar,ClassType,true);

			// A null map counts as zero fields.
			int nMapSize = m_map == null ? 0 : m_map.Count;

			ar.SerializeV2Object(nMapSize);
			for(int i = 0;i < nMapSize;++i)
			{
				Type tObj = m_map.Values[i];
				// Interface-typed fields are recorded as object, so the reader sees a plain object
				// type for them, while the archive-type byte still comes from m_fieldSerTypes.
				if (tObj.IsInterface)
				{
					tObj = typeof(object);
				}
				ar.SerializeV2Object(m_map.Keys[i]);
				ar.SerializeV2Object((byte)m_fieldSerTypes[i]);
				SerializeTypeInfoV2(ar, tObj, false);
			}
			DbgSerV2End(ar);
			ar.m_miscStats.m_typeDescTimer.Suspend();
		}

		// Placeholder
		private void CheckForHooks()
		{
		}

		/// <summary>
		/// Fills this descriptor from a record written by SerializeV2 and returns itself. The base
		/// descriptor is looked up by id, so the archiver must have read it earlier. After the
		/// fields, handlers and fixup state are set up, and the deserializer delegates are taken
		/// from the static cache or emitted and added to it.
		/// </summary>
		internal CyClassDesc DeSerializeV2(CyArchiver ar)
		{
			ar.m_miscStats.m_typeDescTimer.Resume();
			DbgDeSerV2Start(ar);
			// The subversion is not checked here; it only feeds the deserializer cache hash.
			int deSerializeVersion = (int)ar.DeSerializeV2Object();
			m_version = (uint)ar.DeSerializeV2Object();
			m_id = (int)ar.DeSerializeV2Object();
			m_valueBase = (int)ar.DeSerializeV2Object();
			int baseDescID = (int)ar.DeSerializeV2Object();
			m_baseDesc = baseDescID == Int32.MinValue ? null : ar.GetClassDesc(baseDescID);
			// The class name is read to keep the stream in step; the type itself comes from the
			// type info that follows.
			string classTypeName = (string)ar.DeSerializeV2Object();
			m_classType = DeSerializeTypeInfoV2(ar);
			m_replacementType = CyDeserializeAs.HasAttribute(m_classType);

			int mapSize = (int)ar.DeSerializeV2Object();
			m_map = new SortedList<string, Type>();
			// Archive types are stored in stream order while the map sorts by key; they line up
			// because SerializeV2 writes the fields in the map's sorted order.
			m_fieldSerTypes = new CyArchiver.SerV2Types[mapSize];
			for(int i = 0;i < mapSize;++i)
			{
				string fldName = (string)ar.DeSerializeV2Object();
				byte serByte = (byte)ar.DeSerializeV2Object();
				m_fieldSerTypes[i] = (CyArchiver.SerV2Types)serByte;
				Type fldType = DeSerializeTypeInfoV2(ar);
				m_map.Add(fldName,fldType);
			}
			// Handlers, including the deserialization constructor, come from the CyDeserializeAs
			// replacement type when the class names one, otherwise from the class itself.
			Type ctorSrc = ReplacementType != null ? ReplacementType : ClassType;
			m_handlers  = InitHandlers(ctorSrc);
			m_handlers.PrepareForDeSerializationV2();
			SetFixupNeeded();

			// The hash covers subversion, class version and the name and type of every field, so
			// two records with the same layout for the same class share one pair of delegates.
			string serHashCode = GenerateDeSerHashCode(ar, deSerializeVersion);
			m_dynamicDeSerV2 = null;
			m_dynamicDeSerDbgV2 = null;

			// The lock covers lookup, emission and insertion together, so concurrent readers of
			// the same layout emit code only once.
			lock(m_deSerializers)
			{
				CyPair<DnyamicDeSerDelegateV2,DnyamicDeSerDelegateV2> pair = null;
				Dictionary<string, CyPair<DnyamicDeSerDelegateV2,DnyamicDeSerDelegateV2> > classSers;
				if(!m_deSerializers.TryGetValue(m_classType, out classSers))
				{
					classSers = m_deSerializers[m_classType] = new Dictionary< string , CyPair<DnyamicDeSerDelegateV2,DnyamicDeSerDelegateV2>>();
				}
				else
				{
					if(classSers.TryGetValue(serHashCode, out pair))
					{
						m_dynamicDeSerV2 = pair.First;
						m_dynamicDeSerDbgV2 = pair.Second;
					}
				}
				// Reached when the class had no entry yet or none for this hash; the normal and
				// debug variants are emitted together and cached as one pair.
				if(pair == null)
				{
					m_dynamicDeSerV2 = CyArchiver.EmitDeSerializationCode(this, false);
					m_dynamicDeSerDbgV2 = CyArchiver.EmitDeSerializationCode(this, true);
					pair = new CyPair<DnyamicDeSerDelegateV2,DnyamicDeSerDelegateV2>(m_dynamicDeSerV2, m_dynamicDeSerDbgV2);
					classSers[serHashCode] = pair;
				}
			}
			DbgDeSerV2End(ar);
			ar.m_miscStats.m_typeDescTimer.Suspend();
			return this;
		}

		/// <summary>
		/// Combines this class's handler state with the base's, so the base descriptor must have
		/// run this before. Example: base list [B] with this class calling the fast-cloner fixup
		/// gives [B, this]; no base list and no call gives null.
		/// </summary>
		private void SetFixupNeeded()
		{
			m_needsFixupV2 = false;
			if(OnDeserializationFixupHandlerV2 != null)
			{
				m_needsFixupV2 = true;
			}
			else
			{
				if(BaseDesc != null && BaseDesc.NeedsFixupV2)
					m_needsFixupV2 = true;
			}
			if(BaseDesc != null && BaseDesc.FastClonerFixups != null)
			{
				int addeFixups = BaseDesc.FastClonerFixups.Length;
				if(this.CallFixupForFastClonerV2)
					++addeFixups;
				m_fastClonerFixupsV2 = new CyClassDesc[addeFixups];
				for(int i = 0;i < BaseDesc.FastClonerFixups.Length;++i)
				{
					m_fastClonerFixupsV2[i] = BaseDesc.FastClonerFixups[i];
				}
				if(this.CallFixupForFastClonerV2)
					m_fastClonerFixupsV2[m_fastClonerFixupsV2.Length-1] = this;
			}
			else
			{
				if(this.CallFixupForFastClonerV2)
				{
					m_fastClonerFixupsV2 = new CyClassDesc[1];
					m_fastClonerFixupsV2[0] = this;
				}
				else
					m_fastClonerFixupsV2 = null;
			}
		}

		/// <summary>
		/// Writes a type as its archive-type header followed, unless it is special or a plain
		/// object, by an ExistingTypeId byte and then either a known descriptor id or an inline
		/// description plus generic arguments. With fullSerialize false, an instance or enum type
		/// the archiver already has a descriptor for is written as ClassId or EnumId and the id
		/// only.
		/// </summary>
		internal static void SerializeTypeInfoV2(CyArchiver ar, Type t, bool fullSerialize)
		{
			CyArchiver.SerV2Types typeSeriaslizationType = CyArchiver.GetV2ArchiverType(t);

			ar.SerializeV2Header (typeSeriaslizationType);

			if(CyArchiver.IsSerV2Special(typeSeriaslizationType) ||typeSeriaslizationType == CyArchiver.SerV2Types.tPlainObject )
			{
				return;
			}
			if(!fullSerialize)
			{
				switch(typeSeriaslizationType)
				{
				case CyArchiver.SerV2Types.tInstance:
					{
						CyClassDesc cd;
						if( (cd = ar.TryGetClassDesc(t)) != null)
						{
							CyArchiver.SerializeItemV2Byte(ar, (byte)ExistingTypeId.ClassId);
							CyArchiver.SerializeItemV2Int32(ar,cd.ID);
							return;
						}
					}
					break;
				case CyArchiver.SerV2Types.tEnumValue:
					{	CyEnumDesc ed;
						if( (ed= ar.TryGetEnumDesc(t)) != null)
						{
							CyArchiver.SerializeItemV2Byte(ar, (byte)ExistingTypeId.EnumId);
							CyArchiver.SerializeItemV2Int32(ar,ed.ID);
							return;
						}
					}
					break;
				}
			}
			// Marks the inline form that DeSerializeTypeInfoV2 reads under ExistingTypeId.None.
			CyArchiver.SerializeItemV2Byte(ar, (byte)ExistingTypeId.None);
			// handle the simple cases first, the ones that can just add a string name
			ICyEnumArchiver handler= null;
			// Instance and enum types with a Guid attribute write a 0 byte, full name and mapper
			// guid; enum types without one write a 1 byte and the assembly-qualified name and need
			// a registered enum handler; any other instance type without a Guid throws. Array
			// types are written by assembly-qualified name.
			switch(typeSeriaslizationType)
			{
			case CyArchiver.SerV2Types.tInstance:
			case CyArchiver.SerV2Types.tEnumValue:
				if(t.IsDefined (typeof (GuidAttribute), false))
				{
					ar.SerializeV2Object((byte)0);
					ar.SerializeV2Object(t.FullName);
					string strGuid;

					CyTypeMapper.GetInstance().GetGuid (t, out strGuid);
					ar.SerializeV2Object(strGuid);
				}
				else
				{
					if(typeSeriaslizationType == CyArchiver.SerV2Types.tEnumValue)
					{
						ar.SerializeV2Object ((byte)1);
						ar.SerializeV2Object (t.AssemblyQualifiedName);
						handler = CyTypeMapper.GetInstance().GetEnumHandler(t);
					}
					if(handler == null)
					{
						string strError =
							string.Format(
							"Type {0} does not have Guid Attribute or have an Enum handler",
							t.Name);
						throw new CySerializationException(strError);
					}
				}
				break;
			case CyArchiver.SerV2Types.tArrayObject:
				ar.SerializeV2Object (t.AssemblyQualifiedName);
				break;
			}
			// Generic arguments follow every inline type; a non-generic type writes just a false
			// flag.
			SerializeGenericInfoV2(ar, t);
		}

		/// <summary>
		/// Reads what SerializeTypeInfoV2 wrote. Special archive types map straight to their type
		/// and plain object to object; otherwise the ExistingTypeId byte chooses between an inline
		/// description and a lookup of an enum or class descriptor the archiver has already read.
		/// </summary>
		internal static Type DeSerializeTypeInfoV2(CyArchiver ar)
		{
			CyArchiver.SerV2Types typeSeriaslizationType = ar.DeSerializeV2Header();
			Type t;
			if(CyArchiver.IsSerV2Special(typeSeriaslizationType))
			{
				t = CyArchiver.TryGetSpecialType(typeSeriaslizationType);
				return t;
			}
			if(typeSeriaslizationType == CyArchiver.SerV2Types.tPlainObject)
			{
				return typeof(object);
			}

			ExistingTypeId serializationType = (ExistingTypeId) CyArchiver.DeSerializeItemV2Byte(ar);
			switch(serializationType)
			{
				case ExistingTypeId.None:
				{
					string name = "none";
				CyArchiver.SerV2Types typeId = typeSeriaslizationType;
				string strType;
				switch(typeId)
				{
				case CyArchiver.SerV2Types.tInstance:
					case CyArchiver.SerV2Types.tEnumValue:
					{
						// A nonzero byte means the string is a type name resolved by Type.GetType
						// and accepted only when it maps to the same archive type and has an enum
						// handler; a zero byte means a second string follows, which is resolved as
						// a guid through the type mapper.
						byte withGuidByte = (byte)ar.DeSerializeV2Object();
						bool withGuid = withGuidByte != 0;
						strType = (string)ar.DeSerializeV2Object();
						if(withGuid)
						{
							t = NameOrGuidToType(strType, false); // get the type without mapping...
							// only enums with a registered handler are stored by name
							if(t != null && (CyArchiver.GetV2ArchiverType(t) != typeId || CyTypeMapper.GetInstance().GetEnumHandler(t) == null))
							{
								t = null;
							}
						}
						else
						{
							name = (string)ar.DeSerializeV2Object();
							t = NameOrGuidToType (name,true);
						}
					}
					break;
				default:
					{
						// Arrays and other inline kinds carry an assembly-qualified name; a type
						// that resolves to a different archive type than the header is rejected.
						strType = (string)ar.DeSerializeV2Object();
						t = NameOrGuidToType(strType,false);						
						if(t != null && CyArchiver.GetV2ArchiverType(t) != typeId)
						{
							t = null;
						}
					}
					break;
				}
				// Any failed resolution in the branches above ends here with an exception.
				if(t == null)
				{
					string strErr = string.Format("Type {0} with Guid {1} was not found", strType, name);
					throw new CySerializationException(strErr);
				}
				
				// Generic arguments are read for the inline form only; descriptor references
				// already carry their full type.
				t = DeSerializeGenericInfoV2(ar, t);

				return t;
				}
				case ExistingTypeId.EnumId:
				{
					int enumId = CyArchiver.DeSerializeItemV2Int32(ar);
					CyEnumDesc ed = ar.GetEnumDesc(enumId);
					t = ed.EnumType;
					break;
				}
				case ExistingTypeId.ClassId:
				{
					int classDescId = CyArchiver.DeSerializeItemV2Int32(ar);
					CyClassDesc cd = ar.GetClassDesc(classDescId);
					t = cd.ClassType;
					break;
				}
				default:
					throw new CySerializationException("unexpected byte encounterred while reading typeinfo");
				}
			return t;
		}

        /// <summary>
        /// Resolves and caches by the raw string whatever the flag, so a failed lookup is cached as
        /// null too. With isGuid the string must parse as a Guid or the Guid constructor throws;
        /// otherwise Type.GetType is called without throwing and gives null for unknown names.
        /// </summary>
        public static Type NameOrGuidToType(string str, bool isGuid)
	{
		lock(m_assQNameOrGuidToType)
		{
			Type t;
			if(!m_assQNameOrGuidToType.TryGetValue(str, out t))
			{
				if(isGuid)
				{
					CyTypeMapper m = CyTypeMapper.GetInstance();
					t = m.MapType(new Guid(str));
					m_assQNameOrGuidToType[str] = t;
				}
				else
				{
					t = Type.GetType(str,false);
					m_assQNameOrGuidToType[str] = t;
				}
			}
			return t;
		}
	}

		/// <summary>
		/// Emitted deserializers per class type, then per layout hash from GenerateDeSerHashCode;
		/// each pair holds the normal and the debug delegate.
		/// </summary>
		[NonSerialized]
		static Dictionary<Type, Dictionary<string , CyPair<DnyamicDeSerDelegateV2, DnyamicDeSerDelegateV2> > > m_deSerializers = new Dictionary< Type , Dictionary<string , CyPair<DnyamicDeSerDelegateV2, DnyamicDeSerDelegateV2> >>();
        /// <summary>
        /// Cache for NameOrGuidToType, shared by type names and guid strings.
        /// </summary>
        static Dictionary<string, Type> m_assQNameOrGuidToType = new Dictionary<string, Type>();

        /// <summary>
        /// Writes an IsGenericType flag and, when set, the argument count and each argument's type
        /// info in non-full form, so argument classes the archiver already knows go out as
        /// descriptor ids.
        /// </summary>
        private static void SerializeGenericInfoV2(CyArchiver ar, Type t)
		{
			bool isGenericType = t.IsGenericType;
			ar.SerializeV2Object(isGenericType);
			if(isGenericType)
			{
				Type[] genericArgTypes = t.GetGenericArguments();
				ar.SerializeV2Object(genericArgTypes.Length);
				for(int i = 0;i < genericArgTypes.Length;++i)
				{
					Type gatype = genericArgTypes[i];
					SerializeTypeInfoV2(ar, gatype,false);
				}
			}
		}

		/// <summary>
		/// Mirror of SerializeGenericInfoV2: resolves each argument recursively and closes t over
		/// them with MakeGenericType, which throws if t cannot take those arguments.
		/// </summary>
		private static Type DeSerializeGenericInfoV2(CyArchiver ar, Type t)
		{
			bool isGenericType = (bool)ar.DeSerializeV2Object();
			if(! isGenericType)
			{
				return t;
			}
			int numPars = (int)ar.DeSerializeV2Object();
			Type[] genericArgTypes = new Type[numPars];
			for(int i = 0;i < numPars;++i)
			{
				Type argType = DeSerializeTypeInfoV2(ar);
				genericArgTypes[i] = argType;
			}
			Type genType = t.MakeGenericType(genericArgTypes);
			if(genType == null)
			{
				string strParms = "";
				for(int i = 0;i < numPars;++i)
				{
					if(i  != 0)
						strParms += ",";
					strParms += genericArgTypes[i].FullName;

				}
				string strErr = string.Format("Unable to create generic Type {0}<{1}>", t.FullName, strParms);
				throw new CySerializationException(strErr);
			}
			return genType;
		}
		/// <summary>
		/// Builds a text of the read subversion, the class version and one line per field (name, a
		/// colon, the type key from AddTypeHash), encodes it as UTF-16, hashes it with the
		/// archiver's hash algorithm and returns Base64. Example: subversion 1, version 2 and one
		/// field "x" of a Guid-attributed class give "12x:" plus that class's guid and a newline
		/// before hashing.
		/// </summary>
		private string GenerateDeSerHashCode(CyArchiver ar, int deSerVersion)
		{
			StringBuilder strb = new StringBuilder(1024);
			strb.Append(deSerVersion);
			strb.Append(this.Version);
			foreach(KeyValuePair<string, Type> kvp in m_map)
			{
				strb.Append(kvp.Key);
				strb.Append(":");
				AddTypeHash(ar, strb,kvp.Value);
				strb.Append("\n");
			}
			string strToHash = strb.ToString();
			byte[] bToHash = Encoding.Unicode.GetBytes(strToHash);
			byte[] bHashed = ar.HashAlgorithm.ComputeHash (bToHash);
			return Convert.ToBase64String(bHashed);
		}

		/// <summary>
		/// Appends the key that identifies a field type in the layout hash: the archive-type byte
		/// for special types and plain object, the mapper guid for instance and enum types, and
		/// only the short Name for arrays; any other archive type throws.
		/// </summary>
		private static void AddTypeHash(CyArchiver ar, StringBuilder strb, Type type)
		{
			CyArchiver.SerV2Types serType = CyArchiver.GetV2ArchiverType(type);
			if(CyArchiver.IsSerV2Special(serType))
			{
				strb.Append ((byte)serType);
				return;
			}

			string strGuid;
			switch(serType)
			{
			case CyArchiver.SerV2Types.tInstance:
			case CyArchiver.SerV2Types.tEnumValue:
				CyTypeMapper.GetInstance().GetGuid(type,out strGuid);
				strb.Append(strGuid);
				break;
			case CyArchiver.SerV2Types.tPlainObject:
				strb.Append ((byte)serType);
				break;
			case CyArchiver.SerV2Types.tArrayObject:
				strb.Append(type.Name);
				break;
			default:
				string strErr =
					string.Format("unexpecte type {0} during hash generation", type.AssemblyQualifiedName);
				throw new CySerializationException(strErr);
			}
		}

		#endregion

		/// <summary>
		/// Example: int and any enum give false, while decimal and DateTime, which are value types
		/// but not primitive, give true.
		/// </summary>
		public static bool IsStructType(Type t)
		{
			return t.IsValueType && ! t.IsEnum && ! t.IsPrimitive;
		}

		/// <summary>
		/// Leaves the id at -1.
		/// </summary>
		public CyClassDesc(Type type,uint version,CyClassDesc baseDesc):this(type,version,baseDesc,-1)
		{}

		/// <summary>
		/// One descriptor per type, built through reflection; later constructors for the same type
		/// copy its state instead of repeating the reflection and checks.
		/// </summary>
		private static Dictionary<Type, CyClassDesc> m_cachedCDs = new Dictionary<Type, CyClassDesc>();
		private static readonly object m_cachedCDsLock = new object();


		/// <summary>
		/// Copies only type-level state; id, base descriptor and instance cache stay those set by
		/// the calling constructor, and the fast-cloner fixup list is not copied.
		/// </summary>
		private bool InitFromCachedInfo(Type type)
		{
			CyClassDesc cachedCd;
			if(m_cachedCDs.TryGetValue(type, out cachedCd))
			{
				m_classType						= cachedCd.m_classType						;
				m_classTypeGuid					= cachedCd.m_classTypeGuid					;
				m_dynamicDeSerDbgV2				= cachedCd.m_dynamicDeSerDbgV2				;
				m_dynamicDeSerV2				= cachedCd.m_dynamicDeSerV2					;
				m_fieldSerTypes					= cachedCd.m_fieldSerTypes					;
				m_handlers						= cachedCd.m_handlers						;
				m_map							= cachedCd.m_map							;
				m_needsFixupV2					= cachedCd.m_needsFixupV2					;
				m_replacementType				= cachedCd.m_replacementType				;
				m_valueBase						= cachedCd.m_valueBase						;
				m_version						= cachedCd.m_version						;

				return true;
			}
			return false;
		}

		/// <summary>
		/// Holds the cache lock for the whole build so two threads cannot both build and add the
		/// same type. A type not treated as built in must carry a Guid attribute; for an array, the
		/// element type left after unwrapping nested arrays must be built in or have one.
		/// </summary>
		public CyClassDesc(Type type, uint version, CyClassDesc baseDesc, int classId)
		{
			lock(m_cachedCDsLock)
			{
				m_id = classId;
				m_instDescs = new Dictionary<object, CyInstanceDesc> ();
				m_baseDesc = baseDesc;

				if (!InitFromCachedInfo(type))
				{

					m_map = CyClassDesc.MakeNameMap (type);
					m_version = version;
					m_classType = type;
					m_valueBase = 0;

					if (CySerializable.IsBuiltinType (m_classType))
					{
						m_classTypeGuid = "builtIn";
						if (m_classType.IsArray)
						{
							// Example: Foo[][] unwraps to Foo, which is the type checked.
							Type probe = m_classType;
							while (probe.IsArray)
								probe = probe.GetElementType ();
							if (!CySerializable.IsBuiltinType (probe) && !probe.IsDefined (typeof (GuidAttribute), false))
							{
								string strError =
									string.Format (
									"Element Type {0} of Array does not have Guid Attribute",
									probe.Name);
								throw new CySerializationException (strError);
							}
						}
					}
					else
					{
						if (!m_classType.IsDefined (typeof (GuidAttribute), false))
						{
							string strError =
								string.Format (
								"Type {0} does not have Guid Attribute",
								m_classType.Name);
							throw new CySerializationException (strError);
						}

					

						CyTypeMapper.GetInstance ().GetGuid (m_classType, out m_classTypeGuid);
					}
					
					m_replacementType = CyDeserializeAs.HasAttribute(type);

					// InitV2 needs m_map and the base descriptor, both set above; the descriptor
					// joins the cache only after every check has passed, so a type that throws is
					// never cached.
					InitV2 ();

					m_handlers = InitHandlers (type);
					m_cachedCDs.Add(type, this);
				} 
			} // lock mCachedInfo
		}

		/// <summary>
		/// Used when a base descriptor is read from XML or binary; it has no map, type or handlers
		/// until ReadXml or ReadBin fills it.
		/// </summary>
		public CyClassDesc()
		{
			m_instDescs = new Dictionary<object, CyInstanceDesc>();
		}

		/// <summary>
		/// Handlers shared per type, built with the same flags as BINDING_FLAGS.
		/// </summary>
		[NonSerialized]
		static Dictionary<Type, CySerializationHandlers> m_typeHandlerMap = new Dictionary<Type, CySerializationHandlers>();

		/// <summary>
		/// Built-in reference types get fresh handlers on each call without touching the cache;
		/// object, structs and all other types share one cached instance per type.
		/// </summary>
		private static CySerializationHandlers InitHandlers(Type type)
		{
			if(typeof(object)!= type && CySerializable.IsBuiltinType(type) && ! IsStructType(type))
				return new CySerializationHandlers(type);

			lock(m_typeHandlerMap)
			{
				CySerializationHandlers ret;
				if(! m_typeHandlerMap.TryGetValue(type,out ret))
				{
					ret= new CySerializationHandlers(type, BindingFlags.DeclaredOnly|BindingFlags.Instance|BindingFlags.Public | BindingFlags.NonPublic);
					m_typeHandlerMap[type] = ret;
				}
				return ret;
			}
		}

#region Into for archiver

		/// <summary>
		/// Returns null for an unknown field name.
		/// </summary>
		public Type LookupType(string name)
		{
			Type t;
			m_map.TryGetValue (name, out t);
			return t;
		}

		public override string ToString()
		{
			string s = "[Type name = " + m_classType.Name + "]: ";
			foreach(KeyValuePair<string, Type> kvp in m_map)
				s = s + "[ " + kvp.Key + " ==> " + kvp.Value.ToString () + " ]\n";
			return s;
		}

		/// <summary>
		/// Turns a field name into its index in the flattened value list. Example: with ValueBase
		/// 3, the second key in sort order gives 1 + 3 = 4; an unknown name gives the negative
		/// result of IndexOfKey unchanged.
		/// </summary>
		internal int pvt_GetNameIdx(string name)
		{
			int idxLocal = m_map.IndexOfKey(name);
			if (idxLocal >= 0)
				return idxLocal + m_valueBase;
			else
				return idxLocal;
		}

		internal bool pvt_HasField(string name)
		{
			return m_map.ContainsKey(name);
		}

		/// <summary>
		/// Registers the new instance descriptor before filling it, so when the object graph loops
		/// back to this object the recursion gets the existing, partly filled descriptor instead of
		/// recursing forever. Lookup uses the object's own Equals and GetHashCode.
		/// </summary>
		internal CyInstanceDesc pvt_GetInstDesc(object obj, CyArchiver ar)
		{
			CyInstanceDesc curID;

			if (!(m_instDescs.TryGetValue (obj, out curID)))
			{
				ArrayList values = new ArrayList ();

				curID = m_instDescs[obj] = new CyInstanceDesc (this, values);

				// serialize the base class
				GetInstDescHelper (obj, ar, curID);
			}

			return curID;
		}

		/// <summary>
		/// Flattens an array of any rank into one value list in the order CyTupleEnumerator yields
		/// index tuples. The innermost element type must pass CheckValidAttr; class and struct
		/// elements are replaced by instance descriptors from the descriptor of each element's
		/// runtime type, while nulls, primitives and enums are stored as they are.
		/// </summary>
		private void HandleArrayType(Array arr, CyInstanceDesc id, ArrayList values, CyArchiver ar)
		{

			Type arrType = arr.GetType().GetElementType();

		    Type probeType = arrType;
		    while (probeType.IsArray)
			    probeType = probeType.GetElementType ();

		    CheckValidAttr (probeType);

		    id.m_pvt_dimensions = new int[arr.Rank];
		    int j;
		    for (j = 0; j < arr.Rank; j++)
		    {
			    // GetUpperBound returns the last index, so adding 1 gives the length of the
			    // dimension: a dimension of 5 elements yields 4 + 1 = 5.
			    id.m_pvt_dimensions[j] = arr.GetUpperBound (j) + 1; // upper bounds names are confusing  (0 based) ??!!!!
		    }
		    CyTupleEnumerator tupleEnum = new CyTupleEnumerator (id.m_pvt_dimensions);
		    while (tupleEnum.MoveNext ())
		    {
			    object value = arr.GetValue (tupleEnum.Current as int[]);
			    if (value != null)
			    {
                    Type valueType = value.GetType();
					if(valueType.IsClass || IsStructType(valueType))
					{
						CyClassDesc valueCD = ar.pvt_GetClassDesc(valueType);

						CyInstanceDesc valueID = valueCD.pvt_GetInstDesc(value, ar);
						value = valueID;
					}
			    }

				values.Add (value);
		    }
		}

		/// <summary>
		/// The attribute and layout checks run even for a null referent, so a field whose type
		/// fails them throws whatever its value.
		/// </summary>
		private void HandleClassOrStruct(object referent, CyArchiver ar, out CyInstanceDesc referentID
            , Type typeToUse )
	{

		{

			CheckValidAttr (typeToUse);
			CheckValidLayout (typeToUse);
			if (referent != null)
			{
				CyClassDesc inRefCD = ar.pvt_GetClassDesc (typeToUse);
				referentID = inRefCD.pvt_GetInstDesc (referent, ar);
			}
			else
				referentID = null;
		}

		}
		/// <summary>
		/// Appends this class's values to the shared list after the base chain's values and returns
		/// how many values the chain up to this class holds, storing the base's count in
		/// m_valueBase on the way. Arrays and strings fill the list themselves and return 0.
		/// </summary>
		private int GetInstDescHelper(object obj, CyArchiver ar, CyInstanceDesc id)
		{
			var values =  id.m_pvt_values;

			if(obj is Array)
			{
				HandleArrayType(obj as Array, id,values, ar );
				return 0;
			}
			if(obj is String)
			{
				values.Add(obj);
				return 0;
			}

			if(m_baseDesc != null)
			{
				m_valueBase = m_baseDesc.GetInstDescHelper(obj, ar, id);
			}

			// members
			foreach (KeyValuePair <string, Type> kvp in m_map)
			{
				// Looked up with the same flags as MakeNameMap. The runtime type of a non-null
				// value decides the handling, so a field declared as a base class or interface
				// that holds a derived object is described by that object's class.
				FieldInfo fi = m_classType.GetField (kvp.Key, CyClassDesc.BINDING_FLAGS);
				Type fieldType = kvp.Value;
				object referent = fi.GetValue (obj);

				Type typeToUse = fieldType;

				if(referent != null)
					typeToUse = referent.GetType();

				// Class, struct and interface-typed values become instance descriptors, null for a
				// null referent; primitives, enums and other values go into the list unchanged.
				if (typeToUse.IsClass  || IsStructType(typeToUse) || typeToUse.IsInterface)
				{
					CyInstanceDesc inRefObjDesc;
					HandleClassOrStruct(referent, ar, out inRefObjDesc, typeToUse);
					values.Add (inRefObjDesc);
				}
				else
				{
					values.Add (referent);
				}

			}

            // The hook runs after all fields are collected and receives the instance descriptor
            // and this class descriptor, so it can attach a custom map keyed by this descriptor.
            if (OnBeforeSerializationHandler != null)
			{
                OnBeforeSerializationHandler.Invoke(obj, new object[] { id, this });

                if (id.m_pvt_customMap != null && id.m_pvt_customMap.ContainsKey(this))
				{
					Dictionary < string, object > customMap = id.m_pvt_customMap[this];
					Dictionary < string, object > customMapTyped = new Dictionary < string, object > ();

					foreach (KeyValuePair < string, object > kvp in customMap)
					{						
						if (kvp.Value != null)
						{
							Type typeToUse = kvp.Value.GetType ();
							if (typeToUse.IsClass  || IsStructType(typeToUse))
							{
								CyInstanceDesc customValue;
								HandleClassOrStruct (kvp.Value, ar, out customValue, typeToUse);
								customMapTyped[kvp.Key] = customValue;
							}
						}
					}

					// Replacements are applied in a second pass because changing the dictionary
					// while enumerating it would throw.
					foreach(KeyValuePair < string, object > kvp in customMapTyped)
					{
						customMap[kvp.Key] = kvp.Value;						
					}				
				}
			}

			return m_valueBase + m_map.Count;
		}

		/// <summary>
		/// Explicit layout is the only layout rejected; sequential and auto layout pass.
		/// </summary>
		private static bool HasValidLayout(Type type)
		{
			return ! ((type.Attributes & TypeAttributes.LayoutMask) == TypeAttributes.ExplicitLayout);
		}
		public static void CheckValidLayout(Type t)
		{
			if(!HasValidLayout(t))
			{
				string strError = string.Format("Invalid layout attribute specified for Type {0}", t.FullName);
				throw new CySerializationException(strError);
			}
		}

		/// <summary>
		/// Interfaces pass without the attribute; any other type needs CySerializable.
		/// </summary>
		public static void CheckValidAttr(Type t)
		{
			if (CySerializable.HasAttribute(t) == null && ! t.IsInterface)
			{
				string strError = string.Format("Source type ({0}) must have CySerializable attribute.", t.FullName);
				throw new CySerializationException(strError);
			}
		}

		/// <summary>
		/// Field maps per type, shared by every caller that asks for the same type.
		/// </summary>
		private static CyDictionary<Type, SortedList<string, Type>> m_nameMapCache = new CyDictionary<Type, SortedList<string, Type>>();

		// Gets all MemberTypeBinding.Instance members of type
		internal static SortedList<string, Type> MakeNameMap(Type t)
		{
			// The empty list is cached before it is filled, and built-in types keep it empty.
			// Fields whose name matches an event declared on the type are skipped, as are fields
			// marked CyNonSerializable; because of DeclaredOnly, inherited fields are left to the
			// base descriptor.
			lock (m_nameMapCache)
			{
				SortedList<string, Type> ret;

				if(!m_nameMapCache.TryGetValue(t, out ret))
				{
					ret = new SortedList<string, Type>();
					m_nameMapCache[t] = ret;

					if(CySerializable.IsBuiltinType(t))
					{
						return ret;
					}

					FieldInfo[] fields = t.GetFields (CyClassDesc.BINDING_FLAGS);
					EventInfo[] events = t.GetEvents (CyClassDesc.BINDING_FLAGS);
					foreach (FieldInfo field in fields)
					{
						// If the field is a redundant/vestigial/obsolete event-field then skip.
						bool isEventField = false;
						foreach(EventInfo evField in events)
						{
							if(evField.Name == field.Name)
							{
								isEventField = true;
								break;
							}
						}
						if(isEventField)
							continue;
						// End event field removal -------------

						if (!CyNonSerializable.HasAttribute (field))
						{
							ret.Add (field.Name, field.FieldType);
						}
					}

				}
				return ret;
			}
		}
#endregion

#region XML support
		#region IXmlSerializable Members

		public System.Xml.Schema.XmlSchema GetSchema()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// Writes a CDEF element with format version 1, the class version and value base, the class
		/// type (plain type info for built-in types, Cy type info otherwise) plus generic
		/// arguments, a map element listing each field, and a base element. The base is referenced
		/// by its id in objIdMap, so each base descriptor appears once per document.
		/// </summary>
		public void WriteXml(System.Xml.XmlWriter writer, CyIdMap<object> objIdMap, List<Type> knownTypes, CyArchiver ar)
		{
			writer.WriteStartElement("CDEF");
            writer.WriteAttributeString("version", "1");
			writer.WriteAttributeString("cVer", this.m_version.ToString());
			writer.WriteAttributeString("vBase",m_valueBase.ToString());

			Type[] genericTypes;

			if(!m_classType.IsGenericType)
			{
				if (m_classTypeGuid == "builtIn")
				{
					CyXmlSerializableTools.WriteTypeInfo (writer, knownTypes, "classType", m_classType);
				}
				else
				{
					CyXmlSerializableTools.WriteCyTypeInfo (writer, knownTypes, "classTypeGuid", m_classType);
				}
				writer.WriteAttributeString("isGen","false");
			}
			else
			{
				if (m_classTypeGuid == "builtIn")
					CyXmlSerializableTools.WriteTypeInfo (writer, knownTypes, "classType", m_classType);
				else
					CyXmlSerializableTools.WriteCyTypeInfo (writer, knownTypes, "classTypeGuid", m_classType);
				writer.WriteAttributeString("isGen","true");
				genericTypes = m_classType.GetGenericArguments();
				WriteXmlGeneric(writer,genericTypes,knownTypes,ar);
			}

			writer.WriteStartElement ("map");
			if (m_map != null)
			{
				writer.WriteAttributeString ("count", m_map.Count.ToString ());
				foreach (KeyValuePair<string, Type> kvp in m_map)
				{
					writer.WriteStartElement ("mapkvp");

					writer.WriteAttributeString ("key", kvp.Key.ToString ());
					if (kvp.Value.IsGenericType)
					{
						writer.WriteAttributeString("isGen","true");
						if (!kvp.Value.IsDefined (typeof (GuidAttribute), false))
						{
							string strError =
						string.Format (
							"Type {0} does not have Guid Attribute", kvp.Value.Name);
							throw new CySerializationException (strError);
						}
						CyXmlSerializableTools.WriteCyTypeInfo (writer, knownTypes, "guid", kvp.Value);
						genericTypes = kvp.Value.GetGenericArguments();
						WriteXmlGeneric(writer,genericTypes,knownTypes,ar);
					}
					else
					{
						writer.WriteAttributeString("isGen","false");
						if (CySerializable.IsBuiltinType (kvp.Value))
						{
							CyXmlSerializableTools.WriteTypeInfo (writer, knownTypes, "type", kvp.Value);
						}
						else
						{
							if (!kvp.Value.IsDefined (typeof (GuidAttribute), false))
							{
								string strError =
									string.Format (
									"Type {0} does not have Guid Attribute", kvp.Value.Name);
								throw new CySerializationException (strError);
							}
							CyXmlSerializableTools.WriteCyTypeInfo (writer, knownTypes, "guid", kvp.Value);
						}
					}
					writer.WriteEndElement ();
				}
			}
			else
				writer.WriteAttributeString ("count", "0");
			writer.WriteEndElement();

			writer.WriteStartElement("base");
			if(m_baseDesc != null)
			{
				// An index above zero means the base was already written; otherwise it is added
				// and written nested here, and DeserializeVersion1 mirrors this by reading it
				// inline when its id is not yet known.
				int idx = objIdMap[m_baseDesc];
				if(idx > 0)
				{
					writer.WriteAttributeString("cd",idx.ToString());
				}
				else
				{
					objIdMap.Add(m_baseDesc,out idx);
					writer.WriteAttributeString("cd",idx.ToString());
					m_baseDesc.WriteXml(writer, objIdMap, knownTypes, ar);
				}
			}
			else
			{
				writer.WriteAttributeString("cd","0");
			}
			writer.WriteEndElement();

			writer.WriteEndElement();
			writer.Flush();
		}

		/// <summary>
		/// Writes each generic argument as a type element, built-in types under attribute v and
		/// others by guid with their own arguments nested recursively; a non-built-in argument
		/// without a Guid attribute throws.
		/// </summary>
		private void WriteXmlGeneric(System.Xml.XmlWriter writer, Type[] types, List<Type> knownTypes, CyArchiver ar)
		{
			writer.WriteStartElement("genericInfo");
			writer.WriteAttributeString("length", types.Length.ToString());
			for(int i = 0;i < types.Length;++i)
			{
				Type currType = types[i];
				writer.WriteStartElement("type");
				if(CySerializable.IsBuiltinType(currType))
				{
					CyXmlSerializableTools.WriteTypeInfo(writer,knownTypes,"v",currType);
				}
				else
				{
					if(!currType.IsDefined(typeof(GuidAttribute),false))
					{
						string strError =
							string.Format (
							"Non builtin Type {0} used in Generic does not have Guid Attribute", currType.Name);
						throw new CySerializationException (strError);
					}
					CyXmlSerializableTools.WriteCyTypeInfo(writer,knownTypes,"guid",currType);
					if(currType.IsGenericType)
					{
						Type[] cyTypes = currType.GetGenericArguments();
						WriteXmlGeneric(writer,cyTypes,knownTypes,ar);
					}
				}
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Dispatches on the version attribute; only "1" is understood and anything else throws.
		/// </summary>
		public void ReadXml(System.Xml.XmlReader reader, CyIdMap<object> objIdMap, Dictionary<int, Type> knownTypes)
		{

			System.Xml.XmlNodeType nodeType = CyXmlSerializableTools.ReadToContent(reader);
			if (System.Xml.XmlNodeType.Element != nodeType)
			{
				string strError = "Invalid file format.";
				throw new CySerializationException (strError);
			}

			string version = reader["version"];
			switch (version)
			{
				case "1":
					DeserializeVersion1(reader, objIdMap, knownTypes);
					break;
				default:
					string msg = string.Format("Unknown version {0} of CyClassDesc, can't parse this item.",
					                           version);
					throw new CySerializationException(msg);
			}
		}

        /// <summary>
        /// Reads in the order WriteXml wrote: class attributes, then the map and each mapkvp, then
        /// base. A base id not yet in objIdMap means the base element is nested here, so a fresh
        /// descriptor is registered first and then reads itself. InitV2 and InitHandlers run last
        /// because they need the map, type and base.
        /// </summary>
        private void DeserializeVersion1(System.Xml.XmlReader reader, CyIdMap<object> objIdMap, 
                                                Dictionary<int, Type> knownTypes)
        {

            CyTypeMapper t = CyTypeMapper.GetInstance();

            m_version = uint.Parse(reader["cVer"]);

            m_valueBase = int.Parse(reader["vBase"]);

            // Both the guid attribute name and the built-in attribute name are passed, matching
            // the two forms WriteXml can use for the class type.
            m_classType =
                CyXmlSerializableTools.GetCyTypeInfo(reader, knownTypes, "classTypeGuid", "classType", t);

            if (reader["isGen"] == "true")
                m_classType = ReadXmlGeneric(reader, t, m_classType,knownTypes);

            if (m_classType == null)
                throw new CySerializationException ("Unable to create type (missing type mapper attribute?)");

            m_replacementType = CyDeserializeAs.HasAttribute(m_classType);

            CyInstanceDesc.ReadToNextContent(reader);

            int nelem = int.Parse(reader["count"]);
            m_map = new SortedList<string, Type> (nelem);

            for (int i = 0; i < nelem; ++i)
            {
                CyInstanceDesc.ReadToNextContent(reader);

                string kvpKey = reader["key"];
                string guid =  reader["guid"];

                Type kvpType;
                // An entry whose guid attribute equals "builtin" is read from its type attribute;
                // every other entry goes through GetCyTypeInfo with both names.
                if(guid == "builtin")
                {
                        kvpType = CyXmlSerializableTools.GetTypeInfo(reader, knownTypes, "type");
                }
                else
                {
                        kvpType = CyXmlSerializableTools.GetCyTypeInfo(reader, knownTypes, "guid", "type", t);
                }

                if(reader["isGen"] == "true")
                        kvpType = ReadXmlGeneric(reader,t,kvpType,knownTypes);

                m_map.Add (kvpKey, kvpType);
            }

            CyInstanceDesc.ReadToNextContent(reader);
            m_baseDesc = null;

            int baseCd = int.Parse(reader["cd"]);

            if(baseCd != 0)
            {
                m_baseDesc = (CyClassDesc)objIdMap.GetKeyById(baseCd);
                if(m_baseDesc == null)
                {
                    objIdMap.Add(m_baseDesc = new CyClassDesc());
                    m_baseDesc.ReadXml(reader,objIdMap,knownTypes);
                }
            }

            InitV2();

			m_handlers = InitHandlers(m_classType);
		}

		  /// <summary>
		  /// Reads the genericInfo element's length and one type element per argument, recursing
		  /// for generic arguments, then closes genericBase over them.
		  /// </summary>
		  private Type ReadXmlGeneric(System.Xml.XmlReader reader, CyTypeMapper mapper, Type genericBase, Dictionary<int,Type> knownTypes)
		{
			CyInstanceDesc.ReadToNextContent(reader);
			int type_parameterLength = int.Parse(reader["length"]);
			List<Type> type_parms = new List<Type>(type_parameterLength);
			for(int i = 0;i <  type_parameterLength;++i)
			{
				CyInstanceDesc.ReadToNextContent(reader);
				Type t = CyXmlSerializableTools.GetCyTypeInfo(reader, knownTypes, "guid", "v", mapper);
				if(t.IsGenericType)
					t = ReadXmlGeneric(reader,mapper,t,knownTypes);
				type_parms.Add(t);
			}
			return genericBase.MakeGenericType(type_parms.ToArray());
		}


		#endregion

		/// <summary>
		/// Yields KeyValuePair&lt;string, Type&gt; entries of the field map in key order.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return m_map.GetEnumerator ();
		}
#endregion



#region Binary additions / revisions
		/// <summary>
		/// Binary counterpart of WriteXml: tag byte, version string "1", class version, value base,
		/// class type info, generic flag and arguments, field count and entries, then the base
		/// reference. A base met for the first time is added to objIdMap and written inline right
		/// after its id; 0 means no base.
		/// </summary>
		public void WriteBin(Stream stream, CyIdMap <object> objIdMap, List<Type> knownTypes)
		{
			stream.WriteByte ((byte) ClassBinFormat.ID_CY_CLASS_DESC);
			CyBinaryTools.WriteString(stream,"1");
			CyBinaryTools.WriteUInt(stream, this.m_version);
			CyBinaryTools.WriteInt (stream, m_valueBase);

			if(!m_classType.IsGenericType)
			{
				if (m_classTypeGuid == "builtIn")
					CyBinaryTools.WriteTypeInfo (stream, knownTypes, ClassBinFormat.ID_BUILTIN_TYPE_INFO, m_classType);
				else
					CyBinaryTools.WriteCyTypeInfo (stream, knownTypes, ClassBinFormat.ID_TYPE_INFO, m_classType);
				CyBinaryTools.WriteBool(stream,false);
			}
			else 
			{
				if (m_classTypeGuid == "builtIn")
					CyBinaryTools.WriteTypeInfo (stream, knownTypes, ClassBinFormat.ID_BUILTIN_TYPE_INFO, m_classType);
				else
					CyBinaryTools.WriteCyTypeInfo (stream, knownTypes, ClassBinFormat.ID_TYPE_INFO, m_classType);
				CyBinaryTools.WriteBool(stream, true);
				Type[] genericTypes = m_classType.GetGenericArguments();
				WriteBinGeneric(stream,genericTypes,knownTypes);
			}

			if (m_map != null)
			{
				CyBinaryTools.WriteInt (stream, m_map.Count);
				foreach (KeyValuePair<string, Type> kvp in m_map)
				{
					// Each entry is name, generic flag, type info and, for generic field types,
					// the argument block, the order DeserializeBinVersion1 reads.
					CyBinaryTools.WriteString (stream, kvp.Key);
					if (kvp.Value.IsGenericType)
					{
						CyBinaryTools.WriteBool(stream,true);
						if (!kvp.Value.IsDefined (typeof (GuidAttribute), false))
						{
							string strError =
						string.Format (
							"Type {0} does not have Guid Attribute", kvp.Value.Name);
							throw new CySerializationException (strError);
						}
						CyBinaryTools.WriteCyTypeInfo (stream, knownTypes, ClassBinFormat.ID_GENERIC_TYPE_INFO, kvp.Value);
						Type[] gTypes = kvp.Value.GetGenericArguments();
						WriteBinGeneric(stream,gTypes,knownTypes);
					}
					else
					{
						CyBinaryTools.WriteBool(stream,false);
						if (CySerializable.IsBuiltinType (kvp.Value))
						{
							CyBinaryTools.WriteTypeInfo (stream, knownTypes, ClassBinFormat.ID_BUILTIN_MAP_TYPE_INFO, kvp.Value);
						}
						else
						{
							if (!kvp.Value.IsDefined (typeof (GuidAttribute), false))
							{
								string strError =
									string.Format (
									"Type {0} does not have Guid Attribute", kvp.Value.Name);
								throw new CySerializationException (strError);
							}
							CyBinaryTools.WriteCyTypeInfo (stream, knownTypes, ClassBinFormat.ID_GENERIC_TYPE_INFO, kvp.Value);
						}
					}
				}
			}
			else
				CyBinaryTools.WriteInt (stream, 0);

			if(m_baseDesc != null)
			{
				int idx = objIdMap[m_baseDesc];
				if(idx > 0)
				{
					CyBinaryTools.WriteInt(stream,idx);
				}
				else
				{
					objIdMap.Add(m_baseDesc,out idx);
					CyBinaryTools.WriteInt(stream,idx);
					m_baseDesc.WriteBin(stream, objIdMap, knownTypes);
				}
			}
			else
			{
				CyBinaryTools.WriteInt(stream,0);
			}
			
			stream.Flush ();
		}

		/// <summary>
		/// Starts with a marker byte and the argument count; non-built-in arguments must have a
		/// Guid attribute, and generic ones are followed by their own nested block.
		/// </summary>
		private void WriteBinGeneric(Stream stream, Type[] types, List<Type> knownTypes)
		{
			stream.WriteByte((byte)ClassBinFormat.ID_TYPE_GENERIC_INFO);
			CyBinaryTools.WriteInt(stream,types.Length);
			for(int i = 0;i < types.Length;++i)
			{
				Type currType = types[i];
				if(CySerializable.IsBuiltinType(currType))
				{
					CyBinaryTools.WriteTypeInfo(stream,knownTypes,ClassBinFormat.ID_BUILTIN_GENERIC_TYPE_INFO,currType);
				}
				else
				{
					if(!currType.IsDefined(typeof(GuidAttribute),false))
					{
						string strError =
							string.Format (
							"Non builtin Type {0} used in Generic does not have Guid Attribute", currType.Name);
						throw new CySerializationException (strError);
					}
					CyBinaryTools.WriteCyTypeInfo(stream,knownTypes,ClassBinFormat.ID_GENERIC_TYPE_INFO,currType);
					if(currType.IsGenericType)
					{
						Type[] cyTypes = currType.GetGenericArguments();
						WriteBinGeneric(stream,cyTypes,knownTypes);
					}
				}
			}
		}

		/// <summary>
		/// Consumes the tag byte and rejects anything but a class descriptor tag, then dispatches
		/// on the version string, accepting only "1".
		/// </summary>
		public void ReadBin(Stream stream, CyIdMap<object> objIdMap, Dictionary<int, Type> knownTypes)
		{
			int nextTypeb = stream.ReadByte();
			ClassBinFormat type_id = (ClassBinFormat) nextTypeb;
			switch (type_id)
			{
				// This IS the inner case
				//
			case ClassBinFormat.ID_CY_CLASS_DESC:
				break;
			default:
				string strError = "Invalid file format.";
				throw new CySerializationException (strError);
			}

			string version = CyBinaryTools.ReadString(stream);
			switch (version)
			{
			case "1":
				DeserializeBinVersion1(stream, objIdMap, knownTypes);
				break;
			default:
				string msg = string.Format("Unkown version {0} of CyClassDesc, can't parse this item.",
				                           version);
				throw new CySerializationException(msg);

			}
		}

		/// <summary>
		/// Reads in WriteBin's order. A nonzero base id not yet in objIdMap means the base record
		/// follows inline; it is registered before reading so the ids match those the writer
		/// assigned. The class type and field types all go through GetCyTypeInfo whatever tag the
		/// writer used.
		/// </summary>
		private void DeserializeBinVersion1(Stream stream, CyIdMap<object> objIdMap, Dictionary<int, Type> knownTypes)
		{
			CyTypeMapper t = CyTypeMapper.GetInstance ();

			this.m_version = CyBinaryTools.ReadUInt(stream);
			m_valueBase = CyBinaryTools.ReadInt(stream);
			m_classType =
				CyBinaryTools.GetCyTypeInfo(stream, knownTypes, t);

			bool isGen  = CyBinaryTools.ReadBool(stream);
			if (isGen)
				m_classType = ReadBinGeneric(stream,t,m_classType,knownTypes);

			if (m_classType == null)
				throw new CySerializationException ("Unable to create type (missing type mapper attribtue?)");

			m_replacementType = CyDeserializeAs.HasAttribute(m_classType);

			int nElem = CyBinaryTools.ReadInt (stream); // #map elements
			m_map = new SortedList<string, Type> (nElem);
			for (int i = 0; i < nElem; i++)
			{
				string kvpKey = CyBinaryTools.ReadString (stream);

				isGen = CyBinaryTools.ReadBool(stream);

				Type kvpType =
						CyBinaryTools.GetCyTypeInfo(stream, knownTypes, t);
				if(isGen)
						kvpType = ReadBinGeneric(stream,t,kvpType,knownTypes);
				m_map.Add (kvpKey, kvpType);
			}

			m_baseDesc = null;
			int baseCd = CyBinaryTools.ReadInt(stream);
			if(baseCd != 0)
			{
				m_baseDesc = (CyClassDesc)objIdMap.GetKeyById(baseCd);
				if(m_baseDesc == null)
				{
						objIdMap.Add(m_baseDesc =  new CyClassDesc());
						m_baseDesc.ReadBin(stream, objIdMap, knownTypes);
				}
			}

			InitV2();

			m_handlers = InitHandlers(m_classType);
		}

		private Type ReadBinGeneric(Stream stream,CyTypeMapper mapper, Type genericBase, Dictionary<int,Type>knownTypes)
		{
			// The marker byte written by WriteBinGeneric is read here and not checked.
			int x = stream.ReadByte();
			int type_parameterLength = CyBinaryTools.ReadInt(stream);
			List<Type> type_parms = new List<Type>(type_parameterLength);
			for(int i = 0;i <  type_parameterLength;++i)
			{
				Type t = CyBinaryTools.GetCyTypeInfo(stream, knownTypes, mapper);
				if(t.IsGenericType)
					t = ReadBinGeneric(stream,mapper,t,knownTypes);
				type_parms.Add(t);
			}
			return genericBase.MakeGenericType(type_parms.ToArray());
		}

#endregion
		// How the next type is stored: 0 == inline by name or guid, 1 == an enum desc id the archiver can provide, 2 == a class desc id the archiver can provide.
		private enum ExistingTypeId: byte { None = 0, EnumId = 1 , ClassId = 2};

	} // CyClassDesc
} // namespace
