/*
 * A one-byte packet parameter. GetBytes returns a new single-element array holding Value.
 */
namespace NorleNo.Common.Transport
{
    /// <summary>
    /// A single byte parameter.
    /// </summary>
    public class CyBlePacketParamByte : ICyBlePacketParam
    {
        /// <summary>
        /// Matches the length of the array returned by GetBytes.
        /// </summary>
        public const int SIZE = 1;

        public readonly byte Value;

        public CyBlePacketParamByte(byte value)
        {
            Value = value;
        }

        public byte[] GetBytes()
        {
            return new byte[] { Value };
        }
    }
}
