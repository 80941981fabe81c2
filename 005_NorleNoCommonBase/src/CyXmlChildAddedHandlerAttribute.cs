using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Methods marked with this attribute will be called after a child
    /// object has been read and added to its parent.
    /// </summary>
    /// <remarks>
    /// The method must be a member of the child instance's type with the following signature:
    /// <code>
    /// [CyXmlChildAddedHandler]
    /// public void &lt;method-name&gt;(string propertyName, object parentObject)
    /// </code>
    /// <code>
    /// e.g.: [CyXmlChildAddedHandler]
    ///       public void OnChildAdded(string propertyName, object parentObject)
    /// </code>
    /// This signature is important.  If the signature doesn't exactly match, it won't
    /// be treated as an attribute and won't be called when a child is added.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public class CyXmlChildAddedHandlerAttribute : Attribute
    {
        /// <summary>
        /// The attribute carries no data. Only its presence on a method with the documented
        /// signature matters.
        /// </summary>
        public CyXmlChildAddedHandlerAttribute()
        {
        }
    }
}
