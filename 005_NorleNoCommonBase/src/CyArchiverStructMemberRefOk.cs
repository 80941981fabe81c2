/*
 * Attribute for fields and events; HasAttribute tells whether a given FieldInfo carries it, with
 * inherit set to false.
 */
using System;
using System.Reflection;

namespace NorleNo.Common.Base
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Event, AllowMultiple = false)]
    public class CyArchiverStructMemberRefOk : Attribute
    {
        public static bool HasAttribute(FieldInfo fi)
        {
            return fi.GetCustomAttributes(typeof(CyArchiverStructMemberRefOk), false).Length > 0;
        }
    }
}
