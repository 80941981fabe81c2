/*
 * Serial channel that sends one packet at a time. It can build a transport handler from
 * ICySerialSettings or apply those settings directly.
 */
namespace NorleNo.Common.Transport
{
	public interface ICySerialChannel : IBrinoVexChannel
	{
		#region Methods
		NorleNo.Common.Base.CyErr SendPacket(NorleNo.Common.Transport.CySerialPacket packet);
		NorleNo.Common.Transport.DataTransfer.CySerialTransportHandler GetTransportHandler(NorleNo.Common.Transport.Settings.ICySerialSettings settings);
		NorleNo.Common.Base.CyErr ApplySerialSettings(NorleNo.Common.Transport.Settings.ICySerialSettings settings);
		#endregion
	}
}
