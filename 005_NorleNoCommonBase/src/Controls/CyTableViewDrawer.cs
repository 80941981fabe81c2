using System.Collections.Generic;
using System.Drawing;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Draws the header cells of one frozen coordinate system of a table, with the colours and
    /// font the table passes down.
    /// </summary>
    internal class CyTableViewDrawer
    {
        private readonly CyTableViewBase m_table;
        private readonly CyTableViewBase.CyCoordinateSystem m_system;

        public CyTableViewDrawer(CyTableViewBase table, CyTableViewBase.CyCoordinateSystem system)
        {
            m_table = table;
            m_system = system;
        }

        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
        public Font Font { get; set; }

        public void Draw(Graphics g, Dictionary<CyTableViewBase.CyCoordinateSystem, CyTableViewBase.CyCoordinateData> data)
        {
            m_table.DrawHeaders(g, data, m_system);
        }
    }
}
