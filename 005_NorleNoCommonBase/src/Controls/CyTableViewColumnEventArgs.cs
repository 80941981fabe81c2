/*
 * Event arguments that carry a single CyTableViewColumn, fixed when the arguments are created and
 * exposed read-only.
 */
using System;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Base.Controls
{
    public class CyTableViewColumnEventArgs : EventArgs
    {
        private CyTableViewColumn m_column;
        public CyTableViewColumn Column { get { return m_column; } }
        public CyTableViewColumnEventArgs(CyTableViewColumn column)
        {
            m_column = column;
        }
    }
}
