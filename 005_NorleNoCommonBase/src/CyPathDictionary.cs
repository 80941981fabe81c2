using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.ComponentModel;
using System.Xml;
using System.Xml.Schema;

namespace NorleNo.Common.Base
{
   /// <summary>
   /// A dictionary of values keyed by file paths.  Keys are stored in canonical form.
   /// </summary>
   [DebuggerDisplay("Count={Count} *ValueType={ValueTypeAsString}")]
   [CyXmlUseDefaultAttrMapper]
   [CyXmlElementName("fileSet")]
   public class CyPathDictionary<TData> : IDictionary<string, TData>, ICyXmlChildContentHandler
   {
      #region CONSTANTS

      private const string XML_VERSION    = "1";
      private const string SCHEMA = "dtd/cypathdictionary.xsd";
      private const string NAMESPACE_URI  = "http://schemas.example/xsd/cypathdictionary";
      private const string FILESET        = "fileSet";
      private const string FILE           = "file";
      private const string NAME_ATTR      = "name";
      private const string VALUE_ATTR     = "value";
      private const string VERSION_ATTR   = "version";
      private const string ANCHORPATH_ATTR = "anchorPath";
      #endregion CONSTANTS

      #region MEMBERS

      private Dictionary<string, TData> m_dict;
      private string m_anchorPath;
      private CyPathUtil m_pathUtil;
      private TypeConverter m_cvtTData;

      #endregion MEMBERS

      #region PROPERTIES

      private string ValueTypeAsString { get { return typeof(TData).Name; } }
      public ICollection<string> Keys { get { return m_dict.Keys; } }
      public ICollection<TData> Values { get { return m_dict.Values; } }
      /// <summary>
      /// Returns the value associated with the file name if possible.
      /// Note that this can be found even if the filename is not a canonical one
      /// because it will still be transformed into a canonical path.
      /// </summary>
      /// <param name="path">A path appended to the anchor path value.  Used as a
      /// key into the dictionary.</param>
      public TData this[string path]
      {
         get
         {  CyErr errors;
            return m_dict[GetCanonicalPath(path, out errors)];
         }
         set
         {  CyErr errors;
            m_dict[GetCanonicalPath(path, out errors)] = value; }
      }

      /// <summary>
      /// The number of files contained in the collection.
      /// </summary>
      public int Count { get { return m_dict.Count; } }

      /// <summary>
      /// Whether or not the collection is read-only.
      /// </summary>
      public bool IsReadOnly { get { return ((ICollection<KeyValuePair<string, TData>>)m_dict).IsReadOnly; } }

      /// <summary>
      /// Optional value given to dictionary that can be used by
      /// callers when loading XML.
      /// </summary>
      public string AnchorPath { get {return m_anchorPath;} set {m_anchorPath = value; } }

      #endregion PROPERTIES

      #region CONSTRUCTORS

      /// <summary>
      /// Constructor defaults to using the current working directory as the path
      /// anchor.
      /// </summary>
      [Obsolete("Use CyPathDictionary(string anchorPath) instead.  If you really want to use Environment.CurrentDirectory as your anchor path, then pass it in.  I suspect you do not.  If you only want to use canonical paths as keys, pass in string.Empty.")]
      public CyPathDictionary() : this(Environment.CurrentDirectory) { }

      [Obsolete("Use CyPathDictionary(string anchorPath, TypeConverter cvt) instead.  If you really want to use Environment.CurrentDirectory as your anchor path, then pass it in.  I suspect you do not.  If you only want to use canonical paths as keys, pass in string.Empty.")]
      public CyPathDictionary(TypeConverter cvt) : this(Environment.CurrentDirectory, cvt) {}
      public CyPathDictionary(string anchorPath) : this(anchorPath, TypeDescriptor.GetConverter(typeof(TData))) { }

      /// <summary>
      /// Constructor allows you to give a path that becomes the root path for relative
      /// path calculations.
      /// </summary>
      /// <param name="anchorPath">The root path to which all relative paths are calculated.</param>
      /// <param name="cvt">Converter between TData and string.</param>
      public CyPathDictionary(string anchorPath, TypeConverter cvt)
      {
         // Keys compare without regard to case, so two paths differing only in letter case share
         // one entry.
         m_dict              = new Dictionary<string, TData>(StringComparer.OrdinalIgnoreCase);
         this.AnchorPath     = anchorPath;
         // The path helper is taken from the current app at construction, so an app must exist
         // before any dictionary is built.
         this.m_pathUtil     = CyApp.GetCurrentApp().PathUtil;
         this.m_cvtTData     = cvt;
      }

      /// <summary>
      /// Used by the XML parser; the anchor path is empty here and entries are filled in by the
      /// child content handler.
      /// </summary>
      protected CyPathDictionary(CyXmlParser p, XmlReader r, object parent)
         : this(string.Empty, (p.Context as TypeConverter) ?? TypeDescriptor.GetConverter(typeof(TData)))
      {

      }
      #endregion CONSTRUCTORS

      /// <summary>
      /// Because this method returns a lazily evaluated delayed computation,
      /// any changes to this dictionary, while the enumerator is in use, will cause
      /// no end of problems.
      /// </summary>
      /// <returns>The canonical form of every key.</returns>
      public IEnumerable<string> GetCanonicalKeyEnumerator()
      {
         // Keys are already stored in canonical form, so each canonicalization here returns the
         // key unchanged.
         foreach (string key in Keys)
         {
            CyErr errVal;
            string canonKey = this.GetCanonicalPath(key, out errVal);
            yield return canonKey;
         }
      }
      #region PRIVATE METHODS

      /// <summary>
      /// Paths that are already canonical are returned as given; others are made canonical against
      /// the anchor path. Any conversion error is reported through errors, which every caller in
      /// this class ignores.
      /// </summary>
      private string GetCanonicalPath(string givenPath, out CyErr errors)
      {
         errors = CyErr.OK;
         if (CyPathUtil.IsCanonical(givenPath) == false)
         {
            return m_pathUtil.CreateCanonical(givenPath, this.m_anchorPath, out errors);
         }
         return givenPath;
      }

      #endregion  PRIVATE METHODS

      #region PUBLIC METHODS

      /// <summary>
      /// Alternate constructor used to build up a dictionary from properly
      /// formatted XML.
      /// </summary>
      /// <param name="src">Reader of XML conforming to cypathdictionary.xsd</param>
      /// <param name="cvt">Converter from string to TData.</param>
      /// <returns>A CyPathDictionary built from the contents of src</returns>
      public static CyPathDictionary<TData> ParseXml(TextReader src, TypeConverter cvt)
      {
         // A converter that cannot read strings cannot rebuild values, so null is returned instead
         // of a partial dictionary.
         if (cvt.CanConvertFrom(typeof(string)) == false)
            return null;

         XmlSchemaSet schemas = new System.Xml.Schema.XmlSchemaSet();
         schemas.XmlResolver = new CyXmlResolver();
         // The schema is loaded from the install location, so parsing needs the schema file to be
         // present there.
         schemas.Add(CyPathDictionary<TData>.NAMESPACE_URI, Path.Combine(CyApp.GetCurrentApp().InstallLocation, SCHEMA));
         XmlReaderSettings settings = new XmlReaderSettings() { ValidationType = System.Xml.ValidationType.Schema, Schemas = schemas };
         XmlReader r = XmlReader.Create(src, settings);

         CyXmlParser p = new CyXmlParser(typeof(CyPathDictionary<TData>), cvt);
         p.Load(r);
         // Null if the parser's root node is not a dictionary of this exact TData.
         return ( p.RootNode as CyPathDictionary<TData> );
      }

      public static CyPathDictionary<TData> ParseXml(TextReader src)
      {
         return ParseXml(src, TypeDescriptor.GetConverter(typeof(TData)) );
      }

      [CyXmlChildContentHandler]
      bool ICyXmlChildContentHandler.ChildContentHandler(CyXmlParser p, XmlReader r)
      {
         // The parser context carries the converter that ParseXml passed in.
         TypeConverter cvt = p.Context as TypeConverter;
         while (r.Read() == true)
         {
            XmlNodeType t = r.NodeType;
            if(t == XmlNodeType.Element)
            {
               if (r.Name == FILE)
               {
                  // Both attributes are required; a file element missing either one stops the read
                  // with false.
                  string filePath = r.GetAttribute(NAME_ATTR);
                  string val = r.GetAttribute(VALUE_ATTR);
                  if (filePath == null || val == null)
                     return false;

                  // ASSUMPTION: filePath is canonical!!
                  TData val2 = (TData)cvt.ConvertFrom(val);
                  // Entries read from XML bypass canonicalization, and Add throws on a duplicate
                  // name (compared without regard to case).
                  m_dict.Add(filePath, val2);

                  // Only an empty file element lets the handler report success at this point; any
                  // element other than file gives false.
                  if (r.IsEmptyElement == true)
                     return true;
               }
               return false;
            }
         }
         // Reaching the end of the reader without any element counts as success.
         return true;
      }

      /// <summary>
      /// Generates XML to a given dst stream.
      /// </summary>
      /// <param name="dst">Stream to dump XML to.</param>
      /// <returns>True if successful, false otherwise.</returns>
      public bool GenerateXml(TextWriter dst)
      {
         // Values are written through the converter, so one that cannot produce strings makes the
         // whole write fail before anything is output.
         if (m_cvtTData.CanConvertTo(typeof(string)) == false)
            return false;

         XmlWriter w = XmlWriter.Create(dst, new XmlWriterSettings() { OmitXmlDeclaration = false, CheckCharacters = true} );
         // if this is one of the builtins...
         if (w is XmlTextWriter)
         {
            (w as XmlTextWriter).Formatting = Formatting.Indented;
         }

         w.WriteStartDocument();
         w.WriteWhitespace(Environment.NewLine);
         w.WriteWhitespace(Environment.NewLine);

         w.WriteStartElement(FILESET, NAMESPACE_URI);
         w.WriteAttributeString(VERSION_ATTR, CyPathDictionary<TData>.XML_VERSION);
         // The anchor path is written so a reader can recover the base that relative paths were
         // resolved against.
         w.WriteAttributeString(ANCHORPATH_ATTR, m_anchorPath);
         w.WriteAttributeString("xsi", "schemaLocation", "http://www.w3.org/2001/XMLSchema-instance", string.Format("{0} cypathdictionary.xsd",NAMESPACE_URI));
   
         w.WriteWhitespace(Environment.NewLine);
         foreach (KeyValuePair<string, TData> entry in this)
         {
            string valStr = null;
            w.WriteWhitespace(w.Settings.IndentChars);
            w.WriteStartElement(FILE);
            {
               w.WriteAttributeString(NAME_ATTR, entry.Key);
               // Goes through the indexer, which canonicalizes a key that is already canonical, so
               // the lookup hits the same entry.
               valStr = (string)m_cvtTData.ConvertTo(this[entry.Key], typeof(string));
               w.WriteAttributeString(VALUE_ATTR, valStr);
               // close the file element
               w.WriteEndElement();   
   
               w.WriteWhitespace(Environment.NewLine);
            }
         }
   
         // close the fileSet element
         w.WriteEndElement();
         // Flush is needed because the writer is never disposed here and buffered output would
         // otherwise not reach dst.
         w.Flush();

         return true;
     }
      #endregion PUBLIC METHODS

      #region IDICTIONARY

      /// <summary>
      /// The key is canonicalized before insertion, so different spellings of one file collide and
      /// Add throws.
      /// </summary>
      public void Add(string path, TData value)
      {
         CyErr errors;
         m_dict.Add(GetCanonicalPath(path, out errors), value);
      }

      public bool ContainsKey(string path)
      {  CyErr errors;
         return m_dict.ContainsKey(GetCanonicalPath(path, out errors));
      }

      public bool Remove(string path)
      { CyErr errors;
      return m_dict.Remove(GetCanonicalPath(path, out errors));
      }

      public bool TryGetValue(string path, out TData value)
      {  CyErr errors;
         return m_dict.TryGetValue(GetCanonicalPath(path, out errors), out value);
      }



      #endregion IDICTIONARY

      #region ICOLLECTION<KeyValuePair<string, TData>>

      /// <summary>
      /// Pairs added this way are stored with the key as given, without canonicalization.
      /// </summary>
      void ICollection<KeyValuePair<string, TData>>.Add(KeyValuePair<string, TData> item)
      {
         ((ICollection<KeyValuePair<string, TData>>)m_dict).Add(item);
      }

      public void Clear()
      {
         m_dict.Clear();
      }

      /// <summary>
      /// Compares the stored key with the pair's key without canonicalizing it.
      /// </summary>
      bool ICollection<KeyValuePair<string, TData>>.Contains(KeyValuePair<string, TData> item)
      {
         return ((ICollection<KeyValuePair<string, TData>>)m_dict).Contains(item);
      }

      void ICollection<KeyValuePair<string, TData>>.CopyTo(KeyValuePair<string, TData>[] array, int arrayIndex)
      {
         ((ICollection<KeyValuePair<string, TData>>)m_dict).CopyTo(array, arrayIndex);
      }

      /// <summary>
      /// Unlike Remove(string), the pair's key is not canonicalized, so only a key that is already
      /// canonical will match.
      /// </summary>
      public bool Remove(KeyValuePair<string, TData> item)
      {
         return ((ICollection<KeyValuePair<string, TData>>)m_dict).Remove(item);
      }

      #endregion  ICOLLECTION<KeyValuePair<string, TData>>

      #region IENUMERABLE<KEYVALUEPAIR<STRING, TDATA>>

      public IEnumerator<KeyValuePair<string, TData>> GetEnumerator()
      {
         return m_dict.GetEnumerator();
      }

      #endregion  IENUMERABLE<KEYVALUEPAIR<STRING, TDATA>>

      #region IENUMERABLE

      IEnumerator IEnumerable.GetEnumerator()
      {
         return this.GetEnumerator();
      }

      #endregion  IENUMERABLE
   }

   /// <summary>
   /// Archiver that converts LineCap values to and from their string form.
   /// </summary>
   [CyEnumTypeArchiver]
   [CyTypeMapperAttribute()]
   public class CyLineCapArchiver : CyEnumArchiver<System.Drawing.Drawing2D.LineCap>
   {
      public CyLineCapArchiver() {}
   }
}
