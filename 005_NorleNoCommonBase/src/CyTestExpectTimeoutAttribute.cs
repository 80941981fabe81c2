using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Instructs CyTest to ignore a timeout error when calling this method
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public class CyTestExpectTimeoutAttribute : Attribute
    { 
    }
}
