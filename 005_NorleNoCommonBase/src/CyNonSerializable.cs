using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Prevent a member from being serialized or deserialized. This attribute only applies
    /// to fields and events because classes, structures, and enums already have a
    /// CySerializable attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Event, AllowMultiple = false)]
    public class CyNonSerializable : Attribute
    {
        /// <summary>
        /// Test if the specified FieldInfo is marked as CyNonSerializable.
        /// </summary>
        public static bool HasAttribute(System.Reflection.FieldInfo fi)
        {
            // Inherit is false, so only the attribute placed directly on the field is counted.
            return fi.GetCustomAttributes(typeof(CyNonSerializable), false).Length > 0;
        }
    }
}
