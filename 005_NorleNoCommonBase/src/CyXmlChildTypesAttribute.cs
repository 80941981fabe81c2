using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Names the types that may appear as child elements of the marked type in XML.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface, AllowMultiple = true)]
    public class CyXmlChildTypesAttribute : Attribute
    {
        private Type[] m_types;

        public CyXmlChildTypesAttribute(params Type[] types)
        {
            m_types = types;
        }

        public Type[] Types
        {
            get { return m_types; }
        }
    }
}
