/*
 * Converts values of the enum type T to and from display-name strings from
 * CyBasic.GetEnumDisplayName. Reading a string searches T's values for a matching display name,
 * and writing a string looks that name up. A T passed in or asked for comes back unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;

namespace NorleNo.Common.Base
{
    public class CyEnumDisplayNameTypeConverter<T> : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return (sourceType == typeof(T) || sourceType == typeof(string) || base.CanConvertFrom(context, sourceType));
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return (destinationType == typeof(T) || destinationType == typeof(string) || base.CanConvertTo(context, destinationType));
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                string s = (string)value;
                // Compares each value's display name to the input exactly and case-sensitively,
                // returning the first match; if two values share a display name, the one listed
                // first wins.
                foreach (T t in Enum.GetValues(typeof(T)))
                {
                    string dn = CyBasic.GetEnumDisplayName<T>(t);
                    if (dn == s)
                    {
                        return t;
                    }
                }
            }
            else if (value is T)
            {
                return (T)value;
            }
            // A string that matches no display name, and any value of another type, falls to the
            // base TypeConverter, which throws NotSupportedException.
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value == null)
            {
                return null;
            }
            if (destinationType == typeof(string))
            {
                // The cast throws if value is not a T, so only T values can be turned into display
                // names.
                T type = (T)value;
                return CyBasic.GetEnumDisplayName<T>(type);
            }
            else if (destinationType == typeof(T))
            {
                return (T)value;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
