using System.ComponentModel;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Cancellable event data carrying the hit-test result for the clicked table element; setting
    /// Cancel lets a handler stop the default action.
    /// </summary>
    public class CyTableViewCancelableEventArgs : CancelEventArgs
    {
        // The information for the area the mouse was clicked
        private CyTableViewBase.CyHitTestInfo m_info;

        // Gets the hit info for the element that was clicked
        public CyTableViewBase.CyHitTestInfo Info
        {
            get
            {
                return m_info;
            }
        }

        // Constructor to initialize the data members
        public CyTableViewCancelableEventArgs(CyTableViewBase.CyHitTestInfo info)
            : base()
        { 
            m_info = info;
        }
    }
}
