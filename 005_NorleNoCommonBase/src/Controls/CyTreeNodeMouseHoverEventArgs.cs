/*
 * Event data carrying one CyTreeNode, set only through the constructor because the setter is
 * private; a null argument is stored as is.
 */
using System;

namespace NorleNo.Common.Base.Controls
{
    public class CyTreeNodeMouseHoverEventArgs :
        EventArgs
    {
        #region Properties
        #region Node

        private CyTreeNode node;
        public CyTreeNode Node
        {
            get { return node; }
            private set { node = value; }
        }

        #endregion
        #endregion

        #region IntializeComponents
        public CyTreeNodeMouseHoverEventArgs(CyTreeNode node)
        {
            Node = node;
        }
        #endregion
    }
}
