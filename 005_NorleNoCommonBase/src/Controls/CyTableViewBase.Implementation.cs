/*
 * Core of an owner-drawn table that can also show rows as a tree. Everything is painted on a
 * docked, scrolling world control, and every row, column and cell has bounds in one of four
 * coordinate systems. LayoutAll computes column widths, row heights, glyph positions and a
 * display-index cache; hit testing, scrolling, invalidation and painting all read those bounds.
 * Each of them first calls PerformBoundsDirtyCleanUp, so any pending layout runs before bounds are
 * used. Changes to rows, columns, styles or tree options call UpdateAllBounds, which lays out at
 * once or, while suspended, at the last ResumeBoundsUpdates. Mouse input comes in through the
 * internal Handle methods and is turned into hit-test info routed to elements and table events.
 * Keys go to overridable Process methods.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Third part of CyTableViewBase: construction, layout of rows, columns and cells, drawing,
    /// hit testing, mouse and key routing, sorting and expanding.
    /// </summary>
    public abstract partial class CyTableViewBase : Control
    {
        #region Nested types

        /// <summary>
        /// What a hit test landed on. Of the border values, only ColumnHeaderRightBorder is
        /// produced by HitTest here.
        /// </summary>
        public enum CyHitTestType
        {
            None, Cell, CellErrorIcon, CellContents, RowImage, RowCheckBox, PlusMinusSign, ColumnHeader, RowHeader,
            TopLeftHeader, ColumnHeaderRightBorder, ColumnHeaderBottomBorder, RowHeaderBottomBorder, RowHeaderRightBorder
        }

        /// <summary>
        /// Carried in CyHitTestInfo so receivers can tell where a hit came from. HitTest just
        /// copies whatever source the caller passes.
        /// </summary>
        public enum CyHitTestSource
        {
            Mouse,
            Keyboard,
            Other
        }

        /// <summary>
        /// Client does not scroll; World scrolls both ways; HFrozen stays put horizontally and
        /// scrolls vertically (row headers); VFrozen stays put vertically (column headers).
        /// </summary>
        public enum CyCoordinateSystem
        {
            Client,
            World,
            HFrozen,
            VFrozen
        }

        /// <summary>
        /// Tab navigation setting held in m_tabCellController; the constructor sets it to
        /// CELL_SELECT.
        /// </summary>
        public enum TabCellContr
        {
            CELL_SELECT,
            ROW_SELECT
        }

        /// <summary>
        /// Supplies a placeholder row. EnsurePlaceholderRow calls it again each time the previous
        /// placeholder turns into a real row, so each call should return a new row.
        /// </summary>
        public delegate CyTableViewRow CyPlaceholderRowCreatorDelegate();

        /// <summary>
        /// Maps a row to an id string. MakeId falls back to MakeIndexPathId when no delegate is
        /// set.
        /// </summary>
        public delegate string MakeUniqueRowIdDelegate(CyTableViewRow row);

        /// <summary>
        /// Immutable result of HitTest: the hit type plus the column, row and cell involved, any of
        /// which may be null. For a top-left header hit only Cell is set; for a miss all three are
        /// null.
        /// </summary>
        public class CyHitTestInfo
        {
            public CyHitTestType Type { get; private set; }
            public CyHitTestSource Source { get; private set; }
            public CyTableViewColumn Column { get; private set; }
            public CyTableViewRow Row { get; private set; }
            public CyTableViewCell Cell { get; private set; }

            public CyHitTestInfo(CyHitTestType type, CyHitTestSource source, CyTableViewColumn column, CyTableViewRow row, CyTableViewCell cell)
            {
                Type = type;
                Source = source;
                Column = column;
                Row = row;
                Cell = cell;
            }

            /// <summary>
            /// The element the hit lands on: the cell, else the row, else the column.
            /// </summary>
            internal CyTableViewElement Element
            {
                // Cell wins over row, and row wins over column. For a column-header hit, Cell
                // holds the header cell, so Element is that cell rather than the column.
                get { return (CyTableViewElement)Cell ?? (CyTableViewElement)Row ?? Column; }
            }
        }

        /// <summary>
        /// How one coordinate system maps onto the surface drawn on.
        /// </summary>
        public class CyCoordinateData
        {
            /// <summary>
            /// Transform to apply to the Graphics before drawing an element of this system: the
            /// base transform shifted by whichever scroll components this system follows.
            /// </summary>
            public Matrix Transform { get; private set; }
            /// <summary>
            /// The paint clip rectangle moved into this system. Elements that do not intersect it
            /// are skipped.
            /// </summary>
            public Rectangle ClipRect { get; private set; }

            public CyCoordinateData(Matrix transform, Rectangle clipRect)
            {
                Transform = transform;
                ClipRect = clipRect;
            }
        }

        /// <summary>
        /// Small image list for row images. Images and their optional keys live in two parallel
        /// lists kept at the same length, so one index names both. ImageSize sets both the glyph
        /// size LayoutRow reserves and the tile size AddStrip cuts; it defaults to 16 by 16.
        /// </summary>
        public class CyImageList
        {
            private readonly List<Image> m_images = new List<Image>();
            private readonly List<string> m_keys = new List<string>();
            private Size m_imageSize = new Size(16, 16);

            public Size ImageSize
            {
                get { return m_imageSize; }
                set { m_imageSize = value; }
            }

            public IList<Image> Images
            {
                get { return m_images; }
            }

            public Image this[int index]
            {
                get { return m_images[index]; }
            }

            public int AddImage(Image image)
            {
                return AddImage(null, image);
            }

            /// <summary>
            /// Keys may be null or repeated, and IndexOfKey finds the first match. The return value
            /// is the new image's position, e.g. 3 when three images were already held.
            /// </summary>
            public int AddImage(string key, Image image)
            {
                m_images.Add(image);
                m_keys.Add(key);
                return m_images.Count - 1;
            }

            public bool ContainsKey(string key)
            {
                return IndexOfKey(key) >= 0;
            }

            public int IndexOfKey(string key)
            {
                // A null key never matches, even though images added without a key store null
                // keys.
                return key == null ? -1 : m_keys.IndexOf(key);
            }

            /// <summary>
            /// Cuts a horizontal strip into images of ImageSize and adds them all.
            /// </summary>
            public void AddStrip(Image strip)
            {
                // Only whole tiles are cut: a 50-pixel-wide strip with 16-pixel tiles gives three
                // images (x = 0, 16, 32) and the last 2 pixels are dropped. A strip narrower than
                // one tile adds nothing. Only the top ImageSize.Height pixel rows of the strip are
                // used.
                for (int x = 0; x + m_imageSize.Width <= strip.Width; x += m_imageSize.Width)
                {
                    // Each tile is a new bitmap held by the list; the strip itself is not stored.
                    Bitmap b = new Bitmap(m_imageSize.Width, m_imageSize.Height);
                    using (Graphics g = Graphics.FromImage(b))
                    {
                        g.DrawImage(strip, new Rectangle(Point.Empty, m_imageSize), new Rectangle(x, 0, m_imageSize.Width, m_imageSize.Height), GraphicsUnit.Pixel);
                    }
                    m_images.Add(b);
                    m_keys.Add(null);
                }
            }

            /// <summary>
            /// Layout and GetGlyphWidth use this to decide whether a row's ImageIndex names a real
            /// image. -1, or any index past the end, means no image.
            /// </summary>
            public bool ContainsIndex(int index)
            {
                return index >= 0 && index < m_images.Count;
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Backing delegates for table events. Each raiser copies the field to a local before the
        /// null test, so a handler removed meanwhile cannot cause a call through null.
        /// </summary>
        private EventHandler<CyTableViewCellEventArgs> m_cellMouseEnter;
        private EventHandler<CyTableViewCellEventArgs> m_cellToolTipTextChanged;
        private EventHandler m_alternatingRowsDefaultCellStyleChanged;
        private EventHandler m_allowUserToDeleteRowsChanged;
        private EventHandler m_allowUserToAddRowsChanged;
        private EventHandler<CyTableViewColumnEventArgs> m_columnWidthChanged;
        private EventHandler<CyTableViewMouseEventArgs> m_mouseDoubleClickedTable;
        private EventHandler<CyTableViewMouseEventArgs> m_mouseClickedTable;
        private EventHandler<CyTableViewCancelableRowEventArgs> m_rowExpandedChanging;
        private EventHandler<CyTableViewRowEventArgs> m_rowExpandedChanged;
        private EventHandler m_allExpandingCollapsing;
        private EventHandler m_allExpandedCollapsed;
        private EventHandler<CyTableViewMouseEventArgs> m_mouseUpTable;
        private EventHandler<CyTableViewMouseEventArgs> m_mouseDownTable;
        private EventHandler<CyTableViewCancelableRowEventArgs> m_rowCheckedChanging;
        private EventHandler<CyTableViewRowEventArgs> m_rowCheckedChanged;
        private EventHandler<CyTableViewCellValidatingEventArgs> m_cellValidating;
        private EventHandler<CyTableViewEventArgs> m_cellValidated;
        private EventHandler<CyTableViewCancelableCellEventArgs> m_cellBeginEdit;
        private EventHandler<CyTableViewCellEventArgs> m_cellEndEdit;
        private EventHandler<CyTableViewStyleChangedEventArgs> m_elementStyleChanged;
        private bool m_onlyShowContentAsSelected;
        private bool m_allowSelectionOfHiddenRows;
        private bool m_changeSelectionOnRightClick;
        private bool m_cancelEditOnFailedValidation;
        private bool m_drawFocusRect;
        private bool m_deeplyNestedControlsWorkaroundNeeded;
        private bool m_allowUserToDeleteRows;
        private bool m_updatingAllBoundsInProgress;

        private bool m_columnHeadersVisible;
        private int m_columnHeadersHeight;
        private bool m_rowHeadersVisible;
        private int m_rowHeadersWidth;
        private bool m_showCellErrors;
        private bool m_showRowErrors;
        private bool m_showCellToolTips;
        private bool m_showRootLine;
        private bool m_showLines;
        private bool m_showPlusMinus;
        private bool m_showRootPlusMinus;
        private Color m_lineColor;
        /// <summary>
        /// Dash style of the tree lines drawn by DrawPlusMinusAndLines; dotted by default.
        /// </summary>
        private DashStyle m_lineStyle = DashStyle.Dot;
        /// <summary>
        /// Pixel width of one tree-level slot. LayoutRow, GetGlyphWidth and DrawPlusMinusAndLines
        /// all multiply it by the slot count, which keeps the glyphs and lines aligned.
        /// </summary>
        private int m_indent;
        private bool m_currentCellRequired;
        /// <summary>
        /// Nesting depth of SuspendBoundsUpdates. Layout resumes only when the count returns to
        /// zero.
        /// </summary>
        private int m_suspendCount;
        /// <summary>
        /// Element under the mouse as of the last move. Each new hit is compared with it to raise
        /// leave and enter events. It is cleared when its row is removed or the mouse leaves.
        /// </summary>
        private CyTableViewElement m_hotElement;

        #endregion

        protected CyTableViewBase()
        {
            // Selectable lets the table take focus. AllPaintingInWmPaint together with
            // OptimizedDoubleBuffer gives flicker-free painting.
            SetStyle(ControlStyles.Selectable | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            // LayoutAll fills this cache. Until the first layout, every row reads as not displayed
            // (-1).
            m_rowDisplayIndexCache = new Dictionary<CyTableViewRow, int>();
            m_columns = new CyTableViewColumnCollection(this);
            m_rows = new CyTableViewRowCollection(this, null);
            m_images = new CyImageList();
            m_defaultCellStyle = CyTableViewStyle.CreateDefault();
            m_defaultColumnHeadersStyle = CyTableViewStyle.CreateDefault();
            m_defaultColumnHeadersStyle.BackColor = SystemColors.Control;
            m_defaultColumnHeadersStyle.BorderColor = SystemColors.ControlDark;
            // Row headers are built from the column-header style after its colours are set, so
            // both header kinds start with the same look.
            m_defaultRowHeadersStyle = new CyTableViewStyle(m_defaultColumnHeadersStyle);
            // A change to any of the three default styles goes through DefaultStyleChanged to
            // OnElementStyleChanged, which marks every inherited style dirty and repaints.
            m_defaultCellStyle.StyleChanged += DefaultStyleChanged;
            m_defaultColumnHeadersStyle.StyleChanged += DefaultStyleChanged;
            m_defaultRowHeadersStyle.StyleChanged += DefaultStyleChanged;
            // Rows size to their contents by default. LayoutRow measures only in modes other than
            // Fixed and Fill.
            m_rowSizeMode = CyTableViewSizeMode.AutoSizeAllCells;
            // Sizes of the plus/minus box and the row check box, and the gap between glyphs.
            // LayoutRow and GetGlyphWidth read these.
            m_plusMinusSize = new Size(9, 9);
            m_checkBoxSize = new Size(13, 13);
            m_spacing = 2;
            m_indent = 19;
            m_lineColor = SystemColors.GrayText;
            m_showLines = true;
            m_showPlusMinus = true;
            m_showRootPlusMinus = true;
            m_showRootLine = true;
            m_columnHeadersVisible = true;
            // Column headers get the height of a default row.
            m_columnHeadersHeight = CyTableViewRow.DefaultHeight;
            m_rowHeadersVisible = true;
            m_rowHeadersWidth = 25;
            m_drawFocusRect = true;
            m_tabCellController = TabCellContr.CELL_SELECT;
            // One tooltip serves all cells. OnMouseMove swaps its text whenever the hot element
            // changes.
            m_tooltip = new CyToolTip();

            // One drawer each for Client, HFrozen and VFrozen. PaintTable runs them after the
            // rows, so headers cover scrolled content.
            m_clientDrawer = new CyTableViewDrawer(this, CyCoordinateSystem.Client);
            m_hFrozenDrawer = new CyTableViewDrawer(this, CyCoordinateSystem.HFrozen);
            m_vFrozenDrawer = new CyTableViewDrawer(this, CyCoordinateSystem.VFrozen);
            // The world control is the scrolled surface everything is painted on. Its scroll
            // position is the offset GetOffset applies, and scroll changes are forwarded to
            // OnTableViewScrollPostionChanged.
            m_worldControl = new CyTableViewWorld(this);
            m_worldControl.Dock = DockStyle.Fill;
            m_worldControl.AutoScroll = true;
            m_worldControl.ScrollPositionChanged += WorldScrollPositionChanged;
            // No layout yet: the derived table finishes its construction first.
            SuspendLayout();
            Controls.Add(m_worldControl);
            // ResumeLayout(false) re-enables layout without running it now.
            ResumeLayout(false);
            // The owning table is set so that Invalidate(element), which ignores elements of other
            // tables, accepts this cell.
            m_topLeftHeaderCell = new CyTableViewTopLeftHeaderCell();
            m_topLeftHeaderCell.OwningTable = this;
        }

        #region Properties

        public CyTableViewStyle DefaultCellStyle
        {
            get { return m_defaultCellStyle; }
            set
            {
                // Stores what Combine makes of the value and a fresh default style, subscribes to
                // its changes, and marks every inherited style dirty.
                m_defaultCellStyle = CyTableViewStyle.Combine(value, CyTableViewStyle.CreateDefault());
                m_defaultCellStyle.StyleChanged += DefaultStyleChanged;
                MarkAllInheritedStylesDirty();
            }
        }

        public CyTableViewStyle AlternatingRowStyle
        {
            get { return m_alternatingRowCellStyle; }
            set
            {
                // Built from the value and the current default cell style. Every inherited style
                // is marked dirty before AlternatingRowsDefaultCellStyleChanged listeners are
                // told.
                m_alternatingRowCellStyle = CyTableViewStyle.Combine(value, m_defaultCellStyle);
                MarkAllInheritedStylesDirty();
                EventHandler handler = m_alternatingRowsDefaultCellStyleChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        public bool ShowRowErrors
        {
            get { return m_showRowErrors; }
            set
            {
                // Setters that only change drawing (row errors, lines, line colour) just
                // invalidate. Setters that move glyphs (root line, plus/minus, indent) relayout
                // through UpdateAllBounds.
                m_showRowErrors = value;
                Invalidate();
            }
        }

        public bool ShowCellToolTips
        {
            get { return m_showCellToolTips; }
            set { m_showCellToolTips = value; }
        }

        public bool ShowRootLine
        {
            get { return m_showRootLine; }
            set
            {
                m_showRootLine = value;
                UpdateAllBounds();
            }
        }

        public bool ShowLines
        {
            get { return m_showLines; }
            set
            {
                m_showLines = value;
                Invalidate();
            }
        }

        public bool ShowPlusMinus
        {
            get { return m_showPlusMinus; }
            set
            {
                m_showPlusMinus = value;
                UpdateAllBounds();
            }
        }

        public bool ShowRootPlusMinus
        {
            get { return m_showRootPlusMinus; }
            set
            {
                m_showRootPlusMinus = value;
                UpdateAllBounds();
            }
        }

        public Color LineColor
        {
            get { return m_lineColor; }
            set
            {
                m_lineColor = value;
                Invalidate();
            }
        }

        public DashStyle LineStyle
        {
            get { return m_lineStyle; }
            set
            {
                m_lineStyle = value;
                // Invalidate(true) also repaints child controls, and the world control is where
                // the lines are drawn.
                Invalidate(true);
            }
        }

        public int Indent
        {
            get { return m_indent; }
            set
            {
                // Indent is the width of each tree slot, so changing it moves every glyph and
                // every first-column content. Example: a level-2 row with a root plus/minus uses 3
                // slots, which is 57 pixels at the default 19.
                m_indent = value;
                UpdateAllBounds();
            }
        }

        /// <summary>
        /// When set, entering the table makes the first displayed cell current if none is.
        /// </summary>
        public bool CurrentCellRequired
        {
            get { return m_currentCellRequired; }
            set { m_currentCellRequired = value; }
        }

        /// <summary>
        /// Creates the row kept at the end of the table for the user to type a new row into;
        /// null removes it.
        /// </summary>
        public CyPlaceholderRowCreatorDelegate UserAddRowPlaceHolderCreator
        {
            get { return m_placeholderRowCreator; }
            set
            {
                // Setting a creator appends a placeholder row at once, unless the last row already
                // is one. Setting null removes a trailing placeholder.
                m_placeholderRowCreator = value;
                EnsurePlaceholderRow();
                EventHandler handler = m_allowUserToAddRowsChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gives a row an id that stays the same across rebuilds of the table (used to save and
        /// restore its state).
        /// </summary>
        public MakeUniqueRowIdDelegate MakeId
        {
            // The getter never returns null: with no custom delegate set it returns
            // MakeIndexPathId.
            get { return m_makeUniqueRowId ?? MakeIndexPathId; }
            set { m_makeUniqueRowId = value; }
        }

        /// <summary>
        /// The default row id: the row's index path, e.g. "0.2.1".
        /// </summary>
        private static string MakeIndexPathId(CyTableViewRow row)
        {
            // Walks up the parents, prefixing each parent's index. A row at index 1, under a row
            // at index 2, under root row 0, gives "0.2.1". These ids change when rows are
            // inserted, removed or sorted above the row.
            string id = row.Index.ToString();
            for (CyTableViewRow parent = row.ParentRow; parent != null; parent = parent.ParentRow)
            {
                id = parent.Index + "." + id;
            }
            return id;
        }

        public CyTableViewColumn SortedColumn
        {
            get { return m_sortColumn; }
        }

        public CyTableViewSortDirection SortOrder
        {
            get { return m_sortDirection; }
        }

        /// <summary>
        /// Compares cells of columns that have no Comparer of their own.
        /// </summary>
        public Comparison<CyTableViewCell> DefaultComparer
        {
            // Never null: falls back to AlphaNumericComparer.
            get { return m_sortComparison ?? AlphaNumericComparer; }
            set { m_sortComparison = value; }
        }

        protected bool CursorWasSetByTable
        {
            get { return m_cursorWasSet; }
            set { m_cursorWasSet = value; }
        }

        internal Point ScrollOffset
        {
            // The world control owns the scrolling. Its AutoScrollPosition is zero or negative, as
            // with any scrollable Windows Forms control.
            get { return m_worldControl.AutoScrollPosition; }
        }

        #endregion

        #region Row and cell enumeration

        public IEnumerable<CyTableViewRow> GetAllRows()
        {
            return GetAllRows(CyTableViewState.None, CyTableViewState.None);
        }

        /// <summary>
        /// All rows in display order (depth first) that match <paramref name="state"/> and do
        /// not match <paramref name="exclude"/>.
        /// </summary>
        public IEnumerable<CyTableViewRow> GetAllRows(CyTableViewState state, CyTableViewState exclude)
        {
            // Both steps are lazy iterators. Nothing is read until the caller enumerates, and each
            // enumeration walks the tree again.
            return Filter(Flatten(Rows), state, exclude);
        }

        /// <summary>
        /// As GetAllRows, starting at <paramref name="startRow"/>.
        /// </summary>
        public IEnumerable<CyTableViewRow> GetAllRows(CyTableViewRow startRow, CyTableViewState state, CyTableViewState exclude)
        {
            bool started = false;
            foreach (CyTableViewRow row in GetAllRows(state, exclude))
            {
                // Rows before startRow are skipped. Once it is seen, |= keeps the flag set and
                // every later match is returned. If startRow is absent or filtered out, nothing is
                // returned.
                started |= row == startRow;
                if (started)
                {
                    yield return row;
                }
            }
        }

        public IEnumerable<CyTableViewRow> GetAllRowsInReverse(CyTableViewState state, CyTableViewState exclude)
        {
            // The whole filtered list is built before reversing, so the result reflects the rows
            // as they are at call time.
            List<CyTableViewRow> rows = new List<CyTableViewRow>(GetAllRows(state, exclude));
            rows.Reverse();
            return rows;
        }

        public IEnumerable<CyTableViewRow> GetAllRowsInReverse(CyTableViewRow startRow, CyTableViewState state, CyTableViewState exclude)
        {
            bool started = false;
            foreach (CyTableViewRow row in GetAllRowsInReverse(state, exclude))
            {
                // Same start rule as the forward version, applied to the reversed order.
                started |= row == startRow;
                if (started)
                {
                    yield return row;
                }
            }
        }

        public IEnumerable<CyTableViewCell> GetAllCells()
        {
            return GetAllCells(CyTableViewState.None, CyTableViewState.None);
        }

        public IEnumerable<CyTableViewCell> GetAllCells(CyTableViewState state, CyTableViewState exclude)
        {
            foreach (CyTableViewRow row in Flatten(Rows))
            {
                foreach (CyTableViewCell cell in row.Cells)
                {
                    // A cell passes when it matches state and, unless exclude is None, does not
                    // match exclude. Rows themselves are not filtered, so cells of collapsed rows
                    // are returned when they match.
                    if (cell.IsMatch(state) && (exclude == CyTableViewState.None || !cell.IsMatch(exclude)))
                    {
                        yield return cell;
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first pre-order: each row comes before its children, e.g. A, A.1, A.1.a, A.2, B.
        /// Recursion depth follows tree depth.
        /// </summary>
        private static IEnumerable<CyTableViewRow> Flatten(CyTableViewRowCollection rows)
        {
            foreach (CyTableViewRow row in rows)
            {
                yield return row;
                foreach (CyTableViewRow child in Flatten(row.Rows))
                {
                    yield return child;
                }
            }
        }

        private static IEnumerable<CyTableViewRow> Filter(IEnumerable<CyTableViewRow> rows, CyTableViewState state, CyTableViewState exclude)
        {
            foreach (CyTableViewRow row in rows)
            {
                // An exclude of None skips the exclusion test altogether.
                if (row.IsMatch(state) && (exclude == CyTableViewState.None || !row.IsMatch(exclude)))
                {
                    yield return row;
                }
            }
        }

        /// <summary>
        /// Index of the row among the rows shown, or -1 when it is not shown.
        /// </summary>
        public int GetDisplayedRowIndex(CyTableViewRow row)
        {
            int index;
            // Reads the cache LayoutAll fills. Rows that are hidden or under a collapsed ancestor
            // are not in it, and the values are stale until the next layout.
            return m_rowDisplayIndexCache.TryGetValue(row, out index) ? index : -1;
        }

        /// <summary>
        /// Height of the area that does not scroll vertically: column headers and frozen rows.
        /// </summary>
        public int GetFrozenHeight()
        {
            // Header height plus the heights of the rows matching Visible | Frozen that have no
            // collapsed ancestor. Example: 22-pixel headers and two such 20-pixel rows give 62.
            int height = ColumnHeadersVisible ? ColumnHeadersHeight : 0;
            foreach (CyTableViewRow row in GetAllRows(CyTableViewState.Visible | CyTableViewState.Frozen, CyTableViewState.AncestorCollapsed))
            {
                height += row.Height;
            }
            return height;
        }

        #endregion

        #region Bounds

        public void SuspendBoundsUpdates()
        {
            // Only the outermost call raises the Changing/Changed pair and sets the flag; nested
            // calls just count.
            if (m_suspendCount == 0)
            {
                RaiseEvent(SuspendBoundsUpdatesStateChanging);
                m_boundsUpdatesSuspened = true;
                RaiseEvent(SuspendBoundsUpdatesStateChanged);
            }
            m_suspendCount++;
        }

        public void ResumeBoundsUpdates()
        {
            // A resume with the count already at zero is ignored. The last matching resume clears
            // the flag, raises the pair again, and runs any layout requested meanwhile.
            if (m_suspendCount > 0 && --m_suspendCount == 0)
            {
                RaiseEvent(SuspendBoundsUpdatesStateChanging);
                m_boundsUpdatesSuspened = false;
                RaiseEvent(SuspendBoundsUpdatesStateChanged);
                PerformBoundsDirtyCleanUp();
            }
        }

        /// <summary>
        /// Lays out every row, column and cell again (at once, or on ResumeBoundsUpdates while
        /// suspended).
        /// </summary>
        public void UpdateAllBounds()
        {
            // Marking dirty first means a request made while suspended is not lost. A request made
            // during LayoutAll sets the flag again after LayoutAll has cleared it, so one more
            // layout follows at the next cleanup.
            m_boundsDirty = true;
            if (!m_boundsUpdatesSuspened && !UpdatingAllBoundsInProgress)
            {
                PerformBoundsDirtyCleanUp();
            }
        }

        protected virtual void PerformBoundsDirtyCleanUp()
        {
            if (m_boundsDirty)
            {
                // Text measuring needs a Graphics even when nothing is being painted, so a 1-by-1
                // bitmap provides one.
                using (Bitmap b = new Bitmap(1, 1))
                using (Graphics g = Graphics.FromImage(b))
                {
                    LayoutAll(g);
                }
            }
        }

        internal void LayoutAll(Graphics g)
        {
            // The flag stops UpdateAllBounds from re-entering layout. The finally block resets it
            // even if layout throws.
            UpdatingAllBoundsInProgress = true;
            try
            {
                // Cleared at the start, so a request raised during this pass keeps the table dirty
                // for the next one.
                m_boundsDirty = false;
                // Done before measuring, so the sizes below are measured with styles derived from
                // the current defaults.
                MarkAllInheritedStylesDirty();
                // Scrolled content starts to the right of the row headers and below the column
                // headers.
                int left = RowHeadersVisible ? RowHeadersWidth : 0;
                int top = ColumnHeadersVisible ? ColumnHeadersHeight : 0;
                // Only rows actually shown are measured and placed: visible rows with no collapsed
                // ancestor, in display order.
                List<CyTableViewRow> rows = new List<CyTableViewRow>(GetAllRows(CyTableViewState.Visible, CyTableViewState.AncestorCollapsed));
                // Root-level tree slots are reserved only when some top-level row has children.
                m_rowsUseHierarchy = false;
                foreach (CyTableViewRow row in Rows)
                {
                    m_rowsUseHierarchy |= !row.IsLeaf;
                }

                // Column widths: fixed, sized to content, or sharing the room left over.
                int[] widths = new int[Columns.Count];
                // used starts at the row-header width, so the spare room is measured against the
                // full client width of the world control.
                int used = left, fillWeight = 0;
                for (int i = 0; i < Columns.Count; i++)
                {
                    CyTableViewColumn column = Columns[i];
                    // A hidden column takes no width.
                    widths[i] = column.Visible ? column.Width : 0;
                    // Auto-size modes widen the column to its widest cell. The width never drops
                    // below the column's own Width.
                    if (column.Visible && IsAutoSize(column.SizeMode))
                    {
                        foreach (CyTableViewRow row in rows)
                        {
                            // Rows may have fewer cells than there are columns. Cells that span
                            // all columns do not size any single column.
                            CyTableViewCell cell = row.Cells.Count > i ? row.Cells[i] : null;
                            if (cell != null && !cell.SpansAllColumns)
                            {
                                // Each cell is measured with -1 passed as the width and the row's
                                // current height. The first column also counts the row's glyph
                                // width, and 4 pixels of padding are added. Example: text 60 wide,
                                // level 1, root plus/minus, no check box or image gives 60 + 2·19
                                // + 4 = 102.
                                int w = cell.GetPrefferedContentSize(g, -1, row.Height, cell.InheritedStyle).Width + (i == 0 ? GetGlyphWidth(row) : 0) + 4;
                                widths[i] = Math.Max(widths[i], w);
                            }
                        }
                    }
                    used += widths[i];
                    if (column.Visible && IsFill(column.SizeMode))
                    {
                        // Each fill column's weight counts as at least 1, so a zero or negative
                        // FillWeight still takes a share.
                        fillWeight += Math.Max(1, column.FillWeight);
                    }
                }
                // Fill columns share only the room left over. With none left, they keep their
                // fixed or measured width.
                int spare = m_worldControl.ClientSize.Width - used;
                if (spare > 0 && fillWeight > 0)
                {
                    for (int i = 0; i < Columns.Count; i++)
                    {
                        if (Columns[i].Visible && IsFill(Columns[i].SizeMode))
                        {
                            // Integer share of the spare room by weight. 300 spare pixels with
                            // weights 1 and 2 give 100 and 200; 100 spare pixels give 33 and 66,
                            // leaving 1 pixel unused.
                            widths[i] += spare * Math.Max(1, Columns[i].FillWeight) / fillWeight;
                        }
                    }
                }
                // Columns are placed side by side from the row-header edge, and each header cell
                // covers the header band from y = 0 to top. Hidden columns still get a location,
                // but with zero width.
                int x = left;
                for (int i = 0; i < Columns.Count; i++)
                {
                    CyTableViewColumn column = Columns[i];
                    column.SetLocation(x, 0);
                    column.BoundsWidth = widths[i];
                    column.BoundsHeight = top;
                    column.HeaderCell.ColumnIndex = i;
                    column.HeaderCell.SetBounds(new Rectangle(x, 0, widths[i], top));
                    // Header content gets no glyph indent.
                    column.HeaderCell.LayoutContent(0);
                    x += widths[i];
                }
                // right is the content width in world coordinates. Rows and spanning cells stretch
                // to it.
                int right = x;
                m_topLeftHeaderCell.SetBounds(new Rectangle(0, 0, left, top));
                m_topLeftHeaderCell.LayoutContent(0);

                // Rows, one under the other, then their cells.
                m_rowDisplayIndexCache.Clear();
                int y = top;
                foreach (CyTableViewRow row in rows)
                {
                    // Display indices are assigned 0, 1, 2 … in layout order, which is display
                    // order because rows is depth first.
                    m_rowDisplayIndexCache[row] = m_rowDisplayIndexCache.Count;
                    LayoutRow(g, row, left, right, y);
                    // Rows stack with no gap. row.Height is read after LayoutRow may have changed
                    // it.
                    y += row.Height;
                }
                // The table's AutoScrollMinSize is set to the content's right and bottom edges.
                AutoScrollMinSize = new Size(right, y);
            }
            finally
            {
                UpdatingAllBoundsInProgress = false;
            }
            // Repaints the table and its children once layout has finished. It runs after the
            // finally block, so not when layout threw.
            Invalidate(true);
        }

        private static bool IsAutoSize(CyTableViewSizeMode mode)
        {
            // Every mode except Fixed and Fill measures contents. That includes the OrFill modes,
            // which measure first and then also share spare room.
            return mode != CyTableViewSizeMode.Fixed && mode != CyTableViewSizeMode.Fill;
        }

        private static bool IsFill(CyTableViewSizeMode mode)
        {
            return mode == CyTableViewSizeMode.Fill || mode == CyTableViewSizeMode.AutoSizeAllCellsOrFill
                || mode == CyTableViewSizeMode.AutoSizeAllCellsExceptHeaderOrFill;
        }

        /// <summary>
        /// Width taken in the first column by the row's tree slots, check box and image.
        /// </summary>
        private int GetGlyphWidth(CyTableViewRow row)
        {
            // Level plus one extra slot for the root plus/minus when some top-level row has
            // children. Example: a level-0 row in a flat table uses 0 slots.
            int slots = row.Level + (m_rowsUseHierarchy && ShowRootPlusMinus ? 1 : 0);
            int width = slots * Indent;
            if (row.ShowCheckBox)
            {
                width += m_checkBoxSize.Width + m_spacing;
            }
            if (Images.ContainsIndex(row.ImageIndex))
            {
                width += Images.ImageSize.Width + m_spacing;
            }
            return width;
        }

        private void LayoutRow(Graphics g, CyTableViewRow row, int left, int right, int y)
        {
            // Rows are measured only in auto-size row modes; otherwise the row's set Height is
            // used.
            if (IsAutoSize(RowSizeMode))
            {
                int height = 0;
                foreach (CyTableViewCell cell in row.Cells)
                {
                    // A spanning cell, or one whose column index is past the last column, is
                    // measured against the whole content width. Other cells use their column's
                    // laid-out width, which is zero when the column is hidden.
                    int width = cell.SpansAllColumns || cell.ColumnIndex >= Columns.Count ? right - left : Columns[cell.ColumnIndex].BoundsWidth;
                    height = Math.Max(height, cell.GetPrefferedContentSize(g, width, -1, cell.InheritedStyle).Height);
                }
                // The row takes the height of its tallest cell, but no less than the smaller of
                // DefaultHeight and twice MinHeight. Example: with MinHeight 10 and DefaultHeight
                // 22, a row whose tallest cell is 15 gets 20.
                row.Height = Math.Max(height, Math.Min(CyTableViewRow.DefaultHeight, row.MinHeight * 2));
            }
            int h = row.Height;
            row.SetLocation(left, y);
            row.BoundsWidth = right - left;
            // Header cells sit in the row-header band, from x = 0 to left, on the row's line. A
            // row may have no header cell.
            if (row.HeaderCell != null)
            {
                row.HeaderCell.SetBounds(new Rectangle(0, y, left, h));
                row.HeaderCell.LayoutContent(0);
            }

            // Tree slots, check box and image sit at the start of the first visible column.
            int firstColumn = 0;
            // Hidden leading columns are skipped, so glyphs go into the first column actually
            // shown. With no visible column, they start at the row's left edge.
            while (firstColumn < Columns.Count && !Columns[firstColumn].Visible)
            {
                firstColumn++;
            }
            int gx = firstColumn < Columns.Count ? Columns[firstColumn].Left : left;
            int slots = row.Level + (m_rowsUseHierarchy && ShowRootPlusMinus ? 1 : 0);
            // gx moves past the tree slots. Example: level 1 with a root slot and Indent 19 gives
            // gx = column left + 38.
            gx += slots * Indent;
            // A plus/minus box is placed only for rows with children and at least one slot. It is
            // centred in the last slot, half an Indent left of gx, and centred vertically in the
            // row.
            if (slots > 0 && ShowPlusMinus && !row.IsLeaf)
            {
                int cx = gx - Indent / 2;
                row.SetPlusMinusBounds(cx - m_plusMinusSize.Width / 2, y + (h - m_plusMinusSize.Height) / 2, m_plusMinusSize.Width, m_plusMinusSize.Height);
            }
            else
            {
                // Empty bounds hide the glyph and also make its Contains tests in HitTest fail.
                row.SetPlusMinusBounds(0, 0, 0, 0);
            }
            if (row.ShowCheckBox)
            {
                // The check box and the image each sit m_spacing past the current edge, and each
                // moves gx on by its width plus the spacing.
                row.SetCheckBoxBounds(gx + m_spacing, y + (h - m_checkBoxSize.Height) / 2, m_checkBoxSize.Width, m_checkBoxSize.Height);
                gx += m_checkBoxSize.Width + m_spacing;
            }
            else
            {
                row.SetCheckBoxBounds(0, 0, 0, 0);
            }
            if (Images.ContainsIndex(row.ImageIndex))
            {
                Size s = Images.ImageSize;
                row.SetImageBounds(gx + m_spacing, y + (h - s.Height) / 2, s.Width, s.Height);
                gx += s.Width + m_spacing;
            }
            else
            {
                row.SetImageBounds(0, 0, 0, 0);
            }
            // Total width taken by slots, check box and image. It is handed to the first column's
            // cell (and to spanning cells) so their content starts after the glyphs. Example: 38 +
            // 13 + 2 = 53 with a check box and no image.
            int glyphWidth = gx - (firstColumn < Columns.Count ? Columns[firstColumn].Left : left);

            foreach (CyTableViewCell cell in row.Cells)
            {
                Rectangle r;
                if (cell.SpansAllColumns)
                {
                    // Spanning cells cover the whole content row.
                    r = new Rectangle(left, y, right - left, h);
                }
                else if (cell.ColumnIndex < Columns.Count && Columns[cell.ColumnIndex].Visible)
                {
                    CyTableViewColumn column = Columns[cell.ColumnIndex];
                    r = new Rectangle(column.Left, y, column.BoundsWidth, h);
                }
                else
                {
                    // Cells in hidden or missing columns get empty bounds, so DrawElement and
                    // HitTest skip them.
                    r = Rectangle.Empty;
                }
                cell.SetBounds(r);
                cell.LayoutContent(cell.SpansAllColumns || cell.ColumnIndex == firstColumn ? glyphWidth : 0);
            }
        }

        private void MarkAllInheritedStylesDirty()
        {
            // Only sets dirty flags, on columns, their headers, every row at every level
            // (collapsed ones included) and the top-left header. Nothing is recomputed here.
            foreach (CyTableViewColumn column in Columns)
            {
                column.InheritedStyleDirty = true;
                column.HeaderCell.InheritedStyleDirty = true;
            }
            foreach (CyTableViewRow row in Flatten(Rows))
            {
                row.InheritedStyleDirty = true;
                if (row.HeaderCell != null)
                {
                    row.HeaderCell.InheritedStyleDirty = true;
                }
            }
            m_topLeftHeaderCell.InheritedStyleDirty = true;
        }

        private void DefaultStyleChanged(object sender, CyTableViewStyleChangedEventArgs e)
        {
            // Forwards changes of the three default styles to the general style-change path.
            OnElementStyleChanged(e);
        }

        #endregion

        #region Coordinates

        /// <summary>
        /// Converts a point of the table's client area into the given coordinate system.
        /// </summary>
        public Point PointFromClient(Point clientPoint, CyCoordinateSystem system)
        {
            // The offset holds the scroll components this system follows. AutoScrollPosition is
            // non-positive, so subtracting it adds the scrolled distance: with the view scrolled
            // 100 down, client y 30 becomes world y 130.
            Point offset = GetOffset(system);
            return new Point(clientPoint.X - offset.X, clientPoint.Y - offset.Y);
        }

        /// <summary>
        /// Converts a rectangle of the given coordinate system into the table's client area.
        /// </summary>
        public Rectangle RectangleToClient(Rectangle rect, CyCoordinateSystem system)
        {
            Point offset = GetOffset(system);
            // The reverse of PointFromClient: with the view scrolled 100 down, world y 130 becomes
            // client y 30.
            rect.Offset(offset);
            return rect;
        }

        public Rectangle RectangleToScreen(Rectangle rect, CyCoordinateSystem system)
        {
            // Converts through this table's client area to screen coordinates.
            return RectangleToScreen(RectangleToClient(rect, system));
        }

        private Point GetOffset(CyCoordinateSystem system)
        {
            Point scroll = m_worldControl.AutoScrollPosition;
            // World follows both scroll axes, VFrozen (column headers) only horizontal scrolling,
            // HFrozen (row headers) only vertical scrolling, and Client neither.
            switch (system)
            {
                case CyCoordinateSystem.World:
                    return scroll;
                case CyCoordinateSystem.VFrozen:
                    return new Point(scroll.X, 0);
                case CyCoordinateSystem.HFrozen:
                    return new Point(0, scroll.Y);
                default:
                    return Point.Empty;
            }
        }

        public CyHitTestInfo HitTest(Point clientPoint, CyHitTestSource source)
        {
            // Any pending layout runs first, so the test uses current bounds.
            PerformBoundsDirtyCleanUp();
            // The header bands are tested on the raw client point, because each band stays in
            // place along its own direction.
            bool inColumnHeaders = ColumnHeadersVisible && clientPoint.Y < ColumnHeadersHeight;
            bool inRowHeaders = RowHeadersVisible && clientPoint.X < RowHeadersWidth;
            // The corner where both header bands meet belongs to the top-left header cell.
            if (inColumnHeaders && inRowHeaders)
            {
                return new CyHitTestInfo(CyHitTestType.TopLeftHeader, source, null, null, m_topLeftHeaderCell);
            }
            if (inColumnHeaders)
            {
                // Column headers scroll only horizontally, so the point is moved into VFrozen
                // coordinates.
                Point p = PointFromClient(clientPoint, CyCoordinateSystem.VFrozen);
                foreach (CyTableViewColumn column in Columns)
                {
                    // The test reaches BorderHitHalo pixels past a column's right edge, so the
                    // border is easy to grab. A point in that strip that is not on a resizable
                    // border is skipped, and may then hit the next column.
                    if (column.Visible && p.X >= column.Left && p.X < column.Right + BorderHitHalo)
                    {
                        CyHitTestType type = column.HeaderCell.IsHittingRightBorder(BorderHitHalo, p) && column.Resizable
                            ? CyHitTestType.ColumnHeaderRightBorder : CyHitTestType.ColumnHeader;
                        if (type == CyHitTestType.ColumnHeader && p.X >= column.Right)
                        {
                            continue;
                        }
                        return new CyHitTestInfo(type, source, column, null, column.HeaderCell);
                    }
                }
                return new CyHitTestInfo(CyHitTestType.None, source, null, null, null);
            }
            // Below the column headers, the point is moved into world coordinates and matched to a
            // row by its vertical span. Rows are scanned in display order, so the cost grows with
            // the number of rows.
            Point w = PointFromClient(clientPoint, CyCoordinateSystem.World);
            foreach (CyTableViewRow row in GetAllRows(CyTableViewState.Visible, CyTableViewState.AncestorCollapsed))
            {
                if (w.Y < row.Top || w.Y >= row.Bottom)
                {
                    continue;
                }
                // In the row-header band the row header wins, whatever the x position.
                if (inRowHeaders)
                {
                    return new CyHitTestInfo(CyHitTestType.RowHeader, source, null, row, row.HeaderCell);
                }
                CyTableViewCell hitCell = null;
                // Takes the first cell whose bounds contain the point. Cells in hidden columns
                // have empty bounds and never match.
                foreach (CyTableViewCell cell in row.Cells)
                {
                    if (cell.Bounds.Contains(w))
                    {
                        hitCell = cell;
                        break;
                    }
                }
                // Spanning cells have no single column, so in that case the column is found from x
                // among the visible columns. It stays null past the last column.
                CyTableViewColumn hitColumn = hitCell != null && !hitCell.SpansAllColumns ? hitCell.OwningColumn : null;
                if (hitColumn == null)
                {
                    foreach (CyTableViewColumn column in Columns)
                    {
                        if (column.Visible && w.X >= column.Left && w.X < column.Right)
                        {
                            hitColumn = column;
                        }
                    }
                }
                CyHitTestType type = CyHitTestType.None;
                // Glyphs are tested before the cell because they lie inside the first column's
                // cell. The order is plus/minus, then check box, then image.
                if (row.PlusMinusSignBounds.Contains(w))
                {
                    type = CyHitTestType.PlusMinusSign;
                }
                else if (row.CheckBoxBounds.Contains(w))
                {
                    type = CyHitTestType.RowCheckBox;
                }
                else if (row.ImageBounds.Contains(w))
                {
                    type = CyHitTestType.RowImage;
                }
                else if (hitCell != null)
                {
                    // Inside a cell, the error icon wins over the content area, and anything else
                    // counts as a plain Cell hit.
                    type = hitCell.ErrorIconBounds.Contains(w) ? CyHitTestType.CellErrorIcon
                        : hitCell.ContentBounds.Contains(w) ? CyHitTestType.CellContents : CyHitTestType.Cell;
                }
                // A glyph hit with no cell found falls back to the row's first cell, so Element is
                // then a cell.
                if (hitCell == null && type != CyHitTestType.None && row.Cells.Count > 0)
                {
                    hitCell = row.Cells[0];
                }
                return new CyHitTestInfo(type, source, hitColumn, row, hitCell);
            }
            // A point below the last row hits nothing.
            return new CyHitTestInfo(CyHitTestType.None, source, null, null, null);
        }

        #endregion

        #region Scrolling

        public void EnsureCurrentCellVisible(CyScrollPosition position)
        {
            if (CurrentCell != null)
            {
                EnsureCellVisible(CurrentCell, position);
            }
        }

        /// <summary>
        /// Scrolls so that the cell is inside the scrolled area; <paramref name="position"/> says
        /// which edge of the view it should come to when it must move.
        /// </summary>
        public void EnsureCellVisible(CyTableViewCell cell, CyScrollPosition position)
        {
            // Null cells, and cells of other tables, are ignored.
            if (cell == null || cell.OwningTable != this)
            {
                return;
            }
            PerformBoundsDirtyCleanUp();
            Rectangle view = m_worldControl.ClientRectangle;
            int top = ColumnHeadersVisible ? ColumnHeadersHeight : 0;
            int left = RowHeadersVisible ? RowHeadersWidth : 0;
            // scroll holds the positive scrolled distance, the negation of AutoScrollPosition.
            Point scroll = new Point(-m_worldControl.AutoScrollPosition.X, -m_worldControl.AutoScrollPosition.Y);
            Rectangle b = cell.Bounds;
            // Vertical scrolling applies only to cells that move vertically (World and HFrozen).
            if (cell.CoordinateSystem == CyCoordinateSystem.World || cell.CoordinateSystem == CyCoordinateSystem.HFrozen)
            {
                // Scrolls up when the cell's top is hidden under the headers, or when Top/TopLeft
                // is asked and the cell is not wholly in view. Otherwise it scrolls down just
                // enough to show the cell's bottom. Example: view height 200, scroll 0, cell
                // 250..270 needs scroll 70.
                if (b.Top - top < scroll.Y || position == CyScrollPosition.Top || position == CyScrollPosition.TopLeft)
                {
                    if (b.Top - top < scroll.Y || b.Bottom > scroll.Y + view.Height)
                    {
                        scroll.Y = b.Top - top;
                    }
                }
                else if (b.Bottom > scroll.Y + view.Height)
                {
                    scroll.Y = b.Bottom - view.Height;
                }
            }
            if (cell.CoordinateSystem == CyCoordinateSystem.World || cell.CoordinateSystem == CyCoordinateSystem.VFrozen)
            {
                // With Left or TopLeft, the new scroll is the smaller of the current one and the
                // cell's left edge minus the row-header width, so this branch can only scroll
                // left.
                if (b.Left - left < scroll.X || position == CyScrollPosition.Left || position == CyScrollPosition.TopLeft)
                {
                    scroll.X = Math.Min(scroll.X, b.Left - left);
                }
                else if (b.Right > scroll.X + view.Width)
                {
                    scroll.X = b.Right - view.Width;
                }
            }
            // Negative results are clamped to 0. AutoScrollPosition is assigned positive
            // distances, unlike the negative value it returns.
            AutoScrollPosition = new Point(Math.Max(0, scroll.X), Math.Max(0, scroll.Y));
        }

        public void ScrollToTopLeft(CyTableViewRow row)
        {
            // Aims at the row's first cell. Null rows and rows with no cells are ignored.
            if (row != null && row.Cells.Count > 0)
            {
                EnsureCellVisible(row.Cells[0], CyScrollPosition.TopLeft);
            }
        }

        public void ScrollToLeft(CyTableViewRow row)
        {
            if (row != null && row.Cells.Count > 0)
            {
                EnsureCellVisible(row.Cells[0], CyScrollPosition.Left);
            }
        }

        public void ScrollToBottom(CyTableViewCell cell)
        {
            EnsureCellVisible(cell, CyScrollPosition.Bottom);
        }

        private void WorldScrollPositionChanged(object sender, CyCustomScrollingUserControl.CyScrollEventArgs e)
        {
            OnTableViewScrollPostionChanged(e);
        }

        protected virtual void OnTableViewScrollPostionChanged(CyCustomScrollingUserControl.CyScrollEventArgs e)
        {
            // An open editor is repositioned to follow its cell. Then the world control repaints
            // and WorldAutoScrollPositionChanged is raised.
            if (IsCurrentCellInEditMode && CurrentCell is ICyTableViewEditingCell)
            {
                ((ICyTableViewEditingCell)CurrentCell).PositionEditingControl();
            }
            m_worldControl.Invalidate();
            RaiseEvent(WorldAutoScrollPositionChanged);
        }

        #endregion

        #region Sorting, expanding, checking

        /// <summary>
        /// Compares the cells' text, with runs of digits compared by their number.
        /// </summary>
        public static int AlphaNumericComparer(CyTableViewCell cell1, CyTableViewCell cell2)
        {
            // Null cells and null values compare as empty text.
            string a = cell1 == null || cell1.Value == null ? string.Empty : cell1.Value.ToString();
            string b = cell2 == null || cell2.Value == null ? string.Empty : cell2.Value.ToString();
            int i = 0, j = 0;
            while (i < a.Length && j < b.Length)
            {
                // Where both strings have a digit, the whole digit runs are compared as numbers.
                // Leading zeros are dropped, a longer run is larger, and equal lengths compare
                // digit by digit, so "item9" < "item10" and "a007" equals "a7". Because runs are
                // compared as text, any length works without overflow.
                if (char.IsDigit(a[i]) && char.IsDigit(b[j]))
                {
                    int si = i, sj = j;
                    while (i < a.Length && char.IsDigit(a[i])) i++;
                    while (j < b.Length && char.IsDigit(b[j])) j++;
                    string na = a.Substring(si, i - si).TrimStart('0'), nb = b.Substring(sj, j - sj).TrimStart('0');
                    int c = na.Length != nb.Length ? na.Length.CompareTo(nb.Length) : string.CompareOrdinal(na, nb);
                    if (c != 0)
                    {
                        return c;
                    }
                }
                else
                {
                    // Other characters are compared one at a time, culture-aware and ignoring
                    // case, so "Apple" and "apple" tie.
                    int c = string.Compare(a[i].ToString(), b[j].ToString(), StringComparison.CurrentCultureIgnoreCase);
                    if (c != 0)
                    {
                        return c;
                    }
                    i++;
                    j++;
                }
            }
            // When one string runs out, the one with characters left is larger: "ab" < "abc".
            return (a.Length - i).CompareTo(b.Length - j);
        }

        /// <summary>
        /// Sorts the rows at every level by their cells in <paramref name="column"/>.
        /// </summary>
        public void Sort(CyTableViewColumn column, CyTableViewSortDirection direction)
        {
            // An edit in progress must end successfully first; a failed EndEdit cancels the sort.
            if (IsCurrentCellInEditMode && !EndEdit())
            {
                return;
            }
            m_sortColumn = column;
            m_sortDirection = direction;
            // The column's own Comparer takes priority over DefaultComparer.
            Comparison<CyTableViewCell> compare = column.Comparer ?? DefaultComparer;
            int index = column.Index;
            int sign = direction == CyTableViewSortDirection.Descending ? -1 : 1;
            // None records the column and direction but leaves the row order as it is.
            if (direction != CyTableViewSortDirection.None)
            {
                // Descending negates each comparison. A row with no cell in the column passes
                // null, which AlphaNumericComparer treats as empty text.
                Rows.Sort((r1, r2) => sign * compare(r1.Cells.Count > index ? r1.Cells[index] : null, r2.Cells.Count > index ? r2.Cells[index] : null));
            }
            OnSorted();
            // Relayout gives the rows their new positions and display indices.
            UpdateAllBounds();
        }

        protected virtual void OnSorted()
        {
        }

        public void ExpandAll()
        {
            SetAllExpanded(true);
        }

        public void CollapseAll()
        {
            SetAllExpanded(false);
        }

        private void SetAllExpanded(bool expanded)
        {
            // Bounds updates are suspended around the loop, so all the expand and collapse changes
            // cost a single layout at the end.
            RaiseEvent(m_allExpandingCollapsing);
            SuspendBoundsUpdates();
            foreach (CyTableViewRow row in GetAllRows())
            {
                // Leaves, and rows already in the target state, are left alone.
                if (!row.IsLeaf && row.Expanded != expanded)
                {
                    row.Expanded = expanded;
                }
            }
            ResumeBoundsUpdates();
            RaiseEvent(m_allExpandedCollapsed);
        }

        public virtual void CheckAll()
        {
            SetAllChecked(true);
        }

        public virtual void UncheckAll()
        {
            SetAllChecked(false);
        }

        private void SetAllChecked(bool isChecked)
        {
            // Suspended for the same reason as in SetAllExpanded: one layout at the end.
            SuspendBoundsUpdates();
            foreach (CyTableViewRow row in GetAllRows())
            {
                // Only rows showing a check box change. Readonly is not checked here, unlike in a
                // mouse click.
                if (row.ShowCheckBox)
                {
                    row.Checked = isChecked;
                }
            }
            ResumeBoundsUpdates();
        }

        public void RaiseRowExpandedChanging(CyTableViewCancelableRowEventArgs e)
        {
            // Changing goes straight to handlers, while Changed goes through the overridable
            // OnRowExpandedChanged; the check-box pair works the same way.
            EventHandler<CyTableViewCancelableRowEventArgs> handler = m_rowExpandedChanging;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public void RaiseRowExpandedChanged(CyTableViewRowEventArgs e)
        {
            OnRowExpandedChanged(e);
        }

        public void RaiseRowCheckedChanging(CyTableViewCancelableRowEventArgs e)
        {
            EventHandler<CyTableViewCancelableRowEventArgs> handler = m_rowCheckedChanging;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public void RaiseRowCheckedChanged(CyTableViewRowEventArgs e)
        {
            OnRowCheckedChanged(e);
        }

        protected virtual void OnRowExpandedChanged(CyTableViewRowEventArgs e)
        {
            EventHandler<CyTableViewRowEventArgs> handler = m_rowExpandedChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnRowCheckedChanged(CyTableViewRowEventArgs e)
        {
            EventHandler<CyTableViewRowEventArgs> handler = m_rowCheckedChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion

        #region Collection and element notifications

        private void EnsurePlaceholderRow()
        {
            // Only the last top-level row can be the placeholder.
            CyTableViewRow last = Rows.Count > 0 ? Rows[Rows.Count - 1] : null;
            if (m_placeholderRowCreator == null)
            {
                // With no creator, a trailing placeholder is removed. Otherwise a new one is added
                // unless the last row already is one, so repeated calls add at most one.
                if (last != null && last.IsPlaceholder)
                {
                    Rows.Remove(last);
                }
            }
            else if (last == null || !last.IsPlaceholder)
            {
                CyTableViewRow row = m_placeholderRowCreator();
                row.IsPlaceholder = true;
                Rows.Add(row);
            }
        }

        protected internal virtual void OnRowAdded(CyTableViewRowCollectionEventArgs e)
        {
            // Every add triggers a relayout. Wrapping bulk adds in SuspendBoundsUpdates and
            // ResumeBoundsUpdates gives a single layout instead.
            UpdateAllBounds();
            EventHandler<CyTableViewRowCollectionEventArgs> handler = RowAdded;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected internal virtual void OnRowPreRemoved(CyTableViewRowCollectionEventArgs e)
        {
            // The hot element is dropped if it is the removed row or one of its cells, so no
            // mouse-leave is raised later on an element that is gone.
            if (m_hotElement != null && (m_hotElement == e.Row || (m_hotElement is CyTableViewCell && ((CyTableViewCell)m_hotElement).OwningRow == e.Row)))
            {
                m_hotElement = null;
            }
            EventHandler<CyTableViewRowCollectionEventArgs> handler = RowPreRemoved;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected internal virtual void OnRowRemoved(CyTableViewRowCollectionEventArgs e)
        {
            UpdateAllBounds();
            EventHandler<CyTableViewRowCollectionEventArgs> handler = RowRemoved;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected internal virtual void OnColumnAdded(CyTableViewColumnEventArgs e)
        {
            UpdateAllBounds();
            EventHandler<CyTableViewColumnEventArgs> handler = ColumnAdded;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected internal virtual void OnColumnWidthChanged(CyTableViewColumnEventArgs e)
        {
            UpdateAllBounds();
            EventHandler<CyTableViewColumnEventArgs> handler = m_columnWidthChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected internal virtual void OnCellValueChange(CyTableViewCellEventArgs e)
        {
            // Only a placeholder turns into a real row, and only while the table still has a
            // placeholder creator.
            if (e.Cell.OwningRow != null && e.Cell.OwningRow.IsPlaceholder && m_placeholderRowCreator != null)
            {
                // A value typed into the placeholder makes it a real row; a new placeholder follows.
                e.Cell.OwningRow.IsPlaceholder = false;
                // Appends the next placeholder after this row, which no longer counts as one.
                EnsurePlaceholderRow();
                EventHandler<CyTableViewRowEventArgs> added = UserAddedRow;
                if (added != null)
                {
                    added(this, new CyTableViewRowEventArgs(e.Cell.OwningRow));
                }
            }
            // Only the cell is repainted; a value change does not relayout here.
            Invalidate(e.Cell);
            EventHandler<CyTableViewCellEventArgs> handler = CellValueChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        internal void RaiseCellErrorTextChanged(CyTableViewCellEventArgs e)
        {
            OnCellErrorTextChanged(e);
        }

        protected virtual void OnCellErrorTextChanged(CyTableViewCellEventArgs e)
        {
            // A change of error text triggers a full relayout, not just a repaint.
            UpdateAllBounds();
            EventHandler<CyTableViewCellEventArgs> handler = CellErrorTextChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected internal virtual void OnElementStyleChanged(CyTableViewStyleChangedEventArgs e)
        {
            // Any style change dirties every inherited style and repaints the table and its
            // children, without a relayout.
            MarkAllInheritedStylesDirty();
            Invalidate(true);
            EventHandler<CyTableViewStyleChangedEventArgs> handler = m_elementStyleChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected internal virtual void OnVisibleChanged()
        {
            // Visibility changes and world-control resizes both relayout; the world width matters
            // to fill columns.
            UpdateAllBounds();
        }

        protected internal virtual void OnWorldResized(EventArgs e)
        {
            UpdateAllBounds();
        }

        protected virtual void OnCurrentCellChanged(CyTableViewContextualCellEventArgs e)
        {
            EventHandler<CyTableViewCellEventArgs> handler = CurrentCellChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnCurrentCellChanging(CyTableViewCancelableEventArgs e)
        {
            EventHandler<CyTableViewCancelableEventArgs> handler = CurrentCellChanging;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnUserDeletingRows(CyTableViewCancelableRowsEventArgs e)
        {
            EventHandler<CyTableViewCancelableRowsEventArgs> handler = UserDeletingRows;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnUserDeletedRow(CyTableViewRowEventArgs e)
        {
            EventHandler<CyTableViewRowEventArgs> handler = UserDeletedRow;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        internal void RaiseCurrentCellDirtyStateChanged()
        {
            RaiseEvent(CurrentCellDirtyStateChanged);
        }

        internal void RaiseEditingControlShowing(CyTableViewEditingControlShowingEventArgs e)
        {
            EventHandler<CyTableViewEditingControlShowingEventArgs> handler = EditingControlShowing;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        internal void RaiseCellBeginEdit(CyTableViewCancelableCellEventArgs e)
        {
            EventHandler<CyTableViewCancelableCellEventArgs> handler = m_cellBeginEdit;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        internal void RaiseCellEndEdit(CyTableViewCellEventArgs e)
        {
            EventHandler<CyTableViewCellEventArgs> handler = m_cellEndEdit;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        internal void RaiseCellValidating(CyTableViewCellValidatingEventArgs e)
        {
            EventHandler<CyTableViewCellValidatingEventArgs> handler = m_cellValidating;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        internal void RaiseCellValidated(CyTableViewEventArgs e)
        {
            EventHandler<CyTableViewEventArgs> handler = m_cellValidated;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        internal void RaiseContextMenuRequested(CyTableViewMouseEventArgs e)
        {
            EventHandler<CyTableViewMouseEventArgs> handler = ContextMenuRequested;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        internal void RaiseDisplayContextMenuStrip(CyTableViewContextMenuStripEventArgs e)
        {
            EventHandler<CyTableViewContextMenuStripEventArgs> handler = DisplayContextMenuStrip;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void RaiseEvent(EventHandler handler)
        {
            // Helper for plain EventHandler events; a null handler is skipped.
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Invalidation and painting

        public void Invalidate(CyTableViewElement element)
        {
            // Null elements, and elements of other tables, are ignored.
            if (element == null || element.OwningTable != this)
            {
                return;
            }
            // The element's bounds are turned into client coordinates of its system, grown by 1
            // pixel on each side to cover borders, and invalidated on the world control.
            Rectangle r = RectangleToClient(element.Bounds, element.CoordinateSystem);
            r.Inflate(1, 1);
            m_worldControl.Invalidate(r);
            CyTableViewRow row = element as CyTableViewRow;
            // A row also repaints its header cell, which lives in a different coordinate system.
            if (row != null && row.HeaderCell != null)
            {
                m_worldControl.Invalidate(RectangleToClient(row.HeaderCell.Bounds, row.HeaderCell.CoordinateSystem));
            }
        }

        protected Dictionary<CyCoordinateSystem, CyCoordinateData> GetDrawingData(Rectangle clipRectangle, Matrix transform)
        {
            return GetDrawingData(clipRectangle, transform, Point.Empty);
        }

        private Dictionary<CyCoordinateSystem, CyCoordinateData> GetDrawingData(Rectangle clipRectangle, Matrix transform, Point scroll)
        {
            // Builds one CyCoordinateData per system: World moves by both scroll components,
            // VFrozen only by X, HFrozen only by Y, and Client by neither. Example: with scroll
            // (-50, -100), World is translated by (-50, -100) and its clip moves by (+50, +100)
            // into world coordinates.
            Dictionary<CyCoordinateSystem, CyCoordinateData> data = new Dictionary<CyCoordinateSystem, CyCoordinateData>();
            foreach (CyCoordinateSystem system in new CyCoordinateSystem[] { CyCoordinateSystem.Client, CyCoordinateSystem.World, CyCoordinateSystem.HFrozen, CyCoordinateSystem.VFrozen })
            {
                int dx = system == CyCoordinateSystem.World || system == CyCoordinateSystem.VFrozen ? scroll.X : 0;
                int dy = system == CyCoordinateSystem.World || system == CyCoordinateSystem.HFrozen ? scroll.Y : 0;
                // Cloned so that the caller's transform stays as it was.
                Matrix m = transform.Clone();
                m.Translate(dx, dy);
                Rectangle clip = clipRectangle;
                clip.Offset(-dx, -dy);
                data[system] = new CyCoordinateData(m, clip);
            }
            return data;
        }

        /// <summary>
        /// Paints the whole table onto the world control: scrolled rows first, then the frozen
        /// headers over them.
        /// </summary>
        internal void PaintTable(PaintEventArgs e)
        {
            // Pending layout runs first, then the surface is cleared to BackColor. The Graphics
            // state is saved because drawing sets g.Transform for each element.
            PerformBoundsDirtyCleanUp();
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            GraphicsState state = g.Save();
            Dictionary<CyCoordinateSystem, CyCoordinateData> data = GetDrawingData(e.ClipRectangle, g.Transform, m_worldControl.AutoScrollPosition);
            // Only rows that intersect the clip in their own system are drawn. Cells go first,
            // then tree lines and plus/minus, check box and image on top of them.
            foreach (CyTableViewRow row in GetAllRows(CyTableViewState.Visible, CyTableViewState.AncestorCollapsed))
            {
                if (row.Bounds.IntersectsWith(data[row.CoordinateSystem].ClipRect))
                {
                    DrawCells(g, data, row);
                    DrawPlusMinusAndLines(g, data, row, 0);
                    DrawCheckBox(g, data, row, 0);
                    DrawImage(g, data, row, 0);
                }
            }
            // The frozen drawers and the client drawer run after the rows, so headers are drawn
            // over scrolled content. Client comes last, so the top-left corner is on top.
            m_hFrozenDrawer.Draw(g, data);
            m_vFrozenDrawer.Draw(g, data);
            m_clientDrawer.Draw(g, data);
            // Restored before OnChildPainted, so derived drawing starts from the original
            // transform.
            g.Restore(state);
            OnChildPainted(e);
        }

        /// <summary>
        /// Draws the header cells that live in <paramref name="system"/>.
        /// </summary>
        internal void DrawHeaders(Graphics g, Dictionary<CyCoordinateSystem, CyCoordinateData> data, CyCoordinateSystem system)
        {
            // Each drawer calls this for its own system, and each header is drawn only in the
            // system it belongs to. The top-left header cell is drawn only in Client, and only
            // when both header bands are shown.
            if (RowHeadersVisible)
            {
                foreach (CyTableViewRow row in GetAllRows(CyTableViewState.Visible, CyTableViewState.AncestorCollapsed))
                {
                    if (row.HeaderCell != null && row.HeaderCell.CoordinateSystem == system)
                    {
                        DrawElement(g, data, row.HeaderCell);
                    }
                }
            }
            if (ColumnHeadersVisible)
            {
                foreach (CyTableViewColumn column in Columns)
                {
                    if (column.Visible && column.HeaderCell.CoordinateSystem == system)
                    {
                        DrawElement(g, data, column.HeaderCell);
                    }
                }
                if (RowHeadersVisible && system == CyCoordinateSystem.Client)
                {
                    DrawElement(g, data, m_topLeftHeaderCell);
                }
            }
        }

        private static void DrawElement(Graphics g, Dictionary<CyCoordinateSystem, CyCoordinateData> data, CyTableViewCell cell)
        {
            CyCoordinateData d = data[cell.CoordinateSystem];
            // Zero-width cells (from hidden columns) and cells outside the clip are skipped. The
            // system's transform is set before each draw.
            if (cell.BoundsWidth > 0 && cell.Bounds.IntersectsWith(d.ClipRect))
            {
                g.Transform = d.Transform;
                cell.Draw(g, d.ClipRect);
            }
        }

        protected void DrawColumnHeaders(Graphics g, Dictionary<CyCoordinateSystem, CyCoordinateData> data)
        {
            foreach (CyTableViewColumn column in Columns)
            {
                if (column.Visible)
                {
                    DrawElement(g, data, column.HeaderCell);
                }
            }
        }

        protected void DrawCells(Graphics g, Dictionary<CyCoordinateSystem, CyCoordinateData> data, CyTableViewRow row)
        {
            foreach (CyTableViewCell cell in row.Cells)
            {
                if (cell.Visible)
                {
                    DrawElement(g, data, cell);
                }
            }
        }

        protected void DrawImage(Graphics g, Dictionary<CyCoordinateSystem, CyCoordinateData> data, CyTableViewRow row, int xOffset)
        {
            // Empty image bounds from layout mean the row has no image.
            if (row.ImageBounds.Width > 0)
            {
                SetTransform(g, data, row, xOffset);
                row.DrawImage(g, data[row.CoordinateSystem].ClipRect);
            }
        }

        protected void DrawCheckBox(Graphics g, Dictionary<CyCoordinateSystem, CyCoordinateData> data, CyTableViewRow row, int xOffset)
        {
            if (row.CheckBoxBounds.Width > 0)
            {
                SetTransform(g, data, row, xOffset);
                row.DrawCheckBox(g, data[row.CoordinateSystem].ClipRect);
            }
        }

        /// <summary>
        /// Draws the tree lines of the row's level and its plus or minus box.
        /// </summary>
        protected void DrawPlusMinusAndLines(Graphics g, Dictionary<CyCoordinateSystem, CyCoordinateData> data, CyTableViewRow row, int xOffset)
        {
            // xOffset shifts drawing horizontally on top of the row's system transform.
            SetTransform(g, data, row, xOffset);
            // Lines are measured from column 0's left edge, or from the row's left when there are
            // no columns.
            int firstLeft = Columns.Count > 0 ? Columns[0].Left : row.Left;
            int slots = row.Level + (m_rowsUseHierarchy && ShowRootPlusMinus ? 1 : 0);
            int midY = row.Top + row.Height / 2;
            // Lines need at least one slot. Top-level rows get them only when ShowRootLine is on.
            if (ShowLines && slots > 0 && (row.ParentRow != null || ShowRootLine))
            {
                using (Pen pen = new Pen(LineColor) { DashStyle = LineStyle })
                {
                    // The row's own connector runs down the middle of its last slot. Example: 2
                    // slots with Indent 19 give cx = left + 19 + 9 = left + 28.
                    int cx = firstLeft + (slots - 1) * Indent + Indent / 2;
                    bool hasNext = row.OwningCollection != null && row.OwningCollection.GetNextItem(row) != null;
                    // The vertical runs to the row's bottom when a sibling follows; otherwise it
                    // stops at mid-height, forming a corner. A horizontal half-slot then leads
                    // toward the content.
                    g.DrawLine(pen, cx, row.Top, cx, hasNext ? row.Bottom : midY);
                    g.DrawLine(pen, cx, midY, cx + Indent / 2, midY);
                    // For each ancestor that has a later sibling, a full-height vertical is drawn
                    // in that ancestor's slot, carrying its branch past this row.
                    CyTableViewRow ancestor = row.ParentRow;
                    int level = slots - 2;
                    while (ancestor != null && level >= 0)
                    {
                        if (ancestor.OwningCollection != null && ancestor.OwningCollection.GetNextItem(ancestor) != null)
                        {
                            int ax = firstLeft + level * Indent + Indent / 2;
                            g.DrawLine(pen, ax, row.Top, ax, row.Bottom);
                        }
                        ancestor = ancestor.ParentRow;
                        level--;
                    }
                }
            }
            Rectangle box = row.PlusMinusSignBounds;
            if (box.Width > 0)
            {
                // The box is filled, outlined, and given a horizontal bar; a collapsed row also
                // gets the vertical bar, which makes a plus. With a 9x9 box, the bars run from
                // offset 2 to offset 6.
                g.FillRectangle(SystemBrushes.Window, box);
                g.DrawRectangle(SystemPens.ControlDark, box.X, box.Y, box.Width - 1, box.Height - 1);
                int my = box.Y + box.Height / 2;
                g.DrawLine(SystemPens.WindowText, box.X + 2, my, box.Right - 3, my);
                if (!row.Expanded)
                {
                    int mx = box.X + box.Width / 2;
                    g.DrawLine(SystemPens.WindowText, mx, box.Y + 2, mx, box.Bottom - 3);
                }
            }
        }

        private static void SetTransform(Graphics g, Dictionary<CyCoordinateSystem, CyCoordinateData> data, CyTableViewRow row, int xOffset)
        {
            // Assigns the row's system transform outright, discarding any earlier translation,
            // then adds xOffset.
            g.Transform = data[row.CoordinateSystem].Transform;
            if (xOffset != 0)
            {
                g.TranslateTransform(xOffset, 0);
            }
        }

        protected virtual void OnChildPainted(PaintEventArgs e)
        {
        }

        #endregion

        #region Mouse

        internal void HandleMouseMove(MouseEventArgs e)
        {
            // Each move is hit-tested once. If a button is held after a row was pressed, an
            // ItemDrag starts once the mouse reaches another row. m_dragFlag limits this to one
            // ItemDrag per press.
            CyHitTestInfo info = HitTest(e.Location, CyHitTestSource.Mouse);
            OnMouseMove(info, e);
            if (e.Button != MouseButtons.None && m_mouseDownInfo != null && m_mouseDownInfo.Row != null && !m_dragFlag
                && (info.Row != m_mouseDownInfo.Row))
            {
                m_dragFlag = true;
                EventHandler<CyTableViewItemDragEventArgs> drag = ItemDrag;
                if (drag != null)
                {
                    drag(this, new CyTableViewItemDragEventArgs(e.Button, m_mouseDownInfo));
                }
            }
        }

        protected virtual void OnMouseMove(CyHitTestInfo info, MouseEventArgs e)
        {
            // Remembers the latest hit.
            m_currentInfo = info;
            CyTableViewElement element = info.Element;
            CyTableViewMouseEventArgs args = new CyTableViewMouseEventArgs(info, e.Button, e.Clicks, e.X, e.Y, e.Delta);
            // When the element under the mouse changes, the old element gets mouse-leave (plus
            // CellMouseLeave if it is a cell), and the new one gets mouse-enter. The tooltip is
            // set to the new cell's text, or emptied.
            if (element != m_hotElement)
            {
                CyTableViewElement old = m_hotElement;
                m_hotElement = element;
                if (old != null)
                {
                    old.RaiseMouseLeave();
                    CyTableViewCell oldCell = old as CyTableViewCell;
                    if (oldCell != null && CellMouseLeave != null)
                    {
                        CellMouseLeave(this, new CyTableViewCellEventArgs(oldCell));
                    }
                }
                if (element != null)
                {
                    element.RaiseMouseEnter();
                    if (info.Cell != null && m_cellMouseEnter != null)
                    {
                        m_cellMouseEnter(this, new CyTableViewCellEventArgs(info.Cell));
                    }
                }
                if (ShowCellToolTips)
                {
                    m_tooltip.SetToolTip(m_worldControl, info.Cell != null ? info.Cell.ToolTipText : string.Empty);
                }
            }
            // Every move is sent to the element under the mouse, whether or not that element
            // changed.
            if (element != null)
            {
                element.RaiseMouseMove(args);
            }
            if (info.Cell != null && CellMouseMove != null)
            {
                CellMouseMove(this, new CyTableViewCellEventArgs(info.Cell));
            }
            // The flag is cleared before UpdateCursor, so a derived UpdateCursor can set its own
            // cursor and mark it as set. The base version resets the cursor to Default only when
            // nothing has claimed it.
            CursorWasSetByTable = false;
            UpdateCursor(info);
        }

        protected virtual void UpdateCursor(CyHitTestInfo info)
        {
            if (!CursorWasSetByTable)
            {
                m_worldControl.Cursor = Cursors.Default;
            }
        }

        internal void SetWorldCursor(Cursor cursor)
        {
            m_worldControl.Cursor = cursor;
        }

        internal void HandleMouseLeave()
        {
            if (m_hotElement != null)
            {
                CyTableViewElement old = m_hotElement;
                m_hotElement = null;
                old.RaiseMouseLeave();
            }
        }

        internal void HandleMouseDown(MouseEventArgs e)
        {
            // The table takes focus on a press so that key handling reaches it. The press hit is
            // kept so that click and drag detection can compare against it.
            if (!ContainsFocus)
            {
                Focus();
            }
            m_dragFlag = false;
            m_mouseDownInfo = HitTest(e.Location, CyHitTestSource.Mouse);
            CyTableViewMouseEventArgs args = new CyTableViewMouseEventArgs(m_mouseDownInfo, e.Button, e.Clicks, e.X, e.Y, e.Delta);
            OnMouseDownTable(args);
            if (m_mouseDownInfo.Element != null)
            {
                m_mouseDownInfo.Element.RaiseMouseDown(args);
            }
        }

        internal void HandleMouseUp(MouseEventArgs e)
        {
            CyHitTestInfo info = HitTest(e.Location, CyHitTestSource.Mouse);
            CyTableViewMouseEventArgs args = new CyTableViewMouseEventArgs(info, e.Button, e.Clicks, e.X, e.Y, e.Delta);
            OnMouseUpTable(args);
            if (info.Element != null)
            {
                info.Element.RaiseMouseUp(args);
            }
            // A click needs press and release on the same element, and both being null also
            // counts. The press record is cleared either way.
            if (info.Element == (m_mouseDownInfo != null ? m_mouseDownInfo.Element : null))
            {
                OnMouseClick(args, ModifierKeys);
            }
            m_mouseDownInfo = null;
        }

        internal void HandleMouseDoubleClick(MouseEventArgs e)
        {
            CyHitTestInfo info = HitTest(e.Location, CyHitTestSource.Mouse);
            OnMouseDoubleClickedTable(new CyTableViewMouseEventArgs(info, e.Button, e.Clicks, e.X, e.Y, e.Delta));
        }

        /// <summary>
        /// A click: toggles the row's plus/minus or check box, then tells the element and the
        /// MouseClickedTable listeners.
        /// </summary>
        protected virtual void OnMouseClick(CyTableViewMouseEventArgs e, Keys modifierKeys)
        {
            // A left click on the plus/minus toggles expansion, and one on the check box toggles
            // Checked unless the row is read-only. After that, the element and the listeners are
            // told.
            if (e.Button == MouseButtons.Left && e.Info.Row != null)
            {
                if (e.Info.Type == CyHitTestType.PlusMinusSign)
                {
                    e.Info.Row.Expanded = !e.Info.Row.Expanded;
                }
                else if (e.Info.Type == CyHitTestType.RowCheckBox && !e.Info.Row.Readonly)
                {
                    e.Info.Row.Checked = !e.Info.Row.Checked;
                }
            }
            if (e.Info.Element != null)
            {
                e.Info.Element.RaiseMouseClick(e);
            }
            EventHandler<CyTableViewMouseEventArgs> handler = m_mouseClickedTable;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnMouseDoubleClickedTable(CyTableViewMouseEventArgs e)
        {
            // Double-clicking a parent row's cell, content or image toggles its expansion, but not
            // while a cell is being edited.
            if (e.Button == MouseButtons.Left && e.Info.Row != null && !e.Info.Row.IsLeaf
                && (e.Info.Type == CyHitTestType.Cell || e.Info.Type == CyHitTestType.CellContents || e.Info.Type == CyHitTestType.RowImage)
                && !IsCurrentCellInEditMode)
            {
                e.Info.Row.Expanded = !e.Info.Row.Expanded;
            }
            EventHandler<CyTableViewMouseEventArgs> handler = m_mouseDoubleClickedTable;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnMouseDownTable(CyTableViewMouseEventArgs e)
        {
            EventHandler<CyTableViewMouseEventArgs> handler = m_mouseDownTable;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnMouseUpTable(CyTableViewMouseEventArgs e)
        {
            EventHandler<CyTableViewMouseEventArgs> handler = m_mouseUpTable;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion

        #region Keys

        /// <summary>
        /// Navigation hooks for derived tables. The base handles none of these keys and returns
        /// false so the key goes on.
        /// </summary>
        protected virtual bool ProcessDownKey(Keys keyData) { return false; }
        protected virtual bool ProcessUpKey(Keys keyData) { return false; }
        protected virtual bool ProcessLeftKey(Keys keyData) { return false; }
        protected virtual bool ProcessRightKey(Keys keyData) { return false; }
        protected virtual bool ProcessHomeKey(Keys keyData) { return false; }
        protected virtual bool ProcessEndKey(Keys keyData) { return false; }
        protected virtual bool ProcessPageUpKey(Keys keyData) { return false; }
        protected virtual bool ProcessPageDownKey(Keys keyData) { return false; }
        protected virtual bool ProcessTabKey(Keys keyData) { return false; }
        protected virtual bool ProcessShiftTabKey(Keys keyData) { return false; }
        protected virtual bool ProcessInsertKey(Keys keyData) { return false; }
        protected virtual bool ProcessDeleteKey(Keys keyData) { return false; }
        protected virtual bool ProcessControlLeftKey(Keys keyData) { return false; }
        protected virtual bool ProcessControlRightKey(Keys keyData) { return false; }

        protected virtual bool ProcessF2Key(Keys keyData) { return false; }

        /// <summary>
        /// Enter goes to the current cell first (a check cell toggles), then begins or ends
        /// editing when the edit mode allows it.
        /// </summary>
        protected virtual bool ProcessEnterKey(Keys keyData)
        {
            CyTableViewCell cell = CurrentCell;
            if (cell == null)
            {
                return false;
            }
            // The cell gets Enter first; a check cell toggles there. If the cell does not handle
            // it, Enter ends an open edit, or starts one when CellEditMode includes OnEnter.
            if (cell.ProcessEnterKey(keyData))
            {
                return true;
            }
            if (IsCurrentCellInEditMode)
            {
                return EndEdit();
            }
            return (CellEditMode & CyTableViewEditMode.OnEnter) != 0 && BeginEdit(true);
        }

        protected virtual bool ProcessEscapeKey(Keys keyData)
        {
            // Escape only cancels an open edit; otherwise it is not handled.
            return IsCurrentCellInEditMode && CancelEdit();
        }

        protected virtual bool ProcessSpaceKey(Keys keyData)
        {
            CyTableViewCell cell = CurrentCell;
            // Space goes to the current cell; with no current cell it is not handled.
            return cell != null && cell.ProcessSpaceKey(keyData);
        }

        #endregion
    }
}
