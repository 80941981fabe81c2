namespace NorleNo.Common.Base.Controls {
	using System.Windows.Forms;
	using System.Windows.Forms.VisualStyles;

	/// Provides a class for which may delete any User Row (any row other than MinimumRow) user rows of a CyTableView.
	public class CyTableViewUserRowDeleter<TSelector> where TSelector : CyTableViewSelector, new() {

		/// The CyTableView whose items to add/insert.
		public CyTableView<TSelector> TableView {
			get {
				return m_tableView;
			}

			set {
				m_tableView = value;
			}
		}
		CyTableView<TSelector> m_tableView;

		public CyTableViewUserRowDeleter() {
			TableView = null;
		}

		/// Deletes the selected user rows that are permitted to be deleted of the associated table.
		public virtual bool ProcessDeleteKey(Keys keyData) {
			// TableView must be assigned before this is called; the constructor leaves it null.
			ICyTableViewEditingCell cell = TableView.CurrentCell as ICyTableViewEditingCell;
			// Counts as editing only if the current cell is in edit mode and its editing control
			// claims the key itself, so Delete then edits text instead of removing rows.
			bool isEditMode = (cell != null) && cell.EditingControlWantsKey(keyData);
			// Short-circuit order matters: rows are deleted only when deletion is allowed and the
			// key is not consumed by an editor; the result reports whether rows were deleted.
			return TableView.CanUserDeleteSelectedRows && !(TableView.CurrentCell.IsInEditMode && isEditMode) && TableView.DeleteSelectedRows(true);
		}
	}

}
