/*
 * Adds JTAG operations to the base channel: it sends packet sequences to a target and selects or
 * configures a target by its byte ID. JtagChain gives the JTAG targets.
 */
namespace NorleNo.Common.Transport
{
    #region Interface

    public interface ICyJtagChannel : IBrinoVexChannel
	{
		#region Methods
		NorleNo.Common.Base.CyErr SendPacket(ICyJtagTarget target, System.Collections.Generic.IEnumerable<NorleNo.Common.Transport.CyJtagPacket> packets);
		NorleNo.Common.Base.CyErr SwitchTo(byte targetId);
		NorleNo.Common.Base.CyErr SetJtagParameters(byte targetId);
		#endregion

		#region Properties
		System.Collections.Generic.IEnumerable<NorleNo.Common.Transport.ICyJtagTarget> JtagChain { get; }
		#endregion
	}

	#endregion
}
