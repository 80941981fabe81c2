using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Event data listing notice sources that could not be found; the list is passed on as given,
    /// not copied.
    /// </summary>
    public class CyNoticeSourcesEventArgs : EventArgs
    {
        // The list of notices source error
        private List<CyDocLoc> m_errorSources;

        // A list of the notices with sources that do not exists
        public List<CyDocLoc> DocErrorSources
        {
            get
            {
                return m_errorSources;
            }
        }

        public CyNoticeSourcesEventArgs(List<CyDocLoc> errorSources)
        {
            m_errorSources = errorSources;
        }
    }
}
