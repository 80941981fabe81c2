using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// On deserialization fix up for objects.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CyOnDeserializationFixupV2 : Attribute
    {
    }
}
