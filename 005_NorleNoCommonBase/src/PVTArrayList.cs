/*
 * A list that writes to and reads from XML or a binary stream only its CyInstanceDesc elements.
 * Each element gets an id from m_objIdMap, so an instance that appears several times has its body
 * written once, and later occurrences carry only its id. Each write starts a fresh map. Each read
 * adds to the map as it stands, looks up each id, and either reuses the known instance or creates
 * one and reads its body. Items that are not CyInstanceDesc are neither counted nor written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.IO;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Special array list for xml serialization.  It keeps track off ids for session semantic.
    /// </summary>
	[Serializable]
	[CyTypeMapper]
	[Guid("645169ED-D6C3-4155-A1D7-296B22EE9229")]
	internal class PVTArrayList : ArrayList, IXmlSerializable
	{
		/// <summary>
		/// NonSerialized keeps the id map and archiver out of the [Serializable] formatter path.
		/// </summary>
		[NonSerialized]
        public CyIdMap<object>      m_objIdMap;
		[NonSerialized]
        private CyArchiver			m_ar;

		/// <summary>
		/// Each list gets its own id map starting at 1, so ids are only unique within this list and
		/// the records it writes or reads. Each write starts a new map, so every write is whole.
		/// </summary>
		public PVTArrayList()
		{
			this.m_objIdMap = new CyIdMap<object>(1, true);
		}

		public PVTArrayList(CyArchiver ar) : this()
		{
			// The archiver is passed only to CyInstanceDesc.WriteXml; the binary path does not use
			// it.
			m_ar = ar;
		}

		#region IXmlSerializable Members

		public XmlSchema GetSchema()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public void WriteXml(XmlWriter writer)
		{
			// This one list is shared by every session written in this call.
			List<System.Type> visitedTypes = new List<System.Type>();
			m_objIdMap = new CyIdMap<object>(1, true);

			CyXmlSerializableTools.WriteTypeStartElement(
                writer, typeof(PVTArrayList), 1 /*version*/);
			// This counts only the CyInstanceDesc items, which are the ones written. ReadXml
			// reads exactly this many session elements.
			writer.WriteAttributeString("session_count", SessionCount().ToString());

			CyInstanceDesc sess;
			foreach (object objAsObject in this)
			{
				if ((sess = objAsObject as CyInstanceDesc) != null)
				{
					writer.WriteStartElement("session");
					// A negative id means the instance is not yet in the map. For the list [A, B,
					// A], A is written with its body under a new id, then B, then an element with
					// A's id and no body.
					int id = m_objIdMap[sess];
					if (id >= 0) // seen before
					{
						writer.WriteAttributeString("id", id.ToString());
					}
					else // not seen
					{
						m_objIdMap.Add(sess, out id);
						writer.WriteAttributeString("id", id.ToString());
						sess.WriteXml(writer, m_objIdMap, visitedTypes, m_ar);
					}
					writer.WriteEndElement();
				}
			}
			writer.WriteEndElement();
		}

		public void ReadXml(XmlReader reader)
		{
            string typeName;
            int version;

            // This dictionary is shared by every session read in this call.
            Dictionary<int, System.Type> types = new Dictionary<int, Type>();
            // If the start element does not match, nothing is read and the list is left unchanged.
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(PVTArrayList),
                    out typeName, out version))
            {
                // int.Parse throws if the attribute is missing or not a number.
                int count = int.Parse(reader["session_count"]);
                for (int i = 0; i < count; ++i)
                {
                    CyInstanceDesc.ReadToNextContent(reader);
                    int id = int.Parse(reader["id"]);
                    // When the id is not yet known, a new instance is added to the map before its
                    // body is read, so ids on read follow the same first-seen order the writer
                    // used.
                    CyInstanceDesc sess = (CyInstanceDesc)m_objIdMap.GetKeyById(id);
                    if (sess == null)
                    {
                        m_objIdMap.Add(sess = new CyInstanceDesc());
                        sess.ReadXml(reader, m_objIdMap, types);
                    }
                    // Items are appended, so anything already in the list stays in front of them.
                    Add(sess);
                }
            }
		}

		#endregion

        #region Binary serialization

        public void WriteBin(System.IO.Stream stream)
        {
            List<System.Type> visitedTypes = new List<System.Type>();
            m_objIdMap = new CyIdMap<object>(1, true);

            // A leading byte comes before the type header, and ReadBin reads and discards one byte
            // at the same point.
            stream.WriteByte(26);
            CyBinaryTools.WriteTypeStart(stream, typeof(PVTArrayList), 1 /*version*/);
            CyBinaryTools.WriteInt(stream, SessionCount());

            CyInstanceDesc sess;
            foreach (object objAsObject in this)
            {
                if ((sess = objAsObject as CyInstanceDesc) != null)
                {
                    // This uses the same id scheme as WriteXml, with each record being a bare int
                    // id followed by a body only on the first occurrence.
                    int id = m_objIdMap[sess];
                    if (id >= 0) // seen before
                    {
                        CyBinaryTools.WriteInt(stream, id);
                    }
                    else // not seen
                    {
                        m_objIdMap.Add(sess, out id);
                        CyBinaryTools.WriteInt(stream, id);
                        sess.WriteBin(stream, m_objIdMap, visitedTypes);
                    }
                }
            }
        }

        public void ReadBin(System.IO.Stream stream)
        {
            // This consumes the leading byte written by WriteBin without checking its value.
            stream.ReadByte();
            Dictionary<int, System.Type> types = new Dictionary<int, Type>();
            int version;
            if (CyBinaryTools.ReadTypeStart(stream, typeof(PVTArrayList), out version))
            {
                int count = CyBinaryTools.ReadInt(stream);
                for (int i = 0; i < count; ++i)
                {
                    int id = CyBinaryTools.ReadInt(stream);
                    CyInstanceDesc sess = (CyInstanceDesc)m_objIdMap.GetKeyById(id);
                    if (sess == null)
                    {
                        m_objIdMap.Add(sess = new CyInstanceDesc());
                        sess.ReadBin(stream, m_objIdMap, types);
                    }
                    Add(sess);
                }
            }
        }

        #endregion

        /// <summary>
        /// Repeats are counted, so [A, "x", A] gives 2, which matches the two id records written.
        /// </summary>
        private int SessionCount()
        {
            int n = 0;
            foreach (object o in this)
            {
                if (o is CyInstanceDesc)
                    ++n;
            }
            return n;
        }
    }
}
