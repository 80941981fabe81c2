/*
 * A user control wraps a two-column CyTableView in which top-level rows are group headers and
 * their children are template rows. A dictionary maps each template row to its item. AddTemplate
 * finds or creates the group by the item's Group name, adds a row with caption, description and an
 * optional icon, then records it; RemoveTemplate finds the row by Equals and removes it from both
 * places. The table's comparer keeps groups in their index order and sorts templates within them.
 * Selection changes raise SelectedTemplateChanged, and double-clicking a row clicks the parent
 * form's accept button.
 */
namespace NorleNo.Common.Base.Controls {
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Collections.Generic;
	using System.Windows.Forms;

	/// Provides common functionality to simplify using CyTableView for displaying a list of templates such as a templates tab.
	/// This provides two-level grouping, childless template rows, and the ability to separate the concepts of connecter rows from
	/// selectable (template) rows.
	/// This can be combined with a property grid to provide templates for example parameters (template type) allowing the
	/// user to choose between a set of templates and let the template populate a particular property grid.
	/// This could also be used for displaying a list of topology designs to import into the system (template class),
	/// or for schematic templates, project templates, etc.
	public class CyTemplateTableView<T> : UserControl, IEnumerable<T> where T : class, ICyListViewItem {
		/// <summary>
		/// Yields each direct child of each top-level row, in table order; rows nested any deeper
		/// are not reached.
		/// </summary>
		IEnumerable<CyTableViewRow> TemplateRows {
			get {
				foreach (CyTableViewRow connectorRow in GroupRows) {
					foreach (CyTableViewRow templateRow in connectorRow.Rows) {
						yield return templateRow;
					}
				}
			}
		}

		/// <summary>
		/// Every top-level row is returned, including a group that has no templates yet.
		/// </summary>
		IEnumerable<CyTableViewRow> GroupRows {
			get {
				return m_table.Rows;
			}
		}

		#region GroupBackColor Property

		Color m_groupBackColor = Color.LightSteelBlue;
		public Color GroupBackColor {
			get {
				return m_groupBackColor;
			}

			set {
				// Only restyles on a real change; group rows created later take the color in
				// AddGroupRow.
				if (m_groupBackColor != value) {
					m_groupBackColor = value;

					foreach (CyTableViewRow rowConnector in GroupRows) {
						rowConnector.DefaultCellStyle.BackColor = m_groupBackColor;
					}
				}
			}
		}
		#endregion GroupBackColor Property

		#region Events

		event EventHandler m_selectedTemplateChanged;
		/// <summary>
		/// The add and remove accessors forward to the private field, which
		/// OnSelectedTemplateChange raises.
		/// </summary>
		public event EventHandler SelectedTemplateChanged {
			add {
				m_selectedTemplateChanged += value;
			}

			remove {
				m_selectedTemplateChanged -= value;
			}
		}
		#endregion Events

		#region Properties
		CyTableView<CyTableViewRowSelector> m_table;

		// Since we know each row is unique (you can't have duplicates in a TableView),
		// we store each template in an included dictionary.

		CyDictionary<CyTableViewRow, T> m_templates;

		/// The amount of templates in the current template table view.
		public int TemplateCount {
			get {
				// Counts template rows only; group rows are never put in the dictionary.
				return m_templates.Count;
			}
		}

		/// Gets the currently selected template.
		public T SelectedTemplate {
			get {
				T template;

				// A selected group row is not a key in m_templates, so the lookup fails and null
				// is returned, just as when nothing is selected.
				if (m_table.Selection.SelectedItem == null || !m_templates.TryGetValue(m_table.Selection.SelectedItem, out template)) {
					template = null;
				}

				return template;
			}
		}

		public IEnumerable<T> Templates {
			get {
				return m_templates.Values;
			}
		}
		#endregion Properties

		#region Initialization

		IComparer<T> m_customComparer;
		IContainer components;

		public CyTemplateTableView()
			: this(null) {
		}

		/// Creates a new template view. Pass in a custom comparer to sort the items as the default is to sort alphabetically.
		public CyTemplateTableView(IComparer<T> customComparer) {
			InitializeComponent();
			// The dictionary is created before the table because the table's comparer,
			// OnlySortTemplates, reads it.
			m_templates = new CyDictionary<CyTableViewRow, T>();

			m_table = CreateTable();
			Controls.Add(m_table);

			m_table.Selection.SelectionChanged += Selection_SelectionChanged;
			m_table.MouseDoubleClickedTable += m_table_MouseDoubleClickedTable;

			// Until this line m_customComparer is null; no rows exist yet, so no sort can run
			// before it is set.
			m_customComparer = customComparer;
		}

		void InitializeComponent() {
			this.SuspendLayout();
			this.AutoScaleDimensions = new SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Name = "CyTemplateTableView";
			this.Size = new Size(148, 148);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Builds a headerless table with two read-only columns: the first sizes to its content
		/// (caption and icon), the second fills the remaining width with the description.
		/// </summary>
		CyTableView<CyTableViewRowSelector> CreateTable() {
			CyTableView<CyTableViewRowSelector> table = new CyTableView<CyTableViewRowSelector>();
			table.Dock = DockStyle.Fill;
			table.RowHeadersVisible = false;
			table.ColumnHeadersVisible = false;
			table.RowSizeMode = CyTableViewSizeMode.AutoSizeAllCells;
			table.DefaultCellStyle.BorderStyle = ButtonBorderStyle.Inset;
			table.DefaultCellStyle.BorderColor = System.Drawing.SystemColors.ActiveBorder;
			table.DefaultCellStyle.BorderSides = CyTableViewBorderSides.Bottom;
			table.DefaultCellStyle.LineWrap = true;
			table.DefaultCellStyle.Padding = new Padding(2);
			table.ShowLines = false;
			table.ShowRootLine = false;
			table.CurrentCellRequired = false;
			table.Images = new CyTableViewBase.CyImageList();
			table.Images.ImageSize = new Size(16, 16);
			table.HideSelection = false;
			table.BackColor = SystemColors.Window;
			// Every sort of the table goes through OnlySortTemplates.
			table.DefaultComparer = OnlySortTemplates;
			table.DrawFocusRect = false;
			table.TabCellControl = CyTableViewBase.TabCellContr.ROW_SELECT;
			CyTableViewColumn col1 = new CyTableViewColumn();
			col1.SizeMode = CyTableViewSizeMode.AutoSizeAllCells;
			col1.Readonly = true;
			table.Columns.Add(col1);
			CyTableViewColumn col2 = new CyTableViewColumn();
			col2.SizeMode = CyTableViewSizeMode.Fill;
			col2.Readonly = true;
			table.Columns.Add(col2);
			return table;
		}

		/// <summary>
		/// Detaches the two handlers attached in the constructor; Dispose calls this.
		/// </summary>
		void PerfromDispose() {
			m_table.Selection.SelectionChanged -= Selection_SelectionChanged;
			m_table.MouseDoubleClickedTable -= m_table_MouseDoubleClickedTable;
		}

		int OnlySortTemplates(CyTableViewCell cell1, CyTableViewCell cell2) {
			// Never sort group rows with template rows.
			// This has the added bonus of only sorting when rows are added / deleted.
			if (IsGroupRow(cell1.OwningRow) || IsGroupRow(cell2.OwningRow)) {
				// When either row is a group, both are ranked by their top-level index. For
				// example, a template under the group at index 2 against the group at index 0
				// compares 2 to 0 and stays below it, so groups keep their current order.
				int rowIndex1 = GetUpperMostParentRowIndex(cell1);
				int rowIndex2 = GetUpperMostParentRowIndex(cell2);
				return rowIndex1.CompareTo(rowIndex2);
			}

			T template1, template2;
			// The custom comparer is used only when both rows are template rows found in the
			// dictionary; otherwise the alphanumeric cell comparison applies.
			if (m_customComparer != null
				&& m_templates.TryGetValue(cell1.OwningRow, out template1)
				&& m_templates.TryGetValue(cell2.OwningRow, out template2)) {
				return m_customComparer.Compare(template1, template2);
			}

			return CyTableViewBase.AlphaNumericComparer(cell1, cell2);
		}

		/// <summary>
		/// Walks up to the root: a template row yields its group's index, and a group row yields
		/// its own.
		/// </summary>
		static int GetUpperMostParentRowIndex(CyTableViewCell cell) {
			CyTableViewRow row = cell.OwningRow;
			while (row.ParentRow != null) {
				row = row.ParentRow;
			}

			return row.Index;
		}
		#endregion Initialization

		protected virtual void OnSelectedTemplateChange(EventArgs e) {
			CyBasic.RaiseEvent(m_selectedTemplateChanged, this, e);
		}

		void Selection_SelectionChanged(object sender, CyTableViewSelectionEventArgs<CyTableViewRow> e) {
			OnSelectedTemplateChange(EventArgs.Empty);
		}

		/// <summary>
		/// Linear scan using the item's Equals; the first matching row is returned, or null when
		/// none matches.
		/// </summary>
		CyTableViewRow GetTemplateRow(T template) {
			foreach (var kv in m_templates) {
				var kvRow = kv.Key;
				var kvTemplate = kv.Value;
				if (kvTemplate.Equals(template)) {
					return kvRow;
				}
			}

			return null;
		}

		public virtual void RemoveTemplate(T template) {
			CyTableViewRow row = GetTemplateRow(template);
			if (row != null) {
				// The group row stays in the table even when its last template is removed.
				row.ParentRow.Rows.Remove(row);
				m_templates.Remove(row);
			}
		}

		/// <summary>
		/// Keys are rows, so adding the same template twice creates two rows without a key clash.
		/// </summary>
		public virtual void AddTemplate(T template) {
			CyTableViewRow row = AddTemplateRow(template);
			m_templates.Add(row, template);
		}

		CyTableViewRow AddTemplateRow(T tempalte) {
			// Groups are matched by name through CyBasic.StringEqual and created only when no
			// match exists.
			CyTableViewRow row = GetGroupRow(tempalte.Group);
			if (row == null) {
				row = AddGroupRow(tempalte.Group);
			}

			CyTableViewRow templateRow = new CyTableViewRow(
				new CyTableViewCell[]
				{
					new CyTableViewTextCell(false, tempalte.IconCaption),
					new CyTableViewTextCell(false, tempalte.Description),
				}
			);
			// The icon is scaled to the image list size (16x16, set in CreateTable). It can be
			// disposed because ToBitmap returns a new bitmap, whose index in the list is stored on
			// the row.
			if (tempalte.DisplayIcon != null) {
				var sizeImages = m_table.Images.ImageSize;
				using (Icon icon = new Icon(tempalte.DisplayIcon, sizeImages.Width, sizeImages.Height)) {
					templateRow.ImageIndex = m_table.Images.AddImage(icon.ToBitmap());
				}
			}

			templateRow.MinHeight = CyTableViewRow.DefaultHeight;
			row.Rows.Add(templateRow);

			return templateRow;
		}

		static bool IsTemplateRow(CyTableViewRow row) {
			return row.ParentRow != null && row.Rows.Count == 0;
		}

		void m_table_MouseDoubleClickedTable(object sender, CyTableViewMouseEventArgs e) {
			// Any hit row counts, group rows included, as long as the form has an accept button.
			if (e.Info.Row != null && ParentForm != null && ParentForm.AcceptButton != null) {
				ParentForm.AcceptButton.PerformClick();
			}
		}

		#region Grouping methods

		/// <summary>
		/// Groups whose names already exist are skipped, so calling this repeatedly adds no
		/// duplicates.
		/// </summary>
		public void AddGroups(IEnumerable<string> groups) {
			foreach (var group in groups) {
				// Groups in a template view are distinct; therefore,
				// we only add if it is distinct
				if (GetGroupRow(group) == null) {
					AddGroupRow(group);
				}
			}
		}

		CyTableViewRow AddGroupRow(string group) {
			CyTableViewRow row = new CyTableViewRow(
				new CyTableViewCell[]
				{
					new CyTableViewTextCell(true, group),
				}
			);

			// Each group row gets its own style object, which the GroupBackColor setter later
			// updates row by row.
			row.DefaultCellStyle = new CyTableViewStyle();
			row.DefaultCellStyle.BackColor = GroupBackColor;
			row.DefaultCellStyle.Padding = new Padding(0);
			// The group name stored in Tag is what GetGroupRow matches against.
			row.Tag = group;
			row.MinHeight = CyTableViewRow.DefaultHeight;
			m_table.Rows.Add(row);

			return row;
		}

		CyTableViewRow GetGroupRow(string group) {
			foreach (var row in GroupRows) {
				// Every top-level row is created by AddGroupRow, so Tag is always set here.
				var rowGroupName = row.Tag.ToString();
				if (CyBasic.StringEqual(rowGroupName, group)) {
					return row;
				}
			}

			return null;
		}

		/// <summary>
		/// A group must have children, so an empty group counts as neither a group row nor a
		/// template row.
		/// </summary>
		static bool IsGroupRow(CyTableViewRow row) {
			return row.ParentRow == null && row.Rows.Count > 0;
		}
		#endregion Grouping methods

		protected override void OnLoad(EventArgs e) {
			// Sorting comes first so that the template selected next is the first one displayed.
			m_table.Sort(m_table.Columns[0], CyTableViewSortDirection.Ascending);
			SelectFirstDisplayedTemplate();

			base.OnLoad(e);
		}

		public void SelectFirstDisplayedTemplate() {
			// With nothing selected, the first template in table order becomes current; a view
			// without templates leaves the current cell unset.
			if (m_table.Selection.SelectedItem == null) {
				using (var enumerator = TemplateRows.GetEnumerator()) {
					if (enumerator.MoveNext()) {
						CyTableViewRow first = enumerator.Current;
						m_table.CurrentCell = first.Cells[0];
					}
				}
			} else if (IsGroupRow(m_table.Selection.SelectedItem)) {
				// Rows[0] exists because IsGroupRow only holds for rows with children.
				m_table.CurrentCell = m_table.Selection.SelectedItem.Rows[0].Cells[0];
			}

			// Scrolling is skipped when no cell is current, as in an empty view.
			if (m_table.CurrentCell != null) {
				m_table.EnsureCurrentCellVisible(CyScrollPosition.TopLeft);
			}
		}

		#region IEnumerable items
		System.Collections.Generic.IEnumerator<T> IEnumerable<T>.GetEnumerator() {
			// Enumerates template items only; group rows are not included.
			return m_templates.Values.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return m_templates.Values.GetEnumerator();
		}
		#endregion IEnumerable items

		#region Visibility Methods
		/// <summary>
		/// Forwards to the table and should be paired with ResumeBoundsUpdates.
		/// </summary>
		public void SuspendBoundsUpdates() {
			m_table.SuspendBoundsUpdates();
		}

		public void ResumeBoundsUpdates() {
			m_table.ResumeBoundsUpdates();
		}
		#endregion Visibility Methods

		public void CollapseAllGroupsExceptFirst() {
			for (int i = 0; i < m_table.Rows.Count; i++) {
				// Index 0 is the first top-level row in the current order; it is expanded and
				// every other group is collapsed.
				m_table.Rows[i].Expanded = (i == 0);
			}
		}

		#region IDisposable Members
		protected override void Dispose(bool disposing) {
			if (disposing) {
				// Event handlers are detached before the components and base control are disposed.
				PerfromDispose();
			}

			if (disposing && (components != null)) {
				components.Dispose();
			}

			base.Dispose(disposing);
		}
		#endregion
	}
}
