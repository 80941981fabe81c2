/*
 * Holds membership of the integers 0 to size-1 as bits in a BitArray. The indexer and GetAt, SetAt
 * and ClearAt read or write single bits, and enumeration yields the indices that are set.
 */
using System.Collections;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A fixed-size set of small integers; enumerates the members in increasing order.
    /// </summary>
    public class CyBitSet : IEnumerable<int>
    {
        private readonly BitArray m_bits;

        /// <summary>
        /// The size is fixed, and an index outside 0 to size-1 makes BitArray throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public CyBitSet(int size)
        {
            m_bits = new BitArray(size);
        }

        public bool this[int index]
        {
            get { return m_bits[index]; }
            set { m_bits[index] = value; }
        }

        public bool GetAt(int index)
        {
            return m_bits[index];
        }

        public void SetAt(int index, bool value)
        {
            m_bits[index] = value;
        }

        public void ClearAt(int index)
        {
            m_bits[index] = false;
        }

        public IEnumerator<int> GetEnumerator()
        {
            // Scans every bit on each enumeration. For example, size 6 with bits 1 and 4 set
            // yields 1 and then 4, and an empty set yields nothing.
            for (int i = 0; i < m_bits.Length; i++)
            {
                if (m_bits[i])
                {
                    yield return i;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
