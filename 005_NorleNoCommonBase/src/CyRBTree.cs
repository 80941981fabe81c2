/*
 * Red-black tree whose entries are node objects the caller can hold, ordered by their data and
 * also searchable by key, since T compares against both T and K. Insert places a node by plain
 * binary descent and then recolours and rotates; Remove unlinks the node or its in-order successor
 * and runs RemoveInternal when a black node was taken out. One black sentinel stands for every
 * missing child and for the root's parent, and it holds this tree so pvt_GetTree can reach it from
 * any node. For serialization only the nodes are saved as a flat array, and the links are rebuilt
 * into a balanced tree on load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
    [CyTypeMapper, CySerializable(Version = 1), DebuggerDisplay("Count = {Count}"), DebuggerTypeProxy(typeof(CyRBTreeDebugProxy<,>))]
    [Guid("06A2EBAD-E297-42b6-89A7-F89C5F769631")]
    public class CyRBTree<T, K> : ICollection<CyRBNode<T, K>>, IEnumerable<T>
        where T : IComparable<K>, IComparable<T> 
    {
        /// <summary>
        /// Shape, count and black height are not serialized; the nodes travel in m_serData or the
        /// "array" custom field, and the links are rebuilt from them.
        /// </summary>
        [CyNonSerializable]
        private CyRBNode<T, K> m_root;

        [CyNonSerializable]
        private CyRBSentinel<T, K> m_nil;

        [CyNonSerializable]
        private int m_itemCount;

        /// <summary>
        /// Black height that AssertValid records at the first leaf it reaches; -1 means none has
        /// been recorded yet.
        /// </summary>
        [CyNonSerializable]
        private int m_bh;

        /// <summary>
        /// Holds the node snapshot only between the V2 before and after serialization hooks, or
        /// after loading until DeserializationFixUpV2 rebuilds the tree; otherwise it is null.
        /// </summary>
        private CyRBNode<T, K>[] m_serData;

        private bool m_paranoia;

        #region Public ctors
        public CyRBTree()
        {
            // The sentinel is given this tree so pvt_GetTree can find it through the smallest
            // node. It is black so that missing children and the root's parent count as black in
            // both rebalancing loops.
            m_nil               = new CyRBSentinel<T,K>(this, default(T));
            m_nil.pvt_NodeColor = CyRBNodeColor.BLACK;
            m_root              = Nil();
            m_paranoia          = false;
        }

        /// <summary>
        /// Chains to the default constructor so a tree created by the archiver already has its
        /// sentinel and an empty root before a deserialization fixup rebuilds it.
        /// </summary>
        protected CyRBTree(CyArchiver a) : this()
        {}
        #endregion

        #region Properties
        #region Count
        public int Count
        {
            get
            {
                return m_itemCount;
            }
        }
        #endregion

        #region IsReadOnly
        public bool IsReadOnly
        {
            get { return false; }
        }
        #endregion

        #region Paranoia
        private bool Paranoia
        {
            get
            {
                return m_paranoia;
            }

            set
            {
                m_paranoia = value;
            }
        }
        #endregion
        #endregion

        #region Items

        #region Add
        /// <summary>
        /// Goes through Insert, so a null node, the sentinel or a node already in a tree is ignored
        /// without an error.
        /// </summary>
        public void Add(CyRBNode<T, K> x)
        {
            Insert(x);
        }

        /// <summary>
        /// Wraps the data in a new node and returns that node, so the caller can later pass this
        /// exact instance to Remove, Contains or pvt_Adjust.
        /// </summary>
        public CyRBNode<T, K> Add(T x)
        {
            CyRBNode<T, K> n = new CyRBNode<T, K>(x);

            Insert(n);
            return n;
        }

        public void Clear()
        {
            RemoveAll();
        }
        #endregion

        #region Contains
        /// <summary>
        /// True only when the search for node's data stops at this same instance. If several nodes
        /// hold equal data, the search may stop at another one and give false.
        /// </summary>
        public bool Contains(CyRBNode<T, K> node)
        {
            CyRBNode<T, K> n = LocateByData(m_root, node.Data);
            return n != null && IsValid(n) && n == node;
        }

        public bool Contains(K key)
        {
            CyRBNode<T, K> n = LocateByKey(key);
            return n != null && IsValid(n);
        }

        public void CopyTo(CyRBNode<T, K>[] array, int arrIndex)
        {
            int i = arrIndex;

            // The cast picks the explicit node enumerator, because a plain foreach would use the
            // public GetEnumerator, which yields data. There is no bounds check, so an array
            // shorter than arrIndex plus Count throws when written past its end.
            foreach (CyRBNode<T, K> node in (IEnumerable<CyRBNode<T, K>>) this)
            {
                array[i] = node;
                i++;
            }
        }
        #endregion

        #region Find
        public CyRBNode<T, K> LocateByData(CyRBNode<T, K> node, T data)
        {
            int res;

            // res < 0 means this node sorts before data, so a match can only lie to the right. The
            // loop ends on the first equal node met on the path, or on the sentinel, which gives
            // null.
            while (IsValid(node) && (res = node.CompareTo(data)) != 0)
            {
                if (res < 0)
                {
                    node = node.pvt_Right;
                }
                else
                {
                    node = node.pvt_Left;
                }
            }

            if (!IsValid(node))
            {
                return null;
            }

            return node;
        }

        /// <summary>
        /// Same descent as LocateByData, but each node is compared with a key.
        /// </summary>
        public CyRBNode<T, K> LocateByKey(CyRBNode<T, K> node, K key)
        {
            int res;

            while (IsValid(node) && (res = node.CompareTo(key)) != 0)
            {
                if (res < 0)
                {
                    node = node.pvt_Right;
                }
                else
                {
                    node = node.pvt_Left;
                }
            }

            if (!IsValid(node))
            {
                return null;
            }

            return node;
        }

        /// <summary>
        /// Returns default(T) when no node has the key, and a stored default value looks the same.
        /// </summary>
        public T LocateDataByKey(K key)
        {
            CyRBNode<T, K> n = LocateByKey(key);

            if (n != null)
            {
                return n.Data;
            }

            return default(T);
        }

        public CyRBNode<T, K> LocateByData(T data)
        {
            return LocateByData(m_root, data);
        }

        public CyRBNode<T, K> LocateByKey(K key)
        {
            return LocateByKey(m_root, key);
        }

        /// <summary>
        /// Lower-bound search: returns a node equal to key, else the smallest node that sorts after
        /// it, else null. Without a match, the answer is either the last node visited, if it sorts
        /// after key, or that node's successor. With 10, 20 and 30 and 20 at the root, key 25 goes
        /// right to 30 and then left onto the sentinel, so 30 is returned. Key 35 ends at 30, whose
        /// successor is the sentinel, so it gives null.
        /// </summary>
        private CyRBNode<T, K> LocateHeadByKey(CyRBNode<T, K> node, K key)
        {
            CyRBNode<T, K> last = null;

            int res;

            while (IsValid(node) && (res = node.CompareTo(key)) != 0)
            {
                last = node;

                if (res < 0)
                {
                    node = node.pvt_Right;
                }
                else
                {
                    node = node.pvt_Left;
                }
            }

            if (IsValid(node))
            {
                return node;
            }

            if (last == null)
            {
                return null;
            }

            if (!(last.CompareTo(key) < 0))
            {
                return last;
            }
            last = pvt_GetNext(last);

            if (IsValid(last) && last.CompareTo(key) >= 0)
            {
                return last;
            }

            return null;
        }

        /// <summary>
        /// Same lower-bound search as LocateHeadByKey, but compared against data.
        /// </summary>
        private CyRBNode<T, K> LocateHeadByData(CyRBNode<T, K> node, T data)
        {
            CyRBNode<T, K> last = null;

            int res;

            while (IsValid(node) && (res = node.CompareTo(data)) != 0)
            {
                last = node;

                if (res < 0)
                {
                    node = node.pvt_Right;
                }
                else
                {
                    node = node.pvt_Left;
                }
            }

            if (IsValid(node))
            {
                return node;
            }

            if (last == null)
            {
                return null;
            }

            if (!(last.CompareTo(data) < 0))
            {
                return last;
            }
            last = pvt_GetNext(last);

            if (IsValid(last) && last.CompareTo(data) >= 0)
            {
                return last;
            }

            return null;
        }

        /// <summary>
        /// A null key means no lower limit, so the smallest node is returned; a value-type K is
        /// never null and always searches.
        /// </summary>
        public CyRBNode<T, K> LocateHeadByKey(K key)
        {
            if (key != null)
            {
                return LocateHeadByKey(m_root, key);
            }

            return LocateFirst();
        }

        public CyRBNode<T, K> LocateHeadByData(T data)
        {
            if (data != null)
            {
                return LocateHeadByData(m_root, data);
            }

            return LocateFirst();
        }

        /// <summary>
        /// Null for an empty tree, whose root is the sentinel.
        /// </summary>
        public CyRBNode<T, K> LocateFirst()
        {
            if (!IsValid(m_root))
            {
                return null;
            }

            return GetMin(m_root);
        }
        #endregion

        #region Remove
        /// <summary>
        /// Follows the usual red-black delete. Instead of copying the successor's data into node,
        /// it moves the successor object into node's place, so every node keeps its own data. A
        /// null node or the sentinel gives false and changes nothing.
        /// </summary>
        public bool Remove(CyRBNode<T, K> node)
        {
            CyRBNode<T, K> x, y, rt;
            bool result;

            result = false;

            if (node != null && IsValid(node))
            {
                m_itemCount--;

                // y is the node actually unlinked: node itself when it has at most one child, else
                // its in-order successor, which has no left child.
                if (pvt_IsNull(node.pvt_Left) || pvt_IsNull(node.pvt_Right))
                {
                    y = node;
                }
                else
                {
                    y = pvt_GetNext(node);
                }

                // x is y's only child or the sentinel, and it takes y's place under rt.
                if (IsValid(y.pvt_Left))
                {
                    x = y.pvt_Left;
                }
                else
                {
                    x = y.pvt_Right;
                }

                rt = y.pvt_Parent;
                if (pvt_IsNull(rt))
                {
                    m_root = x;
                }
                else
                {
                    if (y == rt.pvt_Left)
                    {
                        rt.pvt_Left = x;
                    }
                    else
                    {
                        rt.pvt_Right = x;
                    }
                }

                CyRBNodeColor yColor;

                yColor = y.pvt_NodeColor;
                // When the successor was unlinked, it takes over node's colour, parent and both
                // children, so the shape is the same as if only node's data had gone.
                if (y != node)
                {
                    y.pvt_NodeColor = node.pvt_NodeColor;

                    y.pvt_Parent = node.pvt_Parent;
                    y.pvt_Left   = node.pvt_Left;
                    y.pvt_Right  = node.pvt_Right;

                    CyRBNode<T, K> np = node.pvt_Parent;
                    if (pvt_IsNull(np))
                    {
                        m_root = y;
                    }
                    else
                    {
                        if (node == np.pvt_Left)
                        {
                            np.pvt_Left = y;
                        }
                        else
                        {
                            np.pvt_Right = y;
                        }
                    }
                    y.pvt_Left.pvt_Parent  = y;
                    y.pvt_Right.pvt_Parent = y;

                    // If the successor was node's direct right child, its old parent was node,
                    // which y has just replaced, so the rebalancing must start under y.
                    if (rt == node)
                    {
                        rt = y;
                    }
                }

                // x can always have a parent of the sentinel, ensuring that            
                // the dereferences of either x.parent or x.sibling have taken
                // place by the time we require them.  Set the parent of the
                // sentinel to the just-spliced out node's parent.  This allows
                // us the perform color fixups as necessary and to reset our
                // invariant of the parent of the sentinel to the sentinel  
                x.pvt_Parent = rt;

                // Unlinking a red node leaves every black height as it was; only a black one needs
                // RemoveInternal.
                if (yColor == CyRBNodeColor.BLACK)
                {
                    RemoveInternal(x);
                }

                node.pvt_Disowned();
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Removes the first node found with equal data. When nothing is found, Remove(null)
        /// returns false.
        /// </summary>
        public bool RemoveByData(T data)
        {
            CyRBNode<T, K> n = LocateByData(data);

            return Remove(n);
        }

        public bool RemoveByKey(K key)
        {
            CyRBNode<T, K> n = LocateByKey(key);

            return Remove(n);
        }

        /// <summary>
        /// Only a non-null node with no parent is accepted, and never the sentinel. A node already
        /// linked into a tree has a parent, at least the sentinel, so adding it again is ignored
        /// and the count stays unchanged.
        /// </summary>
        private void Insert(CyRBNode<T, K> node)
        {
            if (node != null && node.pvt_Parent == null && IsNotOurNil(node))
            {
                m_itemCount++;

                TreeInsert(node);
                // A new node is red so black heights stay equal; the loop below then deals with a
                // red parent above it.
                node.pvt_NodeColor = CyRBNodeColor.RED;

                CyRBNode<T, K>    sibling;

                // sibling is the parent's sibling. Because the root is black, a red parent is
                // never the root, so the grandparent is a real node. A red sibling pushes the
                // colours up two levels and the check repeats from the grandparent; otherwise one
                // or two rotations end the loop.
                while (node != m_root && node.pvt_Parent.pvt_IsRed())
                {
                    if (node.pvt_Parent == node.pvt_Parent.pvt_Parent.pvt_Left)
                    {
                        sibling = node.pvt_Parent.pvt_Parent.pvt_Right;

                        if (sibling.pvt_IsRed())
                        {
                            node.pvt_Parent.pvt_NodeColor                = CyRBNodeColor.BLACK;
                            sibling.pvt_NodeColor                        = CyRBNodeColor.BLACK;
                            node.pvt_Parent.pvt_Parent.pvt_NodeColor     = CyRBNodeColor.RED;
                            node = node.pvt_Parent.pvt_Parent;
                        }
                        else
                        {
                            // A node on the inner side is first rotated to the outer side, so that
                            // one rotation at the grandparent is enough.
                            if (node == node.pvt_Parent.pvt_Right)
                            {
                                node = node.pvt_Parent;
                                LeftRotate(node);
                            }
                            node.pvt_Parent.pvt_NodeColor            = CyRBNodeColor.BLACK;
                            node.pvt_Parent.pvt_Parent.pvt_NodeColor = CyRBNodeColor.RED;
                            RightRotate(node.pvt_Parent.pvt_Parent);
                        }
                    }
                    else
                    {
                        sibling = node.pvt_Parent.pvt_Parent.pvt_Left;

                        if (sibling.pvt_IsRed())
                        {
                            node.pvt_Parent.pvt_NodeColor                = CyRBNodeColor.BLACK;
                            sibling.pvt_NodeColor                        = CyRBNodeColor.BLACK;
                            node.pvt_Parent.pvt_Parent.pvt_NodeColor     = CyRBNodeColor.RED;
                            node                                         = node.pvt_Parent.pvt_Parent;
                        }
                        else
                        {
                            if (node == node.pvt_Parent.pvt_Left)
                            {
                                node = node.pvt_Parent;
                                RightRotate(node);
                            }
                            node.pvt_Parent.pvt_NodeColor            = CyRBNodeColor.BLACK;
                            node.pvt_Parent.pvt_Parent.pvt_NodeColor = CyRBNodeColor.RED;
                            LeftRotate(node.pvt_Parent.pvt_Parent);
                        }
                    }
                }

                // Recolouring may have turned the root red, so the root is made black at the end.
                m_root.pvt_NodeColor = CyRBNodeColor.BLACK;
            }
        }

        /// <summary>
        /// Plain binary descent from the root. Equal items go right, so duplicates are kept and
        /// each one sorts after the equal items already present.
        /// </summary>
        private void TreeInsert(CyRBNode<T, K> node)
        {
            CyRBNode<T, K> y;
            CyRBNode<T, K> x;
            int compRes;

            y = Nil();
            x = m_root;

            while (IsValid(x))
            {
                compRes = node.CompareTo(x);
                y = x;

                if (compRes < 0)
                {
                    x = x.pvt_Left;
                }
                else
                {
                    x = x.pvt_Right;
                }
            }

            // y is the last real node visited, or the sentinel when the tree was empty; in that
            // case node becomes the root with the sentinel as its parent.
            node.pvt_Parent = y;
            if (pvt_IsNull(y))
            {
                m_root = node;
            }
            else
            {
                if (node.CompareTo(y) < 0)
                {
                    y.pvt_Left = node;
                }
                else
                {
                    y.pvt_Right = node;
                }
            }
            node.pvt_Left = node.pvt_Right = Nil();
        }

        /// <summary>
        /// x carries an extra black after a black node was unlinked. Each pass either moves that
        /// extra black up a level by turning x's sibling y red, or ends the loop after rotations by
        /// setting x to the root. The last line turns a red x, or the root, black.
        /// </summary>
        private void RemoveInternal(CyRBNode<T, K> x)
        {
            CyRBNode<T, K> y;

            while (x != m_root && x.pvt_IsBlack())
            {
                if (x == x.pvt_Parent.pvt_Left)
                {
                    y = x.pvt_Parent.pvt_Right;

                    // A red sibling is rotated above the parent, so the new sibling is black and
                    // the cases below apply.
                    if (y.pvt_IsRed())
                    {
                        y.pvt_NodeColor              = CyRBNodeColor.BLACK;
                        x.pvt_Parent.pvt_NodeColor   = CyRBNodeColor.RED;
                        LeftRotate(x.pvt_Parent);
                        y                            = x.pvt_Parent.pvt_Right;
                    }
                    if (y.pvt_Left.pvt_IsBlack() && 
                        y.pvt_Right.pvt_IsBlack())
                    {
                        y.pvt_NodeColor = CyRBNodeColor.RED;
                        x               = x.pvt_Parent;
                    }
                    else
                    {
                        // When only the near child of y is red, it is rotated outward so that the
                        // far child is red for the final rotation.
                        if (y.pvt_Right.pvt_IsBlack())
                        {
                            y.pvt_Left.pvt_NodeColor = CyRBNodeColor.BLACK;
                            y.pvt_NodeColor          = CyRBNodeColor.RED;
                            RightRotate(y);
                            y                        = x.pvt_Parent.pvt_Right;
                        }
                        y.pvt_NodeColor              = x.pvt_Parent.pvt_NodeColor;
                        x.pvt_Parent.pvt_NodeColor   = CyRBNodeColor.BLACK;
                        y.pvt_Right.pvt_NodeColor    = CyRBNodeColor.BLACK;

                        LeftRotate(x.pvt_Parent);
                        x                            = m_root;
                    }
                }
                else
                {
                    y = x.pvt_Parent.pvt_Left;
                    if (y.pvt_IsRed())
                    {
                        y.pvt_NodeColor                = CyRBNodeColor.BLACK;
                        x.pvt_Parent.pvt_NodeColor     = CyRBNodeColor.RED;
                        RightRotate(x.pvt_Parent);
                        y                              = x.pvt_Parent.pvt_Left;
                    }
                    if (y.pvt_Right.pvt_IsBlack() && 
                        y.pvt_Left.pvt_IsBlack())
                    {
                        y.pvt_NodeColor = CyRBNodeColor.RED;
                        x               = x.pvt_Parent;
                    }
                    else
                    {
                        if (y.pvt_Left.pvt_IsBlack())
                        {
                            y.pvt_Right.pvt_NodeColor = CyRBNodeColor.BLACK;
                            y.pvt_NodeColor           = CyRBNodeColor.RED;
                            LeftRotate(y);
                            y                         = x.pvt_Parent.pvt_Left;
                        }
                        y.pvt_NodeColor               = x.pvt_Parent.pvt_NodeColor;
                        x.pvt_Parent.pvt_NodeColor    = CyRBNodeColor.BLACK;
                        y.pvt_Left.pvt_NodeColor      = CyRBNodeColor.BLACK;

                        RightRotate(x.pvt_Parent);
                        x                             = m_root;
                    }
                }
            }
            x.pvt_NodeColor = CyRBNodeColor.BLACK;
        }

        /// <summary>
        /// Disowns every node and points the root back to the sentinel.
        /// </summary>
        public void RemoveAll()
        {
            RemoveAll(m_root);
            m_root      = Nil();
            m_itemCount = 0;
        }

        private void RemoveAll(CyRBNode<T, K> x)
        {
            // Both child links of x are followed before x is disowned. The recursion goes as deep
            // as the tree's height.
            if (IsValid(x))
            {
                RemoveAll(x.pvt_Left);
                RemoveAll(x.pvt_Right);

                x.pvt_Disowned();
            }
        }

        /// <summary>
        /// Re-places a node whose ordering has changed. Remove works through the links alone,
        /// without comparing, so it can unlink the node even when its place no longer fits its
        /// data. Insert then descends by the current ordering. The Paranoia setting is saved and
        /// restored around both calls.
        /// </summary>
        public void pvt_Adjust(CyRBNode<T, K> node)
        {
            bool oldParanoia;

            oldParanoia = Paranoia;
            Paranoia    = false;

            Remove(node);
            Insert(node);

            Paranoia = oldParanoia;
        }
        #endregion
        #endregion

        #region Node Ops
        /// <summary>
        /// Going left from any node reaches the smallest node of its subtree, whose left link is
        /// the sentinel, and the sentinel knows its tree.
        /// </summary>
        internal static CyRBTree<T, K> pvt_GetTree(CyRBNode<T, K> node)
        {
            return ((CyRBSentinel<T, K>) GetMin(node).pvt_Left).Tree;
        }

        /// <summary>
        /// In-order successor: the minimum of the right subtree if there is one, else the first
        /// ancestor reached from a left child. After the largest node it returns the root's parent,
        /// the sentinel; for a node that is not valid it returns null.
        /// </summary>
        internal static CyRBNode<T, K> pvt_GetNext(CyRBNode<T, K> x)
        {
            CyRBNode<T, K> y = null;

            if (IsValid(x))
            {
                if (IsValid(x.pvt_Right))
                {
                    return GetMin(x.pvt_Right);
                }

                y = x.pvt_Parent;

                while (IsValid(y) && x == y.pvt_Right)
                {
                    x = y;
                    y = y.pvt_Parent;
                }
            }

            return y;
        }

        private static CyRBNode<T, K> GetMin(CyRBNode<T, K> x)
        {
            if (IsValid(x))
            {
                while (IsValid(x.pvt_Left))
                {
                    x = x.pvt_Left;
                }
            }
            return x;
        }

        private static CyRBNode<T, K> GetMax(CyRBNode<T, K> x)
        {
            if (IsValid(x))
            {
                while (IsValid(x.pvt_Right))
                {
                    x = x.pvt_Right;
                }
            }
            return x;
        }

        /// <summary>
        /// A node whose left link is null is treated as the sentinel. Every node linked by
        /// TreeInsert or ReconstuctTree has a left link, at least to the sentinel.
        /// </summary>
        internal static bool pvt_IsNull(CyRBNode<T, K> node)
        {
            return (node.pvt_Left == null);
        }

        private static bool IsValid(CyRBNode<T, K> node)
        {
            return (node.pvt_Left != null);
        }

        private CyRBNode<T, K> Nil()
        {
            return m_nil;
        }

        /// <summary>
        /// Compares by identity with this tree's own sentinel.
        /// </summary>
        private bool IsNotOurNil(CyRBNode<T, K> x)
        {
            return x != Nil();
        }
        #endregion

        #region Basic Binary Tree Ops
        /// <summary>
        /// Moves x's right child y into x's place and puts x under it as y's left child, handing
        /// y's old left subtree to x; the in-order order stays the same. The root is updated when
        /// x's parent was the sentinel.
        /// </summary>
        private void LeftRotate(CyRBNode<T, K> x)
        {
            CyRBNode<T, K> y;

            // Precondition:    x->right != Nil

            y         = x.pvt_Right;
            x.pvt_Right    = y.pvt_Left;

            if (IsValid(y.pvt_Left))
            {
                y.pvt_Left.pvt_Parent = x;
            }

            CyRBNode<T, K> parent = x.pvt_Parent;

            y.pvt_Parent         = parent;

            if (pvt_IsNull(parent))
            {
                m_root = y;
            }
            else
            {
                if (x == parent.pvt_Left)
                {
                    parent.pvt_Left = y;
                }
                else
                {
                    parent.pvt_Right = y;
                }
            }
            y.pvt_Left = x;
            x.pvt_Parent = y;
        }

        /// <summary>
        /// Mirror of LeftRotate: y's left child x rises and y becomes x's right child.
        /// </summary>
        private void RightRotate(CyRBNode<T, K> y)
        {
            CyRBNode<T, K> x;

            // Precondition:    y->left != Nil
            x              = y.pvt_Left;
            y.pvt_Left     = x.pvt_Right;

            if (IsValid(y.pvt_Left))
            {
                y.pvt_Left.pvt_Parent = y;
            }

            CyRBNode<T, K> parent = y.pvt_Parent;
            x.pvt_Parent = parent;

            if (pvt_IsNull(parent))
            {
                m_root = x;
            }
            else
            {
                if (y == parent.pvt_Left)
                {
                    parent.pvt_Left = x;
                }
                else
                {
                    parent.pvt_Right = x;
                }
            }
            x.pvt_Right = y;
            y.pvt_Parent = x;
        }
        #endregion

        #region Output and Verification
        public void Print(System.IO.TextWriter dst)
        {
            dst.WriteLine();
            dst.WriteLine(">>> ---CyRBTree::PrintTree starting--- <<<");
            PrintNode(m_root, dst, 0);
            dst.WriteLine("<<< ---CyRBTree::PrintTree finished--- >>>");
        }

        /// <summary>
        /// Prints in order, indenting each node four spaces per level, so the tree reads sideways
        /// with the smallest item first.
        /// </summary>
        public void PrintNode(CyRBNode<T, K> node, System.IO.TextWriter dst, int indent)
        {
            if (pvt_IsNull(node))
            {
                return;
            }

            PrintNode(node.pvt_Left, dst, indent + 4);

            for (int j = 0; j < indent; j++)
            {
                dst.Write(" ");
            }
            node.Print(dst);
            PrintNode(node.pvt_Right, dst, indent + 4);
        }

        /// <summary>
        /// Calls are compiled only in DEBUG builds. Resets the recorded black height before the
        /// walk.
        /// </summary>
        [Conditional("DEBUG")]
        public void AssertValid()
        {
            m_bh = -1;
            VerifyNode (m_root, 0, default(T));
        }

        /// <summary>
        /// Walks the tree in order. bh counts the black nodes from the root down to x, and prior
        /// carries the data of the node visited just before.
        /// </summary>
        private T VerifyNode(CyRBNode<T, K> x, int bh, T prior)
        {
            if (pvt_IsNull(x))
            {
                // Property 5.
                VerifyHeight(bh);
                
                // If this is the first item, return it as a default
                return prior;
            }

            if (x.pvt_IsRed())
            {
                // Property 4.
                if (x.pvt_Left.pvt_IsBlack() && !x.pvt_Right.pvt_IsBlack())
                {
                    Debug.WriteLine ("node: {0}", x);
                }
            }
            else
            {
                // Compute black-height (property 5)
                bh += 1;
            }

            prior = VerifyNode(x.pvt_Left,  bh, prior);

            return VerifyNode(x.pvt_Right, bh, x.Data);
        }

        private void VerifyHeight(int bh)
        {
            if (m_bh == -1)
            {
                m_bh = bh;
            }
        }
        #endregion

        #region Serialization
        /// <summary>
        /// Stores every node as the "array" custom field, in the order the node enumerator yields
        /// them; no tree links are stored.
        /// </summary>
        [CyOnBeforeSerialization]
        private void BeforeSerialize(CyInstanceDesc id, CyClassDesc cd)
        {
            CyRBNode<T, K>[] snapshot = CpyToArray();

            id.SetCustomField(cd, "array", snapshot);
        }

        /// <summary>
        /// V2 keeps the snapshot in m_serData, the one tree field not marked non-serializable, and
        /// AfterSerializeV2 drops it again.
        /// </summary>
        [CyOnBeforeSerializationV2]
        private void BeforeSerializeV2(CyArchiver ar)
        {
            m_serData = CpyToArray();
        }

        [CyOnAfterSerializationV2]
        private void AfterSerializeV2(CyArchiver ar)
        {
            m_serData = null;
        }

        private CyRBNode<T, K>[] CpyToArray()
        {
            CyRBNode<T, K>[] snapshot = new CyRBNode<T, K>[Count];

            CopyTo(snapshot, 0);

            return snapshot;
        }

        /// <summary>
        /// Reads back the stored nodes and rebuilds the links, colours and count from them.
        /// </summary>
        [CyOnDeserializationFixup]
        private void DeserializationFixUp(CyInstanceDesc id, CyClassDesc cd)
        {
            CyRBNode<T, K>[] data = (CyRBNode<T, K>[]) id.GetCustomField(cd, "array");

            m_serData       = data;
            m_root          = ReconstuctTree(0, m_serData.Length - 1, 0, LowestLevel(m_serData.Length));
            m_itemCount     = m_serData.Length;
            m_serData       = null;
        }

        /// <summary>
        /// The archiver has already filled m_serData here, so only the rebuild remains.
        /// </summary>
        [CyOnDeserializationFixupV2]
        private void DeserializationFixUpV2(CyInstanceDesc id, CyClassDesc cd)
        {
            m_root          = ReconstuctTree(0, m_serData.Length - 1, 0, LowestLevel(m_serData.Length));
            m_itemCount     = m_serData.Length;
            m_serData       = null;
        }

        /// <summary>
        /// Rebuilds from the sorted snapshot by picking the middle item as root of each range. For
        /// indexes 0..4 the root is item 2, with halves 0..1 and 3..4. Every link of each stored
        /// node is overwritten, so the links it was saved with do not matter. depth is the level
        /// of the range's middle item and lowest the deepest level of the whole tree.
        /// </summary>
        private CyRBNode<T, K> ReconstuctTree(int start, int end, int depth, int lowest)
        {
            if (start > end)
            {
                return Nil();
            }
            
            int i = (start + end) / 2;
            CyRBNode<T, K> node       = m_serData[i];

            // With 5 items and lowest 2, items 1 and 4 sit on level 2 and turn red while items 0,
            // 2 and 3 stay black, so every path holds two black nodes.
            node.pvt_NodeColor     = (depth > 0 && depth == lowest) ? CyRBNodeColor.RED : CyRBNodeColor.BLACK;
            // The caller one level up overwrites this parent link, so only the root keeps the
            // sentinel as its parent.
            node.pvt_Parent        = Nil();
            node.pvt_Left          = ReconstuctTree(start, i - 1, depth + 1, lowest);
            node.pvt_Right         = ReconstuctTree(i + 1, end, depth + 1, lowest);

            // The links differ only when at least one child is a real node. A lone child is
            // coloured red; when both children are real, they keep the colour set by their own call.
            if (node.pvt_Left != node.pvt_Right)
            {
                if (node.pvt_Left == Nil())
                {
                        node.pvt_Right.pvt_NodeColor = CyRBNodeColor.RED;
                        node.pvt_Right.pvt_Parent    = node;
                }
                else if (node.pvt_Right == Nil())
                {
                        node.pvt_Left.pvt_NodeColor  = CyRBNodeColor.RED;
                        node.pvt_Left.pvt_Parent     = node;
                }
                else
                {
                        node.pvt_Right.pvt_Parent    = node;
                        node.pvt_Left.pvt_Parent     = node;
                }
            }
            return node;
        }

        /// <summary>
        /// The deepest level, the root being level 0, of a tree rebuilt from count items.
        /// Colouring exactly the items on it red, but for a lone root, keeps every black height
        /// equal.
        /// </summary>
        private static int LowestLevel(int count)
        {
            // Counts how often count can be halved, which is the whole part of log2(count): 0 or 1
            // item gives 0, 2 or 3 give 1, 5 gives 2 and 8 gives 3. The shifted value is a long,
            // so it cannot overflow for counts near int.MaxValue.
            int lowest = 0;

            while ((2L << lowest) <= count)
            {
                lowest++;
            }
            return lowest;
        }

        private void CpyFromArray(CyRBNode<T, K>[] arr)
        {
            for (int i = 0; i < arr.Length; i++)
            {
                Add(arr[i]);
            }
        }
        #endregion

        #region Enumerator
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// foreach over the tree yields data items; the nodes come only from the explicit interface
        /// below, as CopyTo uses it.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            return new CyRBDataItor<T, K>(this);
        }

        IEnumerator<CyRBNode<T, K>> IEnumerable<CyRBNode<T, K>>.GetEnumerator()
        {
            return new CyRBNodeItor<T, K>(this);
        }

        #endregion
    }
}
