namespace NorleNo.Common.Base.Controls
{
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Drawing;

    /// <summary>
    /// A button preset to the retry caption that closes its dialog with DialogResult.Retry.
    /// </summary>
    [ToolboxBitmap(typeof(Button))]
    [ToolboxItem(true)]
    public class CyRetryButton: CyButton
    {
        /// <summary>
        /// Hides the Text property from the property browser.
        /// </summary>
        [Browsable(false)]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        /// <summary>
        /// Set the Text property to RetryButtonText and the DialogResult to Retry at construction.
        /// </summary>
        public CyRetryButton() : base()
        {
            // The caption comes from resources and the Text property is hidden from the designer
            // so it is not overwritten there.
            Text = CyCmBaseResources.RetryButtonText;
            DialogResult = DialogResult.Retry;
        }
    }
}
