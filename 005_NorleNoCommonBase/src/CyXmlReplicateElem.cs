using System;
using System.Xml;

namespace NorleNo.Common.Base
{
  /// <summary>
  /// Objects of this type hold child objects that are meant to be replicated in a while of times.
  /// Hence, the child object is added to an object, and the parameterized appropriately
  /// The most straightforward example is bus pins.
  /// </summary>
  [CyXmlElementName("cyreplicate")]
  public class CyXmlReplicateElem : ICyXmlChildAdopter
  {
    /// <summary>
    /// Reads files
    /// </summary>
    private CyXmlParser m_parser;

    /// <summary>
    /// Maps parameters to offsets.  Example could be "bus#" to 1 for pin naming conventions. 
    /// Note that there could be multiple replicable objects emposed in the cyreplicate object, and they right all need 
    /// their own mapping.
    /// </summary>
    private CyDictionary<string, int> m_paramOffsetMap;

    /// <summary>
    /// How many times to replicate the sub-element
    /// </summary>
    private int m_count;

    /// <summary>
    /// Who to give the children to
    /// </summary>
    private ICyXmlChildAdopter m_parent;

    /// <summary>
    /// Holds the replicable objects and the place to which they need to be added.  Tuple order is rquired since an object may be added 
    /// to multiple places.
    /// </summary>
    private CyVector<CyPair<ICyXmlReplicable, string>> m_childrenToReplicate;

    /// <summary>
    /// Constructor.
    /// </summary>
    private CyXmlReplicateElem(CyXmlParser p, XmlReader r, Object parent)
    {
      m_parser = p;
      // The parent must implement ICyXmlChildAdopter, or this cast throws during construction.
      m_parent = (ICyXmlChildAdopter)parent;
      m_childrenToReplicate = new CyVector<CyPair<ICyXmlReplicable, string>>();
      m_paramOffsetMap = new CyDictionary<string, int>();
    }

    /// <summary>
    /// Manages actual replication
    /// </summary>
    public void ReplicateChildren()
    {
      foreach (CyPair<ICyXmlReplicable, string> tuple in m_childrenToReplicate)
      {
        ICyXmlReplicable original = tuple.First;
        string entityName = tuple.Second;

        // Add duplicates of the children
        for (int i = 0; i < m_count - 1; i++)
        {
          // Replicate the target, and set the parameters
          ICyXmlReplicable replica = original.Replicate();
          // The replica is parameterized before it is adopted, so the parent only ever sees final
          // values.
          replica.Parameterize(m_paramOffsetMap, i);
          ((ICyXmlChildAdopter)m_parent).AdoptChild(m_parser, replica, entityName);
        }

        // Handle the original child.  The original was a duplicate, so we don't need to reparse everything
        original.Parameterize(m_paramOffsetMap, m_count - 1);
        ((ICyXmlChildAdopter)m_parent).AdoptChild(m_parser, original, entityName);
      }
    }

    /// <summary>
    /// Occurs when parsing attribtes.  Called by the parser.
    /// </summary>
    /// <param name="p"></param>
    /// <param name="r"></param>
    /// <returns></returns>
    [CyXmlAttrMapper]
    private bool AttrHandler(CyXmlParser p, XmlReader r)
    {
      switch (r.Name)
      {
        case "count":
          // If this attribute is missing, m_count stays 0.
          m_count = XmlConvert.ToInt32(r.Value);
          return true;
        case "parameter":
        case "parameter1":
        case "parameter2":
        case "parameter3":  // Used by the shapes
          // The value has the form "name,offset". Without a comma the offset is 0. A repeated name
          // makes Add fail, just as a non-integer offset makes ToInt32 fail.
          string[] tokens = r.Value.Split(',');
          if (tokens.Length > 1)
          {
            int val = XmlConvert.ToInt32(tokens[1]);
            m_paramOffsetMap.Add(tokens[0], val);
          }
          else
          {
            m_paramOffsetMap.Add(tokens[0], 0);
          }
          return true;
        default: return false;
      }
    }

    /// <summary>
    /// Called by children who our ready to be adopted
    /// </summary>
    /// <param name="p"></param>
    /// <param name="child"></param>
    /// <param name="childEntity"></param>
    /// <returns></returns>
    [CyXmlChildAddedHandler]
    private bool ChildAdded(CyXmlParser p, object child, string childEntity)
    {
      // A child that is not ICyXmlReplicable is stored as null and only fails later in
      // ReplicateChildren.
      m_childrenToReplicate.Add(new CyPair<ICyXmlReplicable, string>(child as ICyXmlReplicable, childEntity));
      return true;
    }

    public bool AdoptChild(CyXmlParser p, ICyXmlReplicable child, string childEntity)
    {
        return ChildAdded(p, child, childEntity);
    }
  }
}
