/*
 * Folder-path text box that a DataGridView can host as a cell editor. The grid calls
 * PrepareEditingControlForEdit, which records the starting text. EditingControlValueChanged
 * compares the current Text with that starting text. When a changed control loses focus, the grid
 * is told that the current cell is dirty.
 */
using System;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// DataGridView editing control of a CyDirPathCell: a path text box with a "..." folder
    /// browse button.
    /// </summary>
    public class CyDirPathEditingControl : CyFolderTextbox, IDataGridViewEditingControl
    {
        private string m_initialText;

        /// <summary>
        /// The typed or browsed path reaches the grid when the control is left.
        /// </summary>
        protected override void OnLeave(EventArgs e)
        {
            if (EditingControlValueChanged && EditingControlDataGridView != null)
            {
                EditingControlDataGridView.NotifyCurrentCellDirty(true);
            }
            base.OnLeave(e);
        }

        public DataGridView EditingControlDataGridView { get; set; }
        public object EditingControlFormattedValue { get { return Text; } set { Text = value as string; } }
        public int EditingControlRowIndex { get; set; }
        /// <summary>
        /// Reads true while Text differs from the starting text. Setting it to true clears the
        /// starting text, so any non-null Text then counts as changed. Setting it to false adopts
        /// the current Text as the new start.
        /// </summary>
        public bool EditingControlValueChanged { get { return Text != m_initialText; } set { m_initialText = value ? null : Text; } }
        public Cursor EditingPanelCursor { get { return Cursors.Default; } }
        public bool RepositionEditingControlOnValueChange { get { return false; } }

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            Font = dataGridViewCellStyle.Font;
        }

        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            // Left, Right, Home and End stay in the text box so the caret can move. The box also
            // keeps every key the grid does not want; all other keys go to the grid.
            Keys key = keyData & Keys.KeyCode;
            return key == Keys.Left || key == Keys.Right || key == Keys.Home || key == Keys.End || !dataGridViewWantsInputKey;
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return Text;
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
            // selectAll is ignored; the only effect is recording the starting text.
            m_initialText = Text;
        }
    }
}
