using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// I2C channel that sends packets to a given target device.
    /// </summary>
    public interface ICyI2cChannel : IBrinoVexChannel
    {
        /// <summary>
        /// Sends a packet to the target.
        /// </summary>
        /// <param name="target">The device to send the packet to.</param>
        /// <param name="packet">The packet to send to the device.</param>
        /// <returns emsg="Returns a value indicating whether or not the request was successfull."></returns>
        CyErr SendPacket(ICyI2cTarget target, CyI2cPacket packet);

        /// <summary>
        /// The transport handler and the applied settings both use ICyI2cSettings.
        /// </summary>
        DataTransfer.CyI2cTransportHandler GetTransportHandler(Settings.ICyI2cSettings settings);
        CyErr ApplyI2cSettings(Settings.ICyI2cSettings settings);
    }
}
