/*
 * Wraps another TypeConverter and forwards almost every call to it. Two things change. A fixed
 * collection, when supplied, replaces the inner converter's standard values. Converted values are
 * also checked by the property descriptor taken from the descriptor context, and a value that
 * fails the check is rejected with its error text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.Globalization;

namespace NorleNo.Common.Base
{
    public class CyProxyTypeConverter : TypeConverter
    {
        /// <summary>
        /// m_defer receives every call that is not handled here. m_values is null unless a
        /// standard-value list is supplied. m_isExclusive matters only when m_values is set.
        /// </summary>
        private TypeConverter m_defer;
        private ICollection m_values;
        private bool m_isExclusive;

        #region Public Properties

        public TypeConverter DeferredConverter
        {
            get { return m_defer; }
        }

        #endregion

        /// <summary>
        /// With no value list, every standard-value query goes to the deferred converter.
        /// </summary>
        public CyProxyTypeConverter(TypeConverter defer)
            : this(defer, false, null)
        {
        }

        public CyProxyTypeConverter(TypeConverter defer, bool isExclusive, ICollection values)
        {
            m_defer = defer;
            m_isExclusive = isExclusive;
            m_values = values;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext ctx, Type srcType)
        {
            return m_defer.CanConvertFrom(ctx, srcType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext ctx, Type dstType)
        {
            return m_defer.CanConvertTo(ctx, dstType);
        }

        public override object ConvertFrom(ITypeDescriptorContext ctx, CultureInfo culture, Object value)
        {
            // Conversion needs the context's property descriptor for validation, so a null context
            // is refused.
            if (ctx == null)
            {
                throw new NotSupportedException("Unable to convert value");
            }

            // The descriptor must implement ICyPropDescriptorValidate, or this cast throws
            // InvalidCastException. The value is converted first and the converted value is
            // validated, so the check sees the typed value rather than the raw input.
            ICyPropDescriptorValidate validator = (ICyPropDescriptorValidate)ctx.PropertyDescriptor;
            value = m_defer.ConvertFrom(ctx, culture, value);
            string errorText;
            if (!validator.ValidateValue(ctx.PropertyDescriptor, value, out errorText))
            {
                throw new NotSupportedException(errorText);
            }
            return value;
        }

        public override object ConvertTo(ITypeDescriptorContext ctx, CultureInfo culture,Object value, Type dstType)
        {
            return m_defer.ConvertTo(ctx, culture,value, dstType);
        }

        public override object CreateInstance(ITypeDescriptorContext ctx, IDictionary propertyValues)
        {
            return m_defer.CreateInstance(ctx, propertyValues);
        }

        /// <summary>
        /// Equality and hashing report the deferred converter's results, so the proxy compares and
        /// hashes as its inner converter does with obj.
        /// </summary>
        public override bool Equals(object obj)
        {
            return m_defer.Equals(obj);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext ctx)
        {
            return m_defer.GetCreateInstanceSupported(ctx);
        }

        public override int GetHashCode()
        {
            return m_defer.GetHashCode();
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext ctx, Object value, Attribute[] attributes)
        {
            return m_defer.GetProperties(ctx, value, attributes);
        }

        public override bool GetPropertiesSupported(ITypeDescriptorContext ctx)
        {
            return m_defer.GetPropertiesSupported(ctx);
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext ctx)
        {
            // A supplied collection completely replaces the deferred converter's list. It is not
            // merged with it.
            if (m_values != null)
            {
                return new TypeConverter.StandardValuesCollection(m_values);
            }
            return m_defer.GetStandardValues(ctx);
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext ctx)
        {
            // The exclusive flag applies only to the supplied list. Without a list, the deferred
            // converter decides.
            if (m_values != null)
            {
                return m_isExclusive;
            }            
            return m_defer.GetStandardValuesExclusive(ctx);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext ctx)
        {
            // Standard values are offered if either this proxy has a list or the deferred
            // converter supports them.
            return (m_values != null || m_defer.GetStandardValuesSupported(ctx));
        }

        public override bool IsValid(ITypeDescriptorContext ctx, Object value)
        {
            // Unlike ConvertFrom, this casts the descriptor to CyPropDescriptor. The context and
            // its PropertyDescriptor must therefore be non-null and of that type. The validator's
            // error text is dropped and only the pass or fail result is returned.
            CyPropDescriptor descriptor = (CyPropDescriptor)ctx.PropertyDescriptor;
            string errorText;
            return descriptor.ValidateValue(ctx.PropertyDescriptor, value, out errorText);
        }

        public override string ToString()
        {
            return m_defer.ToString();
        }
    }
}
