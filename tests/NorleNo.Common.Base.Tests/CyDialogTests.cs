/*
 * Shows the syntax dialog modally and presses its OK or Cancel button from the Shown event. It
 * checks that ShowDialog returns the matching result and that OK keeps the text set before the
 * dialog was shown.
 */
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;
using Xunit;

namespace NorleNo.Common.Base.Tests
{
    [Collection("WinForms")]
    public class CyDialogTests
    {
        [Fact]
        public void DialogClosesWithTheButtonPressed()
        {
            using (CySyntaxDialog dialog = new CySyntaxDialog())
            {
                dialog.DocumentText = "count + 1";
                // The click must happen in Shown, because ShowDialog blocks until the dialog
                // closes.
                dialog.Shown += (s, e) => dialog.Controls.OfType<CyOkButton>().Single().PerformClick();
                Assert.Equal(DialogResult.OK, dialog.ShowDialog());
                Assert.Equal("count + 1", dialog.DocumentText);
            }
            using (CySyntaxDialog dialog = new CySyntaxDialog())
            {
                dialog.Shown += (s, e) => dialog.Controls.OfType<CyCancelButton>().Single().PerformClick();
                Assert.Equal(DialogResult.Cancel, dialog.ShowDialog());
            }
        }
    }
}
