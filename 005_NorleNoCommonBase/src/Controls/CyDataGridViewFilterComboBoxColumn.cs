/*
 * A combo box column whose header is the filter header cell passed in, cast to a plain column
 * header cell.
 */
namespace NorleNo.Common.Base.Controls
{
    public class CyDataGridViewFilterComboBoxColumn : System.Windows.Forms.DataGridViewComboBoxColumn
    {
        public CyDataGridViewFilterComboBoxColumn(CyFilterDataGridView.CyFilterHeaderCell headerCell)
        {
            HeaderCell =  (System.Windows.Forms.DataGridViewColumnHeaderCell)headerCell;
        }
    }
}
