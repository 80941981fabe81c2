using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Marks a method for the before-serialization V2 step; the method takes the CyArchiver.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CyOnBeforeSerializationV2 : Attribute
    {
    }
}
