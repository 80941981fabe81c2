using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// A text box for a number: it takes only the characters of a number (no decimal point
    /// when RequireInteger) and refuses to lose focus holding a number outside MinValue..MaxValue.
    /// </summary>
    public class CyNumberTextBox : TextBox
    {
        public CyNumberTextBox()
        {
            MinValue = double.MinValue;
            MaxValue = double.MaxValue;
        }

        public bool RequireInteger { get; set; }
        public double MinValue { get; set; }
        public double MaxValue { get; set; }

        /// <summary>
        /// Whether the text is a number (an integer when required) in range; empty text passes.
        /// </summary>
        public bool IsValueValid
        {
            get
            {
                if (Text.Length == 0)
                {
                    return true;
                }
                double value;
                NumberStyles styles = RequireInteger ? NumberStyles.Integer : NumberStyles.Float;
                return double.TryParse(Text, styles, CultureInfo.CurrentCulture, out value) && value >= MinValue && value <= MaxValue;
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            char c = e.KeyChar;
            string decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            bool allowed = char.IsControl(c) || char.IsDigit(c) || c == '-' || c == '+'
                || (!RequireInteger && (decimalSeparator.IndexOf(c) >= 0 || c == 'e' || c == 'E'));
            if (!allowed)
            {
                e.Handled = true;
            }
            base.OnKeyPress(e);
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            if (!IsValueValid)
            {
                e.Cancel = true;
                SelectAll();
            }
            base.OnValidating(e);
        }
    }
}
