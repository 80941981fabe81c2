/*
 * JTAG target that adds a soft reset, an instruction register size and an Index.
 */
namespace NorleNo.Common.Transport
{
	#region Interface

	public interface ICyJtagTarget : IBrinoVexTarget
	{
		#region Methods
		NorleNo.Common.Base.CyErr SoftReset();
		#endregion

		#region Properties
		int InstrRegisterSize { get; }
		int Index { get; }
		#endregion
	}

	#endregion
}
