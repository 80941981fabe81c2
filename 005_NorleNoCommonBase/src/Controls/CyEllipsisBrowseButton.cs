using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Base for "..." buttons: subclasses do the browsing in HandleClick, and Selected is raised
    /// with SelectedPath only when that returns true.
    /// </summary>
    [ToolboxBitmap(typeof(Button))]
    [ToolboxItem(true)]
    /// <summary>
    /// Defines a standard button for requesting a file browse in PrivoNo Designer. The designing classes inheriting thisclass
    /// will need to implement the desired tokens for accessing each tools browse resources.
    /// </summary>
    public abstract class CyEllipsisBrowseButton : CyButton
    {
        #region Declarations

        /// <summary>
        /// Defines the types of paths that are operated on
        /// </summary>
        protected enum CyPathType
        {
            /// <summary>
            /// A single file's path
            /// </summary>
            FILE,
            /// <summary>
            /// A directory's path
            /// </summary>
            DIRECTORY,
        }

        private static readonly System.Drawing.Size EllipsisButtonSize = new System.Drawing.Size(28,28);

        protected readonly object m_lock = new object();
        /// <summary>
        /// Backing delegate for Selected; it is changed only under m_lock so concurrent add and
        /// remove calls do not lose handlers.
        /// </summary>
        private event EventHandler<CySelectedEventArgs> m_selectedEvent = null;

        #endregion

        #region Events

        public event EventHandler<CySelectedEventArgs> Selected
        {
            add
            {
                lock (m_lock)
                {
                    m_selectedEvent += value;
                }
            }

            remove
            {
                lock (m_lock)
                {
                    m_selectedEvent -= value;
                }
            }
        }

        #endregion

        #region Properties

        public string SelectedPath { get; set; }
        [Browsable(false)]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }
        
        public string DefaultPath { get; set; }

        #endregion

        #region Construction

        protected CyEllipsisBrowseButton()
            : base()
        {
            // Overrides the 100x28 size set by the CyButton constructor, which runs first, giving
            // a square 28x28 ellipsis button.
            Size = EllipsisButtonSize;
            Text = "...";
        }

        #endregion

        #region Event Raising

        protected virtual void OnSelected(CySelectedEventArgs e)
        {
            CyBasic.RaiseEvent(m_selectedEvent, this, e);
        }

        #endregion

        #region Event Overrides

        protected override void OnClick(EventArgs e)
        {
            // Selected is raised before the base Click handlers run, and only on a successful
            // browse; a cancelled browse still raises Click.
            if (HandleClick())
            {
                OnSelected(new CySelectedEventArgs(SelectedPath));
            }

            base.OnClick(e);
        }

        #endregion

        #region Abstractions

        /// <summary>
        /// Handle the directory tree navigation for the type of path that is supported
        /// </summary>
        /// <returns>whether or not the navigation was successful</returns>
        protected abstract bool HandleClick();

        #endregion

        #region Helpers

        /// <summary>
        /// Prunes the provided path to the longest existing path.
        /// Paths are validated with respect to whether they are of the same type as the provided path. (e.g. file vs directory)
        /// </summary>
        /// <param name="initPath">the path to prune if necessary</param>
        /// <returns>the longest existing path or string.Empty if none exist</returns>
        protected static string GetLongestExistingPath(string initPath, CyPathType type)
        {
            // Null input is treated as empty, so the method returns an empty string rather than
            // throwing.
            string fullPath = initPath == null ? string.Empty : initPath.Trim();
            // Trailing separators are trimmed so that "C:\a\b\" becomes "C:\a\b", and the first
            // climb then reaches "C:\a" rather than stopping on "C:\a\b".
            fullPath = fullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            
            // If a valid path, determine longest existing ancestry.
            if (CyDirectory.IsValidPath(fullPath).IsOk)
            {
                // Each pass climbs one level, for example "C:\a\b\x.txt" to "C:\a\b" to "C:\a".
                // The loop stops on the first existing entry of the requested type, or when the
                // path runs out.
                while (!string.IsNullOrEmpty(fullPath))
                {
                    // For files, stop on an existing file
                    if (type == CyPathType.FILE)
                    {
                        CyErr err;
                        if (CyFile.Exists(fullPath, out err))
                        {
                            break;
                        }
                    }

                    // For directories, force to end on a directory
                    else if (type == CyPathType.DIRECTORY)
                    {
                        CyErr err;
                        if (CyDirectory.Exists(fullPath, out err))
                        {
                            break;
                        }
                    }

                    // Navigate up, as it is not a valid path to do browsing of the type supplied.
                    fullPath = Path.GetDirectoryName(fullPath);
                }
            }

            // The path was a filesystem bookmark of some sort (e.g. network, search folder, etc.)
            // or invalid characters.
            else
            {
                fullPath = string.Empty;
            }
            
            return fullPath;
        }

        #endregion

    }
}
