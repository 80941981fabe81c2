namespace NorleNo.Common.Base.Controls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using System.Linq;

    /// <summary>
    /// Provide data for Cy <see cref="CyTreeNodeCollection"/> events such as <see cref="CyTreeView.BeforeAction"/> and <see cref="CyTreeView.AfterAction"/> events.
    /// </summary>
    public class CyTreeViewEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the kind of action causing the <see cref="CyTreeView.BeforeAction"/> or <see cref="CyTreeView.AfterAction"/> event.
        /// </summary>
        /// <value>
        /// The type of action, as specified by the <see cref="CyTreeViewAction"/> enumeration.
        /// </value>
        public CyTreeViewAction Action { get; private set; }

        /// <summary>
        /// Gets the node involved in the Cy tree view event.
        /// </summary>
        /// <value>
        /// The <see cref="CyTreeNode"/> involved in the Cy tree view event.
        /// </value>
        public CyTreeNode Node { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyTreeViewEventArgs"/> class.
        /// </summary>
        public CyTreeViewEventArgs(CyTreeNode node, CyTreeViewAction action)
        {
            this.Node = node;
            this.Action = action;
        }
    }

    /// <summary>
    /// Represents a collection of <see cref="CyTreeNode"/> objects.
    /// </summary>
    [DebuggerDisplay("Count={Count}")]
    public class CyTreeNodeCollection : IList<CyTreeNode>
    {
        #region Variables
        private CyTreeView m_tree;
        #endregion

        #region Properties
        /// <summary>
        /// Gets the <see cref="CyTreeView"/> object that owns this collection.
        /// </summary>
        internal CyTreeView Tree
        {
            get
            {
                return m_tree;
            }
            private set
            {
                m_tree = value;

                // Notify the tree explicitly of descendant nodes.
                foreach (CyTreeNode childItem in this)
                {
                    // Assigning the child's Nodes.Tree runs this same setter on the child's
                    // collection, so attaching or detaching one collection walks the whole subtree
                    // below it.
                    childItem.Nodes.Tree = m_tree;
                    // On detach (null) only the propagation happens; row height, check-box display
                    // and image index keep the values they had while attached.
                    if (m_tree != null)
                    {
                        // The default image index is applied if the image index of the item is not in the image list.
                        childItem.Row.Height = m_tree.ItemHeight;
                        childItem.UpdateCheckBoxDisplay();
                        if (!m_tree.ImageList.ContainsIndex(childItem.ImageIndex))
                        {
                            childItem.ImageIndex = m_tree.DefaultImageIndex;
                        }
                    }
                }
            }
        }

        private CyTableViewRowCollection m_rowCollection;
        private CyTableViewRowCollection RowCollection
        {
            get { return m_rowCollection; }
            set { m_rowCollection = value; }
        }

        #region IList<CyTreeNode> Members

        /// <summary>
        /// Get the item at the specified index.
        /// </summary>
        /// <param name="index">
        /// The index of the Item to get.
        /// </param>
        /// <value>
        /// the item at the specified index.
        /// </value>
        public CyTreeNode this[int index]
        {
            get
            {
                return CyTreeView.GetNodeFrom(RowCollection[index]);
            }
            set
            {
                // Replacing an item removes the old node, which detaches its subtree, then inserts
                // the new one. With a sorted tree the Insert re-sorts, so the new node may not end
                // up at index.
                this.RemoveAt(index);
                this.Insert(index, value);
            }
        }

        /// <summary>
        /// Get the number of Items contained in the list.
        /// </summary>
        /// <value>
        /// the number of Items contained in the list.
        /// </value>
        public int Count
        {
            get
            {
                return RowCollection.Count;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the collection is read-only.
        /// </summary>
        /// <value>
        /// Always returns false.
        /// </value>
        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the item with the specified key from the collection.
        /// </summary>
        /// <param name="name">The <see cref="CyTreeNode.Name"/> of the item to find.</param>
        /// <returns>A <see cref="CyTreeNode"/> representing the item with the specified key, or <c>null</c> if the item with the specified key is not found.</returns>
        public CyTreeNode this[string name]
        {
            get
            {
                foreach (CyTreeNode curItem in this)
                {
                    // Linear scan in row order. The first node with a matching Name wins, so later
                    // duplicates cannot be reached by key. A null name matches a node whose Name
                    // is null.
                    if (curItem.Name == name) return curItem;
                }
                return null;
            }
        }
        #endregion
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new instance of <see cref="CyTreeNodeCollection"/> with the specified <see cref="CyTableViewRowCollection"/>.
        /// </summary>
        internal CyTreeNodeCollection(CyTableViewRowCollection collection)
            : this(null, collection) { }

        /// <summary>
        /// Creates a new instance of <see cref="CyTreeNodeCollection"/> with the specified <see cref="CyTreeView"/> and the specified <see cref="CyTableViewRowCollection"/>.
        /// </summary>
        internal CyTreeNodeCollection(CyTreeView tree, CyTableViewRowCollection collection)
        {
            // The field is set directly rather than through Tree, so constructing a collection
            // never walks or restyles the nodes already in the row collection.
            this.m_tree = tree;
            this.RowCollection = collection;
        }
        #endregion

        #region IList<CyTreeNode> Members

        ///<summary>
        /// Returns an enumerator that iterates through a collection.
        ///</summary>
        ///
        ///<returns>
        ///An <see cref="T:System.Collections.IEnumerator"></see> object that can be used to iterate through the collection.
        ///</returns>
        ///<filterpriority>1</filterpriority>
        public IEnumerator<CyTreeNode> GetEnumerator()
        {
            foreach (CyTableViewRow curRow in RowCollection)
            {
                yield return CyTreeView.GetNodeFrom(curRow);
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>An <see cref="IEnumerator"/> object that can be used to iterate through the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Returns index of the specified item.
        /// </summary>
        /// <param name="item">
        /// The Item to locate in the list.
        /// </param>
        /// <returns>
        /// the index of the specified item.
        /// </returns>
        public int IndexOf(CyTreeNode item)
        {
            // A null item throws a NullReferenceException when its Row is read.
            return RowCollection.IndexOf(item.Row);
        }

        /// <summary>
        /// Inserts the Item into the list at specified index.
        /// </summary>
        /// <param name="index">
        /// The index of the Item to insert.
        /// </param>
        /// <param name="item">
        /// The Item to insert into the list.
        /// </param>
        public void Insert(int index, CyTreeNode item)
        {
            // The row goes into the row collection before the node is attached, so when the
            // styling and sort below run, the node is already a member.
            RowCollection.Insert(index, item.Row);
            // Hands the owning tree, or null, down to the inserted node's own children so the
            // whole inserted subtree shares this collection's tree.
            item.Nodes.Tree = this.Tree;
            if (this.Tree != null)
            {
                // The default image index is applied if the image index of the item is not in the image list.
                item.Row.Height = m_tree.ItemHeight;
                item.UpdateCheckBoxDisplay();
                if (!m_tree.ImageList.ContainsIndex(item.ImageIndex))
                {
                    item.Row.ImageIndex = m_tree.DefaultImageIndex;
                }
            }
            // A sorted tree is re-sorted after every insert, so the final position can differ from
            // index. Add and AddRange go through here too.
            if (this.Tree != null && this.Tree.Sorted)
            {
                this.Tree.Sort();
            }
        }

        /// <summary>
        /// Removes the item at the specified index from the list.
        /// </summary>
        /// <param name="index">
        /// The index of the Item to remove.
        /// </param>
        public void RemoveAt(int index)
        {
            // The node is fetched before its row is removed, because afterwards that index points
            // at a different row or is out of range.
            CyTreeNode item = CyTreeView.GetNodeFrom(RowCollection[index]);
            RowCollection.RemoveAt(index);
            // Detaches the removed node's subtree from the tree, recursively through the Tree
            // setter.
            item.Nodes.Tree = null;
        }

        /// <summary>
        /// Adds a new <see cref="CyTreeNode"/> with the specified text to the collection.
        /// </summary>
        /// <param name="text">The <see cref="CyTreeNode.Text"/> of the new node to add to the collection.</param>
        public void Add(string text)
        {
            this.Add(new CyTreeNode(text));
        }

        /// <summary>
        /// Adds an item to the tree.
        /// </summary>
        /// <param name="item">The Item to add to the collection.</param>
        public void Add(CyTreeNode item)
        {
            // Appends at the end of the row collection, for example at index 3 when there are 3
            // rows; a sorted tree then moves it.
            this.Insert(this.RowCollection.Count, item);
        }

        /// <summary>
        /// Remove all elements from the collection.
        /// </summary>
        public void Clear()
        {
            // Nodes are collected first so the row collection is not modified while it is being
            // enumerated, and so they can still be detached after their rows are gone.
            List<CyTreeNode> itemsToRemove = new List<CyTreeNode>();
            foreach (CyTableViewRow curRow in this.RowCollection)
            {
                itemsToRemove.Add(CyTreeView.GetNodeFrom(curRow));
            }
            this.RowCollection.Clear();
            // Every former member loses its tree, along with all of its descendants.
            foreach (CyTreeNode curItem in itemsToRemove) curItem.Nodes.Tree = null;
        }

        /// <summary>
        /// Gets a value indicating whether the specified <see cref="CyTreeNode"/> is contained in the collection.
        /// </summary>
        /// <param name="item">The <see cref="CyTreeNode"/> to check for.</param>
        ///<returns>
        /// <c>true</c> if the specified <see cref="CyTreeNode"/> is contained in the collection; otherwise, <c>false</c>.
        ///</returns>
        public bool Contains(CyTreeNode item)
        {
            return RowCollection.Contains(CyTreeView.GetRowFrom(item));
        }

        /// <summary>
        /// Copies the elements of the tree node collection to an array.
        /// </summary>
        /// <param name="array">The destination array for the copied elements.</param>
        /// <param name="arrayIndex">The zero-based index in <paramref name="array"/> at which copying begins.</param>
        public void CopyTo(CyTreeNode[] array, int arrayIndex)
        {
            foreach (CyTreeNode curItem in this)
            {
                // There is no length check. If the array holds fewer than arrayIndex + Count
                // slots, an IndexOutOfRangeException is thrown after the earlier slots have
                // already been written.
                array[arrayIndex++] = curItem;
            }
        }

        /// <summary>
        /// Removes the specified item from the collection.
        /// </summary>
        /// <param name="item">The <see cref="CyTreeNode"/> to remove.</param>
        public bool Remove(CyTreeNode item)
        {
            // When the row is not in this collection nothing is detached and false is returned.
            bool result = RowCollection.Remove(item.Row);
            if (result)
            {
                item.Nodes.Tree = null;
            }
            return result;
        }

        /// <summary>
        /// Checks if the collection already contains an item with the specified key.
        /// </summary>
        /// <param name="name">The <see cref="CyTreeNode.Name"/> of the item to find.</param>
        ///<returns>
        /// <c>true</c> if the specified key matches an item in the collection; otherwise, <c>false</c>.
        ///</returns>
        public bool ContainsKey(string name)
        {
            CyTreeNode node = this[name];
            return (node != null);
        }
        /// <summary>
        /// Removes the item with the specified key from the collection.
        /// </summary>
        /// <param name="name">The <see cref="CyTreeNode.Name"/> of the item to remove.</param>
        public void RemoveByKey(string name)
        {
            // Only the first node with this name is removed; any duplicates stay.
            CyTreeNode node = this[name];
            if (node != null)
            {
                this.Remove(node);
            }
        }

        /// <summary>
        /// Adds a range of nodes to the tree node collection.
        /// </summary>
        /// <param name="nodes">An array of <see cref="CyTreeNode"/> objects representing the nodes to be added to the collection.</param>
        public void AddRange(CyTreeNode[] nodes)
        {
            // Nodes are added one at a time, so a sorted tree is re-sorted once per node. With 10
            // nodes that is 10 sorts.
            for (int i = 0; i < nodes.Length; i++)
            {
                CyTreeNode curNode = nodes[i];
                this.Add(curNode);
            }
        }
        #endregion
    }
}
