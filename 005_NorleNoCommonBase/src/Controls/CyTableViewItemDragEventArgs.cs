namespace NorleNo.Common.Base.Controls {
    using System;
    using System.Drawing.Design;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using System.Windows.Forms.VisualStyles;
    using System.ComponentModel.Design.Serialization;

    /// <summary>
    /// Event arguments used by the CyTableViewBase.ItemDrag Event. Carries the CyHitTestInfo as well as information on which mouse button caused the event.
    /// </summary>
    public class CyTableViewItemDragEventArgs : EventArgs {
        private MouseButtons m_button;
        private CyTableViewBase.CyHitTestInfo m_info;
        /// <summary>
        /// Stores the button which was used to drag.
        /// </summary>
        public System.Windows.Forms.MouseButtons Button {
            get {
                return m_button;
            }
            private set {
                m_button = value;
            }
        }

        /// <summary>
        /// Stores the hit test information that was calculated when the user started the drag gesture.
        /// </summary>
        public CyTableViewBase.CyHitTestInfo Info {
            get {
                return m_info;
            }
            private set {
                m_info = value;
            }
        }

        /// <summary>
        /// Instantiates a new argument which will typically be used by the table view when raising the ItemDrag event.
        /// </summary>
        public CyTableViewItemDragEventArgs(MouseButtons button, CyTableViewBase.CyHitTestInfo info) {
            // Both values are set only here through private setters, so the arguments never change
            // after the event is created.
            Button = button;
            Info = info;
        }  
    }
}
