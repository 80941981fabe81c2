/*
 * Empty marker attribute that can be applied only to methods.
 */
using System;

namespace NorleNo.Common.Base
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CyOnDeserializationFixup : Attribute
    {
    }
}
