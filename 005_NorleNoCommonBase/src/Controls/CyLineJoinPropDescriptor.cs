/*
 * Describes a LineJoin property for a property grid and gives it an editor that paints a preview
 * swatch. The swatch is a thick black line with one right-angle bend, drawn with the selected join
 * style.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;

namespace NorleNo.Common.Base.Controls
{
    public class CyLineJoinPropDescriptor : CyPropDescriptor
    {
        /// <summary>
        /// Casts whatever GetValue returns when passed a null component to LineJoin.
        /// </summary>
        public LineJoin LineJoinValue { get { return (LineJoin)this.GetValue(null); } }

        public CyLineJoinPropDescriptor(LineJoin defValue, string name, string category)
            : base(name, defValue, string.Empty, category, new CyLineJoinUITypeEditor(), null, name)
        { }

        public class CyLineJoinUITypeEditor : UITypeEditor
        {
            public override bool GetPaintValueSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            /// <summary>
            /// Paints only when a value is present. It then always hands off to the base painter.
            /// </summary>
            public override void PaintValue(PaintValueEventArgs e)
            {
                if (null != e.Value)
                {
                    // Example: bounds at (0,0) sized 20x14 give a centre of (10,7). The line runs
                    // from (0,7) to (10,7) and then down to (10,14), so the corner sits at the
                    // swatch centre.
                    float middleTop = e.Bounds.Top + e.Bounds.Height / 2.0f;
	                float middleLeft = e.Bounds.Left + e.Bounds.Width / 2.0f;

                    // The 6-pixel width is wide enough for the join shape at the corner to be
                    // visible.
                    using (Pen pen = new Pen(Color.Black, 6.0f))
                    {
                        pen.LineJoin = (LineJoin)e.Value;
                        PointF[] points = new PointF[3]
	                    { 
		                    new PointF(e.Bounds.Left, middleTop),
		                    new PointF(middleLeft, middleTop),
		                    new PointF(middleLeft, e.Bounds.Bottom),
	                    };
	                    e.Graphics.DrawLines(pen, points);
                    }
                }
                base.PaintValue(e);
            }
        }
    }
}
