/*
 * Turns left clicks on a sortable column header into sorts of the attached table view. Each click
 * on the same column alternates between ascending and descending order.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    public class CyTableViewColumnSorter
    {
        /// <summary>
        /// This starts as null, so TableView must be assigned before any click is handled.
        /// </summary>
        private CyTableViewBase m_grid;
        
        public CyTableViewBase TableView 
        { 
            get { return m_grid; } 
            set { m_grid = value; }
        }

        public CyTableViewColumnSorter()
        {
            this.TableView = null;
        }

        public void OnMouseClick(CyTableViewMouseEventArgs e, Keys modifierKeys)
        {
            // Only left-button clicks on a column header act. Every other click, and the modifier
            // keys, are ignored.
            if (e.Button == MouseButtons.Left)
            {
                switch (e.Info.Type)
                {
                    case CyTableViewBase.CyHitTestType.ColumnHeader:
                        {
                            CyTableViewHeaderCell headerCell = e.Info.Cell as CyTableViewHeaderCell;
                            Debug.Assert(headerCell != null);

                            // Both conditions are needed: the column must allow automatic sorting,
                            // and the click must land in the part of the header that triggers a
                            // sort.
                            if (e.Info.Column.SortAutomatically && headerCell.ClickHereCausesSort(e.Location))
                            {
                                CyTableViewSortDirection sortDirection = CyTableViewSortDirection.Ascending;
                                // The next direction is based on the header's current sort glyph.
                                // Ascending gives Descending, while Descending or None gives
                                // Ascending, so a never-sorted column sorts ascending first. Any
                                // other value keeps the Ascending default.
                                switch (e.Info.Column.HeaderCell.SortGlyphDirection)
                                {
                                    case CyTableViewSortDirection.Ascending:
                                        {
                                            sortDirection = CyTableViewSortDirection.Descending;
                                            break;
                                        }
                                    case CyTableViewSortDirection.Descending:
                                    case CyTableViewSortDirection.None:
                                        {
                                            sortDirection = CyTableViewSortDirection.Ascending;
                                            break;
                                        }
                                }

                                // Bounds updates are held off while the sort runs and resumed
                                // straight after it.
                                TableView.SuspendBoundsUpdates();
                                TableView.Sort(e.Info.Column, sortDirection);
                                TableView.ResumeBoundsUpdates();
                            }

                            break;
                        }
                }
            }
        }
    }
}
