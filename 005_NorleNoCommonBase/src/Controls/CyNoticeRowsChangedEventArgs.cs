/*
 * Event data for a change in the rows of a notice view. It carries the row sources before and
 * after the change, plus a status message with details.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base.Controls
{
    public class CyNoticeRowsChangedEventArgs : EventArgs
    {
        private List<CyDocLoc> m_currentRowSources;
        /// <summary>
        /// Returns the same list instance that was passed to the constructor. Changes made through
        /// it are seen by every holder of that list.
        /// </summary>
        public List<CyDocLoc> CurrentRowSources
        {
            get
            {
                return m_currentRowSources;
            }
        }

        private List<CyDocLoc> m_prevRowSources;
        public List<CyDocLoc> PreviousRowSources
        {
            get
            {
                return m_prevRowSources;
            }

        }

        private CyStsMsg m_detailsMsg;
        public CyStsMsg DetailsMsg
        {
            get
            {
                return m_detailsMsg;
            }
        }

        /// <summary>
        /// Arguments are stored exactly as given, with no null checks and no copies.
        /// </summary>
        public CyNoticeRowsChangedEventArgs(List<CyDocLoc> currentRowSources, List<CyDocLoc> prevRowSources, CyStsMsg detailsMsg)
        {
            m_currentRowSources = currentRowSources;
            m_prevRowSources = prevRowSources;
            m_detailsMsg = detailsMsg;
        }
    }
}
