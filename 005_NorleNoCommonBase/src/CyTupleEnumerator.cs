using System;
using System.Text;
using System.Collections;

namespace NorleNo.Common.Base {

    /// <summary>
    /// C# cast a 2 dim array as an ienumerable yields a 1d array.  This iterator yields 
    /// an int[] tuple for each iteration, incrementing the right-most dimension first. ex:     
    ///     tuple: {0, 0} {0, 1} {0, 2} {1, 0} {1, 1} {1, 2}
    ///     
    ///  Usage:
    ///     CyTupleEnumerator enumerator = new CyTupleEnumerator(bus.Dimensions);
    ///     foreach (int[] tuple in enumerator)
    ///     {
    ///     }
    /// </summary>
    public class CyTupleEnumerator : IEnumerator {
        private int[] m_dims;
        private int[] m_tuple;
        /// <summary>
        /// Any zero-length dimension means no index tuples at all, so MoveNext always returns
        /// false.
        /// </summary>
        private bool m_hasZeroDim;
        private bool m_isBefore;
        private bool m_isAfter;
        /// <summary>
        /// Gets the current value of an array (returned by enumerator).
        /// </summary>
        public Object Current {
            get {
                if (m_isBefore || m_isAfter)
                    throw new InvalidOperationException("Enumerator positioned before first element or after last element.");
                // The same array instance is returned on every step, so callers who keep a tuple
                // must copy it.
                return m_tuple;
            }
        }
        /// <summary>
        /// Constructor - takes dimension sizes to enumerate over (i.e. 2, 3, 3 for 3 dim array of ints with 2 elements in first dimension, 3 elements in each following dimension)
        /// </summary>
        /// <param name="dims">Dimension array.</param>
        public CyTupleEnumerator(int[] dims) {
            m_hasZeroDim = false;
            for (int i = 0; i < dims.Length; ++i) {
                if (dims[i] == 0) {
                    m_hasZeroDim = true;
                }
            }

            // Copied so later changes to the caller's array do not affect the enumeration.
            m_dims = (int[])dims.Clone();
            m_tuple = new int[m_dims.Length];
            Reset();
        }
        /// <summary>
        /// Create an enumerator for an array object.
        /// </summary>
        /// <param name="arr">An array object</param>
        /// <returns>An instance of tuple enumerator.</returns>
        public static CyTupleEnumerator Create(Array arr)
        {
            int[] dims = new int[arr.Rank];
            for (int r = 0; r < arr.Rank; ++r)
            {
                // Upper bound plus one equals the length only for zero-based arrays; a nonzero
                // lower bound gives a different count.
                dims[r] = arr.GetUpperBound(r) + 1;
            }

            return new CyTupleEnumerator(dims);
        }
        /// <summary>
        /// Returns a string representation of the array tuple.
        /// </summary>
        /// <returns>Current tuple.</returns>
        public override String ToString() {
            StringBuilder buf = new StringBuilder("( ");
            for (int i = 0; i < m_tuple.Length - 1; ++i) {
                buf.Append(m_tuple[i]).Append(", ");
            }
            // Assumes at least one dimension; a zero-rank tuple would index -1 and throw.
            buf.Append(m_tuple[m_tuple.Length - 1]).Append(")");
            return buf.ToString();
        }
        /// <summary>
        /// Advances the enumerator to the next element of the array.
        /// </summary>
        public bool MoveNext() {

            // special case when dimensionality is 0
            if (m_hasZeroDim)
                return false;

            // The first MoveNext only zeroes the tuple, so the first value yielded is all zeros.
            if (m_isBefore) {
                // initialize m_tuple with the first element - it was initialized  to -1 earlier
                // m_tuple is passed back to the caller and has to be initialized to 0
                for (int i = 0; i < m_tuple.Length; ++i) {
                    m_tuple[i] = 0;
                }
                m_isBefore = false;
                return true;
            }

            if (m_isAfter) {
                return false;
            }

            // Only the rightmost index is bumped; the loop below carries overflow leftward.
            // Example with dims {2,3}: {0,2} becomes {0,3}, then carries to {1,0}.
            m_tuple[m_tuple.Length - 1]++;
            int j;
            for (j = (m_dims.Length - 1); j >= 0; --j) {
                // Here is the layout for 2 dim IxJ
                // 
                // ( 0, 0) ( 0, 1) ( 0, 2) ( 0, 3) ( 0, 4) ( 0, 5)
                // ( 1, 0) ( 1, 1) ( 1, 2) ( 1, 3) ( 1, 4) ( 1, 5)

                // if this number hit 3, which is out of range on our example, say, for 2 dim,
                // then increment the last but one number, while resetting the last one.
                // other words, whenever one dimensioned value resets, advance the leftmost dim by one
                if (m_tuple[j] > m_dims[j] - 1) {

                    // Overflow in the leftmost dimension means every tuple has been yielded.
                    if (j == 0) {
                        // we just reset the left most dimension.  We are done.
                        m_isAfter = true;
                        return false;
                    }

                    m_tuple[j] = 0;
                    m_tuple[j - 1]++;
                }
            }
            return true;
        }
        /// <summary>
        /// Resets the enumerator to the first element of its argument array.
        /// </summary>
        public void Reset() {
            // hack: MoveNext() needs to know that we haven't progressed yet
            // this method is called by the constructor
            for (int i = 0; i < m_tuple.Length; ++i) {
                // -1 fills are only markers; m_isBefore is what MoveNext actually checks.
                m_tuple[i] = -1;
            }
            m_isBefore = true;
            m_isAfter = false;
        }
    }
}
