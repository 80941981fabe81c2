/*
 * Property grid support for a HatchBrush value: the descriptor holds the brush and returns that
 * stored value whatever the component, while its nested converter and editors let the grid show a
 * fixed summary string, expand the brush into sub-properties, rebuild a brush from edited
 * sub-values and paint a swatch. CreateInstance looks up the sub-property values by their display
 * names, so those names must match the keys the grid passes in.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    public class CyHatchBrushPropertyDescriptor : CyPropDescriptor
    {
        public CyHatchBrushPropertyDescriptor(
            HatchBrush brush,
            string name,
            string category, 
            string inseName)
            : base(
            typeof(HatchBrush),
            name,
            brush,
            string.Empty,
            category,
            new CyHatchBrushUITypeEditor(),
            new CyHatchBrushTypeConverter(),
            null,
            true,
            null,
            CySerializationMode.STANDARD,
            inseName)
        {             
        }

        /// <summary>
        /// Returns the value held by the base descriptor, ignoring which component is asked.
        /// </summary>
        public override object GetValue(object component)
        {
            return base.m_value;
        }

        public class CyHatchBrushTypeConverter : TypeConverter
        {
            private const string m_styleInseName = "Style";
            private const string m_backColorInseName = "Background Color";
            private const string m_foreColorInseName = "Foreground Color";

            /// <summary>
            /// Expects a context carrying a property descriptor; sub-properties are offered only
            /// when that property is editable.
            /// </summary>
            public override bool GetPropertiesSupported(ITypeDescriptorContext context)
            {
                return !context.PropertyDescriptor.IsReadOnly;
            }

            public override bool CanConvertTo(ITypeDescriptorContext context,Type destinationType)
            {
                // String is the only acceptable format
                return destinationType == typeof(string) || 
                    base.CanConvertTo(context,destinationType);
            }


            public override object ConvertTo(ITypeDescriptorContext context, 
                System.Globalization.CultureInfo culture, 
                object value, 
                Type destinationType)
            {
                // Every brush shows the same resource text rather than a description of its style
                // or colors.
                if (destinationType == typeof(string))
                {
                    return MiroVikResources.HatchBrush;
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }

            public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
            {
                return !context.PropertyDescriptor.IsReadOnly;
            }

            public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
            {
                // All three keys must be present, otherwise no brush is built and null is
                // returned. Example: a dictionary with Style and Foreground Color but no
                // Background Color yields null.
                if (propertyValues[m_backColorInseName] == null ||
                    propertyValues[m_foreColorInseName] == null ||
                    propertyValues[m_styleInseName] == null)
                {
                    return null;
                }

                // HatchBrush takes style, then foreground, then background, matching the casts
                // here; a value of the wrong type would throw InvalidCastException.
                return new HatchBrush(
                    (HatchStyle)propertyValues[m_styleInseName],
                    (Color)propertyValues[m_foreColorInseName],
                    (Color)propertyValues[m_backColorInseName]);
            }
        }

        public class CyHatchStyleUITypeEditor : UITypeEditor
        {
            public override bool GetPaintValueSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override void PaintValue(PaintValueEventArgs e)
            {
                if (e.Value != null)
                {
                    HatchStyle hatchStyle = (HatchStyle)e.Value;

                    // The preview uses a white foreground on the brush's default background, and
                    // since the brush is created here it is disposed after painting.
                    using (HatchBrush brush = new HatchBrush(hatchStyle, Color.White))
                    {
                        e.Graphics.FillRectangle(brush, e.Bounds);
                    }
                }

                base.PaintValue(e);
            }
        }

        public class CyHatchBrushUITypeEditor : UITypeEditor
        {
            public override bool GetPaintValueSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override void PaintValue(PaintValueEventArgs e)
            {
                if (e.Value != null)
                {
                    // Paints with the property's own brush, which the editor does not dispose
                    // because it belongs to the property value.
                    e.Graphics.FillRectangle((HatchBrush)e.Value, e.Bounds);
                }

                base.PaintValue(e);
            }
        }
    }
}
