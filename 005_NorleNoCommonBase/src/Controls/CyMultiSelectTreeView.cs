/*
 * Builds a multi-row-selection tree on the base tree's internal table. The constructor passes a
 * table with a multi-row selector to the base and subscribes to that selection's changing and
 * changed events. The two handlers map selected table rows to tree nodes and raise
 * BeforeMultiSelect, whose Cancel flag is copied back to the table's args, and AfterMultiSelect.
 * Most members cast InternalTable back to that table type, so they depend on the table the
 * constructor supplied. Handler add and remove go through one lock object, and raising is
 * delegated to CyBasic.RaiseEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    public class CyMultiSelectTreeView : CyTreeView
    {
        /*
         * Description: The treeview entry used to raise (after) when 
         * any node get selected
         */
        private event EventHandler<CyMultiSelectTreeViewEventArgs> m_afterSelect;

        /*
         * Description: The treeview entry used to raise (before) when 
         * any node get selected
         */
        private event EventHandler<CyMultiSelectTreeViewCancelEventArgs> m_beforeSelect;

        /// <summary>
        /// Both accessors take m_lock, so concurrent subscribe and unsubscribe calls on this event
        /// are serialized.
        /// </summary>
        public new event EventHandler<CyMultiSelectTreeViewEventArgs> AfterMultiSelect
        {
            add
            {
                lock (m_lock)
                {
                    m_afterSelect += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_afterSelect -= value;
                }
            }
        }

        public new event EventHandler<CyMultiSelectTreeViewCancelEventArgs> BeforeMultiSelect
        {
            add
            {
                lock (m_lock)
                {
                    m_beforeSelect += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_beforeSelect -= value;
                }
            }
        }

        /// <summary>
        /// The getter always returns false and any assigned value is discarded.
        /// </summary>
        public new bool FocusWhenSelectedNodeChanged { get { return false; } set { } }

        /// <summary>
        /// The getter is an iterator, so the selection is read when the result is enumerated, not
        /// when the property is read. Nodes come out in SelectedItems order.
        /// </summary>
        public IEnumerable<CyTreeNode> SelectedNodes
        {
            get
            {
                CyTableView<CyTableViewMultiRowSelector> table = (CyTableView<CyTableViewMultiRowSelector>)InternalTable;
                foreach (CyTableViewRow row in table.Selection.SelectedItems)
                {
                    CyTreeNode node = CyTreeView.GetNodeFrom(row);
                    yield return node;
                }
            }
            // Nodes that have no matching row, where GetRowFrom returns null, are skipped
            // silently.
            set
            {
                CyTableView<CyTableViewMultiRowSelector> table = (CyTableView<CyTableViewMultiRowSelector>)InternalTable;

                List<CyTableViewRow> rows = new List<CyTableViewRow>();
                foreach (CyTreeNode node in value)
                {
                    CyTableViewRow row = CyTreeView.GetRowFrom(node);
                    if (null != row)
                    {
                        rows.Add(row);
                    }
                }

                // Example: assigning nodes A and B where only A has a row gives rows = [rowA]. The
                // current cell becomes rowA's first cell and the selection is replaced by rowA
                // alone. An empty result clears the current cell to null.
                table.CurrentCell = rows.Count > 0 ? rows[0].Cells[0] : null;
                table.Selection.ReplaceSelectedItems(rows);
            }
        }

        public int SelectedNodesCount
        {
            get
            {
                CyTableView<CyTableViewMultiRowSelector> table = (CyTableView<CyTableViewMultiRowSelector>)InternalTable;
                return table.Selection.Count;
            }
        }


        /// <summary>
        /// Shared by the add and remove accessors of both events. Field initializers run before the
        /// constructor body, so the lock exists before any handler can be added.
        /// </summary>
        private readonly object m_lock = new object();


        #region CyMultiSelectTreeView APIs

        public CyMultiSelectTreeView()
            : base(new CyTableView<CyTableViewMultiRowSelector>())
        {
            CyTableView<CyTableViewMultiRowSelector> table = (CyTableView<CyTableViewMultiRowSelector>)InternalTable;
            table.Selection.SelectionChanging += new EventHandler<CyTableViewMultiSelectionCancelEventArgs<CyTableViewRow>>(Selection_SelectionChanging);
            table.Selection.SelectionChanged += new EventHandler<CyTableViewMultiSelectionEventArgs<CyTableViewRow>>(Selection_SelectionChanged);
        }

        /// <summary>
        /// Each `-=` builds a new delegate from the same method and target. Such delegates compare
        /// equal, so this removes the handlers that the constructor attached.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                CyTableView<CyTableViewMultiRowSelector> table = (CyTableView<CyTableViewMultiRowSelector>)InternalTable;
                table.Selection.SelectionChanging -= new EventHandler<CyTableViewMultiSelectionCancelEventArgs<CyTableViewRow>>(Selection_SelectionChanging);
                table.Selection.SelectionChanged -= new EventHandler<CyTableViewMultiSelectionEventArgs<CyTableViewRow>>(Selection_SelectionChanged);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns the node of the first row in SelectedItems, or null when nothing is selected.
        /// </summary>
        protected override internal CyTreeNode SelectedNodeGetter()
        {
            CyTableView<CyTableViewMultiRowSelector> table = (CyTableView<CyTableViewMultiRowSelector>)InternalTable;
            using (IEnumerator<CyTableViewRow> itor = table.Selection.SelectedItems.GetEnumerator())
            {
                if (itor.MoveNext())
                {
                    CyTableViewRow row = itor.Current;
                    return CyTreeView.GetNodeFrom(row);
                }
            }
            return null;
        }

        public void SelectAll()
        {
            CyTableView<CyTableViewMultiRowSelector> table = (CyTableView<CyTableViewMultiRowSelector>)InternalTable;
            table.Selection.SelectAll();
        }
        #endregion


        #region CyMultiSelectTreeView message handlers

        /// <summary>
        /// Converts the rows in the new selection into nodes and passes them on with their count.
        /// The action is always Unknown.
        /// </summary>
        private void Selection_SelectionChanged(object sender, CyTableViewMultiSelectionEventArgs<CyTableViewRow> e)
        {
            List<CyTreeNode> currentSelectedTreeNodes = new List<CyTreeNode>();
            foreach (CyTableViewRow row in e.CurrentSelectedItems)
            {
                currentSelectedTreeNodes.Add(CyTreeView.GetNodeFrom(row));
            }
            
            CyMultiSelectTreeViewEventArgs eep = new CyMultiSelectTreeViewEventArgs(currentSelectedTreeNodes, currentSelectedTreeNodes.Count, CyTreeViewAction.Unknown);
            this.OnAfterSelect(eep);
        }

        /// <summary>
        /// The node list is built from the selection as it stands before the change, not from the
        /// proposed items.
        /// </summary>
        private void Selection_SelectionChanging(object sender, CyTableViewMultiSelectionCancelEventArgs<CyTableViewRow> e)
        {
            List<CyTreeNode> preselectedTreeNodes = new List<CyTreeNode>();
            CyTableView<CyTableViewMultiRowSelector> table = (CyTableView<CyTableViewMultiRowSelector>)InternalTable;
            foreach (CyTableViewRow row in table.Selection.SelectedItems)
            {
                preselectedTreeNodes.Add(CyTreeView.GetNodeFrom(row));
            }

            // Passing e.Cancel in keeps a cancel that an earlier subscriber set on the table's
            // args. Copying ecep.Cancel back afterwards returns this event's decision to the
            // table.
            CyMultiSelectTreeViewCancelEventArgs ecep = new CyMultiSelectTreeViewCancelEventArgs(preselectedTreeNodes, preselectedTreeNodes.Count, e.Cancel, CyTreeViewAction.Unknown);
            this.OnBeforeSelect(ecep);
            e.Cancel = ecep.Cancel;
        }
        #endregion


        #region CyMultiSelectTreeView callback methods

        /// <summary>
        /// Raises from the private field, so overriders that skip the base call suppress the event.
        /// </summary>
        protected virtual void OnAfterSelect(CyMultiSelectTreeViewEventArgs e)
        {
            CyBasic.RaiseEvent(m_afterSelect, this, e);
        }

        protected virtual void OnBeforeSelect(CyMultiSelectTreeViewCancelEventArgs e)
        {
            CyBasic.RaiseEvent(m_beforeSelect, this, e);
        }
        #endregion
    }
}
