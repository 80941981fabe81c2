using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace NorleNo.Common.Base.Controls
{
    // VisualStudio only displays designer toolbox items if they derive from
    // Control, and have these attributes present.
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(Button))]
    public class CyYesButton : CyButton
    {
        /// <summary>
        /// Hidden from the property grid so the designer does not serialize a Text that would
        /// override the resource text.
        /// </summary>
        [Browsable(false)]
        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        /// <summary>
        /// The resource text and DialogResult.Yes are set together, so a click closes a modal form
        /// with Yes.
        /// </summary>
        public CyYesButton()
        {
            this.Text = MiroVikResources.YesButtonText;
            this.DialogResult = DialogResult.Yes;
        }
    }
}
