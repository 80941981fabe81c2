/*
 * Marker attribute with no members, allowed once on any target and not inherited.
 */
using System;

namespace NorleNo.Common.Base
{
   [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
   public sealed class CyTypeMapperAttribute : Attribute { }
}
