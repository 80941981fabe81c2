/*
 * Class attribute that stores one name string, exposed as ElementName; at most one per class, and
 * it is not inherited.
 */
using System;

namespace NorleNo.Common.Base
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class CyXmlElementNameAttribute : Attribute
    {
        private string m_nodeName;
        public string ElementName { get { return m_nodeName; } }
        public CyXmlElementNameAttribute(string nodeName)
        {
            m_nodeName = nodeName;
        }
    }
}
