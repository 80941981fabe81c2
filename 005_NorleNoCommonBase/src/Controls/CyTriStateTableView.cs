namespace NorleNo.Common.Base.Controls
{
    public class CyTriStateTableView<T> : CyTableView< T >
        where T : CyTableViewSelector, new()
    {
        /// <summary>
        /// This is cleared while the class sets rows itself, so the change events it causes do not
        /// run the propagation again.
        /// </summary>
        private bool m_autoCheckUpdatingEnabled = true;

        private void DisableAutoCheckUpdating()
        {
            m_autoCheckUpdatingEnabled = false;
        }

        private void EnableAutoCheckUpdating()
        {
            m_autoCheckUpdatingEnabled = true;
        }

        public override void CheckAll()
        {
            // Every row is set directly, so propagating from each row would only repeat work.
            DisableAutoCheckUpdating();
            base.CheckAll();
            EnableAutoCheckUpdating();
        }

        public override void UncheckAll()
        {
            DisableAutoCheckUpdating();
            base.UncheckAll();
            EnableAutoCheckUpdating();
        }

        protected override void OnRowCheckedChanged( CyTableViewRowEventArgs e )
        {
            if( m_autoCheckUpdatingEnabled )
            {
                _updateCheckedStates( e );
            }
            base.OnRowCheckedChanged( e );
        }

        // Event based: Using events is not the best decision because if we use them.
        // When some row is checked ( but we did not change the others ), event will arrive and the code will try to compensate tha changes
        // in other rows, it should not do it in that case because we can toggle TWO rows (parent, child) at the same time but we took car of it already ourself
        // It resulted in that we must disable AutoUpdating when we are changing other rows in a row.

        // That was my method:
        // 1) changed row detected
        // 2) its child rows are set to value of checked in this event row
        // 3) parent is checked if ALL children are checked otherwise parent is set to indeterminate state.
        private void _updateCheckedStates( CyTableViewRowEventArgs e )
        {
            DisableAutoCheckUpdating();

            // Suppress updating, we'll run it once it's finished
            bool resumeLater = !BoundsUpdatesSuspended;
            if( resumeLater )
            {
                SuspendBoundsUpdates();
            }

            bool checkedState = e.Row.Checked;

            // 1) updating one row and all it's children states
            _updateRowAndChildrensCheckedState( e.Row, checkedState );

            // 2) now updating
            CyTableViewRow row = e.Row;
            while( row.ParentRow != null )
            {
                // it's in a nested set
                bool changedState = false;
                // Every sibling, including the changed row, must match checkedState; otherwise the
                // parent becomes indeterminate.
                foreach( CyTableViewRow childRow in row.ParentRow.Rows )
                {
                    if( childRow.CheckStateIndeterminate || ( checkedState != childRow.Checked ) )
                    {
                        row.ParentRow.CheckStateIndeterminate = true;
                        changedState = true;
                        break;
                    }
                }

                if( !changedState )
                {
                    // The parent is set here; the loop then repeats the check for its own parent.
                    row.ParentRow.Checked = checkedState;
                }

                row = row.ParentRow;
            }

            if( resumeLater )
            {
                ResumeBoundsUpdates();
            }

            EnableAutoCheckUpdating();
        }

        private static void _updateRowAndChildrensCheckedState( CyTableViewRow row, bool checkedState )
        {
            // Each row and all of its descendants get the same value, and every set raises a
            // change event.
            row.Checked = checkedState; /* will fire event with CheckedState == checked */

            foreach( CyTableViewRow childRow in row.Rows )
            {
                _updateRowAndChildrensCheckedState( childRow, checkedState );
            }
        }
    }
}
