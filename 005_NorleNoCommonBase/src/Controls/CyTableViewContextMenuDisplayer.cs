/*
 * On a right click, raises the table's context-menu request and picks the strip of the element
 * under the pointer or else the table's own strip. Handlers may then change the strip or its
 * screen position, and whatever strip remains is shown.
 */
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Shows the context menu of the element under a right click (cell, row, column or table).
    /// </summary>
    public class CyTableViewContextMenuDisplayer
    {
        public CyTableViewBase TableView { get; set; }

        public virtual void OnMouseClick(CyTableViewMouseEventArgs e, Keys modifierKeys)
        {
            if (e.Button != MouseButtons.Right || TableView == null)
            {
                return;
            }
            TableView.RaiseContextMenuRequested(e);
            CyTableViewElement element = e.Info.Element;
            ContextMenuStrip strip = element != null ? element.GetInheritedContextMenuStrip() : TableView.ContextMenuStrip;
            CyTableViewContextMenuStripEventArgs args = new CyTableViewContextMenuStripEventArgs(strip, TableView.PointToScreen(e.Location));
            TableView.RaiseDisplayContextMenuStrip(args);
            // A handler may clear the strip to suppress the menu; nothing shows when neither the
            // element nor the table has a strip.
            if (args.ContextMenuStrip != null)
            {
                args.ContextMenuStrip.Show(args.ScreenLocation, args.DropDownDirection);
            }
        }
    }
}
