namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// CyDataGridViewDisableButtonColumn is a subclass of DataGridViewButtonColumn. 
    /// This class initializes the members of the subclass with the corresponding 
    /// members of the CyDataGridViewDisableButtonCell class using 
    /// the MemberwiseClone method. For conceptual information about adding 
    /// functionality to the DataGridViewButtonColumn class by sub classing, see Extending 
    /// the Windows Forms DataGridView Control.
    /// </summary>
    public class CyDataGridViewDisableButtonColumn : System.Windows.Forms.DataGridViewButtonColumn
    {   
        /// <summary>
        /// Every new cell in this column is a copy of the disable-button cell template.
        /// </summary>
        public CyDataGridViewDisableButtonColumn()
        {
            CellTemplate = new CyDataGridViewDisableButtonCell();                     
        }
    }
}
