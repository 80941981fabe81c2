/*
 * A header cell with a 24-pixel multiline text box whose every text change goes through
 * UpdateFilter, so typing filters at once and emptying the box clears the column's filter.
 * ClearFilter empties the box with m_clearingFilter set, so that change is not sent back, because
 * the grid itself clears the filters in ClearAllFilters.
 */
using System;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    public class CyTextBoxFilterHeaderCell : CyFilterDataGridView.CyFilterHeaderCell
    {
        private bool m_clearingFilter;
        private TextBox m_box;

        public override void ClearFilter()
        {
            m_clearingFilter = true;
            m_box.Text = string.Empty;
            m_clearingFilter = false;
        }

        public CyTextBoxFilterHeaderCell()
        {
            m_box = new TextBox();
            m_box.Multiline = true;
            m_box.Height = 24;
            m_box.BackColor = System.Drawing.Color.LightYellow;
            m_box.TextChanged += m_box_TextChanged;
            FilterControl = m_box;
        }

        private void m_box_TextChanged(object sender, EventArgs e)
        {
            if (!m_clearingFilter)
            {
                UpdateFilter(m_box.Text);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_box.TextChanged -= m_box_TextChanged;
            }
            base.Dispose(disposing);
        }

    }
}
