/*
 * Mouse event arguments that also carry the table view's hit-test result, so a handler such as the
 * navigator's OnMouseClick can see which cell, row or header was under the pointer along with the
 * button and position.
 */
namespace NorleNo.Common.Base.Controls
{
    using System.Windows.Forms;

    public class CyTableViewMouseEventArgs : MouseEventArgs
    {
        private CyTableViewBase.CyHitTestInfo m_info;
        public CyTableViewBase.CyHitTestInfo Info { get { return m_info; } }

        public CyTableViewMouseEventArgs(CyTableViewBase.CyHitTestInfo info,
                                         MouseButtons button, 
                                         int clicks, 
                                         int x, 
                                         int y, 
                                         int delta)
                                         : base(button, clicks, x, y, delta)
        {
            m_info = info;
        }
    }
}
