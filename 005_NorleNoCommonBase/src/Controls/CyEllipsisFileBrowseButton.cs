/*
 * Ellipsis button that opens an open-file dialog and stores the chosen file in SelectedPath.
 * HandleClick returns whether a file was picked.
 */
using System.IO;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// "..." button that picks a file with an open-file dialog.
    /// </summary>
    public class CyEllipsisFileBrowseButton : CyEllipsisBrowseButton
    {
        public string Filter { get; set; }
        public string Title { get; set; }

        protected override bool HandleClick()
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                // A null Filter or Title reaches the dialog as an empty string.
                dialog.Filter = Filter ?? string.Empty;
                dialog.Title = Title ?? string.Empty;
                // The dialog starts in the folder GetLongestExistingPath gives for SelectedPath,
                // or for DefaultPath when nothing is selected. An empty result leaves the dialog
                // at its own default folder.
                string start = GetLongestExistingPath(string.IsNullOrEmpty(SelectedPath) ? DefaultPath : SelectedPath, CyPathType.DIRECTORY);
                if (!string.IsNullOrEmpty(start))
                {
                    dialog.InitialDirectory = start;
                }
                if (!string.IsNullOrEmpty(SelectedPath))
                {
                    // The current file name is offered in the dialog's name box.
                    dialog.FileName = Path.GetFileName(SelectedPath);
                }
                // Cancel leaves SelectedPath unchanged and returns false.
                if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
                {
                    SelectedPath = dialog.FileName;
                    return true;
                }
            }
            return false;
        }
    }
}
