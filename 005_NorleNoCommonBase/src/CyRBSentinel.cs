using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Red-black tree node that keeps a reference to its owning CyRBTree and starts with both child
    /// links set to null.
    /// </summary>
    class CyRBSentinel<T, K> : CyRBNode<T, K>
        where T : IComparable<K>, IComparable<T>
    {
        private CyRBTree<T, K> m_tree;

        public CyRBTree<T, K> Tree
        {
            get { return m_tree; }
        }

        public CyRBSentinel(CyRBTree<T, K> tree, T data)
            : base(data)
        {
            m_tree = tree;
            pvt_Left = null;
            pvt_Right = null;
        }
    }
}
