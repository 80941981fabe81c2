/*
 * Ellipsis button that opens a folder-browser dialog and stores the chosen folder in SelectedPath.
 * It returns whether a folder was picked.
 */
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// "..." button that picks a folder with a folder-browser dialog.
    /// </summary>
    public class CyEllipsisFolderBrowseButton : CyEllipsisBrowseButton
    {
        public string Description { get; set; }

        protected override bool HandleClick()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = Description ?? string.Empty;
                // The dialog starts at GetLongestExistingPath of SelectedPath, or of DefaultPath
                // when nothing is selected. An empty result leaves the dialog's own default.
                string start = GetLongestExistingPath(string.IsNullOrEmpty(SelectedPath) ? DefaultPath : SelectedPath, CyPathType.DIRECTORY);
                if (!string.IsNullOrEmpty(start))
                {
                    dialog.SelectedPath = start;
                }
                // Only OK changes SelectedPath; any other result returns false.
                if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
                {
                    SelectedPath = dialog.SelectedPath;
                    return true;
                }
            }
            return false;
        }
    }
}
