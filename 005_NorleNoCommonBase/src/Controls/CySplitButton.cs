/*
 * Extends a standard button with a drop-down strip on its right edge that opens a menu. The button
 * owns a private drop-down menu, whose items and image margin are exposed, and keeps the menu's
 * minimum width equal to its own. A mouse press inside the right strip opens the menu, and Click
 * is withheld while the menu is showing. The menu's visibility also sets the flat style and the
 * painted state. Painting draws the default button, then a rotated arrow glyph, then a divider
 * line when the button is hot or pressed, or always when AlwaysDisplayButtonSeperator is set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace NorleNo.Common.Base.Controls
{
    [Designer(typeof(CySplitButtonDesigner))]
    public class CySplitButton : Button
    {
        /// <summary>
        /// Side of the square the arrow glyph is drawn in.
        /// </summary>
        const int ARROW_SIZE = 12;
        /// <summary>
        /// Width of the clickable strip measured in from the right edge; it is wider than the glyph
        /// so clicks near the arrow also open the menu.
        /// </summary>
        const int PADDED_ARROW_SIZE = 18;

        public bool ShowImageMargin 
        {
            get { return this.DropDownMenu.ShowImageMargin; }
            set { this.DropDownMenu.ShowImageMargin = value; }
        }

        public ToolStripItemCollection Items
        {
            get { return this.DropDownMenu.Items; }
        }

        /// <summary>
        /// Created in the constructor and disposed with the button; every forwarding property and
        /// paint step assumes it is non-null.
        /// </summary>
        CySplitButtonDropDown DropDownMenu { get; set; }

        public CySplitButton()
        {
            this.Text = string.Empty;
            this.Size = CyButton.ButtonSize;
            this.AutoSize = true;
            this.FlatStyle = FlatStyle.Standard;
            this.AlwaysDisplayButtonSeperator = false;

            this.DropDownMenu = new CySplitButtonDropDown();
            this.DropDownMenu.VisibleChanged += new EventHandler(DropDownMenu_VisibleChanged);
            
            // A minimum width equal to the button keeps the opened menu at least as wide as the
            // button; OnResize keeps this in step.
            this.DropDownMenu.MinimumSize = new Size(this.Width, 0);
            this.DropDownMenu.Renderer = new ToolStripSystemRenderer();
            this.DropDownMenu.ShowCheckMargin = false;
            this.DropDownMenu.ShowImageMargin = false;
            this.DropDownMenu.ShowItemToolTips = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.DropDownMenu.VisibleChanged -= new EventHandler(DropDownMenu_VisibleChanged);
                this.DropDownMenu.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Resizing the button re-applies the menu minimum width, so a 100 px wide button never
            // opens a menu narrower than 100 px.
            this.DropDownMenu.MinimumSize = new Size(this.Width, 0);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // if the drop down arrow area has been pressed, show the drop down menu
            if (GetDropDownButtonHitBounds().Contains(e.Location))
            {
                // The menu opens at the button's bottom-left corner, given in this control's
                // client coordinates. The base handler still runs afterwards.
                this.DropDownMenu.Show(this, this.ClientRectangle.Left, this.ClientRectangle.Bottom);
            }
            base.OnMouseDown(e);
        }

        protected override void OnClick(EventArgs e)
        {
            // The menu opened in OnMouseDown is already visible by the time Click fires, so a
            // press on the arrow strip does not also raise Click.
            if (!this.DropDownMenu.Visible)
                base.OnClick(e);
        }

        private void DropDownMenu_VisibleChanged(object sender, EventArgs e)
        {
            // While the menu is open the button is drawn flat, and it returns to the standard
            // style when the menu closes.
            this.FlatStyle = DropDownMenu.Visible ? FlatStyle.Flat : FlatStyle.Standard;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Rectangle boundsDown = GetDropDownArrowBounds();
            PointF ptCenterRotation = CyRectangleF.GetCenterCenter(boundsDown);
            // The graphics state is saved so that the rotation applies only to the glyph and not
            // to the divider drawn next.
            System.Drawing.Drawing2D.GraphicsState state = e.Graphics.Save();
            System.Drawing.Drawing2D.Matrix mtx = e.Graphics.Transform;
            // Prepending a 90 degree rotation about the arrow's center turns the menu glyph in
            // place without moving its bounds.
            mtx.Multiply(CyMath.GetMatrixRotateAt(90, ptCenterRotation), System.Drawing.Drawing2D.MatrixOrder.Prepend);
            e.Graphics.Transform = mtx;
            ControlPaint.DrawMenuGlyph(e.Graphics, boundsDown, MenuGlyph.Arrow, this.ForeColor, Color.Transparent);
            e.Graphics.Restore(state);

            if (AlwaysDisplayButtonSeperator)
            {
                DrawButtonSerperator(e);
            }
            else
            {
                // Normal, disabled and default states show only the arrow; the divider appears on
                // hover or press, and also while the menu is open, since GetState reports Pressed
                // then.
                switch (GetState())
                {
                    case System.Windows.Forms.VisualStyles.PushButtonState.Normal:
                    case System.Windows.Forms.VisualStyles.PushButtonState.Disabled:
                    case System.Windows.Forms.VisualStyles.PushButtonState.Default:
                        break;
                    case System.Windows.Forms.VisualStyles.PushButtonState.Hot:
                    case System.Windows.Forms.VisualStyles.PushButtonState.Pressed:
                        DrawButtonSerperator(e);
                        break;
                }
            }
        }

        private void DrawButtonSerperator(PaintEventArgs e)
        {
            // draw button divider bar
            Rectangle bounds = GetDropDownButtonDrawBounds();
            // Shrinks the strip by 6 px at top and bottom. For a 28 px tall button, the line runs
            // from y 6 to y 22.
            bounds.Inflate(0, -6);
            // Only the left side has a width of 1, so the result is a single vertical line at the
            // left edge of the arrow strip.
            ControlPaint.DrawBorder(e.Graphics, bounds, SystemColors.ActiveBorder, 1, ButtonBorderStyle.Solid, Color.Transparent, 0, ButtonBorderStyle.None, Color.Transparent, 0, ButtonBorderStyle.None, Color.Transparent, 0, ButtonBorderStyle.None);
        }

        private System.Windows.Forms.VisualStyles.PushButtonState GetState()
        {
            // The checks run in priority order: an open menu counts as pressed even if the button
            // is disabled or the cursor is elsewhere.
            if (this.DropDownMenu.Visible)
                return System.Windows.Forms.VisualStyles.PushButtonState.Pressed;
            else if (!this.Enabled)
                return System.Windows.Forms.VisualStyles.PushButtonState.Disabled;
            else if (!this.RectangleToScreen(this.ClientRectangle).Contains(Control.MousePosition))
                return System.Windows.Forms.VisualStyles.PushButtonState.Normal;
            else if (Control.MouseButtons == MouseButtons.Left)
                return System.Windows.Forms.VisualStyles.PushButtonState.Pressed;

            return System.Windows.Forms.VisualStyles.PushButtonState.Hot;
        }

        private Rectangle GetDropDownButtonDrawBounds()
        {
            // The strip starts 18 px from the right edge and is 16 px wide, which leaves a 2 px
            // gap. For a 100 px wide button it spans x 82 to 98.
            Rectangle bounds = new Rectangle(this.ClientRectangle.Right - PADDED_ARROW_SIZE,
                this.ClientRectangle.Y,
                16,
                this.ClientRectangle.Height);
            return bounds;
        }

        private Rectangle GetDropDownButtonHitBounds()
        {
            // Same left edge as the draw bounds, but the full 18 px wide, so for a 100 px button
            // clicks from x 82 to 100 count.
            Rectangle bounds = new Rectangle(this.ClientRectangle.Right - PADDED_ARROW_SIZE,
                this.ClientRectangle.Y,
                PADDED_ARROW_SIZE,
                this.ClientRectangle.Height);
            return bounds;
        }

        private Rectangle GetDropDownArrowBounds()
        {
            // drawn arrow is 12x12
            Rectangle bounds = new Rectangle(0,
                0,
                ARROW_SIZE,
                ARROW_SIZE);
            Rectangle boundsBut = GetDropDownButtonDrawBounds();
            // The 12x12 glyph box is positioned relative to the drawn strip by
            // CyBasic.CenterRectOnRect.
            bounds = CyBasic.CenterRectOnRect(bounds, boundsBut);
            return bounds;
        }

        [DefaultValue(false)]
        public bool AlwaysDisplayButtonSeperator { get; set; }

        protected override Size DefaultSize
        {
            get
            {
                return CyButton.ButtonSize;
            }
        }

        protected override Padding DefaultPadding
        {
            get
            {
                Padding p = base.DefaultPadding;
                // Adds the arrow width to the right padding so that laid-out or auto-sized text
                // leaves room for the drop-down strip.
                p.Right += ARROW_SIZE;
                return p;
            }
        }
    }

}
