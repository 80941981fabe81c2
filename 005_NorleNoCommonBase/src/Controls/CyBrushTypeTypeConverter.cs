using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms.Design;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.Base.Controls
{
	/// <summary>
	/// This TypeConvertor will display the well-known Brushes and allow creation of
	/// new out of box type brushes Solid and Hatch.
	/// </summary>
	public class CyBrushTypeTypeConverter : TypeConverter
	{
		/// <summary>
		/// The two constants below are the property names under which the descriptors publish each
		/// brush; CreateInstance looks values up by the same names, so they must stay in step.
		/// </summary>
		private const string m_solidBrushInseName = "Solid Brush";
		private const string m_hatchBrushInseName = "Hatch Brush";
		private CyDictionary<Type,Brush> m_brushes;

		/// <summary>
		/// Seeds one default brush per supported type so GetStandardValues and ConvertFrom always
		/// have an entry for both Solid and Hatch, even before any brush has been edited.
		/// </summary>
		public CyBrushTypeTypeConverter ()
		{
			m_brushes = new CyDictionary<Type, Brush>();
			m_brushes.Add (typeof (SolidBrush), Brushes.Red);
			HatchBrush hb = new HatchBrush (HatchStyle.BackwardDiagonal, Color.Red);
			m_brushes.Add (typeof (HatchBrush), hb);							
		}

		/// <summary>
		/// This instructs the TypeDescriptor to delegate GetProperties to this type convertor.
		/// </summary>
		/// <param name="context"></param>
		/// <returns>False if the property is readonly, true otherwise.</returns>
		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			// Read-only properties get no expandable sub-properties in the grid.
			return ! context.PropertyDescriptor.IsReadOnly;			
		}

		/// <summary>
		/// Provides a list of properties that define the given brush.  For example,
		/// this will return red, green, and blue for a solid brush.  In general,
		/// this lets us to build a new property in the property grid for each of the
		/// CLR types we have.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="value"></param>
		/// <param name="attributes"></param>
		/// <returns></returns>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, System.Attribute[] attributes)
		{
			// For a brush that is neither hatch nor solid, pd stays null and the collection is
			// empty.
			CyPropDescriptor pd = null;
			if (value is HatchBrush) 
			{
				pd = new CyHatchBrushPropertyDescriptor ((HatchBrush) value, MiroVikResources.HatchBrush, string.Empty, m_hatchBrushInseName);
			}
			else if (value is SolidBrush)
			{
				pd = new CySolidBrushPropertyDescriptor ((SolidBrush) value, MiroVikResources.SolidBrush, string.Empty, m_solidBrushInseName);
			}
			if (pd != null) 
			{
				// Remembers the brush being edited so a later ConvertFrom of the same type name
				// returns it instead of the seeded default.
				m_brushes [value.GetType ()] = (Brush) value;
			}
			if (pd == null)
			{
				return PropertyDescriptorCollection.Empty;
			}
			return new PropertyDescriptorCollection (new PropertyDescriptor [] {pd});								
		}

		/// <summary>
		/// This function instructs the TypeDescriptor to delegate GetStandardValues.
		/// </summary>
		/// <param name="context"></param>
		/// <returns>False if the property is readonly, true otherwise.</returns>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return ! context.PropertyDescriptor.IsReadOnly;
		}

		/// <summary>
		/// This provides a list of well-known brushes.  Each of these will be made into
		/// a block property entry, as described above.
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
            // Order of the list follows the dictionary's value order, one entry per brush type.
            CyVector<Brush> allBrushes = new CyVector<Brush>(m_brushes.Values);
            return new StandardValuesCollection(allBrushes.ToArray());
		}
		
		/// <summary>
		/// Tells the type descriptor to delegate GetStandardValuesExclusive to this type convertor.
		/// </summary>
		/// <returns></returns>
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			// Restricts the grid to the standard values; free text cannot be typed in.
			return true;
		}

		/// <summary>
		/// Tells the type descriptor that this class can convert the given type to something else.
		/// </summary>
		/// <returns></returns>
		public override bool CanConvertTo (ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof (string) || base.CanConvertTo (context, destinationType);
		}

		/// <summary>
		/// This is the conversion from one type (brush) to another.  The given brush becomes a string.
		/// This lets the type descriptor to convert the Brush type to a string (and then pull in string
		/// constants as well).  The string is compared to our constants and are made into HashBrush
		/// or PenBrush below.
		/// </summary>
		/// <returns></returns>
		public override object ConvertTo (ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof (string)) 
			{
				// A null brush and an unrecognised brush type both show as the same None text.
				if (value == null) 
				{
					return MiroVikResources.None;
				}
				else if (value is SolidBrush) 
				{
					return PenType.SolidColor.ToString ();
				}
				else if (value is HatchBrush)
				{
					return PenType.HatchFill.ToString();
				}																	
				return MiroVikResources.None;
			}
			return base.ConvertTo(context, culture, value, destinationType);			
		}

		/// <summary>
		/// Tells the type descriptor that this class can convert something to our type (Brush).
		/// </summary>
		/// <returns></returns>
		public override bool CanConvertFrom (ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof (string) || base.CanConvertFrom (context, sourceType);
		}

		/// <summary>
		/// Used to convert from the Brush enumerator constants to the brush.
		/// </summary>
		/// <returns></returns>
		public override object ConvertFrom (ITypeDescriptorContext context, CultureInfo culture, object value) 
		{
			if (value is string) 
			{				
				// The text is parsed as a PenType name, the same names ConvertTo produces; text
				// that is not a PenType name makes the enum converter throw.
				EnumConverter ec = new EnumConverter (typeof (PenType));				
				PenType type = (PenType) ec.ConvertFrom (value);
				// Any PenType other than HatchFill or SolidColor yields null.
				object pen = null;
				if (type == PenType.HatchFill) 
				{
					pen = m_brushes [typeof (HatchBrush)];
				}
				if (type == PenType.SolidColor) 
				{
					pen = m_brushes [typeof (SolidBrush)];
				}
				return pen;										
			}
			return base.ConvertFrom(context, culture, value);			
		}

		/// <summary>
		/// This instructs the type descriptor that this class will handle creating instances of the type when it is
		/// an out-of-box type.
		/// </summary>
		/// <returns></returns>
		public override bool GetCreateInstanceSupported (ITypeDescriptorContext context)
		{
			return ! context.PropertyDescriptor.IsReadOnly;
		}

		/// <summary>
		/// Creates the instances of the classes which are given in the CyBlockPropPropertyDescriptor.
		/// </summary>
		/// <returns></returns>
		public override object CreateInstance (ITypeDescriptorContext context, IDictionary propertyValues) 
		{			
			// Solid is checked first, so if both names are present the solid brush wins; if
			// neither is present the result is null.
			if (propertyValues.Contains (m_solidBrushInseName)) 
			{
				return propertyValues [m_solidBrushInseName];
			}
			else if (propertyValues.Contains (m_hatchBrushInseName)) 
			{
				return propertyValues [m_hatchBrushInseName];
			}
            return null;		

        }		
	}	
}
