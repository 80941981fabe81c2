using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Standard dialog button: every instance starts at the same 100x28 size with system drawing.
    /// </summary>
    [ToolboxItem(true), ToolboxBitmap(typeof(Button))]
    public class CyButton : Button
    {
        #region Construction

        public static readonly Size ButtonSize = new Size(100, 28); // constant default button size 
        public CyButton() : base()
        {
            // Keeping the size all the same forces consistent layout and reusability of tie buttons.
            Size = ButtonSize;

            // System style provides some antialiasing to make the text look nicer.
            FlatStyle = FlatStyle.System;

            // Auto sized always prevents the button from being cut off.
            AutoSize = true;
        }

        #endregion
    }
}
