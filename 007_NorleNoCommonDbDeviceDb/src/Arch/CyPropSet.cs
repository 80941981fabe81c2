/*
 * Holds a component's properties in a dictionary keyed by name, so inserting under a name that is
 * already present replaces the old property.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// The properties of a component, one per name.
    /// </summary>
    public class CyPropSet
    {
        private readonly Dictionary<CyName, CyProp> m_props = new Dictionary<CyName, CyProp>();

        public CyProp Locate(CyName name)
        {
            // TryGetValue leaves p at null when no property has the name, so Locate returns null
            // rather than throwing.
            CyProp p;
            m_props.TryGetValue(name, out p);
            return p;
        }

        public void Insert(CyName name, int value)
        {
            m_props[name] = new CyProp(name, value);
        }

        public void Insert(CyName name, string value)
        {
            m_props[name] = new CyProp(name, value);
        }

        /// <summary>
        /// Removes by the property's name, so whatever property is currently stored under that name
        /// goes; removing an absent name does nothing.
        /// </summary>
        public void Destroy(CyProp prop)
        {
            m_props.Remove(prop.Name);
        }
    }
}
