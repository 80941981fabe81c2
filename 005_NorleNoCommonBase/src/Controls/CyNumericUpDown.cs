/*
 * NumericUpDown whose typed value is clamped to the overlap of UserMinimum..UserMaximum and
 * Minimum..Maximum before the base validates it.
 */
using System;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// A NumericUpDown whose typed value is brought into UserMinimum..UserMaximum instead of
    /// being refused.
    /// </summary>
    public class CyNumericUpDown : NumericUpDown
    {
        public decimal UserMinimum { get; set; }
        public decimal UserMaximum { get; set; }

        public CyNumericUpDown()
        {
            // The user limits copy Minimum and Maximum as they stand at construction. Later
            // changes to Minimum or Maximum do not update them.
            UserMinimum = Minimum;
            UserMaximum = Maximum;
        }

        protected override void ValidateEditText()
        {
            decimal typed;
            if (decimal.TryParse(Text, out typed))
            {
                // Example: with Minimum 0, Maximum 100, UserMinimum 10 and UserMaximum 50, typing
                // 70 becomes 50 and typing 5 becomes 10. Text that does not parse is left to
                // base.ValidateEditText.
                decimal clamped = Math.Min(Math.Max(typed, Math.Max(UserMinimum, Minimum)), Math.Min(UserMaximum, Maximum));
                if (clamped != typed)
                {
                    Text = clamped.ToString();
                }
            }
            base.ValidateEditText();
        }
    }
}
