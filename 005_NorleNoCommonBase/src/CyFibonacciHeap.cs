using System;

namespace NorleNo.Common.Base
{
   /// <summary>
   /// A Fibonacci min-heap of data values ordered by a double key.
   /// An optional delegate chooses on which side of the minimum node
   /// new root nodes are added.
   /// </summary>
   public class CyFibonacciHeap<T>
   {
      /// <summary>
      /// Negative infinity sorts below every real key, so a node set to it is sure to become the
      /// minimum before removal.
      /// </summary>
      const double RESERVED_KEY_VAL      = double.NegativeInfinity;
      /// <summary>
      /// Rounded down from the golden ratio, so the log base is a little smaller and the degree
      /// bound comes out a little larger.
      /// </summary>
      const double GOLDEN_RATIO_CONSERVATIVE = 1.618;
      
      public enum FibHeapDir
      {
         LEFT,
         RIGHT
      }
      CyFibHeapNode<T> m_min;
      int              m_count;
      Func<T, T, FibHeapDir> m_chooseDir;
      public int Count { get{ return m_count; } }

      /// <summary>
      /// Count and min start at their defaults; Clear is not called so the delegate is kept.
      /// </summary>
      public CyFibonacciHeap(Func<T, T, FibHeapDir> chooseDir)
      {
         this.m_chooseDir = chooseDir;
      }

      public CyFibonacciHeap()
      {
         Clear();
      }

      public void Clear()
      {
         m_min    = null;
         m_count  = 0;
         // Clear also drops the direction delegate, so new roots go on the left-side path
         // afterwards.
         m_chooseDir = null;
      }

      int MaxDegreeBound(int n)
      {  //Golden Ratio Conservative
         // Example: n = 10 gives ceil(log 10 / log 1.618), which is 5.
         return (int)Math.Ceiling(Math.Log(n, GOLDEN_RATIO_CONSERVATIVE));
      }

      /// <summary>
      /// Inserts a key/data (FibHeapNode) pair into the data structure.
      /// </summary>
      /// <param name="key">The value for the key.</param>
      /// <param name="val">The data value.</param>
      /// <returns>The newly created, and inserted, FibHeapNode</returns>
      public virtual CyFibHeapNode<T> AddNode(double key, T val)
      {
         CyFibHeapNode<T> n = new CyFibHeapNode<T>();
         n.Key = key;
         n.Data = val;
         this.Insert(n);

         return n; 
      }

      /// <summary>
      /// Inserts a node into the root list and adjusts the min pointer if necessary.
      /// </summary>
      /// <param name="node">The node to insert into the FibonacciHeap</param>
      public void Insert(CyFibHeapNode<T> node)
      {
         // Every link field is reset so a node that was extracted earlier can be inserted again.
         node.Parent = null;
         node.Child = null;
         node.Marked = false;
         node.Degree = 0;
         node.Left = node;
         node.Right = node;
         node.IsInHeap = true;
         this.AddNodeToRootList(node);
         
         // If there is no min or this guy is the new min...
         if (m_min == null || (node.Key < m_min.Key))
         {
            m_min = node;
         }
         m_count++;
      }

      public void Union(CyFibonacciHeap<T> other)
      {
         // The other heap is not emptied, so its nodes are then shared by both heaps.
         if (this.m_min != null && other.m_min != null)
         {
            // Splice the root lists of both heaps together at their min nodes
            this.m_min.Right.Left         = other.m_min.Left;
            other.m_min.Left.Right        = this.m_min.Right;
            this.m_min.Right = other.m_min;
            other.m_min.Left = this.m_min;
         }

         // Take the other's min if it is smaller
         if (this.m_min == null || (other.m_min != null && other.m_min.Key < this.m_min.Key))
         {
            this.m_min = other.m_min;
         }
         m_count += other.m_count;
      }

      /// <summary>
      /// Deletes node from the heap by decreasing its key to the minimum
      /// possible value and extracting the minimum.
      /// </summary>
      /// <param name="node">The node to be remove from the FibonacciHeap</param>
      public void Delete(CyFibHeapNode<T> node)
      {
         this.pvt_DecreaseKey(node, RESERVED_KEY_VAL);
         this.ExtractMin();
      }

      /// <summary>
      /// Removes the smallest element from the heap
      /// </summary>
      /// <returns>The smallest element.</returns>
      public CyFibHeapNode<T> ExtractMin()
      {
         CyFibHeapNode<T> z = m_min;
         if (z != null)
         {
            // Move every child of z onto the root list
            while (z.Child != null)
            {
               CyFibHeapNode<T> x = z.Child;
               // A child whose right link points to itself is the last one left in the child list.
               if (x.Right == x)
               { 
                  // ONLY CHILD CASE
                  z.Child = null;
               }
               else  // Another child was available
               { 
                  z.Child = x.Right;

                  // Snip out this guy.
                  CyFibonacciHeap<T>.RemoveNodeFromList(x);
               }

               // The child list is reset by the root-list insertion, which rewrites both links of
               // x.
               this.AddNodeToRootList(x);
               x.Parent = null; 
            }

            // remove z from the root list
            CyFibonacciHeap<T>.RemoveNodeFromList(z);

            // After removal z still points at its old neighbours, so z.Right == z only when z was
            // alone.
            if (z.Right == z)
            {
               // z was the only root, so the heap is empty
               m_min = null;
            }
            else
            {
               // Any remaining root will do as a starting point because Consolidate picks the real
               // minimum.
               m_min = z.Right;
               // restructure and compact the tree: finds the new m_min
               this.Consolidate();
            }

            // Decrement the count
            m_count--;
         }

         // flag the node as not being in the heap
         if (z != null) z.IsInHeap = false;

         return z;
      }

      private static void RemoveNodeFromList(CyFibHeapNode<T> cur)
      {  // Remove cur from the list it is in
         cur.Left.Right = cur.Right;
         cur.Right.Left = cur.Left;
      }

      /// <summary>
      /// Consolidate root list trees having the same degree, making the root list pair wise unique,
      /// then find a new m_min.
      /// </summary>
      private void Consolidate()
      {
         // Fewer than two nodes need no linking; m_min was already set to the only remaining root.
         if (m_count < 2) return;
         // The array needs one slot per possible degree, from 0 up to this bound.
         int upperBound = MaxDegreeBound(m_count);

         // A is indexed by degree
         CyFibHeapNode<T>[] A = new CyFibHeapNode<T>[upperBound + 1];

         // The walk starts at m_min and stops after the node that was on its left, so each
         // original root is visited once.
         CyFibHeapNode<T> startNode  = m_min.Left;
         CyFibHeapNode<T> w          = m_min;
         CyFibHeapNode<T> endNode;
         do
         {
            var x    = w;
            // The next node is read before any linking, because linking x moves it out of the root
            // list.
            endNode  = x;
            
            // Step onto the next node in the list
            w = x.Right;
            int d = x.Degree;
            while (A[d] != null)
            {
               CyFibHeapNode<T> y = A[d];
               // The root with the larger key becomes the child, which keeps the min-heap order.
               if (x.Key > y.Key)
               { 
                  // Ensure x has the smaller key. yes this is min-heap
                  y = x;
                  x = A[d];
               }
               HeapLink(y, x);
               A[d] = null;
               d++;
            }
            // At most one tree per degree stays in the array once the inner loop ends.
            A[d] = x;
         } while (endNode != startNode);

         // Find the new min among the remaining roots
         m_min = null;
         for (int i=0; i<=upperBound; i++)
         {
            if (A[i] != null) 
            {
               if (m_min == null || A[i].Key < m_min.Key)
               {
                  m_min = A[i];
               }
            }
         }
      }

      /// <summary>
      /// Heap-tree root linking step: removes child from the root list and
      /// makes it a child of parent.
      /// </summary>
      /// <param name="child"></param>
      /// <param name="parent"></param>
      private void HeapLink(CyFibHeapNode<T> child, CyFibHeapNode<T> parent)
      {
         // remove the child from the root list...
         CyFibonacciHeap<T>.RemoveNodeFromList(child);

         // A new only child gets its own circular list.
         if (parent.Child == null)
         {
            child.Left = child;
            child.Right = child;
            parent.Child = child;
         }
         // if the list contains at least one child...
         else
         {
            // put the child in this list.
            child.Right = parent.Child.Right;
            child.Left = parent.Child;
            parent.Child.Right.Left = child;
            parent.Child.Right = child;
         }

         child.Parent = parent;

         // A degree of a node is the count of children from n
         parent.Degree += 1;
         // A node that has just been linked starts unmarked.
         child.Marked = false;
      }

      /// <summary>
      /// Changes the key of a node, decreasing or increasing it.
      /// </summary>
      /// <param name="node"></param>
      /// <param name="key"></param>
      public void ChangeKey(CyFibHeapNode<T> node, double key)
      {

         // A lower or equal key is an ordinary decrease.
         if (node.Key >= key)
         {
            this.pvt_DecreaseKey(node,key);
         }
         else if (m_min == node)
         {
            // When the minimum grows, it is extracted and reinserted so a new minimum is found.
            this.pvt_DecreaseKey(node, RESERVED_KEY_VAL);
            this.ExtractMin();
            node.Key = key;
            this.Insert(node);
         }
         else
         {
            // Any other node is cut out to the root list with the reserved key and its children are
            // moved there too; then its real key is restored and the old minimum is put back.
            CyFibHeapNode<T> saveNode = m_min;
            this.pvt_DecreaseKey(node, RESERVED_KEY_VAL);
            while (node.Child != null)
            {
               Cut(node.Child, node);
            }
            node.Key = key;
            m_min = saveNode;
         }
      }

      public void DecreaseKey(CyFibHeapNode<T> node, double key)
      {
         this.pvt_DecreaseKey(node, key);
      }
      
      private void pvt_DecreaseKey(CyFibHeapNode<T> node, double key)
      {
         node.Key = key;
         CyFibHeapNode<T> parent = node.Parent;
         // A cut is needed only when the new key breaks heap order against the parent.
         if (parent != null && node.Key < parent.Key)
         {
            Cut(node, parent);
            CascadingCut(parent);
         }
         // This needs a non-empty heap; m_min is dereferenced without a check.
         if (node.Key < m_min.Key)
         {
            m_min = node;
         }
      }

      private void Cut(CyFibHeapNode<T> node, CyFibHeapNode<T> parent)
      {
         node.Marked = false;
         parent.Degree -= 1;
         // A node whose left link is itself is the only child of the parent.
         if (node.Left == node)
         {
            parent.Child = null;
         }
         else
         {
            // The parent's child pointer moves away from the node before the node leaves the list.
            parent.Child = node.Left;
            CyFibonacciHeap<T>.RemoveNodeFromList(node);
         }
         // move the node from the child list of parent to the root list
         AddNodeToRootList(node);
      }

      /// <summary>
      /// Adds a node to the root list, on the side of m_min chosen by the
      /// direction delegate (left side if there is none).
      /// </summary>
      /// <param name="node"></param>
      private void AddNodeToRootList(CyFibHeapNode<T> node)
      {
         // no parent is guaranteed to be root node.
         node.Parent = null;
         if (m_min == null)
         {
            // the node is the only thing in the root list
            node.Left = node;
            node.Right = node;
         }
         else if (m_chooseDir == null || (m_chooseDir(m_min.Data, node.Data) == FibHeapDir.LEFT))
         {
            node.Left = m_min;
            node.Right = m_min.Right;
            node.Left.Right = node;
            node.Right.Left = node;
         }
         // add the node to the left of m_min
         else
         {
            // This branch puts the node to the left of m_min.
            node.Right = m_min;
            node.Left = m_min.Left;
            node.Left.Right = node;
            node.Right.Left = node;
         }
      }


      /// <summary>
      /// The cascading-cut step: a marked node is cut from its parent and
      /// the cut continues upwards; an unmarked node is marked.
      /// </summary>
      /// <param name="node"></param>
      private void CascadingCut(CyFibHeapNode<T> node)
      {
         CyFibHeapNode<T> parent = node.Parent;
         if (parent != null)
         {
            // A second child loss for a marked node moves it to the root list as well, and the
            // check goes on up through the parent.
            if (node.Marked == true)
            {
               Cut(node, parent);
               CascadingCut(parent);
            }
            else node.Marked = true;
         }
      }

   } // End class FibonacciHeap
}
