/*
 * Ordered list of rows at one level of a tree: the top level when ParentRow is null, otherwise one
 * row's children. Inserting a row stamps it with this level's parent and table and tells the
 * table. Removing a row tells the table before and after, then detaches the row. Add and Sort keep
 * a placeholder row last, and Sort recurses through every child collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// The rows of a table (ParentRow null) or the child rows of one row. Rows added here get the
    /// collection's table and parent; the table hears of each add and remove.
    /// </summary>
    public class CyTableViewRowCollection : IEnumerable<CyTableViewRow>
    {
        private CyTableViewBase m_owningTable;
        private readonly CyTableViewRow m_parentRow;
        private readonly List<CyTableViewRow> m_rows = new List<CyTableViewRow>();

        public CyTableViewRowCollection(CyTableViewBase table, CyTableViewRow parentRow)
        {
            m_owningTable = table;
            m_parentRow = parentRow;
        }

        public CyTableViewRow ParentRow
        {
            get { return m_parentRow; }
        }

        public CyTableViewBase OwningTable
        {
            get { return m_owningTable; }
            internal set
            {
                m_owningTable = value;
                // Reassigning the table updates only these rows directly; the table itself is not
                // notified.
                foreach (CyTableViewRow row in m_rows)
                {
                    row.OwningTable = value;
                }
            }
        }

        public int Count
        {
            get { return m_rows.Count; }
        }

        public CyTableViewRow this[int index]
        {
            get { return m_rows[index]; }
        }

        /// <summary>
        /// Adds at the end, but ahead of the table's add-row placeholder.
        /// </summary>
        public void Add(CyTableViewRow row)
        {
            int index = m_rows.Count;
            // Example: with rows A, B and placeholder P, adding C picks index 2, giving A, B, C,
            // P. Adding a placeholder goes after P.
            if (index > 0 && m_rows[index - 1].IsPlaceholder && !row.IsPlaceholder)
            {
                index--;
            }
            Insert(index, row);
        }

        public void AddRange(IEnumerable<CyTableViewRow> rows)
        {
            foreach (CyTableViewRow row in rows)
            {
                Add(row);
            }
        }

        public void Insert(int index, CyTableViewRow row)
        {
            // A row still listed in any collection, this one included, cannot be inserted again
            // until it is removed.
            if (row.OwningCollection != null && row.OwningCollection.Contains(row))
            {
                throw new InvalidOperationException("The row already belongs to a collection.");
            }
            m_rows.Insert(index, row);
            // Rows are attached only after going into the list, so the table's OnRowAdded sees
            // them in place.
            row.ParentRow = m_parentRow;
            row.OwningTable = m_owningTable;
            if (m_owningTable != null)
            {
                m_owningTable.OnRowAdded(new CyTableViewRowCollectionEventArgs(this, row));
            }
        }

        public bool Remove(CyTableViewRow row)
        {
            int index = m_rows.IndexOf(row);
            if (index < 0)
            {
                return false;
            }
            RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            CyTableViewRow row = m_rows[index];
            // The table is read once, so the same table gets both notifications. OnRowPreRemoved
            // runs while the row is still listed and attached.
            CyTableViewBase table = m_owningTable;
            CyTableViewRowCollectionEventArgs e = new CyTableViewRowCollectionEventArgs(this, row);
            if (table != null)
            {
                table.OnRowPreRemoved(e);
            }
            m_rows.RemoveAt(index);
            row.OwningTable = null;
            row.ParentRow = null;
            if (table != null)
            {
                table.OnRowRemoved(e);
            }
        }

        public void Clear()
        {
            if (m_owningTable != null)
            {
                m_owningTable.SuspendBoundsUpdates();
            }
            // Removing from the end keeps the remaining indices valid, and the table holds bounds
            // updates until every row is gone.
            for (int i = m_rows.Count - 1; i >= 0; i--)
            {
                RemoveAt(i);
            }
            if (m_owningTable != null)
            {
                m_owningTable.ResumeBoundsUpdates();
            }
        }

        public int IndexOf(CyTableViewRow row)
        {
            return m_rows.IndexOf(row);
        }

        public bool Contains(CyTableViewRow row)
        {
            return m_rows.Contains(row);
        }

        public CyTableViewRow GetNextItem(CyTableViewRow row)
        {
            int index = m_rows.IndexOf(row);
            // Null when the row is last or not in this collection.
            return index >= 0 && index + 1 < m_rows.Count ? m_rows[index + 1] : null;
        }

        public CyTableViewRow GetPreviousItem(CyTableViewRow row)
        {
            int index = m_rows.IndexOf(row);
            // IndexOf gives -1 for a missing row, so a missing row and the first row both give
            // null.
            return index > 0 ? m_rows[index - 1] : null;
        }

        /// <summary>
        /// Sorts this collection and all below it; placeholders stay at the end.
        /// </summary>
        internal void Sort(Comparison<CyTableViewRow> comparison)
        {
            // Placeholders are lifted out and later appended in their original order, so sorting
            // never moves them among the data rows.
            List<CyTableViewRow> placeholders = m_rows.FindAll(r => r.IsPlaceholder);
            m_rows.RemoveAll(r => r.IsPlaceholder);
            CyTableViewRow[] rows = m_rows.ToArray();
            // A stable sort: rows that compare equal keep their order.
            int[] keys = new int[rows.Length];
            for (int i = 0; i < keys.Length; i++)
            {
                keys[i] = i;
            }
            // Array.Sort is not stable, so ties fall back to the original index. Example: X=2,
            // Y=1, Z=2 sorted by value gives Y, X, Z, with X ahead of Z because 0 < 2.
            Array.Sort(keys, (a, b) =>
            {
                int c = comparison(rows[a], rows[b]);
                return c != 0 ? c : a.CompareTo(b);
            });
            m_rows.Clear();
            foreach (int k in keys)
            {
                m_rows.Add(rows[k]);
            }
            m_rows.AddRange(placeholders);
            foreach (CyTableViewRow row in m_rows)
            {
                // Every row's children, including those of placeholders, are sorted with the same
                // comparison.
                row.Rows.Sort(comparison);
            }
        }

        public IEnumerator<CyTableViewRow> GetEnumerator()
        {
            return m_rows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
