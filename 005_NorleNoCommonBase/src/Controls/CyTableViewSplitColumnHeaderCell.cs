using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using NorleNo.Common.Base.Controls;
using NorleNo.Common.Base;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Column header cell that reserves a strip at the right edge of its content for a drop-down
    /// arrow; clicking that strip opens a menu instead of sorting.
    /// </summary>
    public class CyTableViewSplitColumnHeaderCell : CyTableViewColumnHeaderCell
    {
        // The width of the split bar
        private const int SplitWidth = 10;

        // The size of the arrow on the split bar
        private const int SplitArrowSize = 5;

        // Tells if the mouse is over the split to highlight it
        private bool m_hot;

        // The menu for the column header
        private ContextMenuStrip m_menuStrip;

        // Gets and sets whether the drop down button will be enabled
        private bool m_dropDownEnabled;
        public bool DropDownEnabled
        {
            get
            {
                return this.m_dropDownEnabled;
            }
            set
            {
                this.m_dropDownEnabled = value;
            }
        }

        // Gets a reference to the item collection of the drop down
        public ToolStripItemCollection Items
        {
            get
            {
                return m_menuStrip.Items;
            }
        }

        /// <summary>
        /// The system renderer gives the header menu the plain native look, and the drop-down
        /// starts enabled, so an arrow appears as soon as items are added.
        /// </summary>
        public CyTableViewSplitColumnHeaderCell()
        {
            m_menuStrip = new ContextMenuStrip();
            m_menuStrip.Renderer = new ToolStripSystemRenderer();
            DropDownEnabled = true;
        }

        // Closes the menu 
        public void CloseMenu()
        {
            m_menuStrip.Close();
        }

        // Calculates the bounds for the split bar 
        private Rectangle CalcSplitBounds(Rectangle contentBounds)
        {
            // With the drop-down disabled or no items, the split is empty, so it adds no width and
            // takes no clicks.
            if (DropDownEnabled && Items.Count > 0)
            {
                // Calculate the split with respect to the content bounds
                return new Rectangle(
                    contentBounds.Right-SplitWidth, contentBounds.Y, SplitWidth, contentBounds.Height);
            }

            return Rectangle.Empty;
        }

        // Calculates the bounds for the hot tracking area 
        private Rectangle CalcSplitHitBounds(Rectangle contentBounds)
        {
            // Unlike the drawn split, the hit area runs on to the cell's outer right edge so
            // clicks in the padding past the content still count; for example with content ending
            // at 90 and the cell at 96, it is 16 wide starting at 80.
            if (DropDownEnabled && Items.Count > 0)
            {
                // Calculate the split with respect to the content bounds
                return new Rectangle(
                    contentBounds.Right-SplitWidth, contentBounds.Y,Bounds.Right-(contentBounds.Right-SplitWidth), contentBounds.Height);
            }

            return Rectangle.Empty;
        }

        // Handles the OnMouseMove event by tracking the mouse so the split can display hot tracking
        protected override void OnMouseMove(CyTableViewMouseEventArgs e)
        {
            // Mouse coordinates arrive in client space and must be mapped into this cell's
            // coordinate system before testing against the content bounds.
            Point ptMouse = OwningTable.PointFromClient(
                e.Location, CoordinateSystem);

            // Check to see if we are in the splits region
            bool isHot = CalcSplitHitBounds(ContentBounds).Contains(ptMouse);

            // Invalidate the bounds of the element if we need to
            if (isHot != m_hot)
            {
                m_hot = isHot;
                OwningTable.Invalidate(this);
            }

            base.OnMouseMove(e);
        }

        // Handles the OnMouseClick event by showing the menu if the mouse clicked the down button
        protected override void OnMouseClick(CyTableViewMouseEventArgs e)
        {
            // The click relies on the hot flag set during mouse move, so a click with no preceding
            // move over the split will not open the menu.
            if (e.Button == MouseButtons.Left && m_hot && DropDownEnabled && Items.Count > 0)
            {
                // If we are over the split and the left button was clicked
                // we display the drop down menu 
                m_menuStrip.Show(OwningTable, 
                    new Point(Bounds.Left, Bounds.Bottom));
            }

            // Call the base
            base.OnMouseClick(e);
        }

        // Handles the OnMouseLeave event by invalidating the split bar if it is hot tracked 
        protected override void OnMouseLeave()
        {
            // Clearing the hot flag here keeps the split from staying highlighted after the
            // pointer leaves the cell.
            if (m_hot)
            {
                m_hot = false;
                OwningTable.Invalidate(this);
            }
            base.OnMouseLeave();
        }

        // Overriden to draw the contents of the cell
        protected override void DrawContents(Graphics g, Rectangle clipBounds, 
            Rectangle contentBounds, CyTableViewStyle style)
        {
            // The base draws into a rectangle narrowed by the split width so header text never
            // overlaps the arrow.
            if (DropDownEnabled && Items.Count > 0)
            {
                // Calculate our split bound
                Rectangle splitBounds = CalcSplitBounds(contentBounds);

                // Center a rect in our split bar that is
                // used to draw the arrow for the split button
                Rectangle arrowBounds = CyBasic.CenterRectOnRect(
                    new Rectangle(0,0,SplitArrowSize,SplitArrowSize),
                    splitBounds);

                // Calculate our column header bounds by subtracting in the
                // area for the split bar
                Rectangle cellBounds = new Rectangle(contentBounds.X, contentBounds.Y,
                    contentBounds.Width - splitBounds.Width, contentBounds.Height);
                                
                // Draw a small line around the a rect slightly 
                // smaller than our split bar bounds
                Rectangle borderBounds = new Rectangle(
                    splitBounds.X, splitBounds.Y + 3, splitBounds.Width, 
                    splitBounds.Height - 6);
                // Only the left edge gets a one-pixel line, inset three pixels top and bottom,
                // which separates the arrow from the header text.
                ControlPaint.DrawBorder(g, borderBounds, style.BorderColor, 
                    1, ButtonBorderStyle.Solid, 
                    style.BorderColor, 0, ButtonBorderStyle.None, 
                    style.BorderColor, 0, ButtonBorderStyle.None, 
                    style.BorderColor, 0, ButtonBorderStyle.None);

                // Draw our down pointing arrow 
                DrawDownArrow(g, arrowBounds);

                // Call the base to draw the rest of the contents
                base.DrawContents(g, clipBounds, cellBounds, style);
            }
            else
                base.DrawContents(g, clipBounds, contentBounds, style);
        }


        // Draws the down arrow 
        private void DrawDownArrow(Graphics g, Rectangle bounds)
        {
            // The triangle's apex sits at the bottom middle of the bounds; the first point is
            // repeated to close the shape.
            g.FillPolygon(
                Brushes.Black,
                new Point[] { 
                    bounds.Location,
                    new Point(bounds.Right,bounds.Top),
                    new Point(bounds.Left+(bounds.Width/2),bounds.Bottom),
                    bounds.Location}); 
        }
       
        // Overriden to accomadate for the width of the bar when calculating the size
        public override Size GetPrefferedContentSize(Graphics g, 
            int widthRestriction, int heightRestriction, CyTableViewStyle style)
        {
            // Calculate our split bound
            Rectangle splitBounds = CalcSplitBounds(ContentBounds);

            // Resize our width restriction to 
            // accomadate for the width of the split bar
            if (widthRestriction != -1)
            {
                // -1 means no width limit and is passed through unchanged; otherwise the base
                // measures only the space left after the split, and the split width is added back
                // below.
                widthRestriction -= splitBounds.Width;
            }

            // Call the base to get the size of the 
            // region without the width of the split
            Size contentSize = base.GetPrefferedContentSize(g,
                widthRestriction, heightRestriction, style);

            // Add in the width of the split to the content width 
            //before returning the new size  
            contentSize.Width += splitBounds.Width;
            return contentSize;
        }

        // Gets whether the point in client area should cause a 
        // column to be resorted when clicked
        protected internal override bool ClickHereCausesSort(Point clientPt)
        {
            // Calculate our split bound
            Rectangle splitBounds = CalcSplitHitBounds(ContentBounds);

            // Figure out our normal bounds
            Rectangle normalBounds = ClientBounds();

            // Subtracting the hit width rather than the drawn width keeps the whole hot area,
            // padding included, from starting a sort.
            normalBounds.Width -= splitBounds.Width;  

            // Return whether the point is in the normal bounds
            return normalBounds.Contains(clientPt);
        }
    }
}
