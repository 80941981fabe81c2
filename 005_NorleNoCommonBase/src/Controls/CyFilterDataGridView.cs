/*
 * A DataGridView that filters its rows through controls hosted in the column header cells, working
 * in one of two modes. With no DataSource, each column's filter is stored as a CyFilter in the
 * column's Tag, and UpdateFilteredRows hides the rows that fail it. With an ICyFilterDataSource,
 * filters are passed to the data source, keyed by the column's DataPropertyName; with any other
 * data source, filter calls change nothing. Header cells send user edits through UpdateFilter to
 * SetFilter or ClearFilter, and the header height is kept at the user's height plus the tallest
 * filter control. StatusInfoChanged is raised after filter changes and row additions or removals,
 * so listeners can re-read FilteredCount and UnFilteredCount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    public class CyFilterDataGridView : CyDataGridView
    {
        /// <summary>
        /// Set only while UpdateColumnHeaderHeight assigns the height, so
        /// OnColumnHeadersHeightChanged does not take the grid's own change for a user change;
        /// otherwise it would cache the sum and add the filter band again.
        /// </summary>
        private bool m_adjustingHeaderHeightForFilter;
        private Color m_filterBackColor = Color.LightGreen;
        /// <summary>
        /// Height of the tallest filter control among the filter header cells added so far.
        /// OnColumnAdded only ever raises it with Math.Max, and no code here lowers it.
        /// </summary>
        private int m_headerHeightAdjustDueToFilter;

        /// <summary>
        /// Header height without the filter band; the displayed height is this plus
        /// m_headerHeightAdjustDueToFilter.
        /// </summary>
        private int m_cachedUserSetHeaderHeight;

        /// <summary>
        /// True while a filter control has focus, so ProcessKeyPreview stops passing keys to the
        /// grid.
        /// </summary>
        private bool m_ignoreKeyPresses;

        readonly object m_lock = new object();
        /// <summary>
        /// The accessors lock m_lock so handlers can be added and removed from several threads
        /// without losing one.
        /// </summary>
        public event EventHandler StatusInfoChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_statusInfoChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_statusInfoChanged -= value;
                }
            }
        }

        private bool UsingDataSource
        {
            get { return DataSource != null; }
        }

        /// <summary>
        /// Height of the filter band at the bottom of every header; Paint leaves it free when
        /// drawing the header text.
        /// </summary>
        protected int MaxFilterControlHeight
        {
            get { return m_headerHeightAdjustDueToFilter; }
        }

        public Color FilterBackColor
        {
            get { return m_filterBackColor; }
            // Pushes the color to the filter header cells already present; columns added later get
            // it in OnColumnAdded.
            set
            {
                m_filterBackColor = value;
                foreach (DataGridViewColumn column in Columns)
                {
                    if (column.HeaderCell is CyFilterHeaderCell)
                    {
                        ((CyFilterHeaderCell) column.HeaderCell).FilterControlBackColor = FilterBackColor;
                    }
                }
            }
        }

        public int FilteredCount
        {
            get
            {
                // With an ICyFilterDataSource the source counts. Otherwise, including when bound
                // to another kind of source, the visible grid rows are counted.
                if (UsingDataSource && DataSource is ICyFilterDataSource)
                {
                    return ((ICyFilterDataSource) DataSource).FilteredCount;
                }
                else
                {
                    int ct = 0;
                    foreach (DataGridViewRow row in Rows)
                    {
                        if (row.Visible) ct++;
                    }
                    return ct;    
                }
            }
        }

        public int UnFilteredCount
        {
            get
            {
                // Without an ICyFilterDataSource this is every grid row, hidden or not.
                if (UsingDataSource && DataSource is ICyFilterDataSource)
                {
                    return ((ICyFilterDataSource)DataSource).UnfilteredCount;
                }
                else
                    return RowCount;
            }
        }

        protected bool IgnoreKeyPresses
        {
            get { return m_ignoreKeyPresses; }
            set { m_ignoreKeyPresses = value; }
        }

        event EventHandler m_statusInfoChanged;

        public CyFilterDataGridView()
        {
            ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;
            AllowUserToResizeRows = false;
            AllowUserToOrderColumns = false;
            RowHeadersVisible = false;
            AllowUserToAddRows = false;
            EditMode = DataGridViewEditMode.EditOnEnter;
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            AutoGenerateColumns = false;
            // The default height is cached before it is replaced by 25. If that assignment changes
            // the height, OnColumnHeadersHeightChanged caches 25 and adds the current filter band,
            // which is 0 here.
            m_cachedUserSetHeaderHeight = ColumnHeadersHeight;
            ColumnHeadersHeight = 25;
        }


        /// <summary>
        /// Empties each header control and drops each stored CyFilter, then shows all rows or tells
        /// the data source, and raises StatusInfoChanged once at the end.
        /// </summary>
        public void ClearAllFilters()
        {
            foreach (DataGridViewColumn column in Columns)
            {
                if (column.HeaderCell is CyFilterHeaderCell)
                {
                    ((CyFilterHeaderCell) column.HeaderCell).ClearFilter();
                    column.Tag = null;
                }
            }

            if (!UsingDataSource)
            {
                // Every row is shown directly, because all Tags were just cleared and re-testing
                // rows against filters would change nothing.
                foreach (DataGridViewRow row in Rows)
                    row.Visible = true;
            }
            else if (DataSource is ICyFilterDataSource)
            {
                ((ICyFilterDataSource) DataSource).ClearAllFilters();
            }
            OnStatusInfoChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Unbound mode clears the Tag and re-tests every row, which also raises StatusInfoChanged.
        /// Bound mode clears the filters for the column's DataPropertyName. With another kind of
        /// source, nothing happens and no event is raised.
        /// </summary>
        public void ClearFilter(int columnIndex)
        {
            if (!UsingDataSource)
            {
                Columns[columnIndex].Tag = null;
                UpdateFilteredRows();
            }
            else if (DataSource is ICyFilterDataSource)
            {
                ICyFilterDataSource dataSource = (ICyFilterDataSource) DataSource;
                dataSource.ClearFilters(Columns[columnIndex].DataPropertyName);
                OnStatusInfoChanged(EventArgs.Empty);
            }
        }

        public void SetFilter(int columnIndex, string filterString)
        {
            // The filter is keyed by DataPropertyName so a data source can match it to a property;
            // unbound mode keeps it in the Tag, replacing the column's earlier filter.
            CyFilter filter = new CyFilter(Columns[columnIndex].DataPropertyName, filterString);
            if (!UsingDataSource)
            {
                Columns[columnIndex].Tag = filter;
                UpdateFilteredRows();
            }
            else if (DataSource is ICyFilterDataSource)
            {
                ICyFilterDataSource dataSource = (ICyFilterDataSource) DataSource;
                if (filter != null)
                {
                    dataSource.ReplaceFilters(filter);
                }
                OnStatusInfoChanged(EventArgs.Empty);
            }
        }


        /// <summary>
        /// Each row is first made visible, then hidden by the first column whose filter rejects the
        /// cell's text. A row must pass the filters of all columns: with filters on two columns,
        /// failing either one hides the row. A null cell value is passed as null, not as an empty
        /// string.
        /// </summary>
        private void UpdateFilteredRows()
        {
            foreach (DataGridViewRow row in Rows)
            {
                row.Visible = true;

                foreach (DataGridViewColumn col in Columns)
                {
                    CyFilter filter = col.Tag as CyFilter;
                    if (filter != null)
                    {
                        object o = this[col.Index, row.Index].Value;
                        if (!filter.PassesFilter(o == null ? null : o.ToString()))
                        {
                            if (!row.IsNewRow)
                            {
                                row.Visible = false;
                                break;
                            }
                            break;
                        }
                    }
                }
            }
            OnStatusInfoChanged(EventArgs.Empty);
        }

        /// <summary>
        /// A lazy iterator that reads the rows only when it is enumerated. It yields one string per
        /// row, including hidden rows and repeated values, and turns null into an empty string.
        /// </summary>
        private IEnumerable<string> GetUnboundFilterOptions(int columnIndex)
        {
            foreach (DataGridViewRow row in Rows)
            {
                object o = row.Cells[columnIndex].Value;
                yield return o == null ? string.Empty : o.ToString();
            }
        }

        public IEnumerable<string> GetFilterOptions(int columnIndex)
        {
            if (!UsingDataSource)
            {
                return GetUnboundFilterOptions(columnIndex);
            }
            else if (DataSource is ICyFilterDataSource)
            {
                ICyFilterDataSource dataSource = (ICyFilterDataSource) DataSource;
                return dataSource.GetFilterOptions(Columns[columnIndex].DataPropertyName);
            }

            // A source that is not an ICyFilterDataSource offers no options.
            return new string[]{};
        }

        protected override void OnColumnAdded(DataGridViewColumnEventArgs e)
        {
            base.OnColumnAdded(e);
            if (e.Column.HeaderCell is CyFilterHeaderCell)
            {
                CyFilterHeaderCell cell = (CyFilterHeaderCell)e.Column.HeaderCell;
                cell.FilterControlBackColor = FilterBackColor;
                // Example: adding a column whose text-box header is 24 tall, when the band is 0,
                // raises the band to 24.
                m_headerHeightAdjustDueToFilter = Math.Max(m_headerHeightAdjustDueToFilter, cell.FilterControlHeight);
                UpdateColumnHeaderHeight();
            }
        }

        protected override void OnColumnHeadersHeightChanged(EventArgs e)
        {
            base.OnColumnHeadersHeightChanged(e);
            // Only changes made from outside are recorded as the user's height, which is then
            // re-extended by the filter band.
            if (!m_adjustingHeaderHeightForFilter)
            {
                m_cachedUserSetHeaderHeight = ColumnHeadersHeight;
                UpdateColumnHeaderHeight();
            }
        }

        /// <summary>
        /// Example: a cached height of 25 and a band of 24 give a header 49 tall.
        /// </summary>
        private void UpdateColumnHeaderHeight()
        {
            m_adjustingHeaderHeightForFilter = true;
            ColumnHeadersHeight =  m_cachedUserSetHeaderHeight + m_headerHeightAdjustDueToFilter;
            m_adjustingHeaderHeightForFilter = false;
        }

        protected override void OnColumnHeadersHeightSizeModeChanged(DataGridViewAutoSizeModeEventArgs e)
        {
            base.OnColumnHeadersHeightSizeModeChanged(e);
        }

        protected virtual void OnStatusInfoChanged(EventArgs e)
        {
            // Every status notification in this class passes through this method, so a derived
            // class can override it to react.
            CyBasic.RaiseEvent(m_statusInfoChanged, this, e);
        }

        protected override void OnRowsAdded(DataGridViewRowsAddedEventArgs e)
        {
            base.OnRowsAdded(e);
            OnStatusInfoChanged(EventArgs.Empty);
        }

        protected override void OnRowsRemoved(DataGridViewRowsRemovedEventArgs e)
        {
            base.OnRowsRemoved(e);
            OnStatusInfoChanged(EventArgs.Empty);
        }

        /// <summary>
        /// While a filter control has focus, this returns false without calling the base class, so
        /// the grid does not act on the keystrokes typed into the filter.
        /// </summary>
        protected override bool ProcessKeyPreview(ref Message m)
        {
            return !IgnoreKeyPresses && base.ProcessKeyPreview(ref m);
        }

        /// <summary>
        /// Builds columns from the public properties of a type that carry exactly one
        /// CyFilterAutoGenColumnAttribute, inherited ones included. The attribute picks the header
        /// cell and the column class. An unknown header type gives a plain column with no filter,
        /// and an unknown column type skips the property. Each Columns.Add runs OnColumnAdded,
        /// which grows the header.
        /// </summary>
        public void AutoGenerateColumnsFromType(Type type, object headerTextSource)
        {
            // Off, so that binding a DataSource afterwards does not generate another set of
            // columns from the same properties.
            AutoGenerateColumns = false;
            PropertyInfo[] properties = type.GetProperties();
            foreach (PropertyInfo property in properties)
            {
                object[] attributes = property.GetCustomAttributes(typeof(CyFilterAutoGenColumnAttribute), true);
                if (attributes.Length != 1)
                    continue;

                CyFilterAutoGenColumnAttribute attribute = (CyFilterAutoGenColumnAttribute) attributes[0];

                CyFilterHeaderCell headerCell;
                switch (attribute.FilterHeaderType)
                {
                    case CyFilterHeaderType.TextBox:
                        headerCell = new CyTextBoxFilterHeaderCell();
                        break;
                    case CyFilterHeaderType.ComboBox:
                        headerCell = new CyComboBoxFilterHeaderCell();
                        break;
                    default:
                        headerCell = null;
                        break;
                }

                DataGridViewColumn column;
                switch (attribute.ColumnType)
                {
                    case CyColumnType.TextBox:
                        if (headerCell == null)
                            column = new DataGridViewTextBoxColumn();
                        else
                            column = new CyDataGridViewFilterTextBoxColumn(headerCell);
                        break;
                    case CyColumnType.ComboBox:
                        if (headerCell == null)
                            column = new DataGridViewComboBoxColumn();
                        else
                            column = new CyDataGridViewFilterComboBoxColumn(headerCell);
                        break;
                    default:
                        column = null;
                        break;
                }

                if (column == null)
                    continue;

                column.HeaderText = property.Name;
                if (headerTextSource != null)
                {
                    // Header text can be replaced by a public parameterless string method on
                    // headerTextSource: property "Name" looks for "NameHeaderText". Otherwise the
                    // property name is used.
                    MethodInfo headerTextMethod = headerTextSource.GetType().GetMethod(property.Name + "HeaderText");
                    if (headerTextMethod != null && headerTextMethod.ReturnType == typeof(string) &&
                        headerTextMethod.GetParameters().Length == 0)
                    {
                        column.HeaderText = (string) headerTextMethod.Invoke(headerTextSource, null);
                    }
                }
                column.DataPropertyName = property.Name;
                Columns.Add(column);
            }
        }

        /// <summary>
        /// Base for header cells that host an input control. The control is added to the grid's
        /// child controls and placed over the bottom band of the header on each paint. Subclasses
        /// assign FilterControl in their constructor, call UpdateFilter on user edits, and empty
        /// the control in ClearFilter.
        /// </summary>
        public abstract class CyFilterHeaderCell : DataGridViewColumnHeaderCell
        {
            private Control m_control;
            public abstract void ClearFilter();

            protected Control FilterControl
            {
                get { return m_control; }
                // Each assignment subscribes Enter and Leave. The control must be set before the
                // cell joins a grid, because OnDataGridViewChanged, FilterControlHeight and Paint
                // all use it.
                set
                {
                    m_control = value;
                    m_control.Enter += FilterControl_Enter;
                    m_control.Leave += FilterControl_Leave;
                }
            }

            protected CyFilterDataGridView FilterDataGridView
            {
                // The cast requires the cell to belong to a CyFilterDataGridView.
                get { return (CyFilterDataGridView) DataGridView; }
            }

            public int FilterControlHeight
            {
                get { return FilterControl.Height; }
            }

            public Color FilterControlBackColor
            {
                get { return FilterControl.BackColor; }
                set { FilterControl.BackColor = value; }
            }

            protected void UpdateFilter(string filterString)
            {
                // An empty or null string removes the column's filter rather than filtering for
                // empty text.
                if (string.IsNullOrEmpty(filterString))
                {
                    FilterDataGridView.ClearFilter(ColumnIndex);
                }
                else
                    FilterDataGridView.SetFilter(ColumnIndex, filterString);
            }


            /// <summary>
            /// Fills the cell with the grid background, then stretches the control to the cell
            /// width and puts it at the cell bottom. The normal header is drawn only in the part
            /// above the band, which is shortened by the grid-wide MaxFilterControlHeight, so
            /// header text lines up across columns. Example: a cell 49 tall with a 24-tall control
            /// puts the control at Y+25 and draws the header 25 tall.
            /// </summary>
            protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates dataGridViewElementState,
                                          object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
            {
                using (SolidBrush br = new SolidBrush(DataGridView.BackgroundColor))
                {
                    graphics.FillRectangle(br, cellBounds);
                }
                FilterControl.Width = Size.Width;
                FilterControl.Location = new Point(cellBounds.X, cellBounds.Y + (Size.Height - FilterControl.Height));
                FilterControl.Visible = true;
                base.Paint(graphics, clipBounds, new Rectangle(cellBounds.X, cellBounds.Y, cellBounds.Width, cellBounds.Height - FilterDataGridView.MaxFilterControlHeight), rowIndex, dataGridViewElementState,
                           value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            }

            protected override void OnDataGridViewChanged()
            {
                base.OnDataGridViewChanged();
                if (DataGridView != null)
                {
                    // The control stays hidden until the cell is first painted, and Scroll then
                    // hides it while the header is out of view.
                    FilterControl.Visible = false;
                    DataGridView.Controls.Add(FilterControl);
                    DataGridView.Scroll += DataGridView_Scroll;
                }
            }

            void DataGridView_Scroll(object sender, ScrollEventArgs e)
            {
                FilterControl.Visible = Displayed;
            }

            void FilterControl_Enter(object sender, EventArgs e)
            {
                // Commits any open cell edit (the grid uses EditOnEnter) before the filter control
                // takes input.
                DataGridView.EndEdit();
                FilterDataGridView.IgnoreKeyPresses = true;
            }

            void FilterControl_Leave(object sender, EventArgs e)
            {
                FilterDataGridView.IgnoreKeyPresses = false;
            }

            protected override void Dispose(bool disposing)
            {
                // Unhooks the handlers this class attached so the control and grid no longer call
                // back into a disposed cell.
                if (disposing)
                {
                    FilterControl.Enter -= FilterControl_Enter;
                    FilterControl.Leave -= FilterControl_Leave;
                    if (DataGridView != null)
                    {
                        DataGridView.Scroll -= DataGridView_Scroll;
                    }
                }
                base.Dispose(disposing);
            }
        }
    }
}
