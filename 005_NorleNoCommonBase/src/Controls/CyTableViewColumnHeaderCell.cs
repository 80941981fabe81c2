/*
 * Column header cells for the table view. The base header cell paints a vertical gradient
 * background and a partial border, then draws its text with a sort glyph at the right edge when
 * its column is the table's sorted column. Setting content bounds narrows the text area by the
 * glyph's width and records where the glyph sits. The check box variant also draws a check box to
 * the left of the text and tracks whether the pointer is over it. A left click there toggles the
 * state and raises an event, and clicks on the box are kept out of the area that sorts.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using NorleNo.Common.Base;
namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// A header cell for one column. Its sort glyph is chosen from the table's current sort state
    /// each time it is needed.
    /// </summary>
    public class CyTableViewColumnHeaderCell : CyTableViewHeaderCell
    {
        public Rectangle SortGlyphBounds { get; set; }
        /// <summary>
        /// A header cell always reports itself as frozen.
        /// </summary>
        public override bool Frozen
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Hidden when the table turns column headers off, even if the base cell counts as
        /// displayed.
        /// </summary>
        public override bool Displayed
        {
            get
            {
                return base.Displayed && (OwningTable.ColumnHeadersVisible);
            }
        }
        /// <summary>
        /// The cell is placed in Client coordinates when its column is frozen, and in VFrozen
        /// coordinates otherwise.
        /// </summary>
        internal override CyTableViewBase.CyCoordinateSystem CoordinateSystem
        {
            get
            {
            	if( OwningTable.Columns[ColumnIndex].Frozen )
		        {
		            return CyTableViewBase.CyCoordinateSystem.Client;
		        }
		        else
		            return CyTableViewBase.CyCoordinateSystem.VFrozen;
            }
        }

        private CyTableViewStyle m_inheritedStyleCache;
        /// <summary>
        /// Recomputed only while InheritedStyleDirty is set. The cell's own style is combined with
        /// the table's DefaultColumnHeadersStyle, or used alone when there is no owning table. The
        /// flag is then cleared, so later changes show only after something marks the style dirty
        /// again.
        /// </summary>
        public override CyTableViewStyle InheritedStyle
        {
            get
            {
                if ( InheritedStyleDirty )
                {
                    CyTableViewStyle baseStyle = Style;
                    if ( OwningTable != null )
                    {
                        baseStyle = CombineStyles( baseStyle, OwningTable.DefaultColumnHeadersStyle );
                    }

                    m_inheritedStyleCache = baseStyle;
                    InheritedStyleDirty = false;
                }

                return m_inheritedStyleCache;

            }
        }
        /// <summary>
        /// LinearGradientBrush measures its angle clockwise from the x-axis, so -90 runs the
        /// gradient straight up: backColor at the bottom edge fading to white at the top.
        /// </summary>
        const float GRADIENT_ANGLE = -90.0f;

		/// <summary>
		/// The glyph images are static, so every header cell shares the same two instances.
		/// </summary>
		private static readonly Image m_ascendingImage = MiroVikResources.AscendingImage;
		private static readonly Image m_descendingImage = MiroVikResources.DescendingImage;

        /// <summary>
        /// The table's SortOrder is used only when this cell's column is the one the table is
        /// sorted by. Every other column reports None, which means no glyph is drawn.
        /// </summary>
        public CyTableViewSortDirection SortGlyphDirection
        {
            get
            {
                if ( OwningTable != null && OwningTable.SortedColumn != null &&
                    OwningTable.SortedColumn.Index == ColumnIndex )
                {
                    return OwningTable.SortOrder;
                }

                return CyTableViewSortDirection.None;
            }
        }

        /// <summary>
        /// Creates a header with empty text.
        /// </summary>
        public CyTableViewColumnHeaderCell()
            : this( string.Empty ) { }

        public CyTableViewColumnHeaderCell( string text )
        {
            Text = text;
        }

        /// <summary>
        /// The glyph is drawn at its natural size, clipped to glyphBounds.
        /// </summary>
        protected virtual void DrawSortGlyph( Graphics g, Rectangle clipBounds, Rectangle glyphBounds, Image glyphImage )
        {        
			g.DrawImageUnscaledAndClipped( glyphImage, glyphBounds );
        }

        /// <summary>
        /// The fill covers the whole cell Bounds, not just clipBounds. The size check is needed
        /// because LinearGradientBrush throws for a rectangle with zero width or height.
        /// </summary>
        protected override void DrawBackground( Graphics g, Rectangle clipBounds, CyTableViewStyle style )
        {		
			Color backColor = GetBackColor( style );

			if ( BoundsWidth > 0 && BoundsHeight > 0 )
	        {
		        using ( Brush backBrush = new System.Drawing.Drawing2D.LinearGradientBrush( Bounds, backColor, Color.White, GRADIENT_ANGLE ) )
		            g.FillRectangle( backBrush, Bounds );
	        }
        }

        /// <summary>
        /// ControlPaint takes the sides in the order left, top, right, bottom. So there is no left
        /// border, solid one-pixel lines at the top and bottom, and the style's own border style on
        /// the right.
        /// </summary>
        protected override void DrawBorder( Graphics g, Rectangle clipBounds, CyTableViewStyle style )
        {
            ControlPaint.DrawBorder( g, Bounds,
                style.BorderColor, 0, ButtonBorderStyle.None,
                style.BorderColor, 1, ButtonBorderStyle.Solid,
                style.BorderColor, 1, style.BorderStyle,
                style.BorderColor, 1, ButtonBorderStyle.Solid );
        }

        /// <summary>
        /// The bounds are adjusted first, so the base cell stores content bounds that already leave
        /// room for the sort glyph.
        /// </summary>
        protected internal override void SetContentBounds( int x, int y, int width, int height )
        {
            Rectangle bounds = _setContentBounds( x, y, width, height );
            base.SetContentBounds( bounds.X, bounds.Y, bounds.Width, bounds.Height );
        }

        /// <summary>
        /// Also updates SortGlyphBounds as a side effect. For a width of 100 and a 16-pixel-wide
        /// glyph, the content becomes 84 wide. With no glyph, the width is unchanged and
        /// SortGlyphBounds becomes a zero-size rectangle at the right edge.
        /// </summary>
        protected virtual Rectangle _setContentBounds( int x, int y, int width, int height )
        {
            Image sortGlyph = GetSortGlyph( SortGlyphDirection );

            if ( sortGlyph != null )
            {
                SortGlyphBounds = CalcSortGlyphBounds( sortGlyph.Size );
                return new Rectangle( x, y, width - sortGlyph.Width, height );
            }
            else
            {
                SortGlyphBounds = CalcSortGlyphBounds( Size.Empty );
                return new Rectangle( x, y, width, height );
            }
        }

        /// <summary>
        /// The text is drawn first and the glyph on top. The glyph position is recomputed from the
        /// current Bounds rather than read from SortGlyphBounds.
        /// </summary>
        protected override void DrawContents( Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style )
        {
            base.DrawContents( g, clipBounds, contentBounds, style );

            Image sortGlyph = GetSortGlyph( SortGlyphDirection );

            if ( sortGlyph != null )
            {
                Rectangle sortBounds = CalcSortGlyphBounds( sortGlyph.Size );

                DrawSortGlyph( g, clipBounds, sortBounds, sortGlyph );
            }
        }

        /// <summary>
        /// A null result means no glyph is drawn and no width is reserved for one.
        /// </summary>
        protected virtual Image GetSortGlyph( CyTableViewSortDirection direction )
        {
            switch ( direction )
            {
                case CyTableViewSortDirection.None:
                    return null;
                case CyTableViewSortDirection.Ascending:
                    return m_ascendingImage;
                case CyTableViewSortDirection.Descending:
                    return m_descendingImage;
                default:
                    return null;
            }
        }

        /// <summary>
        /// A restriction of -1 means unbounded and becomes int.MaxValue. The glyph's width is added
        /// to the text width. The height is raised to at least the height of the SortGlyphBounds
        /// recorded by the last SetContentBounds, which is zero until that has run.
        /// </summary>
        public override Size GetPrefferedContentSize( Graphics g, int widthRestriction, int heightRestriction, CyTableViewStyle style )
        {
            int width = widthRestriction == -1 ? int.MaxValue : widthRestriction;
            int height = heightRestriction == -1 ? int.MaxValue : heightRestriction;
            
            Size restrictedSize = new Size( width, height );

            Rectangle restrictedBounds = new Rectangle( this.ContentBounds.Location, restrictedSize );

            Size neededSize = CyTableViewTextCell.CyTextInfo.CalculatePreferredSize( g, Text, style, restrictedBounds );

            Image sortGlyph = GetSortGlyph( SortGlyphDirection );

            if ( sortGlyph != null )
            {
                neededSize.Width += sortGlyph.Width;
            }

            neededSize.Height = Math.Max( neededSize.Height, SortGlyphBounds.Height );

            return neededSize;
        }

        /// <summary>
        /// The glyph starts right-aligned at the top of the cell. CenterRectOnRect is then given a
        /// target that keeps the glyph's X, Y and width but spans the cell's full height.
        /// </summary>
        protected virtual Rectangle CalcSortGlyphBounds( Size sortGlyphSize )
        {
            Rectangle glyphBounds = new Rectangle( Bounds.Right - sortGlyphSize.Width, Bounds.Top, sortGlyphSize.Width, sortGlyphSize.Height );

            glyphBounds = CyBasic.CenterRectOnRect( glyphBounds, new Rectangle( glyphBounds.X, glyphBounds.Y, glyphBounds.Width, Bounds.Height ) );

            return glyphBounds;
        }
    }

    /// <summary>
    /// A header cell that draws a check box before its text. Clicking the box changes CheckState
    /// and raises UserChangedCheckedState.
    /// </summary>
    public class CyTableViewCheckBoxColumnHeaderCell : CyTableViewColumnHeaderCell
    {
        /// <summary>
        /// Cached glyph size. It stays Size.Empty until it can be measured with the owning table's
        /// graphics.
        /// </summary>
        private Size m_checkBoxSize = Size.Empty;
        private readonly object m_lock = new object();

        /// <summary>
        /// The accessors add and remove handlers on the private backing event under m_lock.
        /// </summary>
        public event EventHandler UserChangedCheckedState
        {
            add
            {
                lock (m_lock)
                {
                    m_userChangedCheckState += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_userChangedCheckState -= value;
                }
            }
        }
        private event EventHandler m_userChangedCheckState;

        /// <summary>
        /// Setting the state only stores it and asks the table to repaint the cell. It does not
        /// raise UserChangedCheckedState, which only a click raises.
        /// </summary>
        public CheckState CheckState
        {
            get { return m_checkState; }
            set
            {
                m_checkState = value;
                if ( OwningTable != null )
                {
                    OwningTable.Invalidate( (CyTableViewElement)this );
                }
            }
        }

        private const int SPACING = 5;

        /// <summary>
        /// Measured once, using the check box state current at that moment, and reused afterwards.
        /// With no owning table it returns Size.Empty, and measuring is tried again on the next
        /// call.
        /// </summary>
        private Size CheckBoxSize
        {
            get
            {
                if ( m_checkBoxSize.IsEmpty && OwningTable != null )
                {
                    using ( Graphics tableGraphics = OwningTable.CreateGraphics() )
                    {
                        m_checkBoxSize = CheckBoxRenderer.GetGlyphSize( tableGraphics, GetState() );
                    }
                }

                return m_checkBoxSize;
            }
        }
        CheckState m_checkState;

        protected virtual void OnUserChangedCheckedState( EventArgs e )
        {
            CyBasic.RaiseEvent( m_userChangedCheckState, this, e );
        }

        /// <summary>
        /// X is the fixed SPACING offset, not offset from contentBounds.X. The height is capped at
        /// the content height. For content at Y 2 that is 10 high and a 13x13 glyph, the result is
        /// (5, 7, 13, 10), whose Right is 18.
        /// </summary>
        private Rectangle CalcCheckBoxBounds( Rectangle contentBounds )
        {
            Rectangle checkBoxBounds = new Rectangle( SPACING, contentBounds.Y + SPACING, CheckBoxSize.Width, Math.Min( contentBounds.Height, CheckBoxSize.Height ) );
            return checkBoxBounds;
        }

        private Rectangle CalcCheckBoxHitBounds( Rectangle contentBounds )
        {
            return CalcCheckBoxBounds( contentBounds );
        }

        /// <summary>
        /// The pointer is converted into this cell's coordinate system before the hit test. The
        /// cell is invalidated only when the hot state flips, not on every move.
        /// </summary>
        protected override void OnMouseMove( CyTableViewMouseEventArgs e )
        {
            Point mouseClientCoords = OwningTable.PointFromClient( e.Location, CoordinateSystem );

            bool nowHot = CalcCheckBoxHitBounds( ContentBounds ).Contains( mouseClientCoords );
            if ( ( !nowHot.Equals( m_hot ) ) )
            {
                m_hot = nowHot;
                OwningTable.Invalidate( (CyTableViewElement)this );
            }

            base.OnMouseMove( e );
        }

        /// <summary>
        /// Only a left click while the pointer is over the box toggles. Unchecked becomes Checked,
        /// and Checked or Indeterminate becomes Unchecked. The event is raised after the new state
        /// is set, so handlers see it. The base handler runs either way.
        /// </summary>
        protected override void OnMouseClick( CyTableViewMouseEventArgs e )
        {
            if ( e.Button == MouseButtons.Left && m_hot )
            {
                switch ( CheckState )
                {
                    case CheckState.Unchecked:
                        CheckState = CheckState.Checked;
                        OnUserChangedCheckedState( EventArgs.Empty );
                        break;
                    case CheckState.Checked:
                    case CheckState.Indeterminate:
                        CheckState = CheckState.Unchecked;
                        OnUserChangedCheckedState( EventArgs.Empty );
                        break;
                    default:
                        break;
                }
            }
            base.OnMouseClick( e );
        }

        /// <summary>
        /// Clears the hot state so the box is no longer drawn hot after the pointer leaves.
        /// </summary>
        protected override void OnMouseLeave()
        {
            if ( m_hot )
            {
                m_hot = false;
                OwningTable.Invalidate( (CyTableViewElement)this );
            }
            base.OnMouseLeave();

        }

        /// <summary>
        /// True while the pointer is over the check box. It is set by mouse moves and read by
        /// GetState and OnMouseClick.
        /// </summary>
        bool m_hot = false;

        protected override void DrawContents( Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style )
        {
            Rectangle checkBounds = CalcCheckBoxBounds( contentBounds );
            // Text starts at the checkbox's right edge and is narrowed by the same amount, so it
            // is drawn beside the box.
            Rectangle textBounds = new Rectangle( checkBounds.Right, contentBounds.Y, contentBounds.Width - checkBounds.Right, contentBounds.Height );

            CheckBoxState state = GetState();

            // Only the location is passed, so the renderer draws the box at its own size, even
            // where checkBounds was height-capped.
            CheckBoxRenderer.DrawCheckBox( g, checkBounds.Location, state );

            base.DrawContents( g, clipBounds, textBounds, style );
        }

        /// <summary>
        /// Maps CheckState and the hot flag to a renderer state. An unknown CheckState falls back
        /// to MixedNormal.
        /// </summary>
        private CheckBoxState GetState()
        {
            switch ( CheckState )
            {
                case CheckState.Unchecked:
                    if ( m_hot )
                    {
                        return CheckBoxState.UncheckedHot;
                    }
                    else
                        return CheckBoxState.UncheckedNormal;
                case CheckState.Checked:
                    if ( m_hot )
                    {
                        return CheckBoxState.CheckedHot;
                    }
                    else
                        return CheckBoxState.CheckedNormal;
                case CheckState.Indeterminate:
                    if ( m_hot )
                    {
                        return CheckBoxState.MixedHot;
                    }
                    else
                        return CheckBoxState.MixedNormal;
                default:
                    return CheckBoxState.MixedNormal;
            }
        }

        /// <summary>
        /// The box's right edge is removed from a finite width restriction before the base measures
        /// text and glyph, then added back. A restriction of 100 with a box edge at 18 gives the
        /// base 82.
        /// </summary>
        public override Size GetPrefferedContentSize( Graphics g, int widthRestriction, int heightRestriction, CyTableViewStyle style )
        {
            Rectangle checkBoxBounds = CalcCheckBoxBounds( ContentBounds );

            int w = widthRestriction;

            if ( w != -1 )
            {
                w = w - checkBoxBounds.Right;
            }

            Size restrictedSize = base.GetPrefferedContentSize( g, w, heightRestriction, style );
            restrictedSize.Width = restrictedSize.Width + checkBoxBounds.Right;
            return restrictedSize;
        }

        /// <summary>
        /// Only points right of the check box fall in the sort area. With client bounds at X 0 and
        /// 120 wide and a box edge at 18, the sort area starts at X 18 and is 102 wide, so clicks
        /// on the box do not sort.
        /// </summary>
        protected internal override bool ClickHereCausesSort( Point clientPt )
        {
            Rectangle checkBoxBounds = CalcCheckBoxHitBounds( ContentBounds );
            Rectangle clientBounds = ClientBounds();
            clientBounds.X = checkBoxBounds.Right;
            clientBounds.Width = clientBounds.Width - checkBoxBounds.Right;

            return clientBounds.Contains( clientPt );
        }
    } 
}
