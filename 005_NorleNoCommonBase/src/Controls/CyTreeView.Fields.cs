namespace NorleNo.Common.Base.Controls
{
    partial class CyTreeView
    {
        /// <summary>
        /// Selects which nodes show check boxes. Changing CheckBoxes makes every node refresh its
        /// display.
        /// </summary>
        public enum CheckBoxDisplay
        {
            /// <summary>
            /// Check boxes are displayed on all nodes in the tree view control.
            /// </summary>
            SHOW_ALL = 0,

            /// <summary>
            /// Check boxes are not displayed on any nodes in the tree view control.
            /// </summary>
            SHOW_NONE = 1,

            /// <summary>
            /// Check boxes are displayed on all nodes who have been explicitly set to display in the CyTreeNode.
            /// </summary>
            NODE_SETTABLE = 2
        }
    }
}
