/*
 * Fills a filtering grid with three names, types into the column header's filter box, and checks
 * which rows stay visible along with the filtered and unfiltered counts. The form must be shown
 * and its messages pumped first, so that the header text box exists as a child control of the
 * grid.
 */
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;
using Xunit;

namespace NorleNo.Common.Base.Tests
{
    [Collection("WinForms")]
    public class CyFilterDataGridViewTests
    {
        [Fact]
        public void TypingInTheHeaderFilterHidesRows()
        {
            using (Form form = new Form())
            {
                CyFilterDataGridView grid = new CyFilterDataGridView { Dock = DockStyle.Fill };
                grid.Columns.Add(new CyDataGridViewFilterTextBoxColumn(new CyTextBoxFilterHeaderCell()));
                form.Controls.Add(grid);
                foreach (string name in new[] { "Apple", "grape", "Plum" })
                {
                    grid.Rows.Add(name);
                }
                form.Show();
                Application.DoEvents();

                // The filter box is the one TextBox among the grid's children that is not a cell
                // editing control.
                TextBox filter = grid.Controls.OfType<TextBox>().Single(c => !(c is IDataGridViewEditingControl));
                // ap matches Apple and grape but not Plum, so the match ignores case and looks
                // anywhere in the text.
                filter.Text = "ap";
                Assert.Equal(2, grid.FilteredCount);
                Assert.Equal(3, grid.UnFilteredCount);
                Assert.False(grid.Rows[2].Visible);
                filter.Text = "";
                Assert.Equal(3, grid.FilteredCount);
            }
        }
    }
}
