namespace NorleNo.Common.Base.Controls {
    using System;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using System.Windows.Forms.VisualStyles;
    using System.ComponentModel;

    /// <summary>
    /// Base class for Column and Row cell types used for the headers of a table. Adds support for Auto-Sizing, Selections, Dragging, and Resizing.
    /// </summary>
    public abstract class CyTableViewHeaderCell : CyTableViewTextCell {

        private bool m_active;
        private bool m_alwaysDisplayInactive;

        /// <summary>
        /// Specifies whether or not this header is displaying itself as if it was inactivated. This means for example if the tableview is not in focused and
        /// this header has been previously activated (mouse opver) but not unhooked we will still draw the header in active state.
        /// </summary>
        private bool Active {
            get {
                return m_active;
            }
            set {
                m_active = value;

                //Since the state of the header has changed we need to update all the cells.
                //We selectively update the header cells rather than the table as a whole.
                if (this.OwningTable != null) {
                    // Only this header is invalidated, not the whole table.
                    OwningTable.Invalidate(this);
                }
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool AlwaysDisplayInactive {
            get {
                return m_alwaysDisplayInactive;
            }
            set {
                m_alwaysDisplayInactive = value;
            }
        }

        /// <summary>
        /// Returns the bounds of the area that should be invalidated when this header should be refreshed.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual System.Drawing.Rectangle RefreshBounds {
            get {
                //We only refresh this column.
                return this.Bounds;
            }
        }

        /// <summary>
        /// Override this property so that the header and column cells are always read-only.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override bool Readonly {
            get {
                // Headers are always read-only and the setter ignores any value.
                return true;
            }
            set {
            }
        }

        /// <summary>
        /// Instances a basic column header cell.
        /// </summary>
        protected CyTableViewHeaderCell()
            : base(false) {

            //Header cells are not navigatable to so set this to false.
            this.Selectable = false;
        }

        #region API

        /// <summary>
        /// Indicates whether or not the passed point is hitting this header bounds.
        /// </summary>
        public virtual bool IsHitting(Point pt) {
            return this.Bounds.Contains(pt);
        }

        /// <summary>
        /// Indicates whether or not the passed point is hitting the bounds used to indicate that the user wants to resize the header.
        /// </summary>
        public virtual bool IsHittingRightBorder(int halo, Point pt) {
            // The hit rectangle is centred on the right edge and is 2*halo wide, so with halo 3
            // points from Right-3 to Right+3 hit.
            CyRectangleF haloRect = new CyRectangleF(new PointF(Right, this.Top + this.BoundsHeight / 2.0F), 2 * halo,
                this.BoundsHeight);
            return Rectangle.Round(haloRect.RectangleF).Contains(pt);
        }

        /// <summary>
        /// Indicates whether or not the passed point is hitting the bounds at the bottom border of this header.
        /// </summary>
        public virtual bool IsHittingBottomBorder(int halo, Point pt) {
            // Centred on the bottom edge with height 2*halo, covering both sides of the border.
            CyRectangleF haloRect = new CyRectangleF(new PointF(this.Left + this.BoundsWidth / 2.0F,
                this.Bottom), this.BoundsWidth, 2 * halo);
            return Rectangle.Round(haloRect.RectangleF).Contains(pt);
        }

        public virtual bool IntersectsWith(Rectangle rect) {
            return this.Bounds.IntersectsWith(rect);
        }

        #endregion

        #region CyTableViewElement

        protected override void OnMouseEnter() {
            Active = true;
            base.OnMouseEnter();
        }

        protected override void OnMouseLeave() {
            Active = false;
            base.OnMouseLeave();
        }

        /// <summary>
        /// Called when a specific backcolor is need. Overriden for header cells so that they behave special when they are selected.
        /// </summary>
        protected override Color GetBackColor(CyTableViewStyle style) {
            // The selection colours are used only while hovered and not forced inactive; the
            // focused table decides between selection and unfocused selection colours.
            if (AlwaysDisplayInactive || !Active) {
                return base.GetBackColor(style);
            } else if (OwningTable.ContainsFocus) {
                return style.SelectionBackColor;
            } else {
                return style.UnfocusedSelectionBackColor;
            }
        }

        protected override Color GetForeColor(CyTableViewStyle style) {
            if (AlwaysDisplayInactive || !Active) {
                return base.GetForeColor(style);
            } else if (OwningTable.ContainsFocus) {
                return style.SelectionForeColor;
            } else {
                return style.UnfocusedSelectionForeColor;
            }
        }

        public override ContextMenuStrip GetInheritedContextMenuStrip() {
            if (OwningTable != null) {
                return OwningTable.ContextMenuStrip;
            }
            return null;
        }


        #endregion

        /// <summary>
        /// Methods that is called when determining if a click has been hit in a hit area that will cause sorting to be triggered.
        /// The client coordinates passed in is relative to this specific header cell and not the entire tableview control.
        /// </summary>
        /// <param name="clientPt"></param>
        /// <returns></returns>
        protected internal virtual bool ClickHereCausesSort(Point clientPt) {
            // The point is in this cell's own coordinates, so it is tested against ClientBounds,
            // not Bounds.
            return this.ClientBounds().Contains(clientPt);
        }

    }
}
