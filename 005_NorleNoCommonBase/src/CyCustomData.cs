/*
 * Holds a set of ICyCustomData items keyed by Guid and round-trips them through XML via
 * IXmlSerializable. Writing needs StartSaveMode first, because WriteXml throws while the mode is
 * ZZZ and writes only the items whose DataType equals the current mode; EndSaveMode resets it.
 * Load deserializes a file, treats a missing file as an empty set, and then runs
 * DeserializationCleanup on every item with the given anchor. On reading, ReadXml checks the
 * version, Deserialize walks the child elements, and DeserializeUserData builds each item by
 * reflection from its recorded type.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
    [Guid("FDBA8DFD-B15B-4469-9BBB-9E40C3E70997")]
    [CyTypeMapper]
    public class CyCustomData : IXmlSerializable
    {
        private const String m_userDataTag = "userData";
        private readonly int m_version = 2;
        private readonly String m_dataName = "dataGuid";
        /// <summary>
        /// Guid-to-item map; registering the same guid again replaces the earlier entry rather than
        /// adding a second one.
        /// </summary>
        CyDictionary<Guid, ICyCustomData> m_data;
        
        /// <summary>
        /// ZZZ means no mode has been chosen, and WriteXml refuses to write in this state.
        /// </summary>
        private CySerializationMode m_serialMode = CySerializationMode.ZZZ;

        public CyCustomData()
        {
            m_data = new CyDictionary<Guid, ICyCustomData>();
        }

        /// <summary>
        /// Cleans the items in dictionary order and stops at the first failure, returning that
        /// error, so later items stay uncleaned; an empty set returns OK.
        /// </summary>
        protected virtual CyErr DeserializationCleanup(CyAbsPath canonicalAnchor)
        {
            CyErr rslt = CyErr.OK;

            //
            // Perform any necessary post-processing to a data item set depending on the serialization
            // mode used.
            //
            foreach (ICyCustomData obj in m_data.Values)
            {
                rslt = obj.DeserializationCleanup(canonicalAnchor);

                if (rslt.IsNotOK)
                {
                    break;
                }
            }


            return rslt;
        }


        /// <summary>
        /// Controls what data gets serialized/deserialized.
        /// </summary>
        public void StartSaveMode(CySerializationMode mode)
        {
            m_serialMode = mode;
        }

        /// <summary>
        /// Readies this class for serialization/deserialization of any data.
        /// </summary>
        public void EndSaveMode()
        {
            m_serialMode = CySerializationMode.ZZZ;
        }

        /// <summary>
        /// Stores what data.Clone() returns, not data itself; a null data throws
        /// NullReferenceException.
        /// </summary>
        public void RegisterCustomData(Guid dataGuid, ICyCustomData data)
        {
            m_data.AddOrReplace(dataGuid, data.Clone());
        }

        public void RemoveUserData(Guid dataGuid)
        {
            m_data.Remove(dataGuid);
        }

        public ICyCustomData GetCustomData(Guid dataGuid)
        {
            ICyCustomData rslt = null;
            m_data.TryGetValue(dataGuid, out rslt);
            return rslt;
        }

        /// <summary>
        /// Write-only and pushed to the current items only, so items registered afterwards do not
        /// receive the value.
        /// </summary>
        public String CanonicalAnchor
        {
            set 
            {
                foreach (ICyCustomData data in m_data.Values)
                {
                    data.CanonicalAnchor = value;
                }
            }
        }

        public static CyCustomData Load(string file,
                                        CyAbsPath canonicalAnchor,
                                        out CyErr errors)
        {
            CyCustomData customData;

            errors = CyXmlSerializer.Deserialize<CyCustomData>(file, out customData);

            //
            // The file might not exist, that is a valid situation.  We
            // want to return a new instance of the object so that it can
            // be utilized by the caller.
            //

            if (errors.IsNotOk)
            {
                // Only a missing file is forgiven; any other error returns whatever the
                // deserializer produced, along with that error.
                if (errors.WrappedException is System.IO.FileNotFoundException)
                {
                    errors = CyErr.Ok;

                    return new CyCustomData();
                }
            }

            if (errors.IsOk)
            {
                if (customData != null)
                {
                    //
                    // Perform any post-deserialization operations that may be required.
                    //

                    errors = customData.DeserializationCleanup(canonicalAnchor);
                }
            }

            return customData;
        }

        /// <summary>
        /// On a guid clash the item from other wins, and each copied item goes through
        /// RegisterCustomData and so is cloned again.
        /// </summary>
        public virtual void MergeData(CyCustomData other)
        {
            // Add in new user data from other (overriding as necessary).
            foreach (KeyValuePair<Guid, ICyCustomData> dataItem in other.m_data)
            {
                this.RegisterCustomData(dataItem.Key, dataItem.Value);
            }
        }

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        private void Deserialize(XmlReader reader, String expectedEndTag)
        {
            CyXmlSerializableTools.ReadToContent(reader);

            while (reader.LocalName != expectedEndTag)
            {
                // The subtree reader is taken before the switch so that closing it moves the main
                // reader past the whole child element; children other than userData are skipped
                // this way.
                XmlReader subReader = reader.ReadSubtree();

                switch (reader.LocalName)
                {
                    case m_userDataTag:
                        DeserializeUserData(subReader);
                        break;
                }

                subReader.Close();

                CyXmlSerializableTools.ReadToContent(reader);
            }
        }

        /// <summary>
        /// Expected layout is userData holding dataGuid elements, each with a v attribute carrying
        /// the guid and wrapping the item's type and XML, as WriteXml produces; an empty userData
        /// is simply stepped over.
        /// </summary>
        private void DeserializeUserData(XmlReader reader)
        {
            CyXmlSerializableTools.ReadToContent(reader);

            if (reader.IsEmptyElement)
            {
                CyXmlSerializableTools.ReadToContent(reader);
            }
            else
            {
                CyXmlSerializableTools.ReadToContent(reader);

                while (reader.LocalName == m_dataName)
                {
                    // A missing or malformed v attribute throws here, outside the try below, so it
                    // aborts the whole read.
                    Guid dataGuid = new Guid(reader["v"]);

                    CyXmlSerializableTools.ReadToContent(reader);

                    XmlReader subReader = reader.ReadSubtree();

                    // Any failure while building one item is swallowed and that item is dropped;
                    // reading continues with the next dataGuid.
                    try
                    {
                        Type dataType = CyXmlSerializableTools.ReadType(reader);
                        
                        if (dataType != null && typeof(ICyCustomData).IsAssignableFrom(dataType))
                        {
                            // Passing true lets a non-public parameterless constructor be used.
                            ICyCustomData customData = (ICyCustomData)Activator.CreateInstance(dataType, true);

                            customData.ReadXml(subReader);

                            this.RegisterCustomData(dataGuid, customData);
                        }
                    }
                    catch (Exception)
                    {
                    }

                    subReader.Close();

                    CyXmlSerializableTools.ReadToContent(reader);

                    // Steps over the closing dataGuid tag when the reader is positioned on it.
                    if (reader.LocalName == m_dataName && XmlNodeType.EndElement == reader.NodeType)
                    {
                        CyXmlSerializableTools.ReadToContent(reader);
                    }
                }
            }
        }

        /// <summary>
        /// Version 1 is rejected, version 2 is parsed, and any other version throws
        /// CyXmlUnknownVersion; the end-element check and final read still run when shouldContinue
        /// is false.
        /// </summary>
        public virtual void ReadXml(XmlReader reader)
        {
            String endLocalName;

            int version;

            bool shouldContinue = CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyCustomData), out endLocalName, out version);

            if (shouldContinue)
            {

                switch (version)
                {
                    case 1:
                        throw new Exception("Version 1 of this class is no longer supported");

                    case 2:
                        Deserialize(reader, endLocalName);
                        break;


                    default:
                        throw new CyXmlUnknownVersion(typeof(CyCustomData).ToString(), version, reader.Depth);
                }
            }

            CyXmlSerializableTools.CheckEndElement(reader, endLocalName);

            CyXmlSerializableTools.ReadToContent(reader);
        }

        public virtual void WriteXml(XmlWriter writer)
        {
            if (m_serialMode == CySerializationMode.ZZZ)
            {
                throw new Exception("Unknown serialization mode detected.");
            }

            // m_version is 2, which is the only version ReadXml accepts.
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyCustomData), m_version);

            writer.WriteStartElement(m_userDataTag);

            foreach (var data in m_data)
            {
                // Items from other modes are left out, but the userData element is written even
                // when it ends up empty.
                if (data.Value.DataType == m_serialMode)
                {
                    writer.WriteStartElement(m_dataName);

                    writer.WriteAttributeString("v", data.Key.ToString());

                    data.Value.WriteXml(writer);

                    writer.WriteEndElement();
                }
            }

            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        #endregion
    }
}
