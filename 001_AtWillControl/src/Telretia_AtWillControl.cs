/*
 * Shows a bitmap clipped to a four-sided outline found from the bitmap's non-transparent pixels.
 * SetBitmap stores the image, finds one corner point from each of the four scan directions, and
 * keeps them as a closed point list in dat. While mAble is set, WndProc builds a Region from that
 * list before the first paint, and OnPaint draws the bitmap and sets the Region again from the
 * same points. SetBitmap has to run before a paint with mAble set, because OnPaint draws
 * BackBitamp.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
namespace AtWillControl
{
    public partial class Telretia_AtWillControl : UserControl
    {
        /// <summary>
        /// Marks a corner that was not found: if no pixel has non-zero alpha, all four corners stay
        /// at (-1, -1).
        /// </summary>
        Point Zero = new Point(-1, -1);
        Point leftTopPoint;
        Point leftBottomPoint;
        Point rightBottomPoint;
        Point rightTopPoint;
        /// <summary>
        /// After SetBitmap this holds five points, the first corner repeated at the end.
        /// </summary>
        List<PointF> dat = new List<PointF>();

        /// <summary>
        /// Copied from the bitmap in SetBitmap and used as both source and destination size, so the
        /// image is drawn 1:1 from the top-left corner.
        /// </summary>
        int width;
        int height;

        public Bitmap BackBitamp;
        public bool activate;
        public bool mAble;

        public Telretia_AtWillControl()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
                ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer, true);
            UpdateStyles();
            InitializeComponent();
            MouseDown += OnMouseDown;
            MouseMove += OnMouseMove;
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // With mAble false only the base painting runs and the current Region is left
            // unchanged.
            if (mAble)
            {
                SendToBack();
                BringToFront();
                Graphics g = e.Graphics;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

                using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
                {
                    g.DrawPath(new Pen(Color.Red, 1), path);

                    path.AddLines(dat.ToArray()); //轮廓点连线
                    // An open figure gives an empty region under libgdiplus.
                    path.CloseFigure();

                    g.DrawImage(BackBitamp, new Rectangle(0, 0, width, height), new Rectangle(0, 0, width, height), GraphicsUnit.Pixel);
                    // Replaces the Region on every paint, though the points only change when
                    // SetBitmap runs again.
                    this.Region = new Region(path);
                }
            }
        }

        protected override void WndProc(ref Message m)
        {
            // 0xF is WM_PAINT. Under Mono a region clips only the paints begun after it is made, so
            // the outline's region is made before the first paint with the picture begins, and that
            // paint is clipped too.
            if (m.Msg == 0xF && mAble && Region == null)
            {
                // Runs only while Region is still null; after that OnPaint keeps the Region up to
                // date.
                using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
                {
                    path.AddLines(dat.ToArray());
                    path.CloseFigure();
                    Region = new Region(path);
                }
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// 设置bitmap
        /// </summary>
        /// <param name="bitmapPath"></param>
        public void SetBitmap(Bitmap bitmapPath)
        {
            
            BackBitamp = bitmapPath;
            width = BackBitamp.Width;
            height = BackBitamp.Height;
            leftBottomPoint = Zero;
            rightBottomPoint = Zero;
            leftTopPoint = Zero;
            rightTopPoint = Zero;
            //不颜色为透明
            //==============================================================
            bool found = false;
            // Top-left is the leftmost opaque pixel in the topmost row that has one. Example: in a
            // 4x3 image with only (2,1) and (1,2) opaque, this gives (2,1), and the other scans
            // give (1,2), (1,2) and (2,1), so the outline shrinks to a line.
            for (int j = 0; j < BackBitamp.Height && !found; j++)
            {
                for (int i = 0; i < BackBitamp.Width; i++)
                {
                    Color c = BackBitamp.GetPixel(i, j);
                    // Any pixel with non-zero alpha counts, even a nearly transparent one.
                    if (c.A != 0)
                    {
                        leftTopPoint = new Point(i, j);
                        found = true;
                        break;
                    }
                }
            }

            found = false;
            // Bottom-left is the leftmost opaque pixel in the lowest row that has one.
            for (int j = BackBitamp.Height - 1; j >= 0 && !found; j--)
            {
                for (int i = 0; i < BackBitamp.Width; i++)
                {
                    Color c = BackBitamp.GetPixel(i, j);
                    if (c.A != 0)
                    {
                        leftBottomPoint = new Point(i, j);
                        found = true;
                        break;
                    }
                }
            }

            found = false;
            // Bottom-right is the rightmost opaque pixel in that same lowest row.
            for (int j = BackBitamp.Height - 1; j >= 0 && !found; j--)
            {
                for (int i = BackBitamp.Width - 1; i >= 0; i--)
                {
                    Color tmpC = BackBitamp.GetPixel(i, j);
                    if (tmpC.A != 0)
                    {
                        rightBottomPoint = new Point(i, j);
                        found = true;
                        break;
                    }
                }
            }

            found = false;
            // Top-right is the rightmost opaque pixel in the topmost row. The outline only joins
            // these four points, so opaque parts that stick out between them are cut off.
            for (int j = 0; j < BackBitamp.Height && !found; j++)
            {
                for (int i = BackBitamp.Width - 1; i >= 0; i--)
                {
                    Color tmpC = BackBitamp.GetPixel(i, j);
                    if (tmpC.A != 0)
                    {
                        rightTopPoint = new Point(i, j);
                        found = true;
                        break;
                    }
                }
            }
            //==============================================================
            dat.Clear();
            // Corners go in this order so the outline runs round the shape without crossing
            // itself. Adding the first corner again brings the outline back to its start.
            dat.Add(leftTopPoint);
            dat.Add(leftBottomPoint);
            dat.Add(rightBottomPoint);
            dat.Add(rightTopPoint);
            dat.Add(leftTopPoint);
        }

        int ox, oy;
        private void OnMouseDown(object sender, MouseEventArgs e)
        {

        }
        private void OnMouseMove(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Loads a bitmap from a fixed file path only if the file exists; otherwise the control
        /// keeps no bitmap until SetBitmap is called.
        /// </summary>
        private void Telretia_AtWillControl_Load(object sender, EventArgs e)
        {
            if (System.IO.File.Exists(@"E:\激活2.png"))
                SetBitmap(new Bitmap(@"E:\激活2.png"));
        }
    }
}
