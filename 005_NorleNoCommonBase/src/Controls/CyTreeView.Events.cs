/*
 * Declares delegate types for testing tree nodes and making their id strings.
 */
namespace NorleNo.Common.Base.Controls
{
    partial class CyTreeView
    {
        public delegate bool CyFindDelegate(CyTreeNode node);

        /// <summary>
        /// The constructor's default MakeId returns the node's FullPath.
        /// </summary>
        public delegate string MakeUniqueIdDelegate(CyTreeNode node);
    }
}
