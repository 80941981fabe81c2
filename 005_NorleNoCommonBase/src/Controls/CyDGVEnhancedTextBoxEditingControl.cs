/*
 * Connects a large-text editor to the DataGridView editing contract. Each text change sets the
 * changed flag and marks the grid's current cell dirty. The grid reads and writes the cell value
 * through Text, and font is the only cell style applied.
 */
using System;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// DataGridView editing control of a CyDGVEnhancedTextBoxCell: a one-line syntax editor
    /// with a member list and a button for editing long text in a dialog.
    /// </summary>
    public class CyDGVEnhancedTextBoxEditingControl : CyDGVLargeTextEditingControl, IDataGridViewEditingControl
    {
        private bool m_valueChanged;

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            m_valueChanged = true;
            // The grid property is null until the grid assigns it, so earlier text changes only
            // set the flag.
            if (EditingControlDataGridView != null)
            {
                EditingControlDataGridView.NotifyCurrentCellDirty(true);
            }
        }

        public DataGridView EditingControlDataGridView { get; set; }
        public object EditingControlFormattedValue { get { return Text; } set { Text = value as string; } }
        public int EditingControlRowIndex { get; set; }
        public bool EditingControlValueChanged { get { return m_valueChanged; } set { m_valueChanged = value; } }
        public Cursor EditingPanelCursor { get { return Cursors.IBeam; } }
        public bool RepositionEditingControlOnValueChange { get { return false; } }

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            Font = dataGridViewCellStyle.Font;
        }

        /// <summary>
        /// Keeps the caret keys, and the list keys while the member list is open.
        /// </summary>
        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            // Masking off modifier bits makes Shift+Left count as Left.
            Keys key = keyData & Keys.KeyCode;
            // While the member list is open, these keys work the list instead of moving between
            // cells.
            if (IntellisenceListVisible && (key == Keys.Up || key == Keys.Down || key == Keys.Return || key == Keys.Tab || key == Keys.Escape))
            {
                return true;
            }
            // If the list is closed and the grid wants Up, this returns false and the grid moves
            // to another row.
            return key == Keys.Left || key == Keys.Right || key == Keys.Home || key == Keys.End || !dataGridViewWantsInputKey;
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return Text;
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
            if (selectAll)
            {
                SelectAll();
            }
        }
    }
}
