/*
 * Contract for any value that can serialize itself into its packet bytes.
 */
namespace NorleNo.Common.Transport
{
    public interface ICyBlePacketParam
    {
        byte[] GetBytes();
    }
}
