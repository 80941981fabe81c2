using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    // Vectors can't override Equals() since they can't know that its
    // elements are safe to compare with "==" - e.g., what if T is a float?
    // Instead, this class provides a way for collections to use vectors as keys.
    public class CyVectorValueEqualityComparator<T> : EqualityComparer<CyVector<T>>
    {
        /// <summary>
        /// Two vectors are equal when they are the same reference, or when x is non-null and
        /// ValueEquals(y) holds.
        /// </summary>
        public override bool Equals(CyVector<T> x, CyVector<T> y)
        {
            return Object.ReferenceEquals(x, y) ||
                (x != null && x.ValueEquals(y));
        }

        /// <summary>
        /// XOR of element hashes ignores order, so vectors holding the same elements in any order
        /// hash alike; for example {1,2} and {2,1} both give 3.
        /// </summary>
        public override int GetHashCode(CyVector<T> obj)
        {
            int hash = 0;

            foreach (T t in obj)
            {
                hash = hash ^ t.GetHashCode();
            }

            return hash;
        }
    }
}
