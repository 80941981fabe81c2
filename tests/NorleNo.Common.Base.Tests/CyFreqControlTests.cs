/*
 * Types frequencies into the frequency control's number box and checks two things. A value above
 * the maximum is clamped to it, and decimal fractions are shown and parsed using the current
 * culture. ValidateChildren is what makes the control read the typed text.
 */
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
                // 500 lies above the 48 MHz maximum, so after validation the value is 48 and the
                // box text is rewritten to 48.
                box.Text = "500";
                form.ValidateChildren();
                // The maximum is assigned to itself before the asserts, running its setter again
                // against the current value.
                freq.MaximumFreq = freq.MaximumFreq;
                Assert.Equal(48, freq.Frequency.FreqValue);
                Assert.Equal("48", box.Text);

                // Under a culture with a decimal comma, a fraction is shown and read back in it.
                System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
                // The culture changes only inside try, and finally restores it, so later code on
                // this thread sees the old culture.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                try
                {
                    // Under de-DE, 2.5 is shown as 2,5, and typing 1,5 reads back as 1.5.
                    freq.Frequency = new CyFrequency(2.5, CyFrequency.Units.Mhz);
                    Assert.Equal("2,5", box.Text);
                    box.Text = "1,5";
                    form.ValidateChildren();
                    Assert.Equal(1.5, freq.Frequency.FreqValue);
                }
                finally
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                }
            }
        }
    }
}
