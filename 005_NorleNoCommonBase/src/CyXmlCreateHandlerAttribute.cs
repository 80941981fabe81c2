using System;
using System.Xml;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// This attribute can be used to decorate methods of form:
    /// <code>
    /// public static T XmlCreate&lt;T&gt;(XmlNode node)
    /// </code>
    /// The methods will register a function to run on a registry 
    /// indicating an Xml node and a value object. This object has the type
    /// that the method returns, and the .NET type of the registered function is:
    /// <code>
    /// Func&lt;XmlNode, T&gt;
    /// </code>
    /// The registration of these functions will be used in a factory method to create
    /// objects from XmlNodes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public class CyXmlCreateHandlerAttribute : Attribute
    {
        /// <summary>
        /// Marker with no data; only its presence on a method matters.
        /// </summary>
        public CyXmlCreateHandlerAttribute()
        {
        }
    }
}
