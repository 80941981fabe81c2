/*
 * Provides a mutable set of unique items stored as the keys of a CyDictionary whose values are
 * always true. Membership, counting, enumeration and copying all delegate to that dictionary and
 * its keys. Equality follows the comparer passed to the constructor, or the dictionary's default
 * when none is given. ExceptWith, IntersectWith and UnionWith change the set in place.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;


namespace NorleNo.Common.Base.Containers
{
    [Guid("e7c4f2ae-d385-4b54-a1b0-ba8bdea13cfc")]
    [CySerializable]
    [CyTypeMapperAttribute]
    public class CyHashSet<T> : ICollection<T>
    {
        /// <summary>
        /// The keys are the members; the bool values carry no information.
        /// </summary>
        private CyDictionary<T, bool> m_core;

        public int Count
        {
            get { return m_core.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        protected CyHashSet(CyArchiver ar)
        {
        }

        public CyHashSet()
        {
            m_core = new CyDictionary<T, bool>();
        }

        public CyHashSet(IEnumerable<T> collection)
            : this()
        {
            foreach (T item in collection)
            {
                Add(item);
            }
        }

        public CyHashSet(IEqualityComparer<T> comparer)
        {
            m_core = new CyDictionary<T, bool>(comparer);
        }

        public CyHashSet(IEnumerable<T> collection, IEqualityComparer<T> comparer)
            : this(comparer)
        {
            this.UnionWith(collection);
        }

        
        /// <summary>
        /// Returns false and leaves the set unchanged when an equal item is already present.
        /// </summary>
        public bool Add(T item)
        {
            if (!m_core.ContainsKey(item))
            {
                m_core.Add(item, true);
                return true;
            }
            else
                return false;
        }

        public bool Remove(T item)
        {
            return m_core.Remove(item);
        }

        /// <summary>
        /// Matches are collected first and removed in a second pass, so the key collection is not
        /// modified while it is being enumerated. The result counts only removals that succeeded.
        /// </summary>
        public int RemoveWhere(Predicate<T> match)
        {
            List<T> toRemove = new List<T>();
            foreach (T key in m_core.Keys)
            {
                if (match.Invoke(key))
                {
                    toRemove.Add(key);
                }
            }

            int count = 0;
            foreach (T item in toRemove)
            {
                if (m_core.Remove(item))
                {
                    count++;
                }
            }

            return count;
        }

        
        public void ExceptWith(IEnumerable<T> other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }
            if (m_core.Count == 0)
            {
                return;
            }
            // Removing items from this set while enumerating the same set would change the
            // collection under its own enumerator, so the self case becomes Clear.
            if (other == this)
            {
                this.Clear();
                return;
            }
            foreach (T item in other)
            {
                m_core.Remove(item);
            }
        }

        public void IntersectWith(IEnumerable<T> other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            if ((Count == 0) || (this == other))
            {
                return;
            }

            // Builds a new dictionary with the same comparer from the items of other that are
            // already members, then swaps it in, and duplicates in other collapse. For {1,2,3} and
            // [2,2,5] the result is {2}.
            CyDictionary<T, bool> dict = new CyDictionary<T, bool>(m_core.Comparer);
            foreach (T item in other)
            {
                if (m_core.ContainsKey(item))
                {
                    dict[item] = true;
                }
            }
            m_core = dict;
        }

        public void UnionWith(IEnumerable<T> other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            foreach (T item in other)
            {
                // The indexer overwrites instead of throwing, so items that are already present or
                // repeated in other are harmless.
                m_core[item] = true;
            }
        }



        public bool Contains(T item)
        {
            return m_core.ContainsKey(item);
        }

        public void Clear()
        {
            m_core.Clear();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return m_core.Keys.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_core.Keys.GetEnumerator();
        }


        public void CopyTo(T[] array, int arrayIndex)
        {
            m_core.Keys.CopyTo(array, arrayIndex);
        }
        void ICollection<T>.Add(T item)
        {
            Add(item);
        }
    }
}
