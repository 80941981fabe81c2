/*
 * Table cell that shows an Image kept in the cell's Value, painted through a shared off-screen
 * PictureBox so that PictureBox size modes handle zooming, stretching and centering. Each draw
 * renders the box to a bitmap, makes its back color transparent, then draws it normally or greyed.
 * Setting Image or DrawMode invalidates the cell when it belongs to a table.
 */
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    public class CyTableViewImageCell :
        CyTableViewCell
    {
        #region Nested Types
        #region CyDrawMode enum
        public enum CyDrawMode
        {
            Zoom,
            StretchImage,
            Normal,
            CenterImage
        }
        #endregion
        #endregion

        #region Fields
        #region s_picBox

        /// <summary>
        /// Shared by all cells; every draw sets its size, image, size mode and back color before
        /// rendering, so nothing carries over from the previous cell.
        /// </summary>
        private static PictureBox s_picBox = new PictureBox();

        #endregion
        #endregion

        #region Properties
        #region Image

        public virtual Image Image
        {
            // Any non-Image value reads as null.
            get { return Value as Image; }
            set
            {
                Value = value;

                if (OwningTable != null)
                {
                    OwningTable.Invalidate(this);
                }
            }
        }

        #endregion
        #region DrawMode
        private CyDrawMode m_drawMode = CyDrawMode.Normal;
        public CyDrawMode DrawMode
        {
            get { return m_drawMode; }
            set
            {
                m_drawMode = value;

                if (OwningTable != null)
                {
                    OwningTable.Invalidate(this);
                }
            }
        }
        #endregion
        #endregion

        #region IntializeComponents
        public CyTableViewImageCell(bool spanAllColumns)
            : base(spanAllColumns)
        {
        }
        #endregion

        #region Methods
        #region Overriden
        protected override void DrawContents(Graphics g, Rectangle clipBounds, Rectangle contentBounds,
			CyTableViewStyle style)
        {
            // Falls back to the style's NullValue when the cell has no image; if that is not an
            // Image either, only the back color is rendered.
            Image image = (Image != null) ? Image : style.NullValue as Image;
            Color backColor = GetBackColor(style);

            s_picBox.Size = contentBounds.Size;
            s_picBox.Image = image;
            s_picBox.SizeMode = GetSizeMode();
            s_picBox.BackColor = backColor;

            // Bitmap rejects zero or negative sizes, so an empty content area returns here without
            // drawing.
            if (contentBounds.Width <= 0 || contentBounds.Height <= 0)
                return;
            using (Bitmap bm = new Bitmap(contentBounds.Width, contentBounds.Height))
            {
                s_picBox.DrawToBitmap(bm, new Rectangle(Point.Empty, contentBounds.Size));
                // Pixels matching the back color become transparent so the cell background shows
                // through; image pixels of exactly that color are cleared too.
                bm.MakeTransparent(s_picBox.BackColor);

                if (style.ShowDisabledOnReadonly && Readonly)
                    ControlPaint.DrawImageDisabled(g, bm, contentBounds.X, contentBounds.Y, backColor);
                else
                    g.DrawImageUnscaledAndClipped(bm, contentBounds);
            }
        }

        private PictureBoxSizeMode GetSizeMode()
        {
            switch (DrawMode)
            {
                case CyDrawMode.Zoom:
                    return PictureBoxSizeMode.Zoom;
                case CyDrawMode.StretchImage:
                    return PictureBoxSizeMode.StretchImage;
                case CyDrawMode.Normal:
                    return PictureBoxSizeMode.Normal;
                case CyDrawMode.CenterImage:
                    return PictureBoxSizeMode.CenterImage;
                // Out-of-range values, such as cast integers, fall back to Normal.
                default:
                    return PictureBoxSizeMode.Normal;
            }
        }

        /// <summary>
        /// Natural image size, e.g. 16x16 for a 16x16 image, ignoring both restrictions; Size.Empty
        /// when no image, even if the style has a NullValue image.
        /// </summary>
        public override Size GetPrefferedContentSize(Graphics g, int widthRestrction, int heightRestriction, CyTableViewStyle style)
        {
            return (Image != null) ? Image.Size : Size.Empty;
        }
        #endregion
        #endregion
    }
}
