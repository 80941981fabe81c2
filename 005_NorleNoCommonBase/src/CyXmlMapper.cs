using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// CyXmlTypeAlias attribute, specifies the alias name for the class 
    /// to be written in xml stream during serialization
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum, AllowMultiple = false, Inherited = false)]
    public class CyXmlTypeAliasAttribute : Attribute
    {
        /// <summary>
        /// public read-only property to get the alias name specified
        /// </summary>
        public string AliasName
        {
            get { return m_aliasName; }
        }

        // serialized array name alias
        private string m_aliasName;



        /// <summary>
        /// constructor for CyXmlTypeAliasAttribute attribute
        /// </summary>
        /// <param name="aliasName">the alias name for the type attributed</param>
        public CyXmlTypeAliasAttribute(string aliasName)
        {
            m_aliasName = aliasName;
        }
    }

    /// <summary>
    /// XmlAttrMapper attribute, marks a method used during deserialization.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = false)]
    public class CyXmlAttrMapperAttribute : Attribute
    {
        /// <summary>
        /// constructor for XmlAttrMapper attribute
        /// </summary>
        public CyXmlAttrMapperAttribute()
        { }
    }
}
