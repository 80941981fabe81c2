/*
 * Shows FivestarsMap_Ctrl on a form and checks that drawGraph accepts two score series with one
 * brush each but refuses two series given only one brush.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace FivestarsMap.Tests
{
    public class FivestarsMapTests
    {
        [Fact]
        public void DrawsSeriesAndRefusesListsOfDifferentLength()
        {
            using (Form form = new Form())
            {
                FivestarsMap_Ctrl map = new FivestarsMap_Ctrl();
                form.Controls.Add(map);
                form.Show();
                map.Refresh();
                Application.DoEvents();

                List<double[]> scores = new List<double[]> { new double[] { 3.3, 1.3, 5, 0, 4.6 }, new double[] { 1, 2, 3, 4, 5 } };
                Assert.True(map.drawGraph(scores, new List<Brush> { Brushes.Red, Brushes.Blue }));
                Assert.False(map.drawGraph(scores, new List<Brush> { Brushes.Red }));
                // 3.3 + 1.3 + 5 + 0 + 4.6 = 14.2, and over five values that is 2.84, which is
                // expected back as 2.8.
                Assert.Equal(2.8, map.avgdouble(scores[0]));
            }
        }
    }
}
