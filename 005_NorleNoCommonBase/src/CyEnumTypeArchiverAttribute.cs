using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// This attribute registers a custom enum type archiver with an non-enum
    /// type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple=false, Inherited=false)]
    public sealed class CyEnumTypeArchiverAttribute : Attribute
    {
    }
}
