using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// The dialog's Cancel button: a click closes a modal form with DialogResult.Cancel.
    /// </summary>
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(Button))]
    public class CyCancelButton : CyButton
    {
        public CyCancelButton()
        {
            Text = "Cancel";
            DialogResult = DialogResult.Cancel;
        }
    }
}
