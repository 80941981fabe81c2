/*
 * A grid text cell for file paths whose Filter lives on one static CyFilePathEditingControl shared
 * by all instances, so the value last set through any cell applies to every cell. The constructor
 * that takes a filter replaces that shared control. The parameterless constructor creates one only
 * when none exists. While editing, the preferred size comes from the shared control.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;

namespace NorleNo.Common.Base.Controls
{
    public class CyFilePathCell : DataGridViewTextBoxCell
    {
        #region Properties

        /// <summary>
        /// Static, so all file path cells share one editing control and its Filter; creating a cell
        /// with a filter replaces it.
        /// </summary>
        static CyFilePathEditingControl m_editingControl;

        /// <summary>
        /// Both constructors make sure the shared control exists before this property can touch it.
        /// </summary>
        public string Filter
        {
            get { return m_editingControl.Filter; }
            set { m_editingControl.Filter = value; }
        }

        /// <summary>
        /// Gets the type of the cell's editing control.
        /// </summary>
        public override Type EditType
        {
            get
            {
                return typeof(CyFilePathEditingControl);
            }
        }

        #endregion

         #region Constructor

        /// <summary>
        /// Always replaces the shared control, so a Filter set earlier through another cell is
        /// lost.
        /// </summary>
        public CyFilePathCell(string fileBrowseFilter)
        {
            m_editingControl = new CyFilePathEditingControl();
            Filter = fileBrowseFilter;
        }

        /// <summary>
        /// Reuses any existing shared control, keeping its Filter.
        /// </summary>
        public CyFilePathCell()
        {
            if (m_editingControl == null)
                m_editingControl = new CyFilePathEditingControl();
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Any exception while reading edit-mode state or the control's size falls back to the base
        /// size.
        /// </summary>
        protected override Size GetPreferredSize(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize)
        {
            Size s;
            try
            {
                if (this.IsInEditMode)
                {
                    s = m_editingControl.Size;
                }
                else
                {
                    s = base.GetPreferredSize(graphics, cellStyle, rowIndex, constraintSize);
                }
            }
            catch
            {
                s = base.GetPreferredSize(graphics, cellStyle, rowIndex, constraintSize);
            }
            return s;
        }

        #endregion
    }
}
