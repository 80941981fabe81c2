/*
 * Base for the things a table lays out and draws, holding what every row, column and cell shares:
 * owning table, style, bounds, read-only and selection flags, and a context menu. The owning table
 * sets OwningTable, positions the element through SetLocation, BoundsWidth and BoundsHeight, and
 * forwards mouse input through the internal Raise methods to the protected On hooks that
 * subclasses override. Style lookup and coordinate conversion both fall back to the element alone
 * when no table owns it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Base of everything a CyTableViewBase lays out and draws: rows, columns and cells.
    /// Bounds are kept in the element's own coordinate system (see CoordinateSystem).
    /// </summary>
    public abstract class CyTableViewElement
    {
        private CyTableViewBase m_owningTable;
        private CyTableViewStyle m_style;
        /// <summary>
        /// Starts true, so a new element counts as needing its inherited style worked out.
        /// </summary>
        private bool m_inheritedStyleDirty = true;
        /// <summary>
        /// A mutable struct kept in a field, so SetLocation, BoundsWidth and BoundsHeight can
        /// change its parts in place.
        /// </summary>
        private Rectangle m_bounds;
        private bool m_readonly;
        private bool m_selected;
        private bool m_selectable = true;
        private ContextMenuStrip m_contextMenuStrip;

        public CyTableViewBase OwningTable
        {
            get { return m_owningTable; }
            internal set
            {
                // Comparing first means that assigning the same table again neither marks the
                // style dirty nor fires OnOwningTableChanged.
                if (m_owningTable != value)
                {
                    m_owningTable = value;
                    m_inheritedStyleDirty = true;
                    OnOwningTableChanged();
                }
            }
        }

        public object Tag { get; set; }

        public CyTableViewStyle Style
        {
            get { return m_style; }
            set
            {
                m_style = value;
                m_inheritedStyleDirty = true;
            }
        }

        public virtual CyTableViewStyle InheritedStyle
        {
            // The element's own values win over the table's DefaultCellStyle. Combine returns one
            // of its arguments unchanged when the other is null, so the result may be Style itself
            // or the table default rather than a new object. With no table the result is Style,
            // which may be null.
            get { return OwningTable != null ? CombineStyles(Style, OwningTable.DefaultCellStyle) : Style; }
        }

        protected internal bool InheritedStyleDirty
        {
            get { return m_inheritedStyleDirty; }
            set { m_inheritedStyleDirty = value; }
        }

        public virtual bool Displayed
        {
            get { return OwningTable != null; }
        }

        internal virtual bool IsFrozen
        {
            get { return false; }
        }

        internal virtual CyTableViewBase.CyCoordinateSystem CoordinateSystem
        {
            get { return CyTableViewBase.CyCoordinateSystem.World; }
        }

        public virtual bool Readonly
        {
            get { return m_readonly; }
            set
            {
                m_readonly = value;
                if (OwningTable != null)
                {
                    OwningTable.Invalidate(this);
                }
            }
        }

        public bool Selected
        {
            get { return m_selected; }
            set { m_selected = value; }
        }

        public bool Selectable
        {
            get { return m_selectable; }
            set { m_selectable = value; }
        }

        public ContextMenuStrip ContextMenuStrip
        {
            get { return m_contextMenuStrip; }
            set { m_contextMenuStrip = value; }
        }

        public Rectangle Bounds
        {
            get { return m_bounds; }
        }

        internal virtual int BoundsWidth
        {
            get { return m_bounds.Width; }
            set { m_bounds.Width = value; }
        }

        internal virtual int BoundsHeight
        {
            get { return m_bounds.Height; }
            set { m_bounds.Height = value; }
        }

        public int Left { get { return m_bounds.Left; } }
        public int Top { get { return m_bounds.Top; } }
        public int Right { get { return m_bounds.Right; } }
        public int Bottom { get { return m_bounds.Bottom; } }

        internal void SetLocation(int x, int y)
        {
            m_bounds.X = x;
            m_bounds.Y = y;
        }

        /// <summary>
        /// The element's bounds in the table's client coordinates.
        /// </summary>
        public Rectangle ClientBounds()
        {
            // Uses the element's own CoordinateSystem (World unless overridden) for the mapping.
            // With no table, the stored bounds come back unchanged.
            return OwningTable != null ? OwningTable.RectangleToClient(Bounds, CoordinateSystem) : Bounds;
        }

        public virtual bool IsMatch(CyTableViewState state)
        {
            // A state without the Displayed flag matches every element; with it, only elements
            // that have a table match. Example: with state Displayed and OwningTable null, the
            // flag test gives false and Displayed gives false, so the result is false.
            return (state & CyTableViewState.Displayed) == 0 || Displayed;
        }

        public virtual ContextMenuStrip GetInheritedContextMenuStrip()
        {
            if (ContextMenuStrip != null)
            {
                return ContextMenuStrip;
            }
            return OwningTable != null ? OwningTable.ContextMenuStrip : null;
        }

        protected static CyTableViewStyle CombineStyles(CyTableViewStyle style, CyTableViewStyle baseStyle)
        {
            return CyTableViewStyle.Combine(style, baseStyle);
        }

        protected virtual void OnOwningTableChanged()
        {
        }

        protected virtual void OnMouseEnter()
        {
        }

        protected virtual void OnMouseLeave()
        {
        }

        protected virtual void OnMouseMove(CyTableViewMouseEventArgs e)
        {
        }

        protected virtual void OnMouseDown(CyTableViewMouseEventArgs e)
        {
        }

        protected virtual void OnMouseUp(CyTableViewMouseEventArgs e)
        {
        }

        protected virtual void OnMouseClick(CyTableViewMouseEventArgs e)
        {
        }

        /// <summary>
        /// These let the table trigger the protected hooks, which code outside the class hierarchy
        /// cannot call directly.
        /// </summary>
        internal void RaiseMouseEnter() { OnMouseEnter(); }
        internal void RaiseMouseLeave() { OnMouseLeave(); }
        internal void RaiseMouseMove(CyTableViewMouseEventArgs e) { OnMouseMove(e); }
        internal void RaiseMouseDown(CyTableViewMouseEventArgs e) { OnMouseDown(e); }
        internal void RaiseMouseUp(CyTableViewMouseEventArgs e) { OnMouseUp(e); }
        internal void RaiseMouseClick(CyTableViewMouseEventArgs e) { OnMouseClick(e); }
    }
}
