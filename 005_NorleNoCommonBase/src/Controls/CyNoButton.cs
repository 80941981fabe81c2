/*
 * Presets a CyButton as a No button: the constructor sets its text from
 * CyCmBaseResources.NoButtonText and its DialogResult to No.
 */
namespace NorleNo.Common.Base.Controls
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Drawing;

    [ToolboxBitmap(typeof(Button))]
    [ToolboxItem(true)]
    public class CyNoButton : CyButton
    {
        /// <summary>
        /// Hidden from the property grid by Browsable(false); get and set pass straight to the base
        /// text.
        /// </summary>
        [Browsable(false)]
        public override String Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        public CyNoButton()
            : base()
        {
            Text = CyCmBaseResources.NoButtonText;
            this.DialogResult = DialogResult.No;
        }
    }
}
