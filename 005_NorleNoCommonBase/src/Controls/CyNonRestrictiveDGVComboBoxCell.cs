namespace NorleNo.Common.Base.Controls
{
    using System;
    using System.Windows.Forms;
    using System.ComponentModel;

    /// <summary>
    /// Combo box cell whose display is the value's own text, so values not in the item list do not
    /// fail formatting.
    /// </summary>
    public class CyNonRestrictiveDGVComboBoxCell : DataGridViewComboBoxCell
    {
        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            if (value == null)
            {
                //allowed unformatted values, like string.empty because it fails, but that is what a user may want to present
                return String.Empty;
            }
            else
            {
                // Skips the base check against the item list; any value is shown as its ToString
                // text.
                return value.ToString();
            }
        }
    }
}
