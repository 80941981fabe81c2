using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Gives objects consecutive ids, from the first id on, in the order they are added; the
    /// reader of an archive adds in the writer's order, so ids match on both sides.
    /// </summary>
    public class CyIdMap<T>
    {
        private readonly Dictionary<T, int> m_ids;
        private readonly List<T> m_objs = new List<T>();
        private readonly int m_firstId;

        /// <param name="firstId">The id of the first object added.</param>
        /// <param name="byReference">Whether objects are told apart by reference rather than Equals.</param>
        public CyIdMap(int firstId, bool byReference)
        {
            m_firstId = firstId;
            m_ids = byReference ? new Dictionary<T, int>(new CyRefComparer()) : new Dictionary<T, int>();
        }

        /// <summary>
        /// The object's id, or -1 when it has none.
        /// </summary>
        public int this[T obj]
        {
            get
            {
                int id;
                return m_ids.TryGetValue(obj, out id) ? id : -1;
            }
        }

        public void Add(T obj, out int id)
        {
            id = m_firstId + m_objs.Count;
            m_objs.Add(obj);
            m_ids.Add(obj, id);
        }

        public void Add(T obj)
        {
            int id;
            Add(obj, out id);
        }

        /// <summary>
        /// The object of the id, or default when there is none.
        /// </summary>
        public T GetKeyById(int id)
        {
            int i = id - m_firstId;
            return i >= 0 && i < m_objs.Count ? m_objs[i] : default(T);
        }

        private class CyRefComparer : IEqualityComparer<T>
        {
            public bool Equals(T x, T y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(T obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
