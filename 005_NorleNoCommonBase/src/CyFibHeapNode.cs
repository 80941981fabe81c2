/*
 * Node record for CyFibHeap: holds the stored data with a double key, links to left and right
 * siblings and to a parent and a child, the degree, a mark flag and an IsInHeap flag. Clear resets
 * every field to its default so a node carries no links or data afterwards.
 */
namespace NorleNo.Common.Base
{
    // This class is used by the CyFibHeap to store information about nodes stored in the
    // fibonacci heap.
    public class CyFibHeapNode<T>
    {
        private CyFibHeapNode<T> m_right;
        private CyFibHeapNode<T> m_left;
        private CyFibHeapNode<T> m_parent;
        private CyFibHeapNode<T> m_child;
        private int m_degree;
        private bool m_marked;
        private T m_data;
        private double m_key;
        private bool m_isInHeap;

        public CyFibHeapNode<T> Right
        {
            get { return m_right; }
            set { m_right = value; }
        }

        public CyFibHeapNode<T> Left
        {
            get { return m_left; }
            set { m_left = value; }
        }

        public CyFibHeapNode<T> Parent
        {
            get { return m_parent; }
            set { m_parent = value; }
        }

        public CyFibHeapNode<T> Child
        {
            get { return m_child; }
            set { m_child = value; }
        }

        public int Degree
        {
            get { return m_degree; }
            set { m_degree = value; }
        }

        public bool Marked
        {
            get { return m_marked; }
            set { m_marked = value; }
        }

        public T Data
        {
            get { return m_data; }
            set { m_data = value; }
        }

        public double Key
        {
            get { return m_key; }
            set { m_key = value; }
        }

        /// <summary>
        /// IsInHeap is internal, so only code in this assembly can read or set it, unlike the
        /// node's public properties.
        /// </summary>
        internal bool IsInHeap
        {
            get { return m_isInHeap; }
            set { m_isInHeap = value; }
        }

        public void Clear()
        {
            m_right = null;
            m_left = null;
            m_parent = null;
            m_child = null;
            m_degree = 0;
            m_marked = false;
            // Resetting Data to default(T) drops the node's reference to the stored item.
            m_data = default(T);
            m_key = 0;
            m_isInHeap = false;
        }
    }
}
