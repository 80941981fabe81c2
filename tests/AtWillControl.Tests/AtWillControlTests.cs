/*
 * Checks that Telretia_AtWillControl, shown with a picture that is transparent except for one blue
 * rectangle, ends up with a window region that covers the rectangle and nothing around it. The
 * test runs in a fresh temporary folder made the working directory, and the finally block restores
 * the old directory and deletes the folder even when an assertion fails.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace AtWillControl.Tests
{
    public class AtWillControlTests
    {
        [Fact]
        public void ClipsTheControlToTheOutlineOfThePicture()
        {
            string oldDir = Environment.CurrentDirectory;
            // The GUID in format N is 32 hex digits with no hyphens, so every run gets a folder of
            // its own.
            string dir = Path.Combine(Path.GetTempPath(), "atwill-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.CurrentDirectory = dir;
            try
            {
                // The control's Load handler reads this file from the working directory.
                using (Bitmap picture = new Bitmap(60, 40))
                {
                    using (Graphics g = Graphics.FromImage(picture))
                    {
                        g.Clear(Color.Transparent);
                        // The 60 by 40 picture is transparent except for the blue rectangle from
                        // (10, 5) to (40, 25).
                        g.FillRectangle(Brushes.Blue, 10, 5, 30, 20);
                    }
                    picture.Save(@"E:\激活2.png", System.Drawing.Imaging.ImageFormat.Png);
                }
                using (Form form = new Form())
                {
                    Telretia_AtWillControl control = new Telretia_AtWillControl();
                    control.Size = new Size(60, 40);
                    form.Controls.Add(control);
                    form.Show();
                    // The region is inspected only after mAble is set, a repaint is forced and the
                    // message queue is drained.
                    control.mAble = true;
                    control.Refresh();
                    Application.DoEvents();

                    Assert.Equal(60, control.BackBitamp.Width);
                    Assert.NotNull(control.Region);
                    // (20, 15) lies inside the blue rectangle, while (50, 30) lies below and right
                    // of it and (5, 2) above and left of it, both on transparent pixels.
                    Assert.True(control.Region.IsVisible(new Point(20, 15)));
                    Assert.False(control.Region.IsVisible(new Point(50, 30)));
                    Assert.False(control.Region.IsVisible(new Point(5, 2)));
                    // The region is handed to the window as its rectangles; an open outline gave none.
                    Assert.NotEmpty(control.Region.GetRegionScans(new System.Drawing.Drawing2D.Matrix()));
                }
            }
            finally
            {
                Environment.CurrentDirectory = oldDir;
                Directory.Delete(dir, true);
            }
        }
    }
}
