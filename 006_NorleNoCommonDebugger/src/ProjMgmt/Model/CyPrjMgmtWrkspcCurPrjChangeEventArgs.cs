using System;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Raised when the workspace's current project changes; either project may be null.
    /// </summary>
    public class CyPrjMgmtWrkspcCurPrjChangeEventArgs : EventArgs
    {
        public CyPrjMgmtWrkspcCurPrjChangeEventArgs(CyPrjMgmtProject oldProject, CyPrjMgmtProject newProject)
        {
            OldProject = oldProject;
            NewProject = newProject;
        }

        public CyPrjMgmtProject OldProject { get; private set; }
        public CyPrjMgmtProject NewProject { get; private set; }
    }
}
