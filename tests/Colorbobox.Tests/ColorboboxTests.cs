/*
 * Tests the Colorbobox colour bar, which loads its stops from ColorInfo.xml in the working
 * directory, and the UCXML helpers for id allocation and data set round trips. xUnit builds a new
 * class instance for each test, so the constructor gives every test a fresh temporary folder as
 * working directory, and Dispose restores the old one and deletes the folder. The working
 * directory is process-wide, so the assembly attribute turns off parallel test runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Colorbobox.Tests
{
    public class ColorboboxTests : IDisposable
    {
        /// <summary>
        /// A field initializer runs before the constructor body, so this captures the directory
        /// before the constructor changes it.
        /// </summary>
        private readonly string m_oldDir = Environment.CurrentDirectory;
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "colorbobox-" + Guid.NewGuid().ToString("N"));

        public ColorboboxTests()
        {
            Directory.CreateDirectory(m_dir);
            Environment.CurrentDirectory = m_dir;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = m_oldDir;
            Directory.Delete(m_dir, true);
        }

        /// <summary>
        /// Writes ColorInfo.xml as a ColorInfo root with one Info row per stop, each holding that
        /// stop's JSON text as ColorObjectString.
        /// </summary>
        private static void WriteColorInfo(params string[] stops)
        {
            string rows = "";
            foreach (string stop in stops)
            {
                rows += "<Info><ColorObjectString>" + stop + "</ColorObjectString></Info>";
            }
            File.WriteAllText("ColorInfo.xml", "<ColorInfo>" + rows + "</ColorInfo>");
        }

        [Fact]
        public void LoadsStopsAddsSavesAndReloads()
        {
            // One stop is given by colour name and one by an R, G, B string; they are expected to
            // load as red and blue.
            WriteColorInfo("{\"LeftLocation\":6,\"mColor\":\"Red\"}", "{\"LeftLocation\":120,\"mColor\":\"0, 0, 255\"}");
            using (Form form = new Form())
            {
                Colorbobox bar = new Colorbobox();
                form.Controls.Add(bar);
                form.Show();
                Application.DoEvents();
                Assert.Equal(2, bar.FlagColorList.Count);
                Assert.Equal(Color.Red.ToArgb(), bar.FlagColorList[0].curColor.ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), bar.FlagColorList[1].curColor.ToArgb());

                // One added stop makes three, and SaveBar is expected to hold all three in
                // SerObject before outPutXml writes them out.
                Assert.True(bar.AddFlagColor());
                Assert.Equal(3, bar.FlagColorList.Count);
                bar.SaveBar();
                Assert.Equal(3, bar.SerObject.Count);
                bar.outPutXml();

                // Reading the file back and rebuilding the bar from it gives three stops again, so
                // the saved file round trips.
                bar.LoadColorInfoXml();
                Assert.Equal(3, bar.SerObject.Count);
                bar.InputBar(bar.SerObject);
                Application.DoEvents();
                Assert.Equal(3, bar.FlagColorList.Count);

                Bitmap image = bar.getColorBarBitmap();
                // Pixel (1, 4) of the rendered bar is expected to be red, the colour of the stop
                // at LeftLocation 6.
                Assert.Equal(Color.Red.ToArgb(), image.GetPixel(1, 4).ToArgb());
            }
        }

        [Fact]
        public void RefusesAnEighthStopAndDeletes()
        {
            WriteColorInfo("{\"LeftLocation\":6,\"mColor\":\"Red\"}");
            using (Form form = new Form())
            {
                Colorbobox bar = new Colorbobox();
                form.Controls.Add(bar);
                form.Show();
                Application.DoEvents();
                // Adds stops at 28, 50, 72, 94, 116 and 138, 22 apart; with the loaded stop at 6
                // that makes seven.
                for (int i = 1; i < 7; i++)
                {
                    Assert.True(bar.AddFlagColors(6 + 22 * i, Color.Green));
                }
                // An eighth stop at 160 is refused, and the count stays at seven.
                Assert.False(bar.AddFlagColors(160, Color.Green));
                Assert.Equal(7, bar.FlagColorList.Count);

                Assert.True(bar.DeleteFlagColor());
                Assert.Equal(6, bar.FlagColorList.Count);
                Assert.True(bar.DeleteAllFlagColor());
                Assert.Empty(bar.FlagColorList);
            }
        }

        [Fact]
        public void AllocatesTheSmallestFreeIdAndRoundTripsADataSet()
        {
            // AlloId gives the smallest positive id not in the list: 3 for 1, 2, 4, and 1 for an
            // empty list.
            Assert.Equal(3, UCXML.AlloId(new List<int> { 1, 2, 4 }));
            Assert.Equal(1, UCXML.AlloId(new List<int>()));

            DataSet set = new DataSet("ColorInfo");
            DataTable table = set.Tables.Add("Info");
            table.Columns.Add("ColorObjectString", typeof(string));
            table.Rows.Add("a");
            table.Rows.Add("b");
            DataSet back = new DataSet();
            // The output of SaveDataSet is read back into an empty data set, and both rows must
            // survive in their order.
            UCXML.XMLReadToDataSet(back, UCXML.SaveDataSet(set));
            Assert.Equal(2, back.Tables["Info"].Rows.Count);
            Assert.Equal("b", back.Tables["Info"].Rows[1]["ColorObjectString"]);
        }
    }
}
