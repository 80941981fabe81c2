using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Extension methods that reach into PropertyGrid internals through reflection, so they depend
    /// on private member names of the Windows Forms implementation.
    /// </summary>
    public static class PropertyGridExtensions
    {
        /// <summary>
        /// return an iterator for all the grid items
        /// </summary>
        /// <param name="grid"></param>
        /// <returns></returns>
        public static IEnumerable<GridItem> EnumerateAllItems(this PropertyGrid grid)
        {
            if (grid != null)
            {
                // Starts from the selected item and climbs to the top; a grid with nothing
                // selected makes this null and nothing is returned.
                GridItem root = grid.SelectedGridItem;
                while (root != null && root.Parent != null)
                {
                    root = root.Parent;
                }
                // Walks the whole tree from the root, so every item is returned whatever item is
                // currently selected.
                foreach (var item in root.EnumerateAllItems())
                    yield return item;
            }
        }

        /// <summary>
        /// return an iterator for all the grid items
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static IEnumerable<GridItem> EnumerateAllItems(this GridItem item)
        {
            if (item != null)
            {
                // Depth-first pre-order: a parent is yielded before its children.
                yield return item;
                foreach (GridItem subItem in item.GridItems)
                {
                    foreach (var i in subItem.EnumerateAllItems())
                        yield return i;
                }
            }
        }

        #region AdjustDescriptionArea

        //------------------------------------------------
        // Resizes the description area of a property grid.
        public static void ChangeDescriptionHeight(this PropertyGrid grid, int height)
        {
            if (null != grid)
            {
                foreach (Control ctrl in grid.Controls)
                {
                    // The description panel is a private type, so it is matched by type name only.
                    if (ctrl.GetType().Name == "DocComment")
                    {
                        // Setting the base class's private userSized flag keeps the grid from
                        // resetting the panel height on its next layout pass.
                        FieldInfo fi = ctrl.GetType().BaseType.GetField("userSized", BindingFlags.NonPublic | BindingFlags.Instance);
                        fi.SetValue(ctrl, true);

                        ctrl.Height = height;

                        // Only the first matching panel is resized.
                        break;
                    }
                }
            }
        }
        #endregion AdjustDescriptionArea

        #region LabelColumnWidth
        /// <summary>
        /// Returns the width of the L column 
        /// Throws System.Exception
        /// </summary>
        /// <param name="grid">The grid.</param>
        /// <returns></returns>
        public static int GetLabelColumnWidth(this PropertyGrid grid)
        {
            if (grid == null)
            {
                throw new ArgumentNullException("grid");
            }
            // Reads the private gridView field; if the field is absent, fi is null and GetValue
            // throws NullReferenceException rather than the exceptions below.
            FieldInfo fi = grid.GetType().GetField("gridView", BindingFlags.Instance | BindingFlags.NonPublic);
            Control ctrl = (Control)fi.GetValue(grid);
            if (ctrl == null)
            {
                throw new Exception("unable to access gridView");
            }
            FieldInfo wi = ctrl.GetType().GetField("labelWidth", BindingFlags.Instance | BindingFlags.NonPublic);
            if (wi == null)
            {
                throw new Exception("unable to access labelWidth");
            }
            // labelWidth is unboxed as int, so a field of any other type throws
            // InvalidCastException.
            return (int)wi.GetValue(ctrl);
        }

        /// <summary>
        /// Attempts to sets the label column width.
        /// </summary>
        /// <param name="grid">The grid.</param>
        /// <param name="width">The width.</param>
        public static void SetLabelColumnWidth(this PropertyGrid grid, int width)
        {
            // Unlike the getter, every missing piece here is a silent no-op rather than an
            // exception.
            if (grid == null)
            {
                return;
            }
            FieldInfo fi = grid.GetType().GetField("gridView", BindingFlags.Instance | BindingFlags.NonPublic);
            if (fi == null)
            {
                return;
            }
            Control ctrl = fi.GetValue(grid) as Control;
            if (ctrl == null)
            {
                return;
            }
            MethodInfo mi = ctrl.GetType().GetMethod("MoveSplitterTo", BindingFlags.Instance | BindingFlags.NonPublic);
            if (mi == null)
            {
                return;
            }

            // MoveSplitterTo takes a single int, the new label column width.
            mi.Invoke(ctrl, new object[] { width });
        }
        #endregion LabelColumnWidth
    }
}
