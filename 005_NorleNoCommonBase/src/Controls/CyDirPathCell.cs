/*
 * Text cell for a DataGridView whose edit control type is CyDirPathEditingControl; while the cell
 * is in edit mode its preferred size comes from a shared editing control instance, otherwise from
 * the normal text-cell sizing.
 */
using System;
using System.Windows.Forms;
using System.Drawing;


namespace NorleNo.Common.Base.Controls
{
    public class CyDirPathCell : DataGridViewTextBoxCell
    {
        /// <summary>
        /// One instance is shared by every cell of this type, and each new cell replaces it.
        /// </summary>
        private static CyDirPathEditingControl m_editingControl;

        public override Type EditType
        {
            get
            {
                return typeof(CyDirPathEditingControl);
            }
        }

        public CyDirPathCell()
            : base()
        {
            m_editingControl = new CyDirPathEditingControl();
        }

        protected override Size GetPreferredSize(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize)
        {
            Size editorSize;

            try
            {
                if (IsInEditMode)
                {
                    editorSize = m_editingControl.Size;
                }
                else
                {
                    editorSize = base.GetPreferredSize(graphics, cellStyle, rowIndex, constraintSize);
                }
            }
            catch
            {
                // Any exception while sizing falls back to the normal text-cell size.
                editorSize = base.GetPreferredSize(graphics, cellStyle, rowIndex, constraintSize);
            }

            return editorSize;
        }
    }
}
