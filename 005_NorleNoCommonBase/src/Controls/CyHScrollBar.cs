/*
 * A horizontal scroll bar that treats no key as its own input and passes focus straight to its
 * parent when it receives focus.
 */
namespace NorleNo.Common.Base.Controls
{
    /// <summary>Defines extensions to the stock HScrollBar class</summary>
    public class CyHScrollBar : System.Windows.Forms.HScrollBar
    {
        protected override bool IsInputKey(System.Windows.Forms.Keys keyData)
        {
            return false;
        }

        protected override void OnGotFocus(System.EventArgs e)
        {
            Parent.Focus();
        }
    }
}
