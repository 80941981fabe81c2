/*
 * Event data naming a grid cell by its DataGridView, column and row, all fixed at construction. It
 * also carries two members the receiver may set: a Handled flag and an array of IntelliPrompt
 * member-list items.
 */
using System;
using ActiproSoftware.SyntaxEditor;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    public class CyMemberListEventArgs : EventArgs
    {
        private bool m_handled;
        private IntelliPromptMemberListItem[] m_listData;
        private DataGridView m_dgv;
        private int m_colIndex;
        private int m_rowIndex;

        public bool Handled 
        {
            get { return m_handled; }
            set { m_handled = value; }
        }

        public IntelliPromptMemberListItem[] MemberListData
        {
            get {return m_listData; }
            set { m_listData = value; }
        }

        public DataGridView DataGridView
        {
            get { return m_dgv; }
        }

        public int ColumnIndex
        {
            get { return m_colIndex; }
        }

        public int RowIndex
        {
            get { return m_rowIndex; }
        }

        /// <summary>
        /// Handled starts false and MemberListData starts null until someone assigns them.
        /// </summary>
        public CyMemberListEventArgs(DataGridView dgv, int columnIndex, int rowIndex)
        {
            m_dgv = dgv;
            m_colIndex = columnIndex;
            m_rowIndex = rowIndex;
        }
    }
}
