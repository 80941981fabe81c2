/*
 * A table-view editor that refuses all editing. It reports no dirty cell and no edit mode, and
 * BeginEdit, CommitEdit and ProcessF2Key return false. Key, mouse-click, double-click and
 * current-cell-change handlers do nothing. CancelEdit reports success, since no edit can be open.
 */
namespace NorleNo.Common.Base.Controls
{
    class CyLockedTableViewEditor : CyTableViewEditor
    {
        public override bool IsCurrentCellDirty
        {
            get
            {
                return false;
            }
        }

        public override bool IsCurrentCellInEditMode
        {
            get
            {
                return false;
            }
        }

        public override bool BeginEdit(bool selectAll)
        {
            return false;
        }

        public override bool CancelEdit()
        {
            return true;
        }

        public override bool CommitEdit()
        {
            return false;
        }

        /// <summary>
        /// The only override that keeps the base behaviour, so dirty notifications still reach the
        /// base editor.
        /// </summary>
        public override void NotifyCurrentCellDirty(bool dirty)
        {
            base.NotifyCurrentCellDirty(dirty);

        }
        public override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
        {
        }

        public override void OnMouseClick(CyTableViewMouseEventArgs e, System.Windows.Forms.Keys modifierKeys)
        {
        }

        public override void OnCurrentCellChanged(CyTableViewBase.CyHitTestInfo info)
        {
        }

        public override void OnMouseDoubleClickedTable(CyTableViewMouseEventArgs e)
        {
        }

        public override bool ProcessF2Key(System.Windows.Forms.Keys keyData)
        {
            return false;
        }
    }
}
