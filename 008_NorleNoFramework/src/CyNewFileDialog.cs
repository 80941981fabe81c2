using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    /// <summary>
    /// File > New > File: lists the file templates the plug-ins registered; OK opens a new file
    /// from the chosen template.
    /// </summary>
    public class CyNewFileDialog : Form
    {
        private readonly NorleNoFramework m_framework;
        private readonly ListView m_list = new ListView { Dock = DockStyle.Fill, View = View.List, MultiSelect = false };

        public CyNewFileDialog(NorleNoFramework framework)
        {
            m_framework = framework;
            Text = "New File";
            Size = new Size(450, 320);
            StartPosition = FormStartPosition.CenterParent;
            Button ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            Controls.Add(m_list);
            Controls.Add(ok);
            AcceptButton = ok;
        }

        public void AddFileTemplate(ICyListViewItem template)
        {
            m_list.Items.Add(new ListViewItem(template.IconCaption) { Tag = template, ToolTipText = template.Description });
        }

        /// <summary>
        /// Called once the dialog is closed, so that the new document is not shown while the modal
        /// dialog is still closing and takes the keyboard as an opened one does.
        /// </summary>
        public void OpenChosenTemplate()
        {
            if (DialogResult == DialogResult.OK && m_list.SelectedItems.Count > 0)
            {
                ICyListViewItem template = (ICyListViewItem)m_list.SelectedItems[0].Tag;
                foreach (ICyEditorFactory factory in m_framework)
                {
                    ICyDocument doc;
                    CyErr err;
                    if (factory.NewFileFromTemplate(template.NameTemplate, template.FileTemplate, out doc, out err) && doc != null)
                    {
                        doc.ShowDoc(true);
                        break;
                    }
                }
            }
        }
    }
}
