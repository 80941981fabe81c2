namespace NorleNo.Common.Base.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Drawing.Design;

    /// <summary>
    /// Snapshot of which rows are expanded and which are on screen, keyed by table.MakeId, so the
    /// layout can be rebuilt after rows are removed or recreated.
    /// </summary>
    public class CyTableViewNoSelectionState
    {
        protected CyTableViewNoSelectionState(CyTableViewBase table)
        {
            ExpandedRowIds = GetExpandedRowIds(table);
            DisplayedRowIds = GetDisplayedRowIds(table);
        }

        List<string> ExpandedRowIds { get; set; }
        List<string> DisplayedRowIds { get; set; }

        ///<summary>Get a CyTableViewNoSelectionState that is used to save
        /// the state of a CyTableView when selection of items is removed. This class is
        /// designed to be used to restore a CyTableViewTable after using ClearSelection
        /// on a CyTableViewTable that has multiple selected cells/items that need to be 
        /// deleted.</summary>
        /// <param name="table">The table that will be saved in. This does
        /// not have to be the table that has the cell selection/ItemToBeDeleted
        /// </param>
        /// <returns>A CyTableViewNoSelectionState that saves the state of the 
        /// table when no selection has been made.</returns>
        public static CyTableViewNoSelectionState Save(CyTableViewBase table)
        {
            return new CyTableViewNoSelectionState(table);
        }

        /// <summary>Takes a saved state of selected rows and restores them to a 
        /// CyTableViewBase.</summary>
        /// <param name="table">The CyTableViewBase to restore.</param>
        /// <remarks>
        ///     <para>This function does not save what the current row selection is.</para>
        /// </remarks>
        public void Restore(CyTableViewBase table)
        {
            // Bounds updates are suspended while expansion is reapplied and always resumed in
            // RestoreBase, even if the caller had suspended them.
            if (table.BoundsUpdatesSuspended != true)
            {
                table.SuspendBoundsUpdates();
            }
            RestoreBase(table);
        }

        protected void RestoreBase(CyTableViewBase table)
        {
            SetExpandedRows(table);
            // Bounds must be resumed before scrolling so the viewport uses the restored layout.
            table.ResumeBoundsUpdates();
            SetViewport(table);
        }


        private static List<string> GetExpandedRowIds(CyTableViewBase table)
        {
            List<string> result = new List<string>();
            foreach (CyTableViewRow row in table.GetAllRows())
            {
                if (row.Expanded == true)
                {
                    result.Add(table.MakeId(row));
                }
            }
            return result;
        }

        /// <summary>
        /// Every row is set explicitly, so rows expanded after the save are collapsed again; rows
        /// whose id was not saved end up collapsed.
        /// </summary>
        private void SetExpandedRows(CyTableViewBase table)
        {
            string rowId;
            foreach (CyTableViewRow row in table.GetAllRows())
            {

                rowId = table.MakeId(row);
                if (ExpandedRowIds.Contains(rowId) == true)
                {
                    row.Expanded = true;
                }
                else
                {
                    row.Expanded = false;
                }
            }
        }

        private List<string> GetDisplayedRowIds(CyTableViewBase table)
        {
            var result = new List<string>();
            foreach (CyTableViewRow row in table.GetAllRows())
            {
                if (row.Displayed)
                {
                    result.Add(table.MakeId(row));
                }
            }
            return result;
        }

        /// <summary>
        /// Scrolls to the first row, in table order, that was displayed when saved; if none match,
        /// the view stays where it is.
        /// </summary>
        private void SetViewport(CyTableViewBase table)
        {
            foreach (CyTableViewRow row in table.GetAllRows())
            {
                if (DisplayedRowIds.Contains(table.MakeId(row)))
                {
                    table.ScrollToLeft(row);
                    break;
                }
            }
        }
    }
}
