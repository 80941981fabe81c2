using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace NorleNo.Common.Base
{
  /// <summary>
  /// Defines the responsibilities that are expected from a serializable object.  
  /// The base class keeps track of the type so it is fairly easy to deserialize without knowing the type of the object
  /// being deserialized.
  /// </summary>
  [Guid("1603DEED-4A7B-4435-9A73-E3B84CE783FD")]
  [CyTypeMapperAttribute]
  public class CyXmlSerializer : IXmlSerializable
  {
    /// <summary>
    /// The target class we're serializing.  The class we're constructing if deserializing
    /// </summary>
    private IXmlSerializable m_target;

    /// <summary>
    /// Gets the result of a call to  deserialize.  Should be null if serializing
    /// </summary>
    public IXmlSerializable Target
    {
      get { return m_target; }
    }

    /// <summary>
    /// Needed for deserialization
    /// </summary>
    public CyXmlSerializer()
    {
      m_target = null;
    }

    /// <summary>
    /// Called by clients wishing to serialize.
    /// </summary>
    /// <param name="target"></param>
    public CyXmlSerializer(IXmlSerializable target)
    {
      m_target = target;
    }

    #region IXmlSerializable Members

    /// <summary>
    /// Dont' care about schemas
    /// </summary>
    /// <returns></returns>
    public XmlSchema GetSchema()
    {
      // Callers must not rely on a schema. Calling this method always throws.
      throw new Exception("The method or operation is not implemented.");
    }

    /// <summary>
    /// Occurs when the reader is at the end of this object's XML tag (open tag)
    /// </summary>
    /// <param name="reader"></param>
    public void ReadXml(XmlReader reader)
    {
      // Perfroms some sanity checks
      string enclosingElementName = GetType().Name;
      // The reader must be on this wrapper's own start tag, whose name equals the runtime class
      // name.
      if (enclosingElementName != reader.LocalName)
      {
        throw new CyXmlUnexpectedElement(reader.LocalName, enclosingElementName, reader.Depth);
      }

      if (reader.NodeType != XmlNodeType.Element)
      {
        throw new CyXmlUnexpectedNodeType(reader.NodeType.ToString(), XmlNodeType.Element.ToString(), reader.Depth);
      }

      // Move to the content, then read the type property
      CyXmlSerializableTools.ReadToContent(reader);
      Type type = CyXmlSerializableTools.ReadType(reader);
      // A null type skips this check, and CreateInstance then throws.
      if (type != null && !typeof(IXmlSerializable).IsAssignableFrom(type))
      {
        throw new InvalidCastException("The type '" + type.FullName + "' does not implement " +
                                       typeof(IXmlSerializable).Name + ".");
      }
      // The true argument allows non-public parameterless constructors.
      IXmlSerializable instance = (IXmlSerializable)Activator.CreateInstance(type, true);

      // Lie to the target to make it think that the entire file is it's object
      XmlReader subtreeReader = reader.ReadSubtree();

      // Deserialize our instance
      instance.ReadXml(subtreeReader);
      // Closing the subtree reader moves the outer reader to the end of that subtree, so the
      // end-tag checks below can work.
      subtreeReader.Close();

      // Read to the end of the data, and insure that we're at the wrapper
      CyXmlSerializableTools.ReadToContent(reader);
      if (reader.LocalName != enclosingElementName)
      {
        throw new CyXmlUnexpectedElement(reader.LocalName, enclosingElementName, reader.Depth);
      }
      if (reader.NodeType != XmlNodeType.EndElement)
      {
        throw new CyXmlUnexpectedNodeType(reader.NodeType.ToString(), XmlNodeType.EndElement.ToString(), reader.Depth);
      }

      // Store the instance, accessible via the Target property
      m_target = instance;
    }

    /// <summary>
    /// Method that the reader uses to actually write this object's XML. Called by XmlSerializer.
    /// </summary>
    /// <param name="writer"></param>
    public void WriteXml(XmlWriter writer)
    {
      XmlTextWriter xmlTextWriter = writer as XmlTextWriter;
      if (xmlTextWriter != null)
      {
        // Indentation 0 with Indented formatting puts each element on its own line with no leading
        // spaces.
        xmlTextWriter.Indentation = 0;
        xmlTextWriter.Formatting = Formatting.Indented;
      }

      writer.WriteComment("This file is machine generated and read. It is not intended to be edited by hand.");
      writer.WriteComment("Due to this, there is no schema for this file.");
      
      // The type property is written by the object itself, since different things are written based on the
      // type of object this is
      m_target.WriteXml(writer);
    }

    /// <summary>
    /// Needed for fast stream serialization
    /// </summary>
    /// <param name="source"></param>
    /// <returns></returns>
    public static MemoryStream SerializeToMemoryStream(IXmlSerializable source)
    {
      MemoryStream output = new MemoryStream();
      CyXmlSerializer wrapper = new CyXmlSerializer(source);
      XmlSerializer xmlSerializer = new XmlSerializer(wrapper.GetType());
      try
      {
        xmlSerializer.Serialize(output, wrapper);
        // The position is rewound so callers can read from the start. On failure the stream is
        // closed and null is returned.
        output.Position = 0;
      }
      catch (Exception)
      {
        output.Close();
        return null;
      }
      return output;
    }

    #endregion

    /// <summary>
    /// Helper function for serialization
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="fileName"></param>
    /// <param name="target"></param>
    /// <returns></returns>
    public static CyErr Deserialize<T>(string fileName, out T target) where T : IXmlSerializable
    {
      CyErr err;
      try
      {
        using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
        {
          err = Deserialize(fs, out target);
        }
      }
      catch (Exception e)
      {
        // Must set before returning out of the catch
        target = default(T);
        err = new CyErr(e);
      }
      return err;
    }

    /// <summary>
    /// Actual deserialization code
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="stream"></param>
    /// <param name="target"></param>
    /// <returns></returns>
    public static CyErr Deserialize<T>(Stream stream, out T target) where T : IXmlSerializable
    {
      XmlSerializer xmlSerializer;
      CyXmlSerializer serializableWrapper;
      try
      {
        // Deserialize
        xmlSerializer = new XmlSerializer(typeof (CyXmlSerializer));
        XmlTextReader xmlReader = new XmlTextReader(stream);
        // Only significant whitespace is kept, so indentation from WriteXml does not show up as
        // content.
        xmlReader.WhitespaceHandling = WhitespaceHandling.Significant;
        xmlReader.Normalization = true;
        // DTDs are refused and no resolver is set, so no external entities or documents are
        // fetched while reading.
        xmlReader.DtdProcessing = DtdProcessing.Prohibit;
        xmlReader.XmlResolver = null;
        serializableWrapper = (CyXmlSerializer)xmlSerializer.Deserialize(xmlReader);
        // A missing target gives default(T). A target of the wrong type throws here and is
        // reported as an error.
        target = (serializableWrapper.Target == null) ? default(T) : (T)serializableWrapper.Target;
      }
      catch (Exception e)
      {
        target = default(T);
        // XmlSerializer wraps the real error, so one layer is removed. A reflection invocation
        // wrapper around it is removed as well.
        if (e.InnerException != null)
        {
          e = e.InnerException;
        }

        // Handle custom xml exceptions specially - do not add stack trace.
        if (e is System.Reflection.TargetInvocationException && e.InnerException != null)
        {
          e = e.InnerException;
        }

        // A malformed-data error gets a message for the user. Other errors keep their plain form.
        if (e is CyXmlDeserializationException)
        {
          return new CyErr(e, "The data was not formatted correctly:  " + e.Message + ".  This could mean " +
                              "that the data was corrupted or that it was created by an unsupported software version.");
        }

        return new CyErr(e);
      }
      return CyErr.Ok;
    }

    /// <summary>
    /// File-based serialization
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="fileName"></param>
    /// <param name="objectToSerialize"></param>
    /// <returns></returns>
    public static CyErr Serialize<T>(string fileName, T objectToSerialize) where T : IXmlSerializable
    {
      CyErr err;
      try
      {
        // The StreamWriter is created with its default encoding and overwrites any existing file.
        using (StreamWriter streamWriter = new StreamWriter(fileName))
        {
          err = Serialize<T>(streamWriter, objectToSerialize);
        }
      }
      catch (Exception e)
      {
        err = new CyErr(e);
      }
      return err;
    }

    /// <summary>
    /// Stream-based serialization
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="textWriter"></param>
    /// <param name="objectToSerialize"></param>
    /// <returns></returns>
    public static CyErr Serialize<T>(TextWriter textWriter, T objectToSerialize) where T : IXmlSerializable
    {
      CyXmlSerializer toSerialize = new CyXmlSerializer(objectToSerialize);
      XmlSerializer xmlSerializer = new XmlSerializer(toSerialize.GetType());
      try
      {
        xmlSerializer.Serialize(textWriter, toSerialize);
      }
      catch (Exception e)
      {
        // The serializer wrapper is removed so the caller sees the error thrown by the object
        // itself.
        if (e.InnerException != null)
        {
          return new CyErr(e.InnerException);
        }

        return new CyErr(e);
      }
      return CyErr.Ok;
    }
  }
}
