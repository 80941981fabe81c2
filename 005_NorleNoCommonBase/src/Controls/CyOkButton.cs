using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// The dialog's OK button: a click closes a modal form with DialogResult.OK.
    /// </summary>
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(Button))]
    public class CyOkButton : CyButton
    {
        public CyOkButton()
        {
            Text = "OK";
            DialogResult = DialogResult.OK;
        }
    }
}
