using System;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Conversions between 32-bit words and their bytes, most significant byte first.
    /// </summary>
    public static class CyDebugUtil
    {
        /// <summary>
        /// Builds a word from the first four bytes (fewer bytes make a smaller number),
        /// most significant first.
        /// </summary>
        public static UInt32 CreateNumber(byte[] data)
        {
            UInt32 value = 0;
            for (int i = 0; i < data.Length && i < 4; i++)
            {
                value = (value << 8) | data[i];
            }
            return value;
        }

        /// <summary>
        /// The four bytes of a word, most significant first; the inverse of CreateNumber.
        /// </summary>
        public static byte[] GetBytes(UInt32 value)
        {
            return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }
    }
}
