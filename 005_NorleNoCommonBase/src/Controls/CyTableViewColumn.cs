/*
 * Describes one table column: its stored width, header cell, size mode, visibility and the
 * comparison used to sort its cells. Its position is never stored but looked up in the owning
 * table's column list on each read, so it is -1 until the column belongs to a table. Size-mode and
 * visibility changes make the table recompute all bounds, and width changes go through the table's
 * column-width-changed handler. A change of owning table is passed on to the header cell.
 */
using System;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// A column of a CyTableViewBase: its width, header cell and sorting.
    /// </summary>
    public class CyTableViewColumn : CyTableViewBand
    {
        private CyTableViewColumnHeaderCell m_headerCell;
        private CyTableViewSizeMode m_sizeMode = CyTableViewSizeMode.Fixed;
        private bool m_resizable = true;
        private bool m_sortAutomatically = true;
        private int m_width;

        public CyTableViewColumn()
            : this(100)
        {
        }

        public CyTableViewColumn(int width)
        {
            m_width = width;
            // BoundsWidth starts equal to the given width and is reset to Width on every width
            // change.
            BoundsWidth = width;
            HeaderCell = new CyTableViewColumnHeaderCell();
        }

        public CyTableViewColumnHeaderCell HeaderCell
        {
            get { return m_headerCell; }
            set
            {
                m_headerCell = value;
                if (m_headerCell != null)
                {
                    // Index is -1 while the column has no table, so a header cell assigned before
                    // the column is added gets -1 until OnOwningTableChanged or the collection
                    // sets it.
                    m_headerCell.ColumnIndex = Index;
                    m_headerCell.OwningTable = OwningTable;
                }
            }
        }

        /// <summary>
        /// Compares two cells of this column when the table sorts on it; the table's
        /// DefaultComparer is used while this is null.
        /// </summary>
        public Comparison<CyTableViewCell> Comparer { get; set; }

        public CyTableViewSizeMode SizeMode
        {
            get { return m_sizeMode; }
            set
            {
                m_sizeMode = value;
                if (OwningTable != null)
                {
                    OwningTable.UpdateAllBounds();
                }
            }
        }

        public bool SortAutomatically
        {
            get { return m_sortAutomatically; }
            set { m_sortAutomatically = value; }
        }

        /// <summary>
        /// The width the user or the code gave the column; fill columns may be drawn wider.
        /// </summary>
        public int Width
        {
            get { return m_width; }
            set
            {
                // Negative values are stored as 0, so -5 becomes 0; the table is notified only
                // when the value differs from the stored width.
                if (m_width != value)
                {
                    m_width = Math.Max(0, value);
                    BoundsWidth = m_width;
                    if (OwningTable != null)
                    {
                        OwningTable.OnColumnWidthChanged(new CyTableViewColumnEventArgs(this));
                    }
                }
            }
        }

        public override int Index
        {
            // A linear search of the owning table's columns, so its cost grows with the column
            // count.
            get { return OwningTable != null ? OwningTable.Columns.IndexOf(this) : -1; }
        }

        public override bool Resizable
        {
            get { return m_resizable; }
            set { m_resizable = value; }
        }

        public override bool Visible
        {
            get { return base.Visible; }
            set
            {
                base.Visible = value;
                if (OwningTable != null)
                {
                    OwningTable.UpdateAllBounds();
                }
            }
        }

        internal override CyTableViewBase.CyCoordinateSystem CoordinateSystem
        {
            // Chosen from Frozen on every read, so toggling Frozen changes the coordinate system
            // without any other update.
            get { return Frozen ? CyTableViewBase.CyCoordinateSystem.HFrozen : CyTableViewBase.CyCoordinateSystem.World; }
        }

        public override CyTableViewBand GetNextItem()
        {
            int index = Index;
            // The index >= 0 test also stops a column without a table from touching OwningTable;
            // the last column returns null.
            return index >= 0 && index + 1 < OwningTable.Columns.Count ? OwningTable.Columns[index + 1] : null;
        }

        public override CyTableViewBand GetPrevItem()
        {
            int index = Index;
            // index > 0 covers both the first column and a column without a table (-1), and
            // returns null for each.
            return index > 0 ? OwningTable.Columns[index - 1] : null;
        }

        internal override CyTableViewHeaderCell GetHeaderCell()
        {
            return HeaderCell;
        }

        protected override void OnOwningTableChanged()
        {
            // Keeps the header cell's table and column index in step after the column joins or
            // leaves a table.
            if (m_headerCell != null)
            {
                m_headerCell.OwningTable = OwningTable;
                m_headerCell.ColumnIndex = Index;
            }
            base.OnOwningTableChanged();
        }
    }
}
