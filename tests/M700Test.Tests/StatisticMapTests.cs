/*
 * Tests StatisticMap on a 700 by 400 form: where getX_BtSpacePointFs places the points and the
 * average line after drawMainfunction, and whether the highest value gets a label drawn above its
 * point. Each test forces a paint and drains the message queue before it measures anything.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace M700Test.Tests
{
    public class StatisticMapTests
    {
        [Fact]
        public void ComputesThePointsAndTheAverageLineOfASeries()
        {
            using (Form form = new Form())
            {
                StatisticMap map = new StatisticMap();
                map.Size = new Size(700, 400);
                form.ClientSize = map.Size;
                form.Controls.Add(map);
                form.Show();
                map.Refresh();
                Application.DoEvents();

                float[] values = new float[31];
                for (int i = 0; i < values.Length; i++)
                {
                    // Even indexes get 49 and odd ones 0, so 16 of the 31 values sit at the
                    // maximum of 49.
                    values[i] = i % 2 == 0 ? 49 : 0;
                }
                map.drawMainfunction(31, values, 49, StatisticMap.DateTimeMode.mDays);
                Assert.Equal(33, map.X_score);

                float avgY = 0;
                List<PointF> points = map.getX_BtSpacePointFs(map.X_btSpace, map.Y_btSpace, values, 49, ref avgY);
                Assert.Equal(31, points.Count);
                // The first value, 49 of a maximum of 49, lies one X_btSpace right of centerP and
                // the full Y_lenght above it; the second value, 0, lies on centerP's Y.
                Assert.Equal(map.centerP.X + map.X_btSpace, points[0].X, 3);
                Assert.Equal(map.centerP.Y - map.Y_lenght, points[0].Y, 3);
                Assert.Equal(map.centerP.Y, points[1].Y, 3);
                // The mean is 16 × 49 / 31 ≈ 25.3, which is 16/31 ≈ 0.516 of the maximum, so the
                // average line sits that share of Y_lenght above centerP.
                Assert.Equal(map.centerP.Y - map.Y_lenght * (16f * 49 / 31 / 49), avgY, 3);
            }
        }

        [Fact]
        public void LabelsTheHighestValueAtItsPoint()
        {
            using (Form form = new Form())
            {
                StatisticMap map = new StatisticMap();
                map.Size = new Size(700, 400);
                form.ClientSize = map.Size;
                form.Controls.Add(map);
                form.Show();
                map.Refresh();
                Application.DoEvents();

                // 95 is the maximum; 30 is the last value larger than the next one.
                float[] values = { 20, 35, 50, 65, 80, 95, 40, 70, 30, 10 };
                map.drawMainfunction(values.Length, values, 100, StatisticMap.DateTimeMode.mDays);
                float avgY = 0;
                PointF peak = map.getX_BtSpacePointFs(map.X_btSpace, map.Y_btSpace, values, 100, ref avgY)[5];

                // The label is drawn just above its point, where nothing else is drawn.
                Point corner = map.PointToScreen(new Point((int)peak.X - 12, (int)peak.Y - 15));
                using (Bitmap shot = new Bitmap(24, 12))
                {
                    using (Graphics g = Graphics.FromImage(shot))
                    {
                        g.CopyFromScreen(corner, Point.Empty, shot.Size);
                    }
                    // The top-left pixel is taken as the background, and any pixel that differs
                    // from it means a label was drawn.
                    Color background = shot.GetPixel(0, 0);
                    bool drawn = false;
                    for (int x = 0; x < shot.Width; x++)
                    {
                        for (int y = 0; y < shot.Height; y++)
                        {
                            drawn |= shot.GetPixel(x, y) != background;
                        }
                    }
                    Assert.True(drawn);
                }
            }
        }
    }
}
