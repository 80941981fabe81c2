/*
 * Draws a line chart on a dark WinForms control. Each paint draws the two axes from the origin
 * point to the X and Y end points and recomputes the axis lengths in pixels. drawMainfunction then
 * draws onto the control's surface outside a paint event. It splits the X axis into equal slots,
 * scales each value against a given maximum, and draws the polyline, an average line, a fading
 * shadow under each segment, position labels, the peak value and a unit character.
 * drawMainfunction reads lengths that OnPaint sets, so a paint must run first, as button1_Click
 * does by calling Refresh before drawing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace M700Test
{
    /// <summary>
    /// Coordinates are control pixels with Y growing downward, so the Y axis end sits above the
    /// origin with a smaller Y.
    /// </summary>
    public class StatisticMap : UserControl
    {
        #region 变量
        //中心点坐标
        [Category("Appearance"), Description("中心点坐标")]
        public PointF CenterPointF
        {
            set {
                try {
                    centerP = value;
                } catch (Exception ex) {
                    throw new Exception(ex.Message);
                }
            }
            get { return centerP; }
        }
        /// <summary>
        /// Default origin. With the default axis ends below, the X axis is 590 px long and the Y
        /// axis 300 px, which fit inside the 670 by 393 size set in InitializeComponent.
        /// </summary>
        public PointF centerP = new PointF(30, 330);
        //X轴顶点坐标
        [Category("Appearance"), Description("X轴顶点坐标")]
        public PointF X_PointF
        {
            set { try {
                    X_P = value;
                } catch (Exception ex) {
                    throw new Exception(ex.Message);
                }
            }
            get { return X_P; }
        }
        public PointF X_P = new PointF(620, 330);

        //Y轴顶点坐标
        [Category("Appearance"), Description("Y轴顶点坐标")]
        public PointF Y_PointF
        {
            set { try {
                    Y_P = value;
                } catch (Exception ex) {
                    throw new Exception(ex.Message);
                }
            }
            get { return Y_P; }
        }
        public PointF Y_P = new PointF(30, 30);
        //刻度得分

        public int X_score;
        /// <summary>
        /// X_score is the number of equal X slots, set by setScore_X as the requested count plus
        /// two; Y_score is set only by setScore_Y.
        /// </summary>
        public int Y_score;

        //坐标轴长度

        public float X_lenght;
        /// <summary>
        /// Set only by getX_lenght and getY_lenght, which OnPaint calls; until the first paint both
        /// stay zero.
        /// </summary>
        public float Y_lenght;

        //坐标点间隔
        public float X_btSpace;
        /// <summary>
        /// Pixel width of one slot, computed by set_btSpace as axis length over slot count; point
        /// positions use only X_btSpace and Y_lenght, not Y_btSpace.
        /// </summary>
        public float Y_btSpace;

        private IContainer components;
        #endregion

        public StatisticMap()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Draws only the axes; the data series is not part of the paint and must be drawn
        /// afterwards through drawMainfunction.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            this.BringToFront();

            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;//使绘图质量最高，即显示质量最高  
            // This later assignment is the one in effect for this paint.
            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;//高质量、低速度呈现  
            Pen p = new Pen(Color.FromArgb(150, Color.FromArgb(168, 168, 168)), 1f);
            g.DrawLine(p, centerP, X_P);
            g.DrawLine(p, centerP, Y_P);
            // Refreshes X_lenght and Y_lenght so a later drawMainfunction scales against the
            // current axis end points.
            getX_lenght();
            getY_lenght();
        }


        /// <summary>
        /// 此方法用于画出折线统计图、
        /// </summary>
        /// <param name="XScore">横坐标刻度数</param>
        /// <param name="YValus">纵坐标数值</param>
        /// <param name="Ymax">纵坐标最大值</param>
        /// <param name="dtM">日期刻度模式</param>
        public void drawMainfunction( int XScore,float[] YValus, float Ymax, DateTimeMode dtM)
        {
            // maxYValus starts at 0, so it reports the largest value only when at least one value
            // is positive; it feeds only the peak label, while scaling uses Ymax.
            float maxYValus = 0;
            float avgPoint_Y = 0;//纵坐标平均值点
             Pen p = new Pen(Color.FromArgb(150, Color.FromArgb(168, 168, 168)), 1f);
            Graphics g = this.CreateGraphics();//获取组件画布
            g.SmoothingMode = SmoothingMode.AntiAlias;//抗锯齿

            // Example with default axes and XScore 31: X_score becomes 33 and X_btSpace is 590 /
            // 33, about 17.9 px, leaving empty slots at both axis ends.
            setScore_X(XScore);//设置等分的格数
            set_btSpace(X_score, Y_score);//获得XY坐标点间隔

            for (int i = 0; i < YValus.Length; i++)
            {
                if (YValus[i] > maxYValus)
                {
                    maxYValus = YValus[i];
                }
            }

            List<PointF> points = new List<PointF>();//点的集合
            // XScore must be at least 1 and no larger than YValus.Length, because one point is
            // made per inner slot by reading values in order, and bPoint[0] is read below.
            points = getX_BtSpacePointFs(X_btSpace, X_btSpace, YValus, Ymax, ref avgPoint_Y);//根据数据计算出点集合

            Brush b1 = new SolidBrush(Color.FromArgb(50, Color.FromArgb(168, 168, 168)));//半透明灰色
            Brush bg = new SolidBrush(Color.FromArgb(150, Color.FromArgb(192, 168, 168)));

            PointF[] bPoint = changePoints(points);//转化点的集合为point数组

            // The average line runs from 15 px left of the origin to X_lenght plus 60.
            g.DrawLine(p, new PointF(centerP.X - 15, avgPoint_Y), new PointF(X_lenght + 60, avgPoint_Y));//画平均线
            g.DrawLines(p, bPoint);//画线，连接所有计算点

            // The highest point on screen has the smallest Y, i.e. the largest value relative to
            // Ymax; the peak label is placed just above it.
            PointF lPoint = bPoint[0];
            for (int i = 1; i < bPoint.Length; i++)
            {
                if (bPoint[i].Y < lPoint.Y)
                {

                    lPoint = bPoint[i];
                }
            }

            // The shadow fades from almost transparent gray to fully transparent.
            drawLucency(bPoint, g, Color.FromArgb(8, Color.FromArgb(168, 168, 168)), Color.FromArgb(0, Color.FromArgb(15, 15, 15)));

            for (var i = 0; i < points.Count; i++)//绘制横坐标日期刻度
            {
                // Labels are 1-based positions under each point, not values read from the data.
                g.DrawString((i + 1).ToString(), new Font("微软雅黑", 6f), b1, new PointF(points[i].X, centerP.Y + 10));
            }
            g.DrawString(maxYValus.ToString(), new Font("微软雅黑", 9f), b1, new PointF(lPoint.X - 12, lPoint.Y - 15));
            string timeMode = "";
            switch (dtM)
            {
                case DateTimeMode.mYears:
                    timeMode = "年";
                    break;
                case DateTimeMode.mMouths:
                    timeMode = "月";
                    break;
                case DateTimeMode.mDays:
                    timeMode = "日";
                    break;
                case DateTimeMode.mHours:
                    timeMode = "时";
                    break;
                default:
                    break;
            }

            // A mode outside the four cases leaves the unit empty.
            g.DrawString(timeMode, new Font("微软雅黑", 8f), b1, new PointF(points[points.Count - 1].X + 18, centerP.Y + 8));

        }

        /// <summary>
        /// 渐变阴影
        /// </summary>
        /// <param name="ps"></param>
        /// <param name="g"></param>
        /// <param name="one"></param>
        /// <param name="two"></param>
        public void drawLucency(PointF[] ps, Graphics g, Color one, Color two)
        {
            // Depth in pixels of the shadow band under each segment.
            int tSapce = 80;
            for (int i = 0; i < ps.Length - 1; i++)
            {
                //2：渐变影子填充
                LinearGradientBrush shadowBrush;
                // These are the upper and lower ends of the segment on screen; when both have
                // equal Y, both pick ps[i + 1].
                PointF tempLp = ps[i].Y < ps[i + 1].Y ? ps[i] : ps[i + 1];
                PointF tempGp = ps[i].Y > ps[i + 1].Y ? ps[i] : ps[i + 1];

                // The gradient runs vertically from the upper end to 80 px below the lower end, so
                // its length is always at least 80 px, even for a level segment.
                shadowBrush = new LinearGradientBrush(tempLp, new PointF(tempLp.X, tempGp.Y + tSapce), one, two);

                //3：多边形填充
                PointF nP1 = new PointF(ps[i].X, ps[i].Y + 1);
                // The band starts 1 px below the line so the fill does not cover it, and it closes
                // back on its first corner.
                PointF nP2 = new PointF(ps[i + 1].X, ps[i + 1].Y + 1);
                PointF nP3 = new PointF(ps[i + 1].X, ps[i + 1].Y + tSapce);
                PointF nP4 = new PointF(ps[i].X, ps[i].Y + tSapce);
                PointF nP5 = new PointF(ps[i].X, ps[i].Y + 1);
                PointF[] nP = { nP1, nP2, nP3, nP4, nP5 };
                g.FillPolygon(shadowBrush, nP);

            }
        }
        /// <summary>
        /// 将list转换格式
        /// </summary>
        /// <param name="lsp"></param>
        /// <returns></returns>
        public PointF[] changePoints(List<PointF> lsp)
        {
            // Copies each point, in order, into a new array of the same length for the GDI+ calls
            // that take arrays.
            PointF[] points = new PointF[lsp.Count];
            for (var i = 0; i < lsp.Count; i++)
            {
                points[i].X = lsp[i].X;
                points[i].Y = lsp[i].Y;
            }
            return points;
        }



        /// <summary>
        /// 设置横坐标总共有多长
        /// </summary>
        /// <returns></returns>
        public float getX_lenght()
        {
            X_lenght = X_P.X - centerP.X;
            return X_lenght;
        }

        /// <summary>
        /// 设置纵坐标总共有多长
        /// </summary>
        /// <returns></returns>
        public float getY_lenght()
        {
            Y_lenght = centerP.Y - Y_P.Y;
            return Y_lenght;
        }
        public DateTimeMode curDateTimeMode = DateTimeMode.mDays;//统计图日期刻度*
        /// <summary>
        /// 设置横坐标刻度得分
        /// </summary>
        /// <param name="xScore"></param>
        public void setScore_X(int xScore)
        {
            // The two extra slots are the origin and the axis end, which getX_BtSpacePointFs
            // skips, so exactly xScore points are made.
            X_score = xScore + 2;
        }
        /// <summary>
        /// 设置竖坐标刻度得分
        /// </summary>
        /// <param name="tempSun"></param>
        public void setScore_Y(int tempSun)
        {
            Y_score = tempSun;
        }


        /// <summary>
        /// 设置X、Y刻度坐标点间隔
        /// </summary>
        /// <param name="XScore"></param>
        /// <param name="YScore"></param>
        public void set_btSpace(float XScore, float YScore)
        {
            // Must follow a paint and setScore_X; XScore here is the slot count, not the point
            // count.
            X_btSpace = X_lenght / XScore;
            Y_btSpace = Y_lenght / YScore;
        }


        /// <summary>
        /// 通过Y轴值，求横坐标间隔的点集合
        /// </summary>
        /// <param name="xbtSpace"></param>
        /// <param name="ybtSpace"></param>
        /// <returns></returns>
        public List<PointF> getX_BtSpacePointFs(float xbtSpace, float ybtSpace, float[] Xvalues, float maxValue, ref float avgYpoint)
        {
            List<PointF> points = new List<PointF>();
            int temp = 0;
            for (int i = 0; i < X_score; i++)
            {
                if (i != 0 && i != X_score - 1)
                {
                    // temp advances only for drawn points, so slot i reads value i - 1. Example
                    // with defaults: value 48 against max 49 gives Y = 330 - 300 * 48 / 49, about
                    // 36.1, near the top of the Y axis.
                    points.Add(new PointF(centerP.X + i * xbtSpace, centerP.Y - Y_lenght * (Xvalues[temp++] / maxValue)));
                }
            }
            float avg = 0;
            for (int i = 0; i < Xvalues.Length; i++)
            {
                avg += Xvalues[i];
            }
            // The average covers all of Xvalues, even values past the plotted slots, and is mapped
            // to a screen Y the same way as the points.
            avgYpoint = centerP.Y - Y_lenght * ((avg / Xvalues.Length) / maxValue);
            return points;
        }
        Random rd = new Random();
        /// <summary>
        /// 通过level求横坐标间隔点集合
        /// </summary>
        /// <param name="xbtSpace"></param>
        /// <param name="leves"></param>
        /// <returns></returns>
        public List<PointF> getX_BtSpacePointFs_2(float xbtSpace, int leves)
        {
            List<PointF> points = new List<PointF>();
            // Random.Next excludes the upper bound, so each point rises between leves*50+10 and
            // leves*50+49 px above the origin; level 2 gives 110 to 149 px.
            int leading = leves * 50 + 10;
            int following = leves * 50 + 50;
            for (int i = 0; i < X_score; i++)
            {
                if (i != 0 && i != X_score - 1)
                {
                    points.Add(new PointF(centerP.X + i * xbtSpace, centerP.Y - rd.Next(leading, following)));
                }
            }
            return points;
        }
        /// <summary>
        /// 31 values, matching the 31 points requested in button1_Click; the maximum 48 stays below
        /// the Ymax of 49.
        /// </summary>
        float[] tempPoint = { 1f, 2f, 3f, 4f, 5f, 6f, 8f, 3f, 2f, 45f, 6f, 48f, 16f, 12f, 5f, 6f, 4f, 3f, 25f, 1f, 12f, 8.6f, 12.5f, 7f, 1, 3, 8, 6, 3, 2, 0 };
        private void button1_Click(object sender, EventArgs e)
        {
            // Refresh repaints synchronously, clearing earlier chart drawing and setting the axis
            // lengths before the chart is drawn.
            this.Refresh();
            drawMainfunction(31, tempPoint, 49, DateTimeMode.mDays);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(15, 15, 15);
            this.Name = "StatisticMap";
            this.Size = new Size(670, 393);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Selects the unit character drawn after the last X label.
        /// </summary>
        public enum DateTimeMode
        {
            mYears = 0,//年模式
            mMouths = 1,//月模式
            mDays = 2,//日模式
            mHours = 3,//时模式
        }
    }
}
