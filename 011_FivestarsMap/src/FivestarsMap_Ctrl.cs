/*
 * Draws a five-axis radar chart on a WinForms user control. OnPaint builds the pentagon's vertices
 * by rotating a top point by 72° about the center. It then samples pixel points along each spoke,
 * from the center outward, into five lists, and draws the outline, the spokes and four inner rings
 * at fifths of each axis. drawGraph maps series of values on a 0–5 scale onto those sampled points
 * through RetPint and fills one polygon per series. It therefore relies on a paint having filled
 * the axis lists first, since linePoints, the anyPoint lists and SomesPoints are shared state
 * rebuilt on every paint.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace FivestarsMap
{
    public partial class FivestarsMap_Ctrl : UserControl
    {

        /// <summary>
        /// Radius in pixels from Center to each pentagon vertex; with the defaults the top vertex
        /// lands at (177, 5).
        /// </summary>
        private int _mapSize = 180;
        private int _mapScale = 40;
        private Point _center = new Point(177, 185);
        /// <summary>
        /// Holds references to the five anyPoint lists in axis order, filled at the end of
        /// calculateAnyPoints and read by GetFiveZB.
        /// </summary>
        private List<List<Point>> SomesPoints = new List<List<Point>>();
        /// <summary>
        /// Sampled pixel points along the spoke from the center to vertex 0, ordered from the
        /// center outward; anyPoint_1 to anyPoint_4 do the same for vertices 1 to 4.
        /// </summary>
        private List<Point> anyPoint_0 = new List<Point>();
        private List<Point> anyPoint_1 = new List<Point>();
        private List<Point> anyPoint_2 = new List<Point>();
        private List<Point> anyPoint_3 = new List<Point>();
        private List<Point> anyPoint_4 = new List<Point>();
        private List<PointF> RegionPoints = new List<PointF>();
        /// <summary>
        /// Five vertices plus a copy of the first, so DrawLines closes the pentagon.
        /// </summary>
        private Point[] linePoints = new Point[6];
        private List<Point> anyTempPoint = new List<Point>();

        public FivestarsMap_Ctrl()
        {
            InitializeComponent();
        }

        [Category("Appearance"), Description("大小比例")]
        public int MapSize
        {
            get { return _mapSize; }
            // The setter does not invalidate the control, so a new radius shows only on the next
            // repaint; Center behaves the same way.
            set
            {
                try
                {
                    _mapSize = value;
                }
                catch (Exception e) { throw new Exception(e.Message); }
            }
        }

        public int MapScale
        {
            get { return _mapScale; }
            set
            {
                try
                {
                    _mapScale = value;
                }
                catch (Exception e) { throw new Exception(e.Message); }
            }
        }

        [Category("Appearance"), Description("中心坐标")]
        public Point Center
        {
            get { return _center; }
            set
            {
                try
                {
                    _center = value;
                }
                catch (Exception e) { throw new Exception(e.Message); }
            }
        }

        #region 五角形成

        //旋转72度,得到新的坐标
        private Point Rotate72(Point pt, Point center)
        {
            // Standard 2D rotation about center; with Y growing downward, a positive angle turns
            // clockwise on screen. Results are truncated to int. Example with center (177,185) and
            // start (177,5): dx 0 and dy -180 give (348,129), the upper-right vertex.
            double dThea = Math.PI * 72 / 180.0;
            int newx = (int)(center.X + (pt.X - center.X) * Math.Cos(dThea) - (pt.Y - center.Y) * Math.Sin(dThea));
            int newy = (int)(center.Y + (pt.X - center.X) * Math.Sin(dThea) + (pt.Y - center.Y) * Math.Cos(dThea));
            return new Point(newx, newy);
        }

        //区域坐标
        private void SetRegionPoints()
        {
            // The outline is closed by repeating (0,0) as its last point.
            RegionPoints.Clear();
            RegionPoints.Add(new PointF(0, 0));
            RegionPoints.Add(new PointF(0, 400));
            RegionPoints.Add(new PointF(400, 350));
            RegionPoints.Add(new PointF(400, 0));
            RegionPoints.Add(new PointF(0, 0));
        }

        //线的坐标
        private void SetFivestarsLine(Point center, int radius)
        {
            // Starts straight above the center, then rotates each vertex from the previous,
            // already truncated one, so rounding error accumulates around the ring; index 5
            // repeats index 0.
            linePoints[0] = new Point(center.X, center.Y - radius);
            linePoints[1] = Rotate72(linePoints[0], center);
            linePoints[2] = Rotate72(linePoints[1], center);
            linePoints[3] = Rotate72(linePoints[2], center);
            linePoints[4] = Rotate72(linePoints[3], center);
            linePoints[5] = linePoints[0];
        }
        #endregion

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            this.BringToFront();

            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;

            Pen pen = new Pen(Color.FromArgb(88/*透明度*/, 168, 168, 168), 1);

            //线的坐标生成，   值为半径的大小
            SetFivestarsLine(_center, _mapSize);
            //线1
            g.DrawLines(pen, linePoints);

            // Must run after SetFivestarsLine, because the axis samples end at the vertices now in
            // linePoints.
            calculateAnyPoints();
            //线2
            for (int i = 1; i < 6; i++)
            {
                // i runs to 5 because linePoints[5] equals linePoints[0], so all five spokes are
                // drawn.
                g.DrawLine(pen, _center, linePoints[i]);
            }

            //线3

            try
            {
                //五条线的除中心点坐标
                for (int i = 1; i < 5; i++)
                {
                    // Rings at 1/5 to 4/5 of every axis; the 5/5 ring is the outline already
                    // drawn.
                    Point[] abcccc = GetFiveZB(i); 
                    g.DrawLines(pen, abcccc);
                }
            }
            catch (Exception err) { 
                throw err;
            }

        }



        //获取五角形除去中心点的临时坐标
        public Point[] GetFiveZB(int values)
        {
            // One point per axis list in SomesPoints plus a closing copy; if SomesPoints is empty,
            // all six entries stay at (0,0).
            Point[] tempac = new Point[6];
            for (int i = 0; i < SomesPoints.Count; i++)
            {
                tempac[i] = RetPint(values, SomesPoints[i]);

            }
            tempac[5] = tempac[0];
            return tempac;
        }

        //根据中心点与顶点计算各轴上的点
        void calculateAnyPoints()
        {
            //清空数据
            anyPoint_0.Clear();
            anyPoint_1.Clear();
            anyPoint_2.Clear();
            anyPoint_3.Clear();
            anyPoint_4.Clear();

            //point5
            for (int i = _center.Y; i >= linePoints[0].Y; i--)
            {
                // Axis 0 is vertical, so there is one point per pixel row from the center up to
                // and including vertex 0; with the defaults that is rows 185 down to 5, 181
                // points.
                anyPoint_0.Add(new Point(_center.X, i));
            }

            // For an upward start vertex, vertices 1 and 2 lie right of the center and 3 and 4
            // left of it, so each j fills one list in one of the branches below. Endpoints are
            // excluded and there is one point per pixel column, so lengths differ: with the
            // defaults axis 1 gets 170 points and axis 2 gets 105.
            for (int j = 1; j < 5; j++)
            {
                    Point pt = _center;
                    Point pt2 = linePoints[j];

                    //point3
                    if (pt.X < pt2.X)
                    {
                        // y comes from the line through the center and the vertex, truncated to
                        // int.
                        for (int i = pt.X + 1; i < pt2.X; i++)
                        {
                            //画y点    
                            double val = (double)(pt.Y - pt2.Y) / (double)(pt.X - pt2.X) * (i - pt.X) + pt.Y;
                            if (j == 1)
                            {
                                anyPoint_1.Add(new Point(i, (int)val));
                            }
                            if (j == 2)
                            {
                                anyPoint_2.Add(new Point(i, (int)val));
                            }
                        }
                    }

                    //point 2
                    if (pt2.X < pt.X)
                    {
                        // Swapping the ends keeps the same line equation, and the loop still walks
                        // from just left of the center outward, so lists 3 and 4 are also ordered
                        // center first.
                        pt = linePoints[j];
                        pt2 = _center;

                        for (int i = pt2.X - 1; i > pt.X; i--)
                        {
                            //画y点    
                            double val = (double)(pt.Y - pt2.Y) / (double)(pt.X - pt2.X) * (i - pt.X) + pt.Y;
                            if (j == 3)
                            {
                                anyPoint_3.Add(new Point(i, (int)val));
                            }
                            if (j == 4)
                            {
                                anyPoint_4.Add(new Point(i, (int)val));
                            }
                        }
                    }

            }
            // SomesPoints is rebuilt from the same list objects, so it sees any later refill of
            // the anyPoint lists.
            SomesPoints.Clear();
            SomesPoints.Add(anyPoint_0);
            SomesPoints.Add(anyPoint_1);
            SomesPoints.Add(anyPoint_2);
            SomesPoints.Add(anyPoint_3);
            SomesPoints.Add(anyPoint_4);


        }



        private void button1_Click(object sender, EventArgs e)
        {

            if (anyTempPoint.Count < 2)
            {
                // Assigns a reference, so anyTempPoint then shares anyPoint_0 and sees its
                // refills.
                anyTempPoint = this.anyPoint_0;
            }
            // Refresh repaints immediately, which reruns calculateAnyPoints.
            this.Refresh();
            Brush bsh = new SolidBrush(Color.FromArgb(150, 250, 22));
        }


        //返回五边形对应的潜在的点
        public Point RetPint(double Var, List<Point> tempPoints)
        {
            int var1 = 0;
            // Maps a value on a 0–5 scale to an index along the axis list. With 181 points, 3.3
            // gives (int)119.46 = 119, and 5 gives 181, clamped to 180 at the vertex end. A value
            // of 0 gives index 0, at the center end.
            var1 = (int)(tempPoints.Count * (Var / 5));    //高
            // An empty list clamps to -1 and a negative Var gives a negative index; the indexer
            // then throws ArgumentOutOfRangeException.
            if (var1 > tempPoints.Count - 1)
            {
                var1 = tempPoints.Count - 1;
            }
            return tempPoints[var1];
        }


        private void button2_Click(object sender, EventArgs e)
        {
            //所有的临时坐标
            for (int i = 0; i < anyPoint_0.Count; i++)
            {

            }
        }

        private void button3_Click(object sender, EventArgs e)
        {

            // Sample series on the 0–5 scale used by RetPint, one value per axis in axis order.
            double[] Var = new double[5] { 3.3, 1.3, 5, 0, 4.6 };
            double[] Var1 = new double[5] { 3.2, 1.8, 1, 3, 3.5 };

            Brush GraphColor = new SolidBrush(Color.FromArgb(180/*透明度*/, 234, 11, 70));
            Brush GraphColor1 = new SolidBrush(Color.FromArgb(150/*透明度*/, 11, 165, 220));

            List<double[]> abc = new List<double[]>();
            abc.Add(Var);
            abc.Add(Var1);

            List<Brush> bsb = new List<Brush>(); ;
            bsb.Add(GraphColor);
            bsb.Add(GraphColor1);

            drawGraph(abc, bsb);
        }
        //添加多条线
        public bool drawGraph(List<double[]> varPoint, List<Brush> GraphColor)
        {
            // Each series needs its own brush at the same index; otherwise nothing is drawn and
            // false is returned.
            if (varPoint.Count != GraphColor.Count)
            {
                return false;
            }
            List<double> avgList = new List<double>();
            // Drawing goes straight to the screen through CreateGraphics; OnPaint does not redraw
            // these polygons, so any later repaint covers them.
            Graphics g = this.CreateGraphics();
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            // Walks the series backward, so the first series is filled last and ends up on top.
            // Each lookup needs axis lists filled by an earlier paint, since RetPint throws on
            // empty lists.
            for (int i = varPoint.Count - 1; i >= 0; i--)
            {
                Point pt = RetPint(varPoint[i][0]/*5的变量*/, anyPoint_0); //点1    
                Point pt2 = RetPint(varPoint[i][1], anyPoint_1);//点2    
                Point pt3 = RetPint(varPoint[i][2], anyPoint_2);//点3    
                Point pt4 = RetPint(varPoint[i][3], anyPoint_3);//点4    
                Point pt5 = RetPint(varPoint[i][4], anyPoint_4);//点5   

                Point[] listPt = new Point[5];
                listPt[0] = pt;
                listPt[1] = pt2;
                listPt[2] = pt3;
                listPt[3] = pt4;
                listPt[4] = pt5;

                g.FillPolygon(GraphColor[i], listPt);
                avgList.Add(avgdouble(varPoint[i]));
            }


            //总平均数画出来 
            string avgstr = "";
            // The average label is drawn only for a single series, 15 pixels up and left of
            // Center.
            if (varPoint.Count == 1)
            {
                avgstr = avgList[0].ToString();

                g.DrawString(avgstr.ToString(), new Font("宋体", 15), Brushes.White, this.Center.X - 15, this.Center.Y - 15);
            }
            return true;
        }



        //求平均数
        public double avgdouble(double[] varlist)
        {
            // Arithmetic mean rounded to one decimal: {3.3, 1.3, 5, 0, 4.6} sums to 14.2, giving a
            // mean of 2.84 that rounds to 2.8. An empty array gives 0/0, which is NaN.
            double ret = 0;
            for (int i = 0; i < varlist.Length; i++)
            {
                ret = ret + varlist[i];
            }
            return Math.Round((ret / varlist.Length), 1);
        }
    }
}
