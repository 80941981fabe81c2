/*
 * USB channel that sends packet sequences to an ICyUsbTarget, builds a transport handler from
 * ICyUsbSettings, and reports its input and output buffer sizes. Unlike the serial and SPI
 * channels, it has no method to apply settings directly.
 */
namespace NorleNo.Common.Transport
{
    #region Interface

    public interface ICyUsbChannel : IBrinoVexChannel
    {
        #region Methods

        NorleNo.Common.Base.CyErr SendPacket(ICyUsbTarget target, System.Collections.Generic.IEnumerable<NorleNo.Common.Transport.CyUsbPacket> packets);
        NorleNo.Common.Transport.DataTransfer.CyUsbTransportHandler GetTransportHandler(NorleNo.Common.Transport.Settings.ICyUsbSettings settings);

        #endregion

        #region Properties
        int InputBufferSize { get; }
        int OutputBufferSize { get; }
        #endregion
    }

    #endregion
}
