using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Marks the method that CyXmlParser calls with each child's content:
    /// <code>bool Handler(CyXmlParser p, XmlReader r)</code>
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public class CyXmlChildContentHandlerAttribute : Attribute
    {
    }
}
