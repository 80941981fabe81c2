using System.Collections;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Walks the nodes of a red-black tree in key order.
    /// </summary>
    internal class CyRBNodeItor<T, K> : IEnumerator<CyRBNode<T, K>> where T : System.IComparable<K>, System.IComparable<T>
    {
        private readonly CyRBTree<T, K> m_tree;
        private CyRBNode<T, K> m_current;
        private bool m_started;

        public CyRBNodeItor(CyRBTree<T, K> tree)
        {
            m_tree = tree;
        }

        public CyRBNode<T, K> Current
        {
            get { return m_current; }
        }

        object IEnumerator.Current
        {
            get { return m_current; }
        }

        public bool MoveNext()
        {
            CyRBNode<T, K> next = m_started ? CyRBTree<T, K>.pvt_GetNext(m_current) : m_tree.LocateFirst();
            m_started = true;
            // The walk ends at the sentinel after the maximum, or at null.
            m_current = next != null && !CyRBTree<T, K>.pvt_IsNull(next) ? next : null;
            return m_current != null;
        }

        public void Reset()
        {
            m_current = null;
            m_started = false;
        }

        public void Dispose()
        {
        }
    }
}
