using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// ISSP channel that sends packets to a given target device.
    /// </summary>
    public interface ICyIsspChannel : IBrinoVexChannel
    {
        /// <summary>
        /// Sends a packet to the target.
        /// </summary>
        /// <param name="target">The device to send the packet to.</param>
        /// <param name="packet">The packet to send to the device.</param>
        /// <returns emsg="Returns a value indicating whether or not the request was successfull."></returns>
        CyErr SendPacket(ICyIsspTarget target, CyIsspPacket packet);
    }
}
