using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Instructs CyTest that the method's checks are expected to fail (negative harness tests).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public class CyTestExpectCheckFailureAttribute : Attribute
    {
    }
}
