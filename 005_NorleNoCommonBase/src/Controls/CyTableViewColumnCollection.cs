/*
 * Keeps a table's columns in a list whose order gives each column's Index. Each added column is
 * wired to the table before the table is told through OnColumnAdded.
 */
using System.Collections;
using System.Collections.Generic;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// The columns of a CyTableViewBase, in display order.
    /// </summary>
    public class CyTableViewColumnCollection : IEnumerable<CyTableViewColumn>
    {
        private readonly CyTableViewBase m_table;
        private readonly List<CyTableViewColumn> m_columns = new List<CyTableViewColumn>();

        public CyTableViewColumnCollection(CyTableViewBase table)
        {
            m_table = table;
        }

        public int Count
        {
            get { return m_columns.Count; }
        }

        public CyTableViewColumn this[int index]
        {
            get { return m_columns[index]; }
        }

        public void Add(CyTableViewColumn column)
        {
            // Appended before OwningTable is set, so the column can already find its position once
            // it belongs to the table.
            m_columns.Add(column);
            column.OwningTable = m_table;
            // Set explicitly to the new last position. There is no duplicate check, so a column
            // added twice is listed twice and IndexOf gives its first position.
            column.HeaderCell.ColumnIndex = m_columns.Count - 1;
            m_table.OnColumnAdded(new CyTableViewColumnEventArgs(column));
        }

        public void AddRange(params CyTableViewColumn[] columns)
        {
            foreach (CyTableViewColumn column in columns)
            {
                Add(column);
            }
        }

        public int IndexOf(CyTableViewColumn column)
        {
            return m_columns.IndexOf(column);
        }

        public bool Contains(CyTableViewColumn column)
        {
            return m_columns.Contains(column);
        }

        public IEnumerator<CyTableViewColumn> GetEnumerator()
        {
            return m_columns.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
