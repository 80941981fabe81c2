using System;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Conversions between 32-bit words and their bytes as the target's memory holds them, least
    /// significant byte first.
    /// </summary>
    public static class CyDebugUtil
    {
        /// <summary>
        /// Builds a word from the first four bytes (fewer bytes make a smaller number),
        /// least significant first.
        /// </summary>
        public static UInt32 CreateNumber(byte[] data)
        {
            UInt32 value = 0;
            for (int i = 0; i < data.Length && i < 4; i++)
            {
                value |= (UInt32)data[i] << (8 * i);
            }
            return value;
        }

        /// <summary>
        /// The four bytes of a word, least significant first; the inverse of CreateNumber.
        /// </summary>
        public static byte[] GetBytes(UInt32 value)
        {
            return new byte[] { (byte)value, (byte)(value >> 8), (byte)(value >> 16), (byte)(value >> 24) };
        }
    }
}
