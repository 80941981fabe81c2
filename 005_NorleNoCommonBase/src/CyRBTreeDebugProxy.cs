using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace NorleNo.Common.Base
{
    // ============================================================
    // Class: CyRBTreeDebugProxy
    //
    // Description:
    //      A debugging proxy for the Red Black Tree
    //
    // ============================================================
    public class CyRBTreeDebugProxy<T, K>
            where T : IComparable<K>, IComparable<T>
    {
        private CyRBTree<T, K> m_tree;

        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public CyRBNode<T, K>[] Items
        {
            // Allocate an array to hold the entire copy of the tree
            //
            get
            {
                // Copies the tree into a fresh array on each debugger read, so the debugger shows
                // a snapshot that is not updated in place.
                CyRBNode<T, K>[] array = new CyRBNode<T, K>[m_tree.Count];
                m_tree.CopyTo(array, 0);
                return array;
            }
        }

        // Constructor that takes the tree as its argument
        //
        public CyRBTreeDebugProxy(CyRBTree<T, K> tree)
        {
            m_tree = tree;
        }
    }

}
