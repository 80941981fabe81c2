/*
 * Design-time helper for a split button: when a new instance is placed on a design surface, it
 * clears the control's text and sets its size to the shared CyButton.ButtonSize.
 */
using System.Collections.Generic;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Resources;

namespace NorleNo.Common.Base.Controls
{
    public class CySplitButtonDesigner : ControlDesigner
    {
        public override void InitializeNewComponent(System.Collections.IDictionary defaultValues)
        {
            base.InitializeNewComponent(defaultValues);
            Control.Text = string.Empty;
            Control.Size = CyButton.ButtonSize;
        }
    }
}
