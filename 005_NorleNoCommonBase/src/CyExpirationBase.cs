/*
 * Abstract base holding a constant string and an internal helper that XORs two byte arrays bit by
 * bit.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;



namespace NorleNo.Common.Base
{
	public abstract class CyExpirationBase
	{
		protected const string NeverExpiresCode = "PCISBASW";

        /// <summary>
        /// Both arrays must be the same length, since BitArray.Xor throws otherwise; the result has
        /// the left array's length.
        /// </summary>
        internal static byte[] ExclusiveOrBytes(byte[] leftByteArr, byte[] rightByteArr)
        {
			System.Collections.BitArray leftBit = new System.Collections.BitArray ( leftByteArr );
			System.Collections.BitArray rightBit = new System.Collections.BitArray ( rightByteArr );
			System.Collections.BitArray cipherBit  = leftBit.Xor ( rightBit );
			byte [] newbytes = new byte[leftByteArr.Length];
			cipherBit.CopyTo ( newbytes, 0);

			// Return
			return ( newbytes );
        }
	}
}
