/*
 * Describes a property-grid entry that keeps its own value instead of reading a component, so
 * GetValue and SetValue ignore the component argument. The value given at construction is also the
 * default, and CanResetValue, ResetValue and ShouldSerializeValue all compare against it. Every
 * set, a reset included, first passes ValidateValue. It then stores the value, notifies grid
 * listeners through OnValueChanged, and finally raises PropChanged with the new and the old value.
 * The converter is always a CyProxyTypeConverter carrying the exclusivity flag and the
 * standard-value list.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A property of a property grid that holds its own value: type, value, description,
    /// category, editor and converter, with an optional validator checked on every set.
    /// </summary>
    public class CyPropDescriptor : PropertyDescriptor, ICyPropDescriptorValidate
    {
        protected object m_value;
        private readonly Type m_type;
        private readonly object m_defValue;
        private readonly string m_description;
        private readonly string m_category;
        private readonly UITypeEditor m_editor;
        private readonly TypeConverter m_converter;
        private readonly CyPropValidator m_validator;
        private readonly CySerializationMode m_serialMode;
        private readonly string m_inseName;

        /// <summary>
        /// Raised after the value changed.
        /// </summary>
        public event CyPropChangedEvent PropChanged;

        /// <summary>
        /// The value must not be null, since its runtime type becomes the property type. This
        /// overload has no validator, is not exclusive, uses the converter's own standard values
        /// and standard serialization.
        /// </summary>
        public CyPropDescriptor(string name, object value, string description, string category,
            UITypeEditor editor, TypeConverter converter, string inseName)
            : this(value.GetType(), name, value, description, category, editor, converter, null, false, null,
                   CySerializationMode.STANDARD, inseName)
        {
        }

        /// <param name="isExclusive">Whether only the standard values may be chosen.</param>
        /// <param name="standardValues">Values offered in the grid's list; null for the converter's own.</param>
        public CyPropDescriptor(Type type, string name, object value, string description, string category,
            UITypeEditor editor, TypeConverter converter, CyPropValidator validator, bool isExclusive,
            ICollection standardValues, CySerializationMode serialMode, string inseName)
            : base(name, null)
        {
            m_type = type;
            // The initial value doubles as the default for reset and serialization checks.
            m_value = m_defValue = value;
            m_description = description;
            m_category = category;
            m_editor = editor;
            // With no converter given, the type's default converter from TypeDescriptor is wrapped
            // instead.
            m_converter = new CyProxyTypeConverter(converter ?? TypeDescriptor.GetConverter(type), isExclusive, standardValues);
            m_validator = validator;
            m_serialMode = serialMode;
            m_inseName = inseName;
        }

        /// <summary>
        /// The name the value is stored under.
        /// </summary>
        public string InseName { get { return m_inseName; } }

        public CySerializationMode SerializationMode { get { return m_serialMode; } }

        public override string Description { get { return m_description; } }

        public override string Category { get { return m_category; } }

        public override TypeConverter Converter { get { return m_converter; } }

        public override Type ComponentType { get { return typeof(object); } }

        public override bool IsReadOnly { get { return false; } }

        public override Type PropertyType { get { return m_type; } }

        public override object GetEditor(Type editorBaseType)
        {
            // The custom editor is returned only when it is an instance of the requested editor
            // base type; otherwise the base lookup decides.
            return m_editor != null && editorBaseType.IsInstanceOfType(m_editor) ? m_editor : base.GetEditor(editorBaseType);
        }

        public override bool CanResetValue(object component)
        {
            // Uses object.Equals, so boxed value types compare by value; a reset is offered only
            // while the value differs from the default.
            return !Equals(m_value, m_defValue);
        }

        public override object GetValue(object component)
        {
            return m_value;
        }

        public override void ResetValue(object component)
        {
            SetValue(component, m_defValue);
        }

        /// <summary>
        /// Sets the value; one the validator rejects throws ArgumentException with its reason.
        /// </summary>
        public override void SetValue(object component, object value)
        {
            string msg;
            // A rejected value throws before anything changes, so the stored value stays and no
            // listener is told.
            if (!ValidateValue(this, value, out msg))
            {
                throw new ArgumentException(msg);
            }
            // The old value is kept so PropChanged can report both values.
            object old = m_value;
            m_value = value;
            // Grid listeners are notified before PropChanged subscribers, and both see the new
            // value already stored.
            OnValueChanged(component, EventArgs.Empty);
            if (PropChanged != null)
            {
                PropChanged(this, value, old);
            }
        }

        public override bool ShouldSerializeValue(object component)
        {
            return !Equals(m_value, m_defValue);
        }

        public bool ValidateValue(PropertyDescriptor pd, object value, out string msg)
        {
            msg = string.Empty;
            // Without a validator every value passes and msg stays empty; otherwise the validator
            // decides and sets the message.
            return m_validator == null || m_validator(pd, value, out msg);
        }
    }
}
