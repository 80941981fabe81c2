/*
 * A vertical scroll bar that passes focus to its parent, claims no keys as input, and lets other
 * code forward mouse-wheel events into it.
 */
using System;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls {
	public class CyVScrollBar : VScrollBar {

        protected override void OnGotFocus(EventArgs e)
        {
            Parent.Focus(); 
        }
        protected override bool IsInputKey(Keys keyData)
        {
            return false;
        }

        public void HandleMouseWheel(MouseEventArgs e)
        {
            OnMouseWheel(e);
        }
    }
}
