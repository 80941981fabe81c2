/*
 * SPI channel. Unlike the serial channel, its SendPacket names an ICySpiTarget, and ICySpiSettings
 * can either build a transport handler or be applied directly.
 */
namespace NorleNo.Common.Transport
{
    public interface ICySpiChannel : IBrinoVexChannel
    {
        #region Methods

        NorleNo.Common.Base.CyErr SendPacket(NorleNo.Common.Transport.CySpiPacket packet, ICySpiTarget target);
        NorleNo.Common.Transport.DataTransfer.CySpiTransportHandler GetTransportHandler(NorleNo.Common.Transport.Settings.ICySpiSettings settings);
        NorleNo.Common.Base.CyErr ApplySpiSettings(NorleNo.Common.Transport.Settings.ICySpiSettings settings);

        #endregion
    }
}
