using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace ControlsExample
{
    /// <summary>
    /// Hosts the four control libraries on one form and feeds each of them input.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            // AtWillControl's Load handler reads this picture from the working directory, and
            // Colorbobox's reads ColorInfo.xml from there.
            using (Bitmap picture = new Bitmap(120, 80))
            {
                using (Graphics g = Graphics.FromImage(picture))
                {
                    g.Clear(Color.Transparent);
                    g.FillPolygon(Brushes.SteelBlue, new Point[] { new Point(40, 10), new Point(80, 10), new Point(110, 70), new Point(10, 70) });
                }
                picture.Save(@"E:\激活2.png", ImageFormat.Png);
            }
            File.WriteAllText("ColorInfo.xml",
                "<ColorInfo><Info><ColorObjectString>{\"LeftLocation\":6,\"mColor\":\"Red\"}</ColorObjectString></Info>" +
                "<Info><ColorObjectString>{\"LeftLocation\":150,\"mColor\":\"0, 0, 255\"}</ColorObjectString></Info></ColorInfo>");

            Form form = new Form();
            form.Text = "Controls example";
            form.ClientSize = new Size(1100, 760);

            AtWillControl.Telretia_AtWillControl atWill = new AtWillControl.Telretia_AtWillControl();
            atWill.Size = new Size(120, 80);
            // The control reorders itself among its siblings on every paint; alone in its own
            // panel it keeps its place under Mono.
            Panel atWillHost = new Panel();
            atWillHost.Bounds = new Rectangle(10, 10, 120, 80);
            atWillHost.Controls.Add(atWill);
            Colorbobox.Colorbobox bar = new Colorbobox.Colorbobox();
            bar.Location = new Point(150, 10);
            FivestarsMap.FivestarsMap_Ctrl radar = new FivestarsMap.FivestarsMap_Ctrl();
            radar.Location = new Point(10, 120);
            M700Test.StatisticMap chart = new M700Test.StatisticMap();
            chart.Location = new Point(400, 120);
            chart.Size = new Size(680, 400);
            form.Controls.AddRange(new Control[] { atWillHost, bar, radar, chart });

            Label status = new Label();
            status.Location = new Point(10, 560);
            status.AutoSize = true;
            form.Controls.Add(status);

            Timer timer = new Timer();
            timer.Interval = 500;
            timer.Tick += delegate
            {
                timer.Stop();
                bar.AddFlagColor();
                bar.SaveBar();
                Bitmap barImage = bar.getColorBarBitmap();
                status.Text = "Colour bar: " + bar.SerObject.Count + " stops, " + barImage.Width + " px wide";

                radar.Refresh();
                radar.drawGraph(new List<double[]> { new double[] { 4, 3.5, 2, 4.5, 3 }, new double[] { 2, 1, 3, 2.5, 1.5 } },
                    new List<Brush> { new SolidBrush(Color.FromArgb(160, Color.Orange)), new SolidBrush(Color.FromArgb(160, Color.SeaGreen)) });

                float[] values = new float[31];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = 10 + (i * 7) % 30;
                }
                chart.Refresh();
                chart.drawMainfunction(values.Length, values, 49, M700Test.StatisticMap.DateTimeMode.mDays);

                atWill.mAble = true;
                atWill.Refresh();
            };
            form.Shown += delegate { timer.Start(); };
            Application.Run(form);
        }
    }
}
