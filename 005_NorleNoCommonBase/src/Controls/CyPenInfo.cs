using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Simulates a json object, that is used to describe the features that a pen can have
    /// </summary>
    public class CyPenInfo
    {
        /// <summary>
        /// The fields are typed as object so that null can mean "not specified". Value types arrive
        /// boxed.
        /// </summary>
        private object m_lineJoin;
        private object m_brush;
        private object m_startCap;
        private object m_endCap;
        private object m_dashStyle;
        private object m_weight;

        /// <summary>
        /// Initializes a new instance of the "CyPenInfo" class.
        /// </summary>
        /// <param name="lineJoin">LineJoin to use in the pen</param>
        /// <param name="brush">Brush to use in the pen</param>
        /// <param name="startCap">StartCap to use in the pen</param>
        /// <param name="endCap">EndCap to use in the pen</param>
        /// <param name="dashStyle">DashStyle to use in the pen</param>
        /// <param name="weight">Weight to use in the pen</param>
        public CyPenInfo(object lineJoin, object brush, object startCap, object endCap, object dashStyle, object weight)
        {
            this.m_lineJoin = lineJoin;
            this.m_brush = brush;
            this.m_startCap = startCap;
            this.m_endCap = endCap;
            this.m_dashStyle = dashStyle;
            this.m_weight = weight;
        }

        /// <summary>
        /// Creates the pen based on the specified / unspecified properties using a previous
        /// created pen as prototype for the not specified properties.
        /// </summary>
        /// <param name="previousPen">The pen used as prototype to complete the specified properties.</param>
        /// <returns>
        /// A new pen created with the specified / unspecified properties.
        /// If previousPen is null and any of the properties is not specified a null value is
        /// returned otherwise the new pen takes the not specified properties from the previous pen.
        /// For example if lineJoin is not specified, then the new pen takes lineJoin from the previous pen to
        /// build a new one.
        /// </returns>
        public Pen CreatePen(Pen previousPen)
        {
            // Without a prototype pen, every property must be set. Otherwise there is nothing to
            // fill the gaps from.
            if (previousPen == null
                && (m_lineJoin == null || m_brush == null || m_startCap == null || m_endCap == null || m_dashStyle == null || m_weight == null))
            {
                return null;
            }
            else
            {
                /* You could do better with real objects instead of null values but then you would _lose_
                 * the interest of simularing the javascript usage of the primitive "pen" object. */
                LineJoin lineJoin = (m_lineJoin != null) ? ((LineJoin) m_lineJoin) : (previousPen.LineJoin);
                Brush brush = (m_brush != null) ? ((Brush) m_brush) : (previousPen.Brush);
                LineCap startCap = (m_startCap != null) ? ((LineCap) m_startCap) : (previousPen.StartCap);
                LineCap endCap = (m_endCap != null) ? ((LineCap) m_endCap) : (previousPen.EndCap);
                DashStyle dashStyle = (m_dashStyle != null) ? ((DashStyle) m_dashStyle) : (previousPen.DashStyle);
                // Unboxing needs an exact boxed float. A boxed int or double throws
                // InvalidCastException.
                float weight = (m_weight != null) ? ((float) m_weight) : (previousPen.Width);

                // Each call returns a new Pen, and the caller is responsible for disposing it.
                return new Pen(brush, weight) { LineJoin = lineJoin, StartCap = startCap, EndCap = endCap, DashStyle = dashStyle };
            }
        }
    }
}
