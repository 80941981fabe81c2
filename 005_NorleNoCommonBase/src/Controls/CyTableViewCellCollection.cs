/*
 * Holds the ordered cells of one row and ties each added cell to that row, its column position and
 * the owning table. Adding a cell asks the table to recompute all bounds. Changing the table later
 * passes the new table down to every cell without a bounds update.
 */
using System.Collections;
using System.Collections.Generic;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// The cells of one row. A row whose single cell spans all columns answers every column
    /// index with that cell.
    /// </summary>
    public class CyTableViewCellCollection : IEnumerable<CyTableViewCell>
    {
        /// <summary>
        /// Not readonly because the internal OwningTable setter reassigns it and updates every cell
        /// with it.
        /// </summary>
        private CyTableViewBase m_owningTable;
        private readonly CyTableViewRow m_owningRow;
        private readonly List<CyTableViewCell> m_cells = new List<CyTableViewCell>();

        public CyTableViewCellCollection(CyTableViewBase table, CyTableViewRow owningRow)
        {
            m_owningTable = table;
            m_owningRow = owningRow;
        }

        public CyTableViewBase OwningTable
        {
            get { return m_owningTable; }
            internal set
            {
                m_owningTable = value;
                foreach (CyTableViewCell cell in m_cells)
                {
                    cell.OwningTable = value;
                }
            }
        }

        public int Count
        {
            get { return m_cells.Count; }
        }

        public CyTableViewCell this[int index]
        {
            get
            {
                // When the first cell spans all columns, any index returns that cell, even one
                // past Count; otherwise an out-of-range index throws from the list.
                if (m_cells.Count > 0 && m_cells[0].SpansAllColumns)
                {
                    return m_cells[0];
                }
                return m_cells[index];
            }
        }

        public void Add(CyTableViewCell cell)
        {
            cell.OwningRow = m_owningRow;
            // The column index is the count before insertion, so cells added in order get 0, 1, 2,
            // matching their list positions.
            cell.ColumnIndex = m_cells.Count;
            m_cells.Add(cell);
            cell.OwningTable = m_owningTable;
            if (m_owningTable != null)
            {
                m_owningTable.UpdateAllBounds();
            }
        }

        public void AddRange(params CyTableViewCell[] cells)
        {
            foreach (CyTableViewCell cell in cells)
            {
                Add(cell);
            }
        }

        public int IndexOf(CyTableViewCell cell)
        {
            return m_cells.IndexOf(cell);
        }

        public IEnumerator<CyTableViewCell> GetEnumerator()
        {
            return m_cells.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
