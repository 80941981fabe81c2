using System;

[assembly: NorleNo.Common.Base.CyTypeMapperAssembly]

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Marks an assembly whose CyTypeMapper types the type mapper scans.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    public sealed class CyTypeMapperAssemblyAttribute : Attribute
    {
    }
}
