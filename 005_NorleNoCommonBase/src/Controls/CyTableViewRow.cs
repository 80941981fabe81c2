/*
 * Models one row of a hierarchical table: it owns a cell collection, a collection of child rows
 * and a link to its parent row, and it walks that tree for levels, index paths and previous and
 * next navigation. Expanding, checking, image and check-box changes are passed to the owning table
 * through UpdateAllBounds, Invalidate and cancelable changing and changed events. The table's
 * layout writes back the plus/minus, image and check-box rectangles, which hit testing, mouse
 * tracking and drawing then read. Visibility and display depend on every ancestor. The inherited
 * style is cached until marked dirty and alternates by displayed row index.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using NorleNo.Common.Base;

namespace NorleNo.Common.Base.Controls
{
    [DebuggerDisplay("{ToString()}")]
    public class CyTableViewRow : CyTableViewBand
    {
        /// <summary>
        /// Zero means not yet computed. DefaultHeight fills it on first read and reuses it
        /// afterwards.
        /// </summary>
        private static int m_defaultHeight;
        public static int DefaultHeight
        {
            get
            {
                if (m_defaultHeight == 0)
                {
                    // The height is measured once from a temporary ComboBox using the message-box
                    // font. The box is disposed right after its PreferredHeight is read.
                    using (ComboBox box = new ComboBox { Font = SystemFonts.MessageBoxFont })
                    {
                        m_defaultHeight = box.PreferredHeight;
                    }
                }
                return m_defaultHeight;
            }
        }

        private CyTableViewRowHeaderCell m_headerCell;
        private bool m_resizeable;

        private bool m_checked;
        /// <summary>
        /// Valid only while InheritedStyleDirty is false. InheritedStyle rebuilds it when the flag
        /// is set.
        /// </summary>
        private CyTableViewStyle m_inheritedStyleCache;
        private CyTableViewCellCollection m_cells;
        private CyTableViewRowCollection m_subRows;
        private CyTableViewRow m_parentRow;
        private int m_imageIndex;
        /// <summary>
        /// These three rectangles are filled by the Set*Bounds methods during layout. They stay
        /// empty until the table lays the row out.
        /// </summary>
        private Rectangle m_plusMinusSignBounds;
        private Rectangle m_imageBounds;
        private Rectangle m_checkBoxBounds;
        private bool m_expanded;
        private string m_errText;
        private bool m_checkStateIndeterminate;

        public CyTableViewRow ParentRow
        {
            get { return m_parentRow; }
            internal set { m_parentRow = value; }
        }

        public CyTableViewRowCollection Rows
        {
            get { return m_subRows; }
        }

        public CyTableViewCellCollection Cells
        {
            get { return m_cells; }
        }

        /// <summary>
        /// The getter ANDs the row's own flag with its parent's Visible, which recurses upward, so
        /// a row reads as visible only when it and every ancestor are visible. The setter stores
        /// only the row's own flag.
        /// </summary>
        public override bool Visible
        {
            get
            {
                bool result = base.Visible;
                if (ParentRow != null)
                {
                    result &= ParentRow.Visible;
                }
                return result;
            }
            set
            {
                base.Visible = value;
            }
        }

        /// <summary>
        /// Siblings live in the parent's Rows for child rows and in the table's Rows for top-level
        /// rows. The result is null for a row with neither.
        /// </summary>
        public CyTableViewRowCollection OwningCollection
        {
            get
            {
                if (ParentRow != null)
                {
                    return ParentRow.Rows;
                }
                else if (OwningTable != null)
                {
                    return OwningTable.Rows;
                }
                return null;
            }
        }

        /// <summary>
        /// Lower bound that the BoundsHeight setter applies to every height, including the one set
        /// in the constructor.
        /// </summary>
        private int m_minHeight = 10;
        public int MinHeight
        {
            get { return m_minHeight; }
            set { m_minHeight = value; }
        }

        /// <summary>
        /// Counts ancestors: a top-level row is 0, and a child of a child is 2.
        /// </summary>
        public int Level
        {
            get
            {
                int level = 0;
                CyTableViewRow parentRow = ParentRow;
                while (parentRow != null)
                {
                    level++;
                    parentRow = parentRow.ParentRow;
                }
                return level;
            }
        }

        /// <summary>
        /// -1 is the initial value. A change triggers a full re-layout because the image area
        /// affects cell bounds, and assigning the same index does nothing.
        /// </summary>
        public int ImageIndex
        {
            get { return m_imageIndex; }
            set
            {
                if (m_imageIndex != value)
                {
                    m_imageIndex = value;
                    if (OwningTable != null)
                    {
                        OwningTable.UpdateAllBounds();
                    }
                }
            }
        }

        public bool IsLeaf
        {
            get { return Rows.Count == 0; }
        }

        /// <summary>
        /// The setter does not compare with the current value, so assigning the same state still
        /// raises both events. When an attached row collapses while the current cell is being
        /// edited in a row beneath it, the edit must be committed first. A failed EndEdit, or a
        /// cancel from the changing event, leaves the state untouched. Detached rows just store the
        /// value.
        /// </summary>
        public bool Expanded
        {
            get { return m_expanded; }
            set
            {
                if (OwningTable != null)
                {
                    if (!value && OwningTable.IsCurrentCellInEditMode && OwningTable.CurrentCell.OwningRow != null
                        && OwningTable.CurrentCell.OwningRow.IsAncestorOf(this))
                    {
                        if (!OwningTable.EndEdit())
                        {
                            return;
                        }
                    }
                    CyTableViewCancelableRowEventArgs e = new CyTableViewCancelableRowEventArgs(this);
                    OwningTable.RaiseRowExpandedChanging(e);

                    if (e.Cancel)
                    {
                        return;
                    }
                }
                
                m_expanded = value;
                if (OwningTable != null)
                {
                    OwningTable.UpdateAllBounds();
                    CyTableViewRowEventArgs e = new CyTableViewRowEventArgs(this);
                    OwningTable.RaiseRowExpandedChanged(e);
                }
            }
        }

        /// <summary>
        /// True when any ancestor, not this row itself, is collapsed. The walk stops at the first
        /// collapsed ancestor.
        /// </summary>
        public bool AncestorCollapsed
        {
            get
            {
                bool result = false;
                CyTableViewRow parentRow = ParentRow;
                while (parentRow != null)
                {
                    if (!parentRow.Expanded)
                    {
                        result = true;
                        break;
                    }
                    parentRow = parentRow.ParentRow;
                }
                return result;
            }
        }

        private bool m_isPlaceholder;

        public bool IsPlaceholder
        {
            get { return m_isPlaceholder; }
            internal set { m_isPlaceholder = value; }
        }

        public override bool Displayed
        {
            get
            {
                return !AncestorCollapsed && base.Displayed;
            }
        }

        /// <summary>
        /// Same storage as BoundsHeight, so values below MinHeight are raised to it.
        /// </summary>
        public int Height
        {
            get { return BoundsHeight; }
            set { BoundsHeight = value; }
        }

        internal override int BoundsHeight
        {
            get
            {
                return base.BoundsHeight;
            }
            // Clamps to MinHeight before storing; e.g. with MinHeight 10, assigning 4 stores 10.
            // Base is written only when the clamped height differs.
            set
            {
                int newHeight = System.Math.Max(MinHeight, value);
                if (BoundsHeight != newHeight)
                {
                    base.BoundsHeight = newHeight;
                }
            }
        }

        internal Rectangle PlusMinusSignBounds
        {
            get { return m_plusMinusSignBounds; }
        }

        internal Rectangle ImageBounds
        {
            get { return m_imageBounds; }
        }

        /// <summary>
        /// Rebuilt only when marked dirty. With an alternating style, rows at even displayed
        /// positions combine their own style with the table default, and odd ones with the
        /// alternating style; e.g. displayed index 3 uses AlternatingRowStyle. A detached row uses
        /// its own DefaultCellStyle alone.
        /// </summary>
        public override CyTableViewStyle InheritedStyle
        {
            get
            {
                if (InheritedStyleDirty)
                {
                    if (OwningTable != null)
                    {
                        if (OwningTable.AlternatingRowStyle != null)
                        {
                            int index = OwningTable.GetDisplayedRowIndex(this);
                            if (index % 2 == 0)
                            {
                                m_inheritedStyleCache = CombineStyles(DefaultCellStyle, OwningTable.DefaultCellStyle);
                            }
                            else
                            {
                                m_inheritedStyleCache = CombineStyles(DefaultCellStyle, OwningTable.AlternatingRowStyle);
                            }
                        }
                        else
                        {
                            m_inheritedStyleCache = CombineStyles(DefaultCellStyle, OwningTable.DefaultCellStyle);
                        }
                    }
                    else
                    {
                        m_inheritedStyleCache = DefaultCellStyle;
                    }
                    InheritedStyleDirty = false;
                }
                return m_inheritedStyleCache;
            }
        }

        /// <summary>
        /// The text is copied to the header cell, which is where the row's error is shown.
        /// HeaderCell's setter copies it again when the header is replaced.
        /// </summary>
        public string ErrorText
        {
            get { return m_errText; }
            set
            {
                m_errText = value;
                if (HeaderCell != null)
                {
                    HeaderCell.ErrorText = m_errText;
                }
            }
        }

        /// <summary>
        /// Setting this true also forces m_checked to true directly, with no checked events. The
        /// row is repainted only when the flag actually changes.
        /// </summary>
        public bool CheckStateIndeterminate
        {
            get { return m_checkStateIndeterminate; }
            set
            {
                if (m_checkStateIndeterminate != value)
                {
                    m_checkStateIndeterminate = value;
                    if (m_checkStateIndeterminate)
                    {
                        m_checked = true;
                    }
                    if (OwningTable != null)
                    {
                        OwningTable.Invalidate(this);
                    }
                }
            }
        }

        private bool m_showCheckBox;
        public bool ShowCheckBox
        {
            get { return m_showCheckBox; }
            set
            {
                m_showCheckBox = value;
                if (OwningTable != null)
                {
                    OwningTable.UpdateAllBounds();
                }
            }
        }

        /// <summary>
        /// The indeterminate state is cleared first, even if the change is later canceled. Because
        /// indeterminate implies m_checked is true, assigning true to an indeterminate row only
        /// clears the mixed state and raises no checked events. Events and repaint happen only when
        /// attached to a table.
        /// </summary>
        public bool Checked
        {
            get { return m_checked; }
            set
            {
                CheckStateIndeterminate = false;
                if (m_checked != value)
                {
                    CyTableViewCancelableRowEventArgs e = new CyTableViewCancelableRowEventArgs(this);
                    if (OwningTable != null)
                    {
                        OwningTable.RaiseRowCheckedChanging(e);
                    }

                    if (!e.Cancel)
                    {
                        m_checked = value;
                        if (OwningTable != null)
                        {
                            OwningTable.Invalidate(this);
                            OwningTable.RaiseRowCheckedChanged(new CyTableViewRowEventArgs(this));
                        }
                    }
                }
            }
        }

        private bool m_checkBoxHot;

        /// <summary>
        /// Set by mouse move and leave. GetState reads it to choose hot and pressed looks.
        /// </summary>
        private bool CheckBoxHot
        {
            get { return m_checkBoxHot; }
            set { m_checkBoxHot = value; }
        }

        internal Rectangle CheckBoxBounds
        {
            get { return m_checkBoxBounds; }
        }

        /// <summary>
        /// -1 when detached from a table; otherwise the position among siblings in
        /// OwningCollection, not a flattened row number.
        /// </summary>
        public override int Index
        {
            get
            {
                if (OwningTable == null)
                {
                    return -1;
                }
                return OwningCollection.IndexOf(this);
            }
        }

        /// <summary>
        /// In any auto-size or fill row mode, rows are never resizable, whatever the stored flag
        /// says.
        /// </summary>
        public override bool Resizable
        {
            get
            {
                if (OwningTable != null)
                {
                    switch (OwningTable.RowSizeMode)
                    {
                        case CyTableViewSizeMode.AutoSizeAllCells:
                        case CyTableViewSizeMode.AutoSizeAllCellsExceptHeader:
                        case CyTableViewSizeMode.Fill:
                        case CyTableViewSizeMode.AutoSizeAllCellsOrFill:
                        case CyTableViewSizeMode.AutoSizeAllCellsExceptHeaderOrFill:
                        case CyTableViewSizeMode.AutoSizeBasedOnHeaders:
                            return false;
                    }
                }
                return m_resizeable;
            }
            set
            {
                m_resizeable = value;
            }
        }

        public CyTableViewRowHeaderCell HeaderCell
        {
            get { return m_headerCell; }
            // The value must be non-null, since it is dereferenced at once. The new header is
            // linked back to this row and receives the current ErrorText.
            set
            {
                m_headerCell = value;
                m_headerCell.OwningRow = this;
                m_headerCell.ErrorText = ErrorText;
            }
        }

        /// <summary>
        /// Frozen rows report VFrozen and all others World. OnMouseMove uses this to map client
        /// points into the row's space.
        /// </summary>
        internal override CyTableViewBase.CyCoordinateSystem CoordinateSystem
        {
            get
            {
                if (Frozen)
                {
                    return CyTableViewBase.CyCoordinateSystem.VFrozen;
                }
                return CyTableViewBase.CyCoordinateSystem.World;
            }
        }

        public CyTableViewRow()
            : this(DefaultHeight)
        {
        }

        public CyTableViewRow(IEnumerable<CyTableViewCell> cells)
            : this(cells, DefaultHeight)
        {
        }

        public CyTableViewRow(IEnumerable<CyTableViewCell> cells, int height)
            : this(height)
        {
            foreach (CyTableViewCell cell in cells)
            {
                Cells.Add(cell);
            }
        }

        /// <summary>
        /// The collections are built with the OwningTable known at this point. OnOwningTableChanged
        /// updates them later. m_errText is set before HeaderCell is assigned so the header
        /// receives an empty string rather than null.
        /// </summary>
        public CyTableViewRow(int height)
        {
            m_resizeable = false;
            m_cells = new CyTableViewCellCollection(OwningTable, this);
            m_subRows = new CyTableViewRowCollection(OwningTable, this);
            m_parentRow = null;
            m_imageIndex = -1;
            m_expanded = true;
            BoundsHeight = height;
            m_errText = string.Empty;

            ShowCheckBox = false;
            HeaderCell = new CyTableViewRowGlyphHeaderCell();
            IsPlaceholder = false;
        }

        /// <summary>
        /// Walks up from this row's parent and returns true when the given row is one of this row's
        /// ancestors. It returns false for this row itself and for null.
        /// </summary>
        public bool IsAncestorOf(CyTableViewRow row)
        {
            CyTableViewRow parent = ParentRow;
            while (parent != null && parent != row)
            {
                parent = parent.ParentRow;
            }
            return parent != null;
        }

        /// <summary>
        /// The new table is passed to cells, child rows and the header cell before the base
        /// handling runs, so they all point at the same table.
        /// </summary>
        protected override void OnOwningTableChanged()
        {
            Cells.OwningTable = OwningTable;
            Rows.OwningTable = OwningTable;
            if (HeaderCell != null)
            {
                HeaderCell.OwningTable = OwningTable;
            }
            base.OnOwningTableChanged();
        }

        /// <summary>
        /// Each extra flag narrows the match; e.g. a state including AncestorCollapsed matches only
        /// rows that pass the base test and sit under a collapsed ancestor.
        /// </summary>
        public override bool IsMatch(CyTableViewState state)
        {
            bool result = base.IsMatch(state);
            if (result && (state & CyTableViewState.AncestorCollapsed) != 0)
            {
                result = AncestorCollapsed;
            }
            if (result && (state & CyTableViewState.IsPlaceholder) != 0)
            {
                result = IsPlaceholder;
            }
            return result;
        }

        /// <summary>
        /// Called by layout. The stored rectangle is what hit testing and drawing read for the
        /// expand glyph.
        /// </summary>
        internal void SetPlusMinusBounds(int x, int y, int width, int height)
        {
            m_plusMinusSignBounds.X = x;
            m_plusMinusSignBounds.Y = y;
            m_plusMinusSignBounds.Width = width;
            m_plusMinusSignBounds.Height = height;
        }

        internal void SetImageBounds(int x, int y, int width, int height)
        {
            m_imageBounds.X = x;
            m_imageBounds.Y = y;
            m_imageBounds.Width = width;
            m_imageBounds.Height = height;
        }

        internal void SetCheckBoxBounds(int x, int y, int width, int height)
        {
            m_checkBoxBounds.X = x;
            m_checkBoxBounds.Y = y;
            m_checkBoxBounds.Width = width;
            m_checkBoxBounds.Height = height;
        }

        protected override void OnMouseMove(CyTableViewMouseEventArgs e)
        {
            // Assumes an owning table. The point is converted into the row's coordinate system
            // before testing the check box, and a repaint happens only when the hot state changes.
            Point loc = OwningTable.PointFromClient(e.Location, CoordinateSystem);
            bool newHot = CheckBoxBounds.Contains(loc);
            if (newHot != CheckBoxHot)
            {
                CheckBoxHot = newHot;
                OwningTable.Invalidate(this);
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Clears the hot state, and repaints only if the check box was hot before.
        /// </summary>
        protected override void OnMouseLeave()
        {
            bool wasHot = CheckBoxHot;
            CheckBoxHot = false;
            if (wasHot && OwningTable != null)
            {
                OwningTable.Invalidate(this);
            }
            base.OnMouseLeave();
        }

        /// <summary>
        /// Indeterminate wins over Checked. Within each check state, the look is normal unless the
        /// pointer is over the box, and pressed when the left mouse button is also held; e.g.
        /// checked, hovered and left button down gives CheckedPressed.
        /// </summary>
        private CheckBoxState GetState()
        {
            CheckBoxState state;
            if (CheckStateIndeterminate)
            {
                if (CheckBoxHot)
                {
                    if (Control.MouseButtons == MouseButtons.Left)
                    {
                        state = CheckBoxState.MixedPressed;
                    }
                    else
                    {
                        state = CheckBoxState.MixedHot;
                    }
                }
                else
                {
                    state = CheckBoxState.MixedNormal;
                }
            }
            else
            {
                if (Checked)
                {
                    if (CheckBoxHot)
                    {
                        if (Control.MouseButtons == MouseButtons.Left)
                        {
                            state = CheckBoxState.CheckedPressed;
                        }
                        else
                        {
                            state = CheckBoxState.CheckedHot;
                        }
                    }
                    else
                    {
                        state = CheckBoxState.CheckedNormal;
                    }
                }
                else
                {
                    if (CheckBoxHot)
                    {
                        if (Control.MouseButtons == MouseButtons.Left)
                        {
                            state = CheckBoxState.UncheckedPressed;
                        }
                        else
                        {
                            state = CheckBoxState.UncheckedHot;
                        }
                    }
                    else
                    {
                        state = CheckBoxState.UncheckedNormal;
                    }
                }
            }
            return state;
        }

        /// <summary>
        /// Returns null when the table's image list has no entry at ImageIndex. Requires an owning
        /// table.
        /// </summary>
        protected virtual Image GetImage()
        {
            if (OwningTable.Images.ContainsIndex(ImageIndex))
            {
                return OwningTable.Images[ImageIndex];
            }
            return null;
        }

        public void DrawImage(Graphics g, Rectangle clipBounds)
        {
            Image img = GetImage();
            if (img != null)
            {
                CyTableViewStyle style = InheritedStyle;
                // The disabled look draws at the image rectangle's top-left using the style's
                // disabled back color. The normal path draws unscaled and clips to ImageBounds.
                if (Readonly && style.ShowDisabledOnReadonly)
                {
                    ControlPaint.DrawImageDisabled(g, img, ImageBounds.X, ImageBounds.Y, style.DisabledBackColor);
                }
                else
                {

                    g.DrawImageUnscaledAndClipped(img, ImageBounds);
                }
            }
        }

        internal void DrawCheckBox(Graphics g, Rectangle clipRect)
        {
            // Nothing is drawn when layout gave the check box no width. Only the glyph is drawn,
            // with no text, and its focus cue follows the row's Selected flag.
            if (CheckBoxBounds.Width > 0)
            {
                CheckBoxRenderer.DrawCheckBox(g, CheckBoxBounds.Location, Rectangle.Empty, string.Empty, null, Selected, GetState());
            }
        }

        /// <summary>
        /// Pre-order predecessor in the row tree, regardless of expansion: the previous sibling's
        /// last, deepest descendant, or else the parent. For A(A1, A2(A2a)), B, the row before B is
        /// A2a and the row before A1 is A. The first top-level row gets null.
        /// </summary>
        public override CyTableViewBand GetPrevItem()
        {
            if (OwningTable == null)
                return null;

            CyTableViewRowCollection collection = ParentRow != null ? ParentRow.Rows : OwningTable.Rows;
            CyTableViewRow prevRow = collection.GetPreviousItem(this);
            if (prevRow != null)
            {
                prevRow = GetRightMostRow(prevRow);
            }
            else
            {
                prevRow = ParentRow;
            }
            return prevRow;
        }

        /// <summary>
        /// Follows last children down until reaching a row with no children.
        /// </summary>
        private CyTableViewRow GetRightMostRow(CyTableViewRow row)
        {
            if (row.IsLeaf)
            {
                return row;
            }
            return GetRightMostRow(row.Rows[row.Rows.Count - 1]);
        }

        /// <summary>
        /// Pre-order successor: the first child if any. Otherwise the next sibling of this row or
        /// of the nearest ancestor that has one, and finally the next top-level row. For A(A1,
        /// A2(A2a)), B, the row after A2a is B.
        /// </summary>
        public override CyTableViewBand GetNextItem()
        {
            if (OwningTable == null)
                return null;

            CyTableViewRow nextRow;
            if (!IsLeaf)
            {
                nextRow = Rows[0];
            }
            else
            {
                CyTableViewRow parent = ParentRow;
                CyTableViewRow current = this;
                while (parent != null)
                {
                    CyTableViewRowCollection collection = parent.Rows;
                    CyTableViewRow row = collection.GetNextItem(current);
                    if (row != null)
                    {
                        return row;
                    }
                    current = parent;
                    parent = parent.ParentRow;
                }
                nextRow = OwningTable.Rows.GetNextItem(current);
            }
            return nextRow;
        }

        internal override CyTableViewHeaderCell GetHeaderCell()
        {
            return HeaderCell;
        }

        /// <summary>
        /// Builds a path from this row up to the top, prepending one segment per level and then
        /// trimming the trailing dot. The third child of the first top-level row goes "Rows[2]."
        /// then "Rows[0].Rows[2]." and ends as "Rows[0].Rows[2]". It is empty for a row with no
        /// owning collection.
        /// </summary>
        private string CreateIndexPath()
        {
            if (OwningCollection == null)
            {
                return string.Empty;
            }
            string path = string.Empty;
            CyTableViewRow parentRow = this;
            while (parentRow != null)
            {
                string s = string.Format("Rows[{0}]", parentRow.OwningCollection.IndexOf(parentRow));
                path = string.Format("{0}.{1}", s, path);
                parentRow = parentRow.ParentRow;
            }
            if (path.EndsWith("."))
            {
                path = path.Remove(path.Length - 1, 1);
            }
            return path;
        }

        /// <summary>
        /// Lists cell values in braces, writing NULL for null and marking cells that have error
        /// text; e.g. "{a, NULL(!), 5}". The final separator is trimmed, and an empty row gives
        /// "{}".
        /// </summary>
        private string StringifyCells()
        {
            string result = "{";
            foreach (CyTableViewCell cell in Cells)
            {
                result += cell.Value != null ? cell.Value.ToString() : "NULL";
                if (!string.IsNullOrEmpty(cell.ErrorText))
                {
                    result += "(!)";
                }
                result += ", ";
            }
            if (result.EndsWith(", "))
            {
                result = result.Remove(result.Length - 2, 2);
            }
            result += "}";
            return result;
        }

        /// <summary>
        /// Combines path, a row error marker and cells; e.g. "Rows[1] {x, y}" or "Rows[1](!) {x}".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}{1}{2}", CreateIndexPath(), string.IsNullOrEmpty(ErrorText) ? " " : "(!) ", StringifyCells());
        }

        /// <summary>
        /// Assigns values to cells in order and stops when either runs out. With three values and
        /// two cells, only the first two values are used. With fewer values, the remaining cells
        /// keep their values.
        /// </summary>
        public void SetValues(params object[] values)
        {
            IEnumerator<CyTableViewCell> enumerator = Cells.GetEnumerator();
            if (enumerator.MoveNext())
            {
                for (int i = 0; i < values.Length; i++)
                {
                    object o = values[i];
                    enumerator.Current.Value = o;

                    if (!enumerator.MoveNext())
                    {
                        break;
                    }
                }
            }
        }
    }
}
