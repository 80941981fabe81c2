// Stand-in: a toolbar control of the UI library that is placed on a form by itself (not docked by the
// bar manager), showing command links whose clicks go to the given bar manager.
using System.Windows.Forms;

namespace ActiproSoftware.UIStudio.Bar
{
    public class ToolBar : ToolStrip
    {
        public ToolBar(BarManager manager)
        {
            GripStyle = ToolStripGripStyle.Hidden;
            CommandLinks = new BarCommandLinkCollection();
            CommandLinks.Changed += delegate { manager.RebuildItems(Items, CommandLinks, false); };
        }

        public BarCommandLinkCollection CommandLinks { get; private set; }
    }
}
