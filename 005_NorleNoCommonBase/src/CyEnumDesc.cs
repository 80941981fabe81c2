/*
 * Describes an enum type for the V2 archive format: an id, the type, a handler found through
 * CyTypeMapper and that handler's version. SerializeV2 writes a tEnumDesc header followed by the
 * format version, id, type info and enum version. DeSerializeV2 reads the same fields back in that
 * order into an instance made with the empty constructor, then looks the handler up again for the
 * local type. Both time their work with the archiver's type-description timer and emit indented
 * trace when detailed debugging is on.
 */
using System;
using System.IO;

namespace NorleNo.Common.Base
{
	internal class CyEnumDesc
	{
		// The version of enum description used for serialization.
		public const int VERSION = 1;

		private Type m_type;
		private int m_id;
		private ICyEnumArchiver m_handler;
		private ushort m_enumVersion;

		//
		// This class is used to store enum description.  In serialization
		// mode, the information passed in is converted to this
		// description instance on demand.  Serializer use this information
		// to serialize the data.  If mode is deserialization, the serializer
		// reads information from the input stream and convert it to
		// class descriptions.
		//


		//
		// Properties of an enum description.
		//

		public int ID
		{
			get { return m_id; }
		}

		public Type EnumType
		{
			get { return m_type; }
		}

		public ICyEnumArchiver Handler
		{
			get { return m_handler; }
		}

		public ushort EnumVersion
		{
			get { return m_enumVersion; }
		}


		//
		// Constructors.
		//

		internal CyEnumDesc()
		{ }

		internal CyEnumDesc(Type type, int id)
		{
			m_type = type;
			m_id = id;
			m_handler = CyTypeMapper.GetInstance().GetEnumHandler(type);
			// A type without a registered handler gets enum version 0.
			m_enumVersion = m_handler != null ? m_handler.Version : (ushort)0;
		}


		//
		// Serialize this enum's information.
		//

		void DbgSerV2Start(CyArchiver ar)
		{
			// Start raises the indent and End lowers it, so each pair must be called together to
			// keep later trace lines aligned.
			if (ar.DetailedDebugEnabled)
			{
				TextWriter tw = ar.DbgStream;
				tw.WriteLine("{0}<<Ser-EnumDesc>>", ar.m_dbgIndent);
				ar.IncreaseDbgIndent();
				tw.WriteLine("{0}Stream-pos = {1}", ar.m_dbgIndent, ar.Stream.Position);
				tw.WriteLine("{0}Enum-type  = {1}", ar.m_dbgIndent, m_type.FullName);
				tw.WriteLine("{0}Enum-id    = {1}", ar.m_dbgIndent, ID);
				tw.WriteLine("{0}...", ar.m_dbgIndent);
				tw.Flush();
			}
		}

		void DbgSerV2End(CyArchiver ar)
		{
			if (ar.DetailedDebugEnabled)
			{
				TextWriter tw = ar.DbgStream;
				tw.WriteLine("{0}Stream-pos = {1}", ar.m_dbgIndent, ar.Stream.Position);
				ar.DecreaseDbgIndent();
				tw.WriteLine("{0}<<EnumDesc-End>>", ar.m_dbgIndent);
				tw.Flush();
			}
		}

		void DbgDeSerV2Start(CyArchiver ar)
		{
			if (ar.DetailedDebugEnabled)
			{
				TextWriter tw = ar.DbgStream;
				tw.WriteLine("{0}<<DeSer-EnumDesc>>", ar.m_dbgIndent);
				ar.IncreaseDbgIndent();
				tw.WriteLine("{0}Stream-pos = {1}", ar.m_dbgIndent, ar.Stream.Position);
				tw.WriteLine("{0}...", ar.m_dbgIndent);
				tw.Flush();
			}
		}

		void DbgDeSerV2End(CyArchiver ar)
		{
			if (ar.DetailedDebugEnabled)
			{
				TextWriter tw = ar.DbgStream;
				tw.WriteLine("{0}Enum-type  = {1}", ar.m_dbgIndent, m_type.FullName);
				tw.WriteLine("{0}Enum-id    = {1}", ar.m_dbgIndent, ID);
				tw.WriteLine("{0}Stream-pos = {1}", ar.m_dbgIndent, ar.Stream.Position);
				ar.DecreaseDbgIndent();
				tw.WriteLine("{0}<<EnumDesc-End>>", ar.m_dbgIndent);
				tw.Flush();
			}
		}

		public void SerializeV2(CyArchiver ar)
		{
			ar.m_miscStats.m_typeDescTimer.Resume();
			DbgSerV2Start(ar);

			// The field order written here must match the reads in DeSerializeV2.
			ar.SerializeV2Header(CyArchiver.SerV2Types.tEnumDesc);
			ar.SerializeV2Object(VERSION);
			ar.SerializeV2Object(m_id);
			CyClassDesc.SerializeTypeInfoV2(ar, m_type, true);
			ar.SerializeV2Object(m_enumVersion);

			DbgSerV2End(ar);
			ar.m_miscStats.m_typeDescTimer.Suspend();
		}

		public CyEnumDesc DeSerializeV2(CyArchiver ar)
		{
			ar.m_miscStats.m_typeDescTimer.Resume();
			DbgDeSerV2Start(ar);

			// Reading begins at the format version, so the tEnumDesc header must already have been
			// consumed before this call.
			int v = (int)ar.DeSerializeV2Object();
			m_id = (int)ar.DeSerializeV2Object();
			m_type = CyClassDesc.DeSerializeTypeInfoV2(ar);
			// The version stored with the data is kept, while the handler comes from the current
			// type mapping, so the two can differ.
			m_enumVersion = (ushort)ar.DeSerializeV2Object();
			m_handler = CyTypeMapper.GetInstance().GetEnumHandler(m_type);

			DbgDeSerV2End(ar);
			ar.m_miscStats.m_typeDescTimer.Suspend();

			return this;
		}
	}
}
