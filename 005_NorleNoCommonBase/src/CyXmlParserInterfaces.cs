/*
 * Callbacks that a CyXmlParser makes on the objects it builds: mapping an attribute, adopting a
 * child, being told of an added child, and reading child content, each with a bool result.
 * ICyXmlReplicable lets an object copy itself and be parameterized with a name-to-offset map and a
 * count.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using NorleNo.Common.Base;

namespace NorleNo.Common.Base
{
    // ========================================================================
    // CyXmlParser
    // To parse generic XML.  This is particularly useful when we need to pull
    // some things and some additional files.
    // ========================================================================
    internal delegate object CreateHandlerDel(CyXmlParser p, XmlReader r, object parent);

    public interface ICyXmlAttrMapper
    {
        bool MapXmlAttribute(CyXmlParser p, XmlReader r);
    }
    public interface ICyXmlChildAdopter
    {
        bool AdoptChild(CyXmlParser p, ICyXmlReplicable child, String childEntity);
    }
    public interface ICyXmlChildAddedHandler
    {
        bool ChildAddedHandler(CyXmlParser p, object child, String childElement);
    }
    public interface ICyXmlChildContentHandler
    {
        bool ChildContentHandler(CyXmlParser p, XmlReader r);
    }

    // ========================================================================
    public interface ICyXmlReplicable
    {
        ICyXmlReplicable Replicate();
        void Parameterize(CyDictionary<string, int> paramOffsetMap, int count);
    }
}
