/*
 * Draws and styles the header cell at the start of each row. Its inherited style is computed
 * lazily: the cell's own style is combined with the table's default row-header style and cached
 * until the dirty flag is set again. Painting fills the bounds with a horizontal gradient from the
 * resolved back color to white, then draws a border with no top edge.
 */
namespace NorleNo.Common.Base.Controls {
    using System.Drawing;
    using System.Drawing.Design;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using System.ComponentModel;
    using System.ComponentModel.Design.Serialization;

    public class CyTableViewRowHeaderCell : CyTableViewHeaderCell {

        /// <summary>
        /// The gradient is horizontal, but reversed from the default left-to-right direction at
        /// angle zero.
        /// </summary>
        private const float GRADIENT_ANGLE = 180.0F;
        /// <summary>
        /// Valid only while InheritedStyleDirty is false; InheritedStyle refills it on its next
        /// read after the flag is set.
        /// </summary>
        private CyTableViewStyle m_inheritedStyleCache;

        #region Properties

        // The row header of a frozen row is drawn in the client area, otherwise in the horizontally frozen area.
        internal override CyTableViewBase.CyCoordinateSystem CoordinateSystem {
            get {
                if (this.OwningRow.Frozen) {
                    return CyTableViewBase.CyCoordinateSystem.Client;
                }
                return CyTableViewBase.CyCoordinateSystem.HFrozen;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override bool Frozen {
            // Reported as frozen for every row, whatever the owning row's own Frozen value is.
            get {
                return true;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override bool Displayed {
            get {
                // Row headers are shown only while the table shows them.
                return base.Displayed && this.OwningTable.RowHeadersVisible;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override CyTableViewStyle InheritedStyle {
            get {
                if (this.InheritedStyleDirty) {

                    CyTableViewStyle effectiveStyle = Style;
                    // With no owning table, only the cell's own Style is cached.
                    if (this.OwningTable != null) {
                        effectiveStyle = CyTableViewElement.CombineStyles(effectiveStyle, OwningTable.DefaultRowHeadersStyle);
                    }

                    m_inheritedStyleCache = effectiveStyle;
                    // Cleared only after the cache is stored, so later reads reuse it until
                    // something marks the style dirty again.
                    this.InheritedStyleDirty = false;
                }
                return m_inheritedStyleCache;
            }
        }

        protected internal override bool ShowErrors {
            get {
                // Errors appear only when the cell belongs to a table that has ShowRowErrors
                // turned on.
                return OwningTable != null && OwningTable.ShowRowErrors;
            }
        }
        #endregion

        #region Methods

        protected override void DrawBackground(Graphics g, Rectangle clipBounds, CyTableViewStyle style) {
            // The base header cell returns a selection color here while the mouse is over the
            // cell.
            Color color = GetBackColor(style);
            //We use a gradient brush only if the size of the rectangle is properly set
            //The gradient brush constructor throws an exception if the width or height of the rectangle is zero or less
            if ((this.BoundsWidth > 0) && (this.BoundsHeight > 0)) {
                Color endColor = Color.White;
                using (Brush brush = new LinearGradientBrush(Bounds, color, endColor, GRADIENT_ANGLE)) {
                    g.FillRectangle(brush, this.Bounds);
                }
            }
        }

        protected override void DrawBorder(Graphics g, Rectangle clipBounds, CyTableViewStyle style) {
            // The top edge has width 0, so only the left, right and bottom lines are drawn; the
            // bottom line uses the style's own border style.
            ControlPaint.DrawBorder(
                g,
                this.Bounds,
                style.BorderColor,
                1,
                ButtonBorderStyle.Solid, // Left
                style.BorderColor,
                0,
                ButtonBorderStyle.None, // Top
                style.BorderColor,
                1,
                ButtonBorderStyle.Solid, // Right
                style.BorderColor,
                1,
                style.BorderStyle
            );
        }
        #endregion
    }
}
