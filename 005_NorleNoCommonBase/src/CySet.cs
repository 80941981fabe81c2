using System;
using System.Collections.Generic;
using System.Collections;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A container which holds a set of unique items.
    /// </summary>
    [CySerializable(Version=1)]
    public class CySet<T> : ICyEnumerable<T>, IList<T>
    {
        /// <summary>
        /// Get the number of items in the set.
        /// </summary>
        public int Count
        {
            get { return m_vec.Count; }
        }

        /// <summary>
        /// The sets are never read only.
        /// </summary>
        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Get the value at the specified index. See GetEnumerator to loop
        /// through all the values in the set.
        /// </summary>
        public T this[int index]
        {
            get { return m_vec[index]; }
            // The setter bypasses the uniqueness check in Add, so assigning a value already held
            // elsewhere leaves a duplicate in the set.
            set { m_vec[index] = value; }
        }


        /// <summary>
        /// Default Constructor. Creates an empty set.
        /// </summary>
        public CySet()
        {
            m_vec = new CyVector<T>();
        }


        /// <summary>
        /// Serialization constructor.
        /// </summary>
        protected CySet(CyArchiver ar)
        {
        }


        /// <summary>
        /// This is a deep clone method which creates a separate copy of the set.
        /// </summary>
        public static CySet<Tval> Clone<Tval>(CySet<Tval> incoming) where Tval : ICyCloneable<Tval>
        {
            CySet<Tval> s = new CySet<Tval>();
            // The items are cloned by CyVector.Clone, which is why Tval must be ICyCloneable.
            s.m_vec = CyVector<Tval>.Clone(incoming.m_vec);
            return s;
        }


        /// <summary>
        /// This function is used by copiers. I figure if they want access to the members
        /// directly, just let them have them.
        /// </summary>
        public CyVector<T> GetInternalVectorRepresentation()
        {
            // Callers get the live vector, so any change they make, including adding a duplicate,
            // goes straight into the set.
            return m_vec;
        }


        /// <summary>
        /// Return a type safe enumeration of the set.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            return m_vec.GetEnumerator();
        }


        /// <summary>
        /// Return an enumeration of the set. This is a bit stupid. We could
        /// probably have just one implementation of enumeration where this
        /// returns a non-type safe enumeration and IEnumerable<T>::GetEnumerator
        /// returns a type safe enumeration.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_vec.GetEnumerator();
        }


        /// <summary>
        /// Add the item to the set. This function performs no actions if
        /// the element alrady exists.
        /// </summary>
        public void Add(T item)
        {
            // Contains is a linear search, so Add is O(n) and filling a set of n items one by one
            // costs O(n^2).
            if (m_vec.Contains(item))
            {
                return;
            }

            m_vec.Add(item);
        }


        /// <summary>
        /// Clear the contents of the set.
        /// </summary>
        public void Clear()
        {
            m_vec.Clear();
        }


        /// <summary>
        /// Test if the set contains the specified item.
        /// </summary>
        public bool Contains(T item)
        {
            return m_vec.Contains(item);
        }


        /// <summary>
        /// This function copies the values in the set to the specified array.
        /// </summary>
        public void CopyTo(T[] array, int arrayIndex)
        {
            m_vec.CopyTo(array, arrayIndex);
        }


        /// <summary>
        /// Remove the specified element from the set.
        /// </summary>
        /// <returns>true if the element exists, false otherwise.</returns>
        public bool Remove(T item)
        {
            // Only the first match is removed, which is enough while every item was added through
            // Add.
            int idx = m_vec.IndexOf(item);
            if (idx != -1)
            {
                RemoveAt(idx);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Find an item in the set and return its index. The return value is
        /// meaningless outside the context of this class.
        /// </summary>
        public int IndexOf(T item)
        {
            return m_vec.IndexOf(item);
        }

        #region IList<T> Members


        /// <summary>
        /// See the IndexOf function.
        /// </summary>
        public void Insert(int index, T item)
        {
            // Insert does not check for duplicates either; only Add and AddRange keep the items
            // unique.
            m_vec.Insert(index, item);
        }


        /// <summary>
        /// Remove the value at the specified index from the set.
        /// This function is O(n) where n is the number of items.
        /// </summary>
        public void RemoveAt(int index)
        {
            m_vec.RemoveAt(index);
        }


        /// <summary>
        /// Fast vesion of RemoveAt. This function places the last item in the
        /// hole and reduces the size by one. This function is O(1).
        /// </summary>
        public void RemoveAtFast(int index)
        {
            // The last item moves into the hole, so the order of the remaining items changes. With
            // items A B C D, RemoveAtFast(1) leaves A D C.
            m_vec[index] = m_vec[m_vec.Count - 1];
            // When index is the last slot, the line above copies the item onto itself and this
            // removes it, so that case still works.
            m_vec.RemoveAt(m_vec.Count - 1);
        }
        #endregion


        /// <summary>
        /// Add the list of elements to the set.
        /// </summary>
        public void AddRange(IEnumerable<T> list)
        {
            foreach (T t in list)
            {
                // Each item goes through Add, so duplicates within the list or already in the set
                // are skipped.
                Add(t);
            }
        }


        private CyVector<T> m_vec;
    }
}
