/*
 * Marker attribute with no data, allowed once per class and not inherited.
 */
using System;
namespace NorleNo.Common.Base
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class CyXmlUseDefaultAttrMapperAttribute : Attribute
    {
        public CyXmlUseDefaultAttrMapperAttribute()
        {
        }
    }
}
