/*
 * A DataGridView column whose cells are CyDGVEnhancedTextBoxCell objects. Each time one of its
 * cells begins editing, it asks MemberListDisplaying subscribers for member list data and stores
 * the answer on that cell. OnDataGridViewChanged moves the CellBeginEdit subscription from the old
 * grid to the new one, and Dispose removes it from the current grid, so the handler follows the
 * grid the column belongs to.
 */
using System;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.Base.Controls
{
    public class CyDGVEnhancedTextBoxColumn : DataGridViewColumn
    {
        //======================================================================
        // Instance Data
        //======================================================================
        readonly object m_lock = new object();
        /// <summary>
        /// True while m_subscribedGrid holds the CellBeginEdit handler; it tells
        /// OnDataGridViewChanged whether there is an old subscription to undo.
        /// </summary>
        bool m_addedEventHandler;
        /// <summary>
        /// The grid whose CellBeginEdit currently has the handler.
        /// </summary>
        DataGridView m_subscribedGrid;
    
        public event EventHandler<CyMemberListEventArgs> MemberListDisplaying
        {
            add
            {
                // Subscriptions are changed under m_lock so that concurrent add and remove calls
                // do not lose each other's delegates.
                lock (m_lock) 
                { 
                    m_memberListDisplaying += value; 
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_memberListDisplaying -= value;
                }
            }
        }

        //======================================================================
        // Property
        //======================================================================
        public override DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }
            // A null template goes to the base without the check; any other template is checked
            // against CyDGVEnhancedTextBoxCell before the base stores it.
            set
            {
                // Ensure that the cell used for the template is a CyDGVEnhancedTextBoxCell.
                if (value != null && !value.GetType().IsAssignableFrom(typeof(CyDGVEnhancedTextBoxCell)))
                {
                    throw new InvalidCastException("Must be a CyDGVListCell");
                }
                base.CellTemplate = value;
            }
        }

        // ---------------------------------------------------------------------
        // Default constructor
        // ---------------------------------------------------------------------
        public CyDGVEnhancedTextBoxColumn() : base(new CyDGVEnhancedTextBoxCell())
        {
        }

        // ---------------------------------------------------------------------
        // Inherited from DataGridViewColumn
        // ---------------------------------------------------------------------
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.DataGridView != null)
            {
                this.DataGridView.CellBeginEdit -= DataGridView_CellBeginEdit;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs after DataGridView has already changed, so the old grid can only be reached through
        /// m_subscribedGrid. It is unsubscribed first, and then the new grid, if any, gets the
        /// handler.
        /// </summary>
        protected override void OnDataGridViewChanged()
        {
            if (m_addedEventHandler)
            {
                m_subscribedGrid.CellBeginEdit -= DataGridView_CellBeginEdit;
                m_subscribedGrid = null;
                m_addedEventHandler = false;
            }
            if (this.DataGridView != null)
            {
                m_addedEventHandler = true;
                m_subscribedGrid = this.DataGridView;
                this.DataGridView.CellBeginEdit += DataGridView_CellBeginEdit;
            }
            base.OnDataGridViewChanged();
        }

        private void DataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Every column on the grid sees every CellBeginEdit, so edits in other columns are
            // ignored.
            if (this.DataGridView.Columns[e.ColumnIndex] == this)
            {
                var cell = this.DataGridView[e.ColumnIndex, e.RowIndex] as CyDGVEnhancedTextBoxCell;

                CyMemberListEventArgs args = new CyMemberListEventArgs(this.DataGridView, e.ColumnIndex, e.RowIndex);

                OnMemberListDisplaying(args);

                // When no subscriber marks the args as handled, the cell's list is reset to null
                // so that data from an earlier edit does not remain.
                if (args.Handled)
                {
                    cell.MemberListData = args.MemberListData;
                }
                else
                {
                    cell.MemberListData = null;
                }
            }
        }

        event EventHandler<CyMemberListEventArgs> m_memberListDisplaying;
        protected virtual void OnMemberListDisplaying(CyMemberListEventArgs e)
        {
            CyBasic.RaiseEvent(m_memberListDisplaying, this, e);
        }
    }
}
