/*
 * Event data carrying one path string, fixed at construction and read back through Selected.
 */
using System;

namespace NorleNo.Common.Base.Controls
{
    public class CySelectedEventArgs : EventArgs
    {
        string m_path;
        public string Selected
        {
            get { return m_path; }
        }
        public CySelectedEventArgs(string path)
        {
            m_path = path;
        }
    }
}
