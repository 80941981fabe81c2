using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Parser stack whose index counts from the top: this[0] is the item pushed last.
    /// </summary>
    public class stack<T>
    {
        private List<T> m_items = new List<T>();

        public T this[int i]
        {
            get { return m_items[m_items.Count - 1 - i]; }
        }

        public void push(T item)
        {
            m_items.Add(item);
        }

        /// <summary>
        /// Removes the top count items.
        /// </summary>
        public void pop(int count)
        {
            m_items.RemoveRange(m_items.Count - count, count);
        }
    }
}
