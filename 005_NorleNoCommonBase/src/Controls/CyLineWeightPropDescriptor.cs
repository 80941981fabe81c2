using System.Drawing.Design;

namespace NorleNo.Common.Base.Controls
{
	/// <summary>
	/// Describes a float property edited by CyLineWeightTypeEditor and checked by its Validator.
	/// </summary>
	public class CyLineWeightPropDescriptor : CyPropDescriptor
	{
		public float LineWeight
		{
			// Unboxing cast, so the stored value must be a float.
			get { return (float)GetValue(null); }
		}

		public CyLineWeightPropDescriptor(float defValue, string category, string name)
			: base(typeof(float), name, defValue, string.Empty,
				category, new CyLineWeightTypeEditor(),
				null, new CyPropValidator(CyLineWeightTypeEditor.Validator), false,
				null, CySerializationMode.STANDARD, "Weight")
		{

		}
	}
}
