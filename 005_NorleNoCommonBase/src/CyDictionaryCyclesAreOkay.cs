using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// This doesn't do anything for Serialization.  But it helps ensure the programmer has
    /// put some thought into the serialization of the cycles in a dictionary
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class CyDictionaryCyclesAreOkay : System.Attribute
    {
        /// <summary>
        /// Returns true if there is an attribute or false if there isn't one specified
        /// </summary>
        static public bool HasAttribute(Type t)
        {
            // Only an attribute declared on t itself counts, since inherit is false.
            return (t.GetCustomAttributes(typeof(CyDictionaryCyclesAreOkay), false).Length > 0);
        }
    }
}
