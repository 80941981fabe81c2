using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Base of the library's grids: a double-buffered DataGridView.
    /// </summary>
    public class CyDataGridView : DataGridView
    {
        public CyDataGridView()
        {
            DoubleBuffered = true;
        }
    }
}
