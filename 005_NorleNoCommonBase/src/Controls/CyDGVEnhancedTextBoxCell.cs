/*
 * Defines a grid text cell that edits through CyDGVEnhancedTextBoxEditingControl and carries an
 * array of member list items for that editor. The grid creates the editor from EditType.
 * InitializeEditingControl then copies the cell's text and member list into it.
 */
using System.Windows.Forms;
using System;
using ActiproSoftware.SyntaxEditor;
using System.Collections.Generic;

namespace NorleNo.Common.Base.Controls
{
    public class CyDGVEnhancedTextBoxCell : DataGridViewTextBoxCell
    {
        private IntelliPromptMemberListItem[] m_memberList;
        public IntelliPromptMemberListItem[] MemberListData
        {
            get
            {
                // Never returns null; an unset list reads as an empty array.
                return m_memberList ?? new IntelliPromptMemberListItem[0];
            }
            set
            {
                m_memberList = value;
            }
        }

        public override Type EditType
        {
            get
            {
                return typeof(CyDGVEnhancedTextBoxEditingControl);
            }
        }

        public override Type ValueType
        {
            get
            {
                return typeof(string);
            }
        }

        public override object DefaultNewRowValue
        {
            get
            {
                return string.Empty;
            }
        }

        public override object Clone()
        {
            var obj = base.Clone();
            CyDGVEnhancedTextBoxCell _Cell = obj as CyDGVEnhancedTextBoxCell;
            if (_Cell != null)
            {
                // The clone gets its own array, so replacing entries in one cell's array does not
                // affect the other. The item objects themselves are still shared.
                _Cell.MemberListData = new List<IntelliPromptMemberListItem>(this.MemberListData).ToArray();
            }
            return _Cell;
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            CyDGVEnhancedTextBoxEditingControl edit = this.DataGridView.EditingControl as CyDGVEnhancedTextBoxEditingControl;
            // A null cell value shows as empty text in the editor.
            edit.Text = this.Value == null ? string.Empty : this.Value.ToString();
            edit.MemberListData = this.MemberListData;
        }
    }
}
