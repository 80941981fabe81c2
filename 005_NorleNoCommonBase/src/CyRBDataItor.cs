/*
 * Turns the tree's node enumeration into an enumeration of node data. Every call forwards to a
 * CyRBNodeItor built on the same tree, so order and Reset behaviour come from it.
 */
using System.Collections;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Walks the data of a red-black tree in key order.
    /// </summary>
    internal class CyRBDataItor<T, K> : IEnumerator<T> where T : System.IComparable<K>, System.IComparable<T>
    {
        private readonly CyRBNodeItor<T, K> m_nodes;

        public CyRBDataItor(CyRBTree<T, K> tree)
        {
            m_nodes = new CyRBNodeItor<T, K>(tree);
        }

        public T Current
        {
            // Reads Data of the current node, so it is valid only after MoveNext returned true.
            get { return m_nodes.Current.Data; }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            return m_nodes.MoveNext();
        }

        public void Reset()
        {
            m_nodes.Reset();
        }

        public void Dispose()
        {
        }
    }
}
