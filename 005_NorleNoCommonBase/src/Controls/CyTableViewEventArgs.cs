/*
 * Event data carrying one hit-test result from CyTableViewBase, set at construction and read-only
 * afterwards.
 */
using System;

namespace NorleNo.Common.Base.Controls
{
    public class CyTableViewEventArgs : EventArgs
    {
        private CyTableViewBase.CyHitTestInfo m_info;

        public CyTableViewBase.CyHitTestInfo Info { get { return m_info; } }

        public CyTableViewEventArgs(CyTableViewBase.CyHitTestInfo info)
        {
            m_info = info;
        }
    }
}
