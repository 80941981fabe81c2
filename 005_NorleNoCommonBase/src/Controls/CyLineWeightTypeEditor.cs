/*
 * Property-grid editor for a float line weight. It shows a CyLineWeightControl in a drop-down and
 * paints a black sample line of the current weight in the preview box. Validator accepts only
 * positive numbers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Drop-down editor of a line weight (CyLineWeightControl) that also paints the weight.
    /// </summary>
    public class CyLineWeightTypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without the Windows Forms editor service no drop-down can be shown, so the value is
            // returned unchanged.
            IWindowsFormsEditorService service = provider != null
                ? (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService)) : null;
            if (service == null)
            {
                return value;
            }
            using (CyLineWeightControl control = new CyLineWeightControl())
            {
                // A value that is not a float starts the control at 0.
                control.Value = value is float ? (float)value : 0;
                control.EditorService = service;
                // DropDownControl returns only when the drop-down closes. The control's Value at
                // that moment becomes the edited result.
                service.DropDownControl(control);
                return control.Value;
            }
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override void PaintValue(PaintValueEventArgs e)
        {
            // Values that are not floats paint nothing. The line is centred vertically in the
            // preview bounds, using the weight as the pen width.
            if (e.Value is float)
            {
                using (Pen pen = new Pen(Color.Black, (float)e.Value))
                {
                    float y = e.Bounds.Top + e.Bounds.Height / 2f;
                    e.Graphics.DrawLine(pen, e.Bounds.Left, y, e.Bounds.Right, y);
                }
            }
        }

        /// <summary>
        /// A line weight must be a number greater than zero.
        /// </summary>
        public static bool Validator(PropertyDescriptor pd, object value, out string msg)
        {
            float weight;
            // Parses the value's text form with the current culture. Examples: "2" and "0.5" pass;
            // "0", "-1", "abc" and null fail.
            if (value != null && float.TryParse(value.ToString(), out weight) && weight > 0)
            {
                msg = string.Empty;
                return true;
            }
            msg = "The line weight must be a number greater than zero.";
            return false;
        }
    }
}
