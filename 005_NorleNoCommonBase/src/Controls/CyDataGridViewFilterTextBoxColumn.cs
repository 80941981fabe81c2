namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// A text column whose header holds a filter control.
    /// </summary>
    public class CyDataGridViewFilterTextBoxColumn : System.Windows.Forms.DataGridViewTextBoxColumn
    {
        public CyDataGridViewFilterTextBoxColumn(CyFilterDataGridView.CyFilterHeaderCell headerCell)
        {
            HeaderCell = headerCell;
        }
    }
}
