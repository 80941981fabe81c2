/*
 * Mouse event arguments that also carry the tree node the click belongs to.
 */
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
	public class CyTreeNodeMouseClickEventArgs : MouseEventArgs
	{
		public CyTreeNode Node { get; private set; }

		public CyTreeNodeMouseClickEventArgs(CyTreeNode node, MouseButtons buttons, int clicks, int x, int y, int delta)
			: base(buttons, clicks, x, y, delta)
		{
			this.Node = node;
		}
	} 
}
