/*
 * Supplies a column filter header cell whose control is a combo box listing the column's distinct
 * values. Each time the list drops down, it is rebuilt from the grid's current filter options.
 * Choosing an entry passes its text to UpdateFilter, while the All entry passes null.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Base.Controls
{
    public class CyComboBoxFilterHeaderCell : CyFilterDataGridView.CyFilterHeaderCell
    {

        public override void ClearFilter()
        {
            // The flag makes the selection-changed handler ignore the changes caused by resetting
            // the box.
            m_clearingFilter = true;
            m_box.SelectedItem = null;
            m_box.SelectedText = string.Empty;
            m_clearingFilter = false;
        }

        private bool m_clearingFilter;
        private ComboBox m_box;
        public CyComboBoxFilterHeaderCell()
        {
            m_box = new ComboBox();
            m_box.BackColor = Color.LightYellow;
            m_box.DropDown += new EventHandler(m_box_DropDown);
            m_box.SelectedValueChanged += new EventHandler(m_box_SelectedValueChanged);
            base.FilterControl = m_box;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removing a newly built delegate works because delegates with the same target and
                // method compare equal.
                m_box.DropDown -= new EventHandler(m_box_DropDown);
                m_box.SelectedValueChanged -= new EventHandler(m_box_SelectedValueChanged);
            }
            base.Dispose(disposing);
        }

        private void m_box_SelectedValueChanged(object sender, EventArgs e)
        {
            if (!m_clearingFilter)
            {
                if (m_box.SelectedItem.ToString() == MiroVikResources.All)
                {
                    UpdateFilter(null);
                }
                else
                    UpdateFilter(m_box.SelectedItem.ToString());
            }
        }

        /// <summary>
        /// Rebuilds the list every time it opens: the All entry first, then the distinct non-empty
        /// options in sorted order. Options "b", "", "a", "b" give All, a, b.
        /// </summary>
        private void m_box_DropDown(object sender, EventArgs e)
        {
            m_box.Items.Clear();
            m_box.Items.Add(MiroVikResources.All);
            CyVector<string> strlist = new CyVector<string>();
            foreach (string str in base.FilterDataGridView.GetFilterOptions(base.ColumnIndex))
            {
                if (!string.IsNullOrEmpty(str) && !strlist.Contains(str))
                {
                    strlist.Add(str);
                }
            }
            string[] ary = strlist.ToArray();
            System.Array.Sort<string>(ary);
            m_box.Items.AddRange(ary);
        }
    }
}
