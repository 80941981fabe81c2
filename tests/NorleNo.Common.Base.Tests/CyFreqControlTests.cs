using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;
using Xunit;

namespace NorleNo.Common.Base.Tests
{
    [Collection("WinForms")]
    public class CyFreqControlTests
    {
        [Fact]
        public void TypedFrequencyIsClampedToTheRange()
        {
            using (Form form = new Form())
            {
                CyFreqControl freq = new CyFreqControl();
                form.Controls.Add(freq);
                freq.MinimumFreq = new CyFrequency(1, CyFrequency.Units.Mhz);
                freq.MaximumFreq = new CyFrequency(48, CyFrequency.Units.Mhz);
                form.Show();
                Application.DoEvents();

                CyNumberTextBox box = freq.Controls.OfType<CyNumberTextBox>().Single();
                box.Text = "500";
                form.ValidateChildren();
                freq.MaximumFreq = freq.MaximumFreq;
                Assert.Equal(48, freq.Frequency.FreqValue);
                Assert.Equal("48", box.Text);
            }
        }
    }
}
