/*
 * A tab strip with a select-list for overflow tabs, a document-window renderer and page validation
 * turned on. Ctrl+F6 moves to the next tab and Ctrl+Shift+F6 to the previous one.
 */
namespace NorleNo.Common.Base.Controls {
	using System.Windows.Forms;
	using ActiproSoftware.UIStudio.TabStrip;

	/// Provides a custom tab control for CyProducts.
	public class CyTabStrip : ActiproSoftware.UIStudio.TabStrip.TabStrip {
		public CyTabStrip() {
			TabOverflowStyle = TabStripTabOverflowStyle.SelectList;
			Renderer = new VisualStudio2005DocumentWindowTabStripRenderer();
			PageValidationEnabled = true;
		}

		protected override bool ProcessCmdKey(ref Message m, Keys keyData) {
			if (keyData == (Keys.F6 | Keys.Control)) {
				SelectNext();
				// Returning true marks the key as handled, so the base class does not process it
				// again.
				return true;
			} else if (keyData == (Keys.F6 | Keys.Control | Keys.Shift)) {
				SelectPrevious();
				return true;
			}

			return base.ProcessCmdKey(ref m, keyData);
		}
	}
}
