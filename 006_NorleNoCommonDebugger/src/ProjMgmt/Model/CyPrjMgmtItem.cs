using System.IO;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// One file of a project, by its full path.
    /// </summary>
    public class CyPrjMgmtItem
    {
        public CyPrjMgmtItem(string virtualName)
        {
            VirtualName = virtualName;
        }

        /// <summary>
        /// The file's full path.
        /// </summary>
        public string VirtualName { get; private set; }

        /// <summary>
        /// The folder that holds the file.
        /// </summary>
        public string VirtualDirectoryName
        {
            get { return Path.GetDirectoryName(VirtualName); }
        }
    }
}
