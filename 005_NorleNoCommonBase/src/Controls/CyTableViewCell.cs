/*
 * Base for one table cell, holding its value, error text and type, tooltip and layout rectangles,
 * and drawing it. Most properties resolve by combining the cell's own setting with its owning row,
 * column and table: style, read-only, visibility, frozen state and context menu. The Value,
 * ErrorText and ErrorType setters notify or repaint the owning table only when the cell is
 * attached to one. SetBounds then LayoutContent must run before Draw, since Draw relies on the
 * content and error icon rectangles that layout computes. Subclasses supply the contents drawing,
 * preferred size and Enter/Space handling.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// One cell of a row. A cell made with spansAllColumns covers the whole width of its row.
    /// </summary>
    public abstract class CyTableViewCell : CyTableViewElement
    {
        /// <summary>
        /// Picks which system icon Draw paints in the error icon area.
        /// </summary>
        public enum CyErrType
        {
            Error,
            Warning,
            Info
        }

        /// <summary>
        /// Side in pixels of the square error icon. LayoutContent also adds a 2 px margin on each
        /// side, so a shown icon takes 16 px of content width.
        /// </summary>
        private const int ErrorIconSize = 12;

        /// <summary>
        /// Fixed at construction. When true, the cell ignores the column's default style, its
        /// visibility and its frozen state.
        /// </summary>
        private readonly bool m_spansAllColumns;
        private CyTableViewRow m_owningRow;
        /// <summary>
        /// Stays -1 until the table assigns it. Any index outside the table's column range makes
        /// OwningColumn return null.
        /// </summary>
        private int m_columnIndex = -1;
        private object m_value;
        private string m_errorText = string.Empty;
        private string m_toolTipText = string.Empty;
        private CyErrType m_errorType;
        private Rectangle m_contentBounds;
        private Rectangle m_errorIconBounds;

        protected CyTableViewCell(bool spansAllColumns)
        {
            m_spansAllColumns = spansAllColumns;
            ErrorIconAlignment = CyErrorIconAlignment.Right;
        }

        public bool SpansAllColumns
        {
            get { return m_spansAllColumns; }
        }

        public CyTableViewRow OwningRow
        {
            get { return m_owningRow; }
            internal set { m_owningRow = value; }
        }

        public int ColumnIndex
        {
            get { return m_columnIndex; }
            internal set { m_columnIndex = value; }
        }

        public CyTableViewColumn OwningColumn
        {
            get
            {
                return OwningTable != null && m_columnIndex >= 0 && m_columnIndex < OwningTable.Columns.Count
                    ? OwningTable.Columns[m_columnIndex] : null;
            }
        }

        public virtual object Value
        {
            get { return m_value; }
            set
            {
                // Static Equals handles nulls and boxed values, so setting null over null, or 5
                // over 5, changes nothing and raises no event.
                if (!Equals(m_value, value))
                {
                    m_value = value;
                    // A detached cell stores the value without any notification.
                    if (OwningTable != null)
                    {
                        OwningTable.OnCellValueChange(new CyTableViewCellEventArgs(this));
                    }
                }
            }
        }

        public CyTableViewStyle CellStyle
        {
            get { return Style; }
            set { Style = value; }
        }

        public override CyTableViewStyle InheritedStyle
        {
            get
            {
                // Resolution order: the cell's own Style, then the column default (not for
                // spanning cells), then the row's inherited style. The table's DefaultCellStyle is
                // used only when there is no row. The more specific style is always passed first
                // to CombineStyles.
                CyTableViewStyle style = Style;
                CyTableViewColumn column = OwningColumn;
                if (column != null && !SpansAllColumns)
                {
                    style = CombineStyles(style, column.DefaultCellStyle);
                }
                if (OwningRow != null)
                {
                    return CombineStyles(style, OwningRow.InheritedStyle);
                }
                return OwningTable != null ? CombineStyles(style, OwningTable.DefaultCellStyle) : style;
            }
        }

        public string ErrorText
        {
            get { return m_errorText; }
            set
            {
                // Null is stored as empty. Unlike Value, the table is notified on every set, even
                // when the text is unchanged.
                m_errorText = value ?? string.Empty;
                if (OwningTable != null)
                {
                    OwningTable.RaiseCellErrorTextChanged(new CyTableViewCellEventArgs(this));
                }
            }
        }

        public CyErrType ErrorType
        {
            get { return m_errorType; }
            set
            {
                // Only triggers a repaint of this cell; no event is raised.
                m_errorType = value;
                if (OwningTable != null)
                {
                    OwningTable.Invalidate(this);
                }
            }
        }

        /// <summary>
        /// Which end of the cell the error icon sits at.
        /// </summary>
        public CyErrorIconAlignment ErrorIconAlignment { get; set; }

        public virtual string ToolTipText
        {
            get { return m_toolTipText; }
            // Null is stored as empty. Nothing is notified or repainted.
            set { m_toolTipText = value ?? string.Empty; }
        }

        public bool IsPlaceholder
        {
            get { return OwningRow != null && OwningRow.IsPlaceholder; }
        }

        public bool IsInEditMode
        {
            // True only when this cell is the table's current cell and the table reports its
            // current cell as being edited.
            get { return OwningTable != null && OwningTable.IsCurrentCellInEditMode && OwningTable.CurrentCell == this; }
        }

        public virtual bool Visible
        {
            get
            {
                CyTableViewColumn column = OwningColumn;
                // A missing row or column counts as visible. A spanning cell ignores column
                // visibility.
                return (OwningRow == null || OwningRow.Visible) && (column == null || SpansAllColumns || column.Visible);
            }
        }

        public override bool Displayed
        {
            // Also needs the base's Displayed and no collapsed ancestor row, so cells under a
            // collapsed tree node are not displayed even if Visible.
            get { return base.Displayed && Visible && (OwningRow == null || !OwningRow.AncestorCollapsed); }
        }

        public override bool Readonly
        {
            get
            {
                CyTableViewColumn column = OwningColumn;
                // Read-only if the cell, its row or its column says so. The setter changes only
                // the cell's own flag, so setting false can still leave this true.
                return base.Readonly || (OwningRow != null && OwningRow.Readonly) || (column != null && column.Readonly);
            }
            set { base.Readonly = value; }
        }

        public virtual bool Frozen
        {
            get { return IsFrozen; }
        }

        internal override bool IsFrozen
        {
            get
            {
                CyTableViewColumn column = OwningColumn;
                // A spanning cell is never horizontally frozen, even in a frozen column.
                return column != null && column.Frozen && !SpansAllColumns;
            }
        }

        internal override CyTableViewBase.CyCoordinateSystem CoordinateSystem
        {
            get
            {
                // Frozen column and frozen row give Client. A frozen column alone gives HFrozen, a
                // frozen row alone gives VFrozen, and neither gives World.
                bool rowFrozen = OwningRow != null && OwningRow.Frozen;
                if (IsFrozen)
                {
                    return rowFrozen ? CyTableViewBase.CyCoordinateSystem.Client : CyTableViewBase.CyCoordinateSystem.HFrozen;
                }
                return rowFrozen ? CyTableViewBase.CyCoordinateSystem.VFrozen : CyTableViewBase.CyCoordinateSystem.World;
            }
        }

        protected internal virtual bool ShowErrors
        {
            get { return OwningTable != null && OwningTable.ShowCellErrors; }
        }

        public Rectangle ContentBounds
        {
            get { return m_contentBounds; }
        }

        /// <summary>
        /// By default editing uses the same rectangle as the drawn content.
        /// </summary>
        protected virtual Rectangle EditBounds
        {
            get { return ContentBounds; }
        }

        internal Rectangle ErrorIconBounds
        {
            get { return m_errorIconBounds; }
        }

        internal void SetBounds(Rectangle bounds)
        {
            // Only the outer bounds change here. ContentBounds stays stale until LayoutContent
            // runs again.
            SetLocation(bounds.X, bounds.Y);
            BoundsWidth = bounds.Width;
            BoundsHeight = bounds.Height;
        }

        /// <summary>
        /// Lays out the cell inside its bounds, leaving room at the left for the row's tree glyphs
        /// (<paramref name="indent"/>) and at the right for the error icon.
        /// </summary>
        internal void LayoutContent(int indent)
        {
            // Example: bounds (0,0,100,20) with indent 10 give r at X 10, width 90. A right icon
            // lands at X 100-12-2 = 86, Y (20-12)/2 = 4, leaving content 10..84 (width 74). A left
            // icon lands at X 12, and content starts at 26 with width 74.
            Rectangle r = Bounds;
            r.X += indent;
            // Clamped so an indent wider than the cell gives width 0, not a negative width.
            r.Width = Math.Max(0, r.Width - indent);
            // Reset on every layout, so the icon disappears once the error text is cleared or
            // errors are hidden.
            m_errorIconBounds = Rectangle.Empty;
            // A cell 12 px wide or narrower after indenting gets no icon and keeps its whole
            // content area.
            if (ShowErrors && !string.IsNullOrEmpty(ErrorText) && r.Width > ErrorIconSize)
            {
                bool left = ErrorIconAlignment == CyErrorIconAlignment.Left;
                m_errorIconBounds = new Rectangle(left ? r.X + 2 : r.Right - ErrorIconSize - 2, r.Y + (r.Height - ErrorIconSize) / 2, ErrorIconSize, ErrorIconSize);
                r.Width -= ErrorIconSize + 4;
                if (left)
                {
                    r.X += ErrorIconSize + 4;
                }
            }
            SetContentBounds(r.X, r.Y, r.Width, r.Height);
        }

        protected internal virtual void SetContentBounds(int x, int y, int width, int height)
        {
            m_contentBounds = new Rectangle(x, y, width, height);
        }

        /// <summary>
        /// Centres the single-line editing control vertically in the editing panel, full width.
        /// </summary>
        protected void VerticalAlignEditControl()
        {
            // Assumes the cell is attached to a table that currently has an editing control.
            Panel panel = OwningTable.EditingPanel;
            Control control = OwningTable.EditingControl.EditingControl;
            control.Dock = DockStyle.None;
            control.Width = panel.ClientSize.Width;
            // Example: panel height 24 and control height 20 give Top 2. A control taller than the
            // panel is pinned at 0.
            control.Top = Math.Max(0, (panel.ClientSize.Height - control.Height) / 2);
            control.Left = 0;
        }

        /// <summary>
        /// The base reports no size; subclasses that draw content measure it here.
        /// </summary>
        public virtual Size GetPrefferedContentSize(Graphics g, int widthRestriction, int heightRestriction, CyTableViewStyle style)
        {
            return new Size(0, 0);
        }

        /// <summary>
        /// Returning false means the cell did not handle the key.
        /// </summary>
        protected internal virtual bool ProcessEnterKey(Keys keyData)
        {
            return false;
        }

        protected internal virtual bool ProcessSpaceKey(Keys keyData)
        {
            return false;
        }

        /// <summary>
        /// Draws the whole cell: background, contents, error icon, border and focus.
        /// </summary>
        public void Draw(Graphics g, Rectangle clipBounds)
        {
            // The style is resolved once and shared by background, border and focus drawing.
            CyTableViewStyle style = InheritedStyle;
            DrawBackground(g, clipBounds, style);
            DrawContents(g, clipBounds, ContentBounds, style);
            // Width is non-zero only if the last LayoutContent placed an icon, so error text set
            // after layout shows no icon until layout runs again.
            if (m_errorIconBounds.Width > 0)
            {
                // Error and Warning map to their system icons; any other type uses the information
                // icon.
                Icon icon = m_errorType == CyErrType.Error ? SystemIcons.Error : m_errorType == CyErrType.Warning ? SystemIcons.Warning : SystemIcons.Information;
                g.DrawIcon(icon, m_errorIconBounds);
            }
            // The border is drawn after the contents and icon so it stays on top of them.
            DrawBorder(g, clipBounds, style);
            // The focus rectangle is drawn only for the current cell, when the table draws focus
            // rectangles and holds focus. It uses the content area, not the full bounds.
            if (OwningTable != null && OwningTable.CurrentCell == this && OwningTable.DrawFocusRect && OwningTable.ContainsFocus)
            {
                DrawFocusRectangle(g, clipBounds, style, ContentBounds);
            }
        }

        protected virtual void DrawBackground(Graphics g, Rectangle clipBounds, CyTableViewStyle style)
        {
            using (SolidBrush brush = new SolidBrush(GetBackColor(style)))
            {
                // Fills the full Bounds, including the indent and icon areas, not only the
                // content.
                g.FillRectangle(brush, Bounds);
            }
        }

        protected virtual void DrawContents(Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style)
        {
        }

        protected virtual void DrawBorder(Graphics g, Rectangle clipBounds, CyTableViewStyle style)
        {
            // Left and top are always drawn with width 0. Only the right and bottom edges get a 1
            // px line when the style's BorderSides asks for them, so a line between two cells
            // comes from the left or upper cell.
            CyTableViewBorderSides sides = style.BorderSides;
            ControlPaint.DrawBorder(g, Bounds,
                style.BorderColor, 0, ButtonBorderStyle.None,
                style.BorderColor, 0, ButtonBorderStyle.None,
                style.BorderColor, (sides & CyTableViewBorderSides.Right) != 0 ? 1 : 0, style.BorderStyle,
                style.BorderColor, (sides & CyTableViewBorderSides.Bottom) != 0 ? 1 : 0, style.BorderStyle);
        }

        protected virtual void DrawFocusRectangle(Graphics g, Rectangle clipBounds, CyTableViewStyle style, Rectangle focusBounds)
        {
            ControlPaint.DrawFocusRectangle(g, focusBounds);
        }

        private bool DrawnSelected
        {
            get
            {
                // With OnlyShowContentAsSelected, the background and text colours never take
                // selection colours; a selected row also counts as selecting its cells.
                if (OwningTable == null || OwningTable.OnlyShowContentAsSelected)
                {
                    return false;
                }
                return Selected || (OwningRow != null && OwningRow.Selected);
            }
        }

        protected virtual Color GetBackColor(CyTableViewStyle style)
        {
            // Precedence: selection colours (not while editing), then read-only disabled colours,
            // then normal. Without focus and with HideSelection, a selected cell falls through to
            // the read-only or normal colour.
            if (DrawnSelected && !IsInEditMode)
            {
                if (OwningTable.ContainsFocus)
                {
                    return style.SelectionBackColor;
                }
                if (!OwningTable.HideSelection)
                {
                    return style.UnfocusedSelectionBackColor;
                }
            }
            if (Readonly && style.ShowDisabledOnReadonly)
            {
                return style.DisabledBackColor;
            }
            return style.BackColor;
        }

        protected virtual Color GetForeColor(CyTableViewStyle style)
        {
            // Same precedence as GetBackColor, so text and background always come from the same
            // case.
            if (DrawnSelected && !IsInEditMode)
            {
                if (OwningTable.ContainsFocus)
                {
                    return style.SelectionForeColor;
                }
                if (!OwningTable.HideSelection)
                {
                    return style.UnfocusedSelectionForeColor;
                }
            }
            if (Readonly && style.ShowDisabledOnReadonly)
            {
                return style.DisabledForeColor;
            }
            return style.ForeColor;
        }

        public override bool IsMatch(CyTableViewState state)
        {
            // Each flag in state narrows the result, and once it is false the later checks are
            // skipped. For example, Visible|Readonly matches only a cell that is both.
            // AncestorCollapsed never matches a cell without a row.
            bool ret = base.IsMatch(state);
            if (ret && (state & CyTableViewState.Visible) != 0)
            {
                ret = Visible;
            }
            if (ret && (state & CyTableViewState.AncestorCollapsed) != 0)
            {
                ret = OwningRow != null && OwningRow.AncestorCollapsed;
            }
            if (ret && (state & CyTableViewState.Frozen) != 0)
            {
                ret = IsFrozen;
            }
            if (ret && (state & CyTableViewState.Readonly) != 0)
            {
                ret = Readonly;
            }
            if (ret && (state & CyTableViewState.Selected) != 0)
            {
                ret = Selected;
            }
            if (ret && (state & CyTableViewState.Selectable) != 0)
            {
                ret = Selectable;
            }
            if (ret && (state & CyTableViewState.IsPlaceholder) != 0)
            {
                ret = IsPlaceholder;
            }
            return ret;
        }

        public override ContextMenuStrip GetInheritedContextMenuStrip()
        {
            // Precedence: the cell's own menu, then the row's, then the column's, then whatever
            // the base supplies.
            if (ContextMenuStrip != null)
            {
                return ContextMenuStrip;
            }
            if (OwningRow != null && OwningRow.ContextMenuStrip != null)
            {
                return OwningRow.ContextMenuStrip;
            }
            CyTableViewColumn column = OwningColumn;
            if (column != null && column.ContextMenuStrip != null)
            {
                return column.ContextMenuStrip;
            }
            return base.GetInheritedContextMenuStrip();
        }

        public override string ToString()
        {
            // For example "Cell[2] abc". A null Value formats as empty, so a detached empty cell
            // gives "Cell[-1] ".
            return string.Format("Cell[{0}] {1}", ColumnIndex, Value);
        }
    }
}
