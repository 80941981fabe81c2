using System;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// What a search looks for and how, as in the Find and Replace window.
    /// </summary>
    [Serializable]
    public class CyAutoFwkFindInfo : MarshalByRefObject
    {
        public override object InitializeLifetimeService() { return null; }

        public string FindWhat { get; set; }
        public string ReplaceWith { get; set; }
        public bool MatchCase { get; set; }
        public bool MatchWholeWord { get; set; }
        public bool SearchUp { get; set; }
        public bool UseWildcards { get; set; }
        public bool UseRegularExpressions { get; set; }
        /// <summary>
        /// The folder searched with CyAutoFwkFindLookIn.Folder, and whether its sub-folders are.
        /// </summary>
        public string Folder { get; set; }
        public bool IncludeSubFolders { get; set; }
    }
}
