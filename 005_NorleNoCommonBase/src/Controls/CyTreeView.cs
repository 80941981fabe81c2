using System;

namespace NorleNo.Common.Base.Controls
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;

    /// <exclude/>
    [DebuggerDisplay("Nodes.Count={Nodes.Count}")]
    public partial class CyTreeView : Control
    {
        private CyTableViewBase m_tv;
        private int m_numBeginUpdatesCalled;
        private CheckBoxDisplay m_checkBoxesDisplayed = CheckBoxDisplay.SHOW_NONE;
        private bool m_hotTracking;
        private int m_itemHeight = 18;
        private bool m_fullRowSelect;
        private int m_imageIndex = -1;
        private string m_imageKey;
        private CyTreeNodeCellComparer m_cellComparer;
        private bool m_sortNeeded;
        private bool m_nodeInitiatedEnd;
        private readonly object m_lock = new object();
        private bool m_editWasValidated;

        #region Events

        #region Hidden Events

        // ItemDrag
        private event EventHandler<CyTreeViewItemDragEventArgs> m_itemDrag;

        /// <summary>
        /// Occurs when the user begins dragging a node.
        /// </summary>
        public event EventHandler<CyTreeViewItemDragEventArgs> ItemDrag
        {
            add { m_itemDrag += value; }
            remove { m_itemDrag -= value; }
        }

        // ContextMenuRequested
        private event EventHandler<CyTreeNodeMouseClickEventArgs> m_contextMenuRequested;

        /// <summary>
        /// Occurs when the node control's context menu is triggered (such as right clicking on the node control)
        /// </summary>
        public event EventHandler<CyTreeNodeMouseClickEventArgs> ContextMenuRequested
        {
            add { m_contextMenuRequested += value; }
            remove { m_contextMenuRequested -= value; }
        }

        // AfterCheck
        private event EventHandler<CyTreeViewEventArgs> m_afterCheck;

        /// <summary>
        /// Occurs after the check box of a node is checked.
        /// </summary>
        public event EventHandler<CyTreeViewEventArgs> AfterCheck
        {
            // Subscription is locked on m_lock, unlike ItemDrag and ContextMenuRequested, which
            // are unsynchronised.
            add
            {
                lock (m_lock)
                {
                    m_afterCheck += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_afterCheck -= value;
                }
            }
        }

        // AfterCollapse
        private event EventHandler<CyTreeViewEventArgs> m_afterCollapse;

        /// <summary>
        /// Occurs after a node has collapsed.
        /// </summary>
        public event EventHandler<CyTreeViewEventArgs> AfterCollapse
        {
            add
            {
                lock (m_lock)
                {
                    m_afterCollapse += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_afterCollapse -= value;
                }
            }
        }

        // AfterExpand
        private event EventHandler<CyTreeViewEventArgs> m_afterExpand;

        /// <summary>
        /// Occurs after a node has expanded.
        /// </summary>
        public event EventHandler<CyTreeViewEventArgs> AfterExpand
        {
            add
            {
                lock (m_lock)
                {
                    m_afterExpand += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_afterExpand -= value;
                }
            }
        }

        // BeforeExpandCollapse
        private event EventHandler m_beforeExpandCollapse;

        /// <summary>
        /// Occurs before any node has expanded.
        /// </summary>
        public event EventHandler BeforeAllExpandCollapse
        {
            add
            {
                lock (m_lock)
                {
                    m_beforeExpandCollapse += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_beforeExpandCollapse -= value;
                }
            }
        }

        // AfterExpandCollapse
        private event EventHandler m_afterExpandCollapse;

        /// <summary>
        /// Occurs after any node has expanded.
        /// </summary>
        public event EventHandler AfterAllExpandCollapse
        {
            add
            {
                lock (m_lock)
                {
                    m_afterExpandCollapse += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_afterExpandCollapse -= value;
                }
            }
        }

        // AfterLabelEdit
        private event EventHandler<CyNodeLabelEditEventArgs> m_afterLabelEdit;

        /// <summary>
        /// Occurs after the edit of a node's text label has completed.
        /// </summary>
        public event EventHandler<CyNodeLabelEditEventArgs> AfterLabelEdit
        {
            add
            {
                lock (m_lock)
                {
                    m_afterLabelEdit += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_afterLabelEdit -= value;
                }
            }
        }

        // AfterLabelEditComplete
        private event EventHandler m_afterLabelEditCompelte;

        /// <summary>
        /// Occurs after the edit of a node's text label has completed.
        /// </summary>
        public event EventHandler AfterLabelEditComplete
        {
            add
            {
                lock (m_lock)
                {
                    m_afterLabelEditCompelte += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_afterLabelEditCompelte -= value;
                }
            }
        }

        // AfterSelect
        private event EventHandler<CyTreeViewEventArgs> m_afterSelect;

        /// <summary>
        /// Occurs after a node in the TreeView control is selected.
        /// </summary>
        public event EventHandler<CyTreeViewEventArgs> AfterSelect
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

        // BeforeCheck
        private event EventHandler<CyTreeViewCancelEventArgs> m_beforeCheck;

        /// <summary>
        /// Occurs before the check box is checked on a node is checked.
        /// </summary>
        public event EventHandler<CyTreeViewCancelEventArgs> BeforeCheck
        {
            add
            {
                lock (m_lock)
                {
                    m_beforeCheck += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_beforeCheck -= value;
                }
            }
        }

        // BeforeCollapse
        private event EventHandler<CyTreeViewCancelEventArgs> m_beforeCollapse;

        /// <summary>
        /// Occurs before a node is collapsed.
        /// </summary>
        public event EventHandler<CyTreeViewCancelEventArgs> BeforeCollapse
        {
            add
            {
                lock (m_lock)
                {
                    m_beforeCollapse += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_beforeCollapse -= value;
                }
            }
        }

        // BeforeExpand
        private event EventHandler<CyTreeViewCancelEventArgs> m_beforeExpand;

        /// <summary>
        /// Occurs before a node is expanded.
        /// </summary>
        public event EventHandler<CyTreeViewCancelEventArgs> BeforeExpand
        {
            add
            {
                lock (m_lock)
                {
                    m_beforeExpand += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_beforeExpand -= value;
                }
            }
        }

        // BeforeLabelEdit
        private event EventHandler<CyNodeLabelEditEventArgs> m_beforeLabelEdit;

        /// <summary>
        /// Occurs before the edit of a node's text label has completed.
        /// </summary>
        public event EventHandler<CyNodeLabelEditEventArgs> BeforeLabelEdit
        {
            add
            {
                lock (m_lock)
                {
                    m_beforeLabelEdit += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_beforeLabelEdit -= value;
                }
            }
        }

        // BeforeSelect
        private event EventHandler<CyTreeViewCancelEventArgs> m_beforeSelect;

        /// <summary>
        /// Occurs before a node is selected.
        /// </summary>
        public event EventHandler<CyTreeViewCancelEventArgs> BeforeSelect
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

        // NodeMouseClick
        private event EventHandler<CyTreeNodeMouseClickEventArgs> m_nodeMouseClick;

        /// <summary>
        /// Occurs when the user clicks with the mouse on a node.
        /// </summary>
        public event EventHandler<CyTreeNodeMouseClickEventArgs> NodeMouseClick
        {
            add
            {
                lock (m_lock)
                {
                    m_nodeMouseClick += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_nodeMouseClick -= value;
                }
            }
        }

        // NodeMouseDoubleClick
        private event EventHandler<CyTreeNodeMouseClickEventArgs> m_nodeMouseDoubleClick;

        /// <summary>
        /// Occurs when the user double clicks on the node control.
        /// </summary>
        public event EventHandler<CyTreeNodeMouseClickEventArgs> NodeMouseDoubleClick
        {
            add
            {
                lock (m_lock)
                {
                    m_nodeMouseDoubleClick += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_nodeMouseDoubleClick -= value;
                }
            }
        }

        // NodeMouseHover
        private event EventHandler<CyTreeNodeMouseHoverEventArgs> m_nodeMouseHover;

        /// <summary>
        /// Occurs when the mouse hovers over a node.
        /// </summary>
        public event EventHandler<CyTreeNodeMouseHoverEventArgs> NodeMouseHover
        {
            add
            {
                lock (m_lock)
                {
                    m_nodeMouseHover += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_nodeMouseHover -= value;
                }
            }
        }
        #endregion

        // AutoScrollPositionChanged
        private event EventHandler m_autoScrollPositionChanged;

        /// <summary>
        /// Occurs when the tree view is scrolled
        /// </summary>
        public event EventHandler AutoScrollPositionChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_autoScrollPositionChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_autoScrollPositionChanged -= value;
                }
            }
        }

        #endregion Events

        protected internal CyTableViewBase InternalTable
        {
            get { return m_tv; }
        }

        #region Public Properties
        /// <summary>
        /// Gets a value indicating whether copying the selected node's text to
        /// the clipboard is allowed.
        /// </summary>
        public bool CanCopyNode
        {
            get
            {
                return m_tv.EditingControl.CanCopy;
            }
        }

        /// <summary>
        /// Gets a value indicating whether cutting the selected node's text to
        /// the clipboard is allowed.
        /// </summary>
        public bool CanCutNode
        {
            get
            {
                return m_tv.EditingControl.CanCut;
            }
        }

        /// <summary>
        /// Gets a value indicating whether pasting the clipboard's contents to
        /// the selected node is allowed based on if pasting text is supported and
        /// if the selected node is editable.
        /// </summary>
        public bool CanPasteNode
        {
            get
            {
                return m_tv.EditingControl.CanPaste;
            }
        }

        /// <summary>
        /// Gets or sets whether the tree view should display a horizontal scroll
        /// bar where necessary, or fit all text in view.
        /// </summary>
        public bool ShowHorizontalScrollBar
        {
            get
            {
                // True means the column auto-sizes to its content, which can need horizontal
                // scrolling; false fills the width.
                return m_tv.Columns[0].SizeMode ==
                    CyTableViewSizeMode.AutoSizeAllCellsOrFill;
            }
            set
            {
                if (value)
                {
                    m_tv.Columns[0].SizeMode =
                        CyTableViewSizeMode.AutoSizeAllCellsOrFill;
                }
                else
                    m_tv.Columns[0].SizeMode = CyTableViewSizeMode.Fill;
            }
        }

        /// <summary>
        /// Gets or sets the background color for the control.
        /// </summary>
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                // Set on the control, the grid and the default cell style so that both the
                // background and newly drawn cells match.
                base.BackColor = value;
                m_tv.BackColor = value;
                m_tv.DefaultCellStyle.BackColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the font of the text displayed by the control.
        /// </summary>
        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                base.Font = value;
                m_tv.Font = value;
                m_tv.DefaultCellStyle.Font = value;
            }
        }

        /// <summary>
        /// Gets or sets the foreground color of the control.
        /// </summary>
        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                base.ForeColor = value;
                m_tv.ForeColor = value;
                m_tv.DefaultCellStyle.ForeColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the way in which check boxes are displayed on the tree nodes.
        /// </summary>
        public CheckBoxDisplay CheckBoxes
        {
            get
            {
                return m_checkBoxesDisplayed;
            }

            set
            {
                m_checkBoxesDisplayed = value;
                // Every node refreshes its check box, because how each node shows one depends on
                // this mode.
                foreach (CyTreeNode node in GetAllNodesInTree())
                {
                    node.UpdateCheckBoxDisplay();
                }
            }
        }

        /// <summary>
        /// Gets or sets when with the nodes full-row selection is enabled.
        /// </summary>
        public bool FullRowSelect
        {
            get
            {
                return m_fullRowSelect;
            }

            set
            {
                m_fullRowSelect = value;
                m_tv.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the selected node is highlighted or not.
        /// </summary>
        public bool HideSelection
        {
            get
            {
                return m_tv.HideSelection;
            }

            set
            {
                m_tv.HideSelection = value;
            }
        }

        /// <summary>
        /// Gets or sets when with the nodes are displayed as hot-tracking links.
        /// </summary>
        public bool HotTracking
        {
            get
            {
                return m_hotTracking;
            }

            set
            {
                m_hotTracking = value;
                m_tv.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the font to use for a node when hot tracking is enabled and the mouse is hovering over a node.
        /// </summary>
        public Font HotTrackingFont { get; set; }

        /// <summary>
        /// Gets or sets the text color to use for a node when hot tracking is enabled and the mouse is hovering over a node.
        /// </summary>
        public Color HotTrackingForeColor { get; set; }

        /// <summary>
        /// Gets or sets the width of each tree level, in pixels.
        /// </summary>
        public int Indent
        {
            get
            {
                return m_tv.Indent;
            }
            set
            {
                m_tv.Indent = value;
            }
        }

        /// <summary>
        /// Gets or sets the height of each tree node, in pixels.
        /// </summary>
        public int ItemHeight
        {
            get
            {
                return m_itemHeight;
            }

            set
            {
                m_itemHeight = value;
                // Row heights are changed inside an update block, so bounds are recomputed once
                // rather than once per row.
                BeginUpdate();
                foreach (var row in m_tv.GetAllRows())
                {
                    row.Height = m_itemHeight;
                }
                EndUpdate();
            }
        }

        /// <summary>
        /// Gets or sets the color of the node lines.
        /// </summary>
        public Color LineColor
        {
            get
            {
                return m_tv.LineColor;
            }
            set
            {
                m_tv.LineColor = value;
            }
        }

        /// <summary>
        /// Gets or sets whether scrollbars should show up on this control when necessary.
        /// </summary>
        public bool Scrollable
        {
            get
            {
                return m_tv.ShowScrollbars;
            }

            set
            {
                m_tv.ShowScrollbars = value;
            }
        }

        /// <summary>
        /// Gets or sets whether node lines are shown.
        /// </summary>
        public bool ShowLines
        {
            get
            {
                return m_tv.ShowLines;
            }
            set
            {
                m_tv.ShowLines = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the node tool tips should show up on this control when necessary.
        /// </summary>
        public bool ShowNodeToolTips
        {
            get
            {
                return m_tv.ShowCellToolTips;
            }

            set
            {
                m_tv.ShowCellToolTips = value;
            }
        }

        /// <summary>
        /// Gets or sets whether plus minus signs will be shown next to tree nodes that contain child nodes.
        /// </summary>
        public bool ShowPlusMinus
        {
            get
            {
                return m_tv.ShowPlusMinus;
            }

            set
            {
                m_tv.ShowPlusMinus = value;
            }
        }

        /// <summary>
        /// Gets or sets whether divider lines should be drawn between root nodes.
        /// </summary>
        public bool ShowRootLines
        {
            get
            {
                return m_tv.ShowRootLine;
            }
            set
            {
                // Root lines and root plus/minus signs are switched together. The getter reports
                // only the lines.
                m_tv.ShowRootLine = value;
                m_tv.ShowRootPlusMinus = value;
            }
        }

        /// <summary>
        /// Not Implemented
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public override ContextMenu ContextMenu
        {
            // The legacy ContextMenu is ignored; ContextMenuStrip is forwarded to the grid
            // instead.
            get { return null; }
            set { }
        }

        /// <summary>
        /// Gets or sets the ContextMenu shown when a node is right-clicked.
        /// </summary>
        public override ContextMenuStrip ContextMenuStrip
        {
            get
            {
                return m_tv.ContextMenuStrip;
            }
            set { m_tv.ContextMenuStrip = value; }
        }

        public bool Updating
        {
            get
            {
                return m_tv.BoundsUpdatesSuspended;
            }
        }

        protected bool IsUpdating
        {
            get
            {
                return m_tv.BoundsUpdatesSuspended;
            }
        }
        /// <summary>
        /// Gets or sets the first visible node in the control. Will be null if there are no visible nodes.
        /// </summary>
        public CyTreeNode TopNode
        {
            get
            {
                foreach (CyTableViewRow row in m_tv.GetAllRows(CyTableViewState.Displayed | CyTableViewState.Visible,
                    CyTableViewState.Frozen | CyTableViewState.AncestorCollapsed))
                {
                    // Returns the first displayed, unfrozen, uncollapsed row whose client top is
                    // at or below the table's top edge. Returns null when no row qualifies.
                    if (row.ClientBounds().Top >= m_tv.Bounds.Top)
                    {
                        return GetNodeFrom(row);
                    }
                }
                return null;
            }
            set
            {
                // Setting this does nothing when scrolling is off or the value is null.
                if (Scrollable && value != null)
                {
                    m_tv.ScrollToTopLeft(value.Row);
                }
            }
        }

        /// <summary>
        /// Gets or sets the ImageList object that is used to define the images on the control.
        /// </summary>
        public CyTableViewBase.CyImageList ImageList
        {
            get
            {
                return m_tv.Images;
            }
            set
            {
                m_tv.Images = value;
            }
        }

        /// <summary>
        /// Gets or sets the image list index value of the image displayed when the tree node is in the unselected state.
        /// </summary>
        public int ImageIndex
        {
            get
            {
                return m_imageIndex;
            }
            set
            {
                m_imageIndex = value;
                // Index and key are mutually exclusive: setting the index clears the key, and
                // setting the key resets the index to -1.
                m_imageKey = string.Empty;
                // The default is computed once before the loop. Only nodes whose current image
                // index is not in the image list are reset; nodes with a valid index keep it.
                int defaultImageIndex = DefaultImageIndex;
                foreach (CyTreeNode node in GetAllNodesInTree())
                {
                    if (!ImageList.ContainsIndex(node.Row.ImageIndex))
                    {
                        node.Row.ImageIndex = defaultImageIndex;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the image list key value of the image displayed when the tree node is in the unselected state.
        /// </summary>
        public string ImageKey
        {
            get
            {
                return m_imageKey;
            }
            set
            {
                m_imageKey = value;
                m_imageIndex = -1;
                int defaultImageIndex = DefaultImageIndex;
                foreach (CyTreeNode node in GetAllNodesInTree())
                {
                    if (!ImageList.ContainsIndex(node.Row.ImageIndex))
                    {
                        node.Row.ImageIndex = defaultImageIndex;
                    }
                }
            }
        }

        internal int DefaultImageIndex
        {
            get
            {
                CyTableViewBase.CyImageList images = ImageList;
                // A key found in the image list wins over ImageIndex; otherwise ImageIndex is
                // used, which may be -1.
                if (images.ContainsKey(ImageKey))
                    return images.IndexOfKey(ImageKey);
                return ImageIndex;
            }
        }

        /// <summary>
        /// Gets or sets whether the CyTreeViewNodeSorter should be used to sort nodes added to the control.
        /// </summary>
        public bool Sorted { get; set; }

        /// <summary>
        /// Gets or sets the default node comparer.
        /// </summary>
        public IComparer<CyTreeNode> CyTreeViewNodeSorter
        {
            get
            {
                return m_cellComparer.NodeComparer;
            }
            set
            {
                m_cellComparer.NodeComparer = value;
            }
        }

        /// <summary>
        /// Gets the collection of CyTreeNode instances assigned to the control.
        /// </summary>
        public CyTreeNodeCollection Nodes { get; private set; }

        /// <summary>
        /// Gets or sets the delimiter string that the node's FullPath property uses when returning a value.
        /// </summary>
        public string PathSeperator { get; set; }

        /// <summary>
        /// Gets or sets the node in the tree view control that is currently selected.
        /// </summary>
        public CyTreeNode SelectedNode
        {
            get
            {
                return SelectedNodeGetter();
            }
            set
            {
                // Selection only works when the inner table is the row-selector grid; for any
                // other table, setting this property does nothing.
                CyTableView<CyTableViewRowSelector> tableView = InternalTable as CyTableView<CyTableViewRowSelector>;
                if (null != tableView)
                {
                    CyTableViewRow row = null;

                    if (value != null)
                    {
                        row = GetRowFrom(value);
                    }

                    // A null node, or a row with no cells, clears the selection. If a current cell
                    // exists, clearing it is expected to clear the selection; otherwise the
                    // selection is set to null directly.
                    if (null == row || row.Cells.Count == 0)
                    {
                        if (tableView.CurrentCell != null)
                        {
                            tableView.CurrentCell = null;
                        }
                        else
                        {
                            tableView.Selection.SelectedItem = row;
                        }
                    }
                    else
                    {
                        // Moving the current cell to column 0 drives the selection. If it is
                        // already there, the row is selected directly, because reassigning the
                        // same cell may raise no change.
                        if (tableView.CurrentCell != row.Cells[0])
                        {
                            tableView.CurrentCell = row.Cells[0];
                        }
                        else
                        {
                            tableView.Selection.SelectedItem = row;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the number of fully visible nodes on this control
        /// </summary>
        [Browsable(false)]
        public int VisibleCount
        {
            get
            {
                // Only whole rows count. For example, a 100-pixel client area with 18-pixel items
                // gives 5. A zero ItemHeight throws DivideByZeroException.
                return m_tv.ScrollControlClientRectangle.Height / ItemHeight;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public MakeUniqueIdDelegate MakeId { get; set; }
        #endregion

        /// <summary>
        /// Initializes a new instance of the CyTreeView class.
        /// </summary>
        public CyTreeView() : this(new CyTableView<CyTableViewRowSelector>())
        {
            CyTableView<CyTableViewRowSelector> tv = (CyTableView<CyTableViewRowSelector>)this.InternalTable;
            tv.Selection.SelectionChanging += Selection_SelectionChanging;
            tv.Selection.SelectionChanged += Selection_SelectionChanged;
        }

        protected internal virtual CyTreeNode SelectedNodeGetter()
        {
            CyTableView<CyTableViewRowSelector> tableView = InternalTable as CyTableView<CyTableViewRowSelector>;

            if (null != tableView && null != tableView.Selection.SelectedItem)
            {
                return GetNodeFrom(tableView.Selection.SelectedItem);
            }

            return null;
        }

        /// <summary>
        /// The grid must be configured and its single column added before the comparer is built and
        /// the properties below are set, since those setters forward to m_tv and Columns[0].
        /// </summary>
        protected internal CyTreeView(CyTableViewBase tv)
        {
            // m_tv and Control creation must come before all else
            TabStop = false;
            m_tv = tv;
            m_tv.Dock = DockStyle.Fill;
            m_tv.CellEditMode = CyTableViewEditMode.OnF2;
            m_tv.ColumnHeadersVisible = false;
            m_tv.RowHeadersVisible = false;
            m_tv.TabStop = true;
            // The whole tree lives in this one column. Every Columns[0] access, the comparer and
            // GetNodeFrom depend on there being exactly one column.
            var column = new CyTableViewColumn(100) { FillWeight = 100, Reorderable = false, Resizable = false, SizeMode = CyTableViewSizeMode.AutoSizeAllCellsOrFill };
            m_tv.Columns.Add(column);
            Controls.Add(m_tv);

            // Must create comparer after columns have been set
            m_cellComparer = new CyTreeNodeCellComparer(m_tv);
            m_tv.Columns[0].Comparer = m_cellComparer.Compare;

            FullRowSelect = false;
            HideSelection = true;
            HotTracking = false;
            PathSeperator = "\\";
            Scrollable = true;
            ShowLines = true;
            ShowNodeToolTips = false;
            ShowPlusMinus = true;
            ShowRootLines = true;
            Nodes = new CyTreeNodeCollection(this, m_tv.Rows);

            BackColor = SystemColors.Window;
            ForeColor = SystemColors.WindowText;
            // Taken from the inner table, so the tree starts with the grid's font. HotTrackingFont
            // is then derived as an underlined copy of it.
            Font = tv.Font;
            HotTrackingFont = new Font(Font, FontStyle.Underline);
            HotTrackingForeColor = SystemColors.HotTrack;
            Sorted = false;
            // By default a node's unique id is its FullPath, which is built with PathSeperator
            // ("\" here). Two siblings with the same text therefore get the same id.
            MakeId = node => node.FullPath;
            
            m_tv.RowExpandedChanging += m_tv_RowExpandedChanging;
            m_tv.RowExpandedChanged += m_tv_RowExpandedChanged;
            m_tv.AllExpandingCollapsing += m_tv_AllExpandingCollapsing;
            m_tv.AllExpandedCollapsed += m_tv_AllExpandedCollapsed;
            m_tv.RowCheckedChanging += m_tv_RowCheckedChanging;
            m_tv.RowCheckedChanged += m_tv_RowCheckedChanged;
            m_tv.CellValidating += m_tv_CellValidating;
            m_tv.CellEndEdit += m_tv_CellEndEdit;
            m_tv.ItemDrag += m_tv_ItemDrag;
            m_tv.ContextMenuRequested += m_tv_ContextMenuRequested;
            m_tv.MouseClickedTable += m_tv_MouseClickedTable;
            m_tv.MouseDoubleClickedTable += m_tv_MouseDoubleClickedTable;
            m_tv.KeyDown += m_tv_KeyDown;
            m_tv.SuspendBoundsUpdatesStateChanging += m_tv_suspendBoundsUpdatesStateChanging;
            m_tv.WorldAutoScrollPositionChanged += m_tv_WorldAutoScrollPositionChanged;
            m_tv.DefaultCellStyle.BorderStyle = ButtonBorderStyle.None;
            m_tv.DefaultCellStyle.LineWrap = false;
        }

        /// <summary>
        /// Detaches every handler attached in the constructors so the inner table holds no
        /// references back to this control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_tv.RowExpandedChanging -= m_tv_RowExpandedChanging;
                m_tv.RowExpandedChanged -= m_tv_RowExpandedChanged;
                m_tv.AllExpandingCollapsing -= m_tv_AllExpandingCollapsing;
                m_tv.AllExpandedCollapsed -= m_tv_AllExpandedCollapsed;
                m_tv.MouseClickedTable -= m_tv_MouseClickedTable;
                m_tv.MouseDoubleClickedTable -= m_tv_MouseDoubleClickedTable;
                m_tv.RowCheckedChanging -= m_tv_RowCheckedChanging;
                m_tv.RowCheckedChanged -= m_tv_RowCheckedChanged;
                m_tv.ItemDrag -= m_tv_ItemDrag;
                m_tv.CellValidating -= m_tv_CellValidating;
                m_tv.CellEndEdit -= m_tv_CellEndEdit;
                m_tv.KeyDown -= m_tv_KeyDown;
                m_tv.SuspendBoundsUpdatesStateChanging -= m_tv_suspendBoundsUpdatesStateChanging;
                m_tv.ContextMenuRequested -= m_tv_ContextMenuRequested;
                m_tv.WorldAutoScrollPositionChanged -= m_tv_WorldAutoScrollPositionChanged;
                CyTableView<CyTableViewRowSelector> tableView = InternalTable as CyTableView<CyTableViewRowSelector>;
                if (null != tableView)
                {
                    tableView.Selection.SelectionChanging -= Selection_SelectionChanging;
                    tableView.Selection.SelectionChanged -= Selection_SelectionChanged;
                }
            }

            base.Dispose(disposing);
        }

        public IEnumerable<CyTreeNode> GetAllNodesInTree()
        {
            foreach (CyTableViewRow row in m_tv.GetAllRows())
            {
                CyTreeNode node = GetNodeFrom(row);
                yield return node;
            }
        }

        public void SetNodesLabelEdit(bool labelEdit)
        {
            foreach (CyTreeNode node in GetAllNodesInTree())
            {
                node.LabelEdit = labelEdit;
            }
        }

        #region Node Editing Methods
        /// <summary>
        /// Copies the selected node's text to the clipboard if allowed.
        /// </summary>
        public void CopyNodeText()
        {
            m_tv.EditingControl.Copy();
        }

        /// <summary>
        /// Cuts the selected node's text to the clipboard if allowed.
        /// </summary>
        public void CutNodeText()
        {
            m_tv.EditingControl.Cut();
        }

        /// <summary>
        /// Pastes the clipboard's contents to the selected node if allowed.
        /// </summary>
        public void PasteNodeText()
        {
            m_tv.EditingControl.Paste();
        }
        #endregion

        #region Private methods
        internal void EditCell(CyTableViewCell cell)
        {
            m_tv.CurrentCell = cell;
            m_tv.BeginEdit(true /*selectAll*/);
        }

        /// <summary>
        /// m_nodeInitiatedEnd suppresses AfterLabelEdit from both CellValidating and CellEndEdit
        /// while EndEdit runs, so a node-driven end of edit raises no AfterLabelEdit here. The flag
        /// is not reset if EndEdit throws.
        /// </summary>
        internal void EndCellEdit(CyTableViewCell cell)
        {
            m_nodeInitiatedEnd = true;
            m_tv.EndEdit();
            m_nodeInitiatedEnd = false;
        }

        internal void CancelCellEdit(CyTableViewCell cell)
        {
            m_tv.CancelEdit();
        }

        internal void EnsureVisible(CyTableViewCell cell)
        {
            // Scrolls only when the cell is not displayed, and then brings it to the top.
            if (!cell.Displayed)
            {
                m_tv.EnsureCellVisible(cell, CyScrollPosition.Top);
            }
        }

        /// <summary>
        /// Assumes column 0 holds a CyTreeNodeCell. Any other cell type makes the 'as' give null
        /// and then throws a NullReferenceException.
        /// </summary>
        internal static CyTreeNode GetNodeFrom(CyTableViewRow row)
        {
            CyTreeNodeCell cell = row.Cells[0] as CyTreeNodeCell;

            return cell.Node;
        }

        internal static CyTableViewRow GetRowFrom(CyTreeNode node)
        {
            return node.Row;
        }
        #endregion

        /// <summary>
        /// The table raises this before it flips its suspended state. Not suspended yet means
        /// updates are about to be suspended; suspended means they are about to resume.
        /// </summary>
        private void m_tv_suspendBoundsUpdatesStateChanging(object sender, EventArgs e)
        {
            if (!m_tv.BoundsUpdatesSuspended) UpdatesSuspending();
            else UpdatesResuming();
        }

        /// <summary>
        /// Use this to excecute any code that would occur right before updates were suspended.
        /// </summary>
        protected virtual void UpdatesSuspending()
        {
            
        }

        /// <summary>
        /// Use this to excecute any code that would occur right after updates were resumed.
        /// </summary>
        protected virtual void UpdatesResuming()
        {
            // A Sort requested during BeginUpdate/EndUpdate is deferred until updates resume, so
            // the rows are sorted once rather than on every change.
            if (m_sortNeeded)
            {
                ForceSort();
            }
        }

        /// <summary>
        /// Suspends the painting of the tree view control until EndUpdate is called.
        /// </summary>
        public void BeginUpdate()
        {
            // Calls nest: only the outermost BeginUpdate suspends the table and only the matching
            // last EndUpdate resumes it. For example, two BeginUpdate calls need two EndUpdate
            // calls before repainting resumes.
            if (m_numBeginUpdatesCalled == 0)
            {
                m_tv.SuspendBoundsUpdates();
            }
            m_numBeginUpdatesCalled++;
        }

        /// <summary>
        /// Resumes the painting of the tree view control.
        /// </summary>
        public void EndUpdate()
        {
            // There is no guard against going below zero. An unmatched EndUpdate leaves the
            // counter negative, and later Begin/End pairs then never reach zero at the right time.
            m_numBeginUpdatesCalled--;
            if (m_numBeginUpdatesCalled == 0)
            {
                m_tv.ResumeBoundsUpdates();
            }
        }

        /// <summary>
        /// Sets the expanded property of all nodes contained within tree to False
        /// </summary>
        public void CollapseAll()
        {
            m_tv.CollapseAll();
        }

        /// <summary>
        /// Sets the expanded property of all nodes contained within tree to True;
        /// </summary>
        public void ExpandAll()
        {
            m_tv.ExpandAll();
        }

        /// <summary>
        /// Gets the node and location of a specified point in the tree view control.
        /// </summary>
        /// <param name="clientX">The horizontal (x position) location of the point.</param>
        /// <param name="clientY">The vertical (y position) location of the point.</param>
        /// <returns>A CyTreeViewHitTestInfo containing information about the specified point.</returns>
        public CyTreeViewHitTestInfo HitTest(int clientX, int clientY)
        {
            var hti = m_tv.HitTest(new Point(clientX, clientY), CyTableViewBase.CyHitTestSource.Other);
            CyTreeNode node = null;
            if (hti.Cell != null)
            {
                // The cast assumes every hit cell is a tree node cell, which holds while the grid
                // has only the single tree column.
                node = ((CyTreeNodeCell) hti.Cell).Node;
            }
            CyTreeViewHitTestLocation location;
            // Only the label, image, check box and plus/minus map to tree locations. Header,
            // border and error-icon hits count as None.
            switch (hti.Type)
            {
                case CyTableViewBase.CyHitTestType.None:
                    location = CyTreeViewHitTestLocation.None;
                    break;
                case CyTableViewBase.CyHitTestType.Cell:
                case CyTableViewBase.CyHitTestType.CellContents:
                    location = CyTreeViewHitTestLocation.Label;
                    break;
                case CyTableViewBase.CyHitTestType.CellErrorIcon:
                case CyTableViewBase.CyHitTestType.ColumnHeader:
                case CyTableViewBase.CyHitTestType.RowHeader:
                case CyTableViewBase.CyHitTestType.TopLeftHeader:
                case CyTableViewBase.CyHitTestType.ColumnHeaderRightBorder:
                case CyTableViewBase.CyHitTestType.ColumnHeaderBottomBorder:
                case CyTableViewBase.CyHitTestType.RowHeaderBottomBorder:
                case CyTableViewBase.CyHitTestType.RowHeaderRightBorder:
                    location = CyTreeViewHitTestLocation.None;
                    break;
                case CyTableViewBase.CyHitTestType.RowImage:
                    location = CyTreeViewHitTestLocation.Image;
                    break;
                case CyTableViewBase.CyHitTestType.RowCheckBox:
                    location = CyTreeViewHitTestLocation.CheckBox;
                    break;
                case CyTableViewBase.CyHitTestType.PlusMinusSign:
                    location = CyTreeViewHitTestLocation.PlusMinus;
                    break;
                default:
                    location = CyTreeViewHitTestLocation.None;
                    break;
            }
            return new CyTreeViewHitTestInfo(node, location);
        }

        /// <summary>
        /// Returns the node at the specified point in tree view control coordinates.
        /// </summary>
        /// <param name="clientPt">The Point to evaluate and retrieve the node from.</param>
        /// <returns>A CyTreeNode that represents the node at the specified point,
        /// in tree view control coordinates, of the tree view control; otherwise, null if no node is found at the specified point.</returns>
        public CyTreeNode GetNodeAt(Point clientPt)
        {
            return GetNodeAt(clientPt.X, clientPt.Y);
        }


        /// <summary>
        /// Returns the node at the specified x- and y-coordinate location in tree view control coordinates.
        /// </summary>
        /// <param name="clientX">The x coordinate to evaluate and retrieve the node from.</param>
        /// <param name="clientY">The y coordinate to evaluate and retrieve the node from.</param>
        /// <returns>A CyTreeNode that represents the node at the specified point,
        /// in tree view control coordinates, of the tree view control; otherwise, null if no node is found at the specified point.</returns>
        public CyTreeNode GetNodeAt(int clientX, int clientY)
        {
            CyTreeViewHitTestInfo hitTestInfo = HitTest(clientX, clientY);
            return hitTestInfo.Node;
        }

        /// <summary>
        /// Gets the total number of nodes, both expanded or collapsed, an
        /// optionally includes the number of child nodes beneath each root node in the tree.
        /// </summary>
        /// <param name="includeSubTrees">true to include the number of child nodes otherwise false to include only the top level nodes.</param>
        /// <returns>The number of nodes.</returns>
        public int GetNodeCount(bool includeSubTrees)
        {
            int count = Nodes.Count;
            if (includeSubTrees)
            {
                foreach (CyTreeNode node in Nodes)
                {
                    count += node.GetNodeCount(includeSubTrees);
                }
            }
            return count;
        }

        #region Protected Methods

        protected virtual void OnAutoScrollPositionChanged(EventArgs e)
        {
            CyBasic.RaiseEvent(m_autoScrollPositionChanged, this, e);
        }

        internal void RaiseAfterCheck(CyTreeViewEventArgs e)
        {
            OnAfterCheck(e);
        }

        protected virtual void OnAfterCheck(CyTreeViewEventArgs e)
        {
            CyBasic.RaiseEvent(m_afterCheck, this, e);
        }

        protected virtual void OnAfterCollapse(CyTreeViewEventArgs e)
        {
            CyBasic.RaiseEvent(m_afterCollapse, this, e);
        }

        protected virtual void OnAfterExpand(CyTreeViewEventArgs e)
        {
            CyBasic.RaiseEvent(m_afterExpand, this, e);
        }

        protected virtual void OnBeforeExpandCollapse(EventArgs e)
        {
            CyBasic.RaiseEvent(m_beforeExpandCollapse, this, e);
        }

        protected virtual void OnAfterExpandCollapse(EventArgs e)
        {
            CyBasic.RaiseEvent(m_afterExpandCollapse, this, e);
        }

        internal void RaiseAfterLabelEdit(CyNodeLabelEditEventArgs e)
        {
            OnAfterLabelEdit(e);
        }

        protected virtual void OnAfterLabelEdit(CyNodeLabelEditEventArgs e)
        {
            CyBasic.RaiseEvent(m_afterLabelEdit, this, e);
        }

        protected virtual void OnAfterLabelEditComplete(EventArgs e)
        {
            CyBasic.RaiseEvent(m_afterLabelEditCompelte, this, e);
        }

        protected virtual void OnAfterSelect(CyTreeViewEventArgs e)
        {
            CyBasic.RaiseEvent(m_afterSelect, this, e);
        }

        internal void RaiseBeforeCheck(CyTreeViewCancelEventArgs e)
        {
            OnBeforeCheck(e);
        }

        protected virtual void OnBeforeCheck(CyTreeViewCancelEventArgs e)
        {
            CyBasic.RaiseEvent(m_beforeCheck, this, e);
        }

        protected virtual void OnBeforeCollapse(CyTreeViewCancelEventArgs e)
        {
            CyBasic.RaiseEvent(m_beforeCollapse, this, e);
        }

        protected virtual void OnBeforeExpand(CyTreeViewCancelEventArgs e)
        {
            CyBasic.RaiseEvent(m_beforeExpand, this, e);
        }

        internal void RaiseBeforeLabelEdit(CyNodeLabelEditEventArgs e)
        {
            OnBeforeLabelEdit(e);
        }

        protected virtual void OnBeforeLabelEdit(CyNodeLabelEditEventArgs e)
        {
            CyBasic.RaiseEvent(m_beforeLabelEdit, this, e);
        }

        protected virtual void OnBeforeSelect(CyTreeViewCancelEventArgs e)
        {
            CyBasic.RaiseEvent(m_beforeSelect, this, e);
        }

        protected virtual void OnNodeMouseClick(CyTreeNodeMouseClickEventArgs e)
        {
            CyBasic.RaiseEvent(m_nodeMouseClick, this, e);
        }

        protected virtual void OnNodeMouseDoubleClick(CyTreeNodeMouseClickEventArgs e)
        {
            CyBasic.RaiseEvent(m_nodeMouseDoubleClick, this, e);
        }

        internal void RaiseNodeMouseHover(CyTreeNodeMouseHoverEventArgs e)
        {
            OnNodeMouseHover(e);
        }

        protected virtual void OnNodeMouseHover(CyTreeNodeMouseHoverEventArgs e)
        {
            CyBasic.RaiseEvent(m_nodeMouseHover, this, e);
        }

        protected virtual void OnItemDrag(CyTreeViewItemDragEventArgs e)
        {
            CyBasic.RaiseEvent(m_itemDrag, this, e);
        }

        protected virtual void OnContextMenuRequested(CyTreeNodeMouseClickEventArgs e)
        {
            CyBasic.RaiseEvent(m_contextMenuRequested, this, e);
        }
        #endregion

        private void m_tv_WorldAutoScrollPositionChanged(object sender, EventArgs e)
        {
            OnAutoScrollPositionChanged(e);
        }

        private void m_tv_ItemDrag(object sender, CyTableViewItemDragEventArgs e)
        {
            CyTreeNodeCell cell = e.Info.Cell as CyTreeNodeCell;
            if (cell != null)
            {
                OnItemDrag(new CyTreeViewItemDragEventArgs(e.Button, cell.Node));
            }
        }

        private void m_tv_ContextMenuRequested(object sender, CyTableViewMouseEventArgs e)
        {
            CyTableViewRow row = e.Info.Row;
            if (row != null)
            {
                var node = GetNodeFrom(row);
                OnContextMenuRequested(new CyTreeNodeMouseClickEventArgs(node, e.Button, e.Clicks, e.X, e.Y, e.Delta));
            }
        }

        /// <summary>
        /// Raises AfterLabelEdit with a null label only when validation did not already report this
        /// edit and the node itself did not end it. That covers an edit that ends without going
        /// through CellValidating. AfterLabelEditComplete is always raised.
        /// </summary>
        private void m_tv_CellEndEdit(object sender, CyTableViewCellEventArgs e)
        {
            if (!m_editWasValidated && !m_nodeInitiatedEnd)
            {
                CyTreeNodeCell cell = e.Cell as CyTreeNodeCell;
                var args = new CyNodeLabelEditEventArgs(cell.Node, null);
                RaiseAfterLabelEdit(args);
            }

            // Resets the flag for the next edit whatever path ended this one.
            m_editWasValidated = false;
            OnAfterLabelEditComplete(EventArgs.Empty);
        }

        /// <summary>
        /// Translates the grid's validation into AfterLabelEdit with the edited text so handlers
        /// can commit, cancel, or reject and keep editing. Edits ended through EndCellEdit skip
        /// this, because m_nodeInitiatedEnd is set for the duration of that call.
        /// </summary>
        private void m_tv_CellValidating(object sender, CyTableViewCellValidatingEventArgs e)
        {
            if (!m_nodeInitiatedEnd)
            {
                // CellEndEdit is detached while the handler runs so that CancelEdit below, or a
                // nested end of edit, cannot raise a second AfterLabelEdit from m_tv_CellEndEdit.
                // It is reattached at the end of this block, so an exception from a handler would
                // leave it detached.
                m_tv.CellEndEdit -= m_tv_CellEndEdit;

                CyTreeNodeCell cell = e.Info.Cell as CyTreeNodeCell;
                var args = new CyNodeLabelEditEventArgs(cell.Node, cell.Node._getEditedValue());
                RaiseAfterLabelEdit(args);
                switch (args.LabelEditResult)
                {
                    case CyNodeLabelEditResult.Cancel:
                        e.Cancel = true;
                        m_tv.CancelEdit();
                        // Marks the edit as already reported, so the CellEndEdit that follows does
                        // not raise AfterLabelEdit again with a null label.
                        m_editWasValidated = true;
                        break;
                    case CyNodeLabelEditResult.Commit:
                        m_editWasValidated = true;
                        break;
                    case CyNodeLabelEditResult.CancelAndResumeEditing:
                        // Restores the cell's current text into the editor and cancels validation,
                        // which keeps the editor open with the text selected. m_editWasValidated
                        // stays false here.
                        ICyTableViewEditingCell editingCell = cell;
                        editingCell.CellEditValue = cell.Text;
                        m_tv.EditingControl.SelectAll();
                        e.Cancel = true;
                        break;
                }
                m_tv.CellEndEdit += m_tv_CellEndEdit;
            }
        }

        private void m_tv_RowExpandedChanged(object sender, CyTableViewRowEventArgs e)
        {
            CyTableViewRow row = e.Row;
            var node = GetNodeFrom(row);
            if (row.Expanded)
                OnAfterExpand(new CyTreeViewEventArgs(node, CyTreeViewAction.Expand));
            else
                OnAfterCollapse(new CyTreeViewEventArgs(node, CyTreeViewAction.Collapse));
        }

        private void m_tv_RowExpandedChanging(object sender, CyTableViewCancelableRowEventArgs e)
        {
            CyTableViewRow row = e.Row;
            var node = GetNodeFrom(row);
            CyTreeViewCancelEventArgs args;
            // The row's state before the change decides the event: an expanded row is about to
            // collapse, otherwise it is about to expand. The handler's Cancel is written back to
            // the table.
            if (row.Expanded)
            {
                args = new CyTreeViewCancelEventArgs(node, e.Cancel, CyTreeViewAction.Collapse);
                OnBeforeCollapse(args);
            }
            else
            {
                args = new CyTreeViewCancelEventArgs(node, e.Cancel, CyTreeViewAction.Expand);
                OnBeforeExpand(args);
            }
            e.Cancel = args.Cancel;
        }

        private void m_tv_AllExpandingCollapsing(object sender, EventArgs e)
        {
            OnBeforeExpandCollapse(e);
        }

        private void m_tv_AllExpandedCollapsed(object sender, EventArgs e)
        {
            OnAfterExpandCollapse(e);
        }

        private void Selection_SelectionChanged(object sender, CyTableViewSelectionEventArgs<CyTableViewRow> e)
        {
            CyTableViewRow row = e.CurrentSelectedItem;
            var node = (row == null) ? null : GetNodeFrom(row);
            var args = new CyTreeViewEventArgs(node, CyTreeViewAction.Unknown);
            OnAfterSelect(args);
        }

        private void Selection_SelectionChanging(object sender, CyTableViewSelectionCancelEventArgs<CyTableViewRow> e)
        {
            CyTableViewRow row = e.SelectedItem;
            var node = (row == null) ? null : GetNodeFrom(row);
            var args = new CyTreeViewCancelEventArgs(node, e.Cancel, CyTreeViewAction.Unknown);
            OnBeforeSelect(args);
            e.Cancel = args.Cancel;
        }

        private void m_tv_MouseDoubleClickedTable(object sender, CyTableViewMouseEventArgs e)
        {
            CyTableViewRow row = e.Info.Row;
            if (row != null)
            {
                var node = GetNodeFrom(row);
                var args = new CyTreeNodeMouseClickEventArgs(node, e.Button, e.Clicks, e.X, e.Y, e.Delta);
                OnNodeMouseDoubleClick(args);
            }
        }

        private void m_tv_MouseClickedTable(object sender, CyTableViewMouseEventArgs e)
        {
            CyTableViewRow row = e.Info.Row;

            if (row != null)
            {
                var node = GetNodeFrom(row);
                var args = new CyTreeNodeMouseClickEventArgs(node, e.Button, e.Clicks, e.X, e.Y, e.Delta);
                OnNodeMouseClick(args);
            }
            else if (SelectedNode != null)
            {
                // OnNodeMouseClick fires even when we click blank areas in the CyTreeView
                // Instead, we fire the event as if you sent the event from the currently selected line, just to keep things logically consistent
                var args = new CyTreeNodeMouseClickEventArgs(SelectedNode, e.Button, e.Clicks, e.X, e.Y, e.Delta);
                OnNodeMouseClick(args);
            }
        }

        private void m_tv_KeyDown(object sender, KeyEventArgs e)
        {
            OnKeyDown(e);
        }

        private void m_tv_RowCheckedChanged(object sender, CyTableViewRowEventArgs e)
        {
            CyTableViewRow row = e.Row;
            var node = (row == null) ? null : GetNodeFrom(row);
            var args = new CyTreeViewEventArgs(node, CyTreeViewAction.Unknown);
            OnAfterCheck(args);
        }

        private void m_tv_RowCheckedChanging(object sender, CyTableViewCancelableRowEventArgs e)
        {
            CyTableViewRow row = e.Row;
            var node = (row == null) ? null : GetNodeFrom(row);
            var args = new CyTreeViewCancelEventArgs(node, e.Cancel, CyTreeViewAction.Unknown);
            OnBeforeCheck(args);
            e.Cancel = args.Cancel;
        }

        /// <summary>
        /// While updates are suspended, only a flag is set; UpdatesResuming performs the sort
        /// later.
        /// </summary>
        public void Sort()
        {
            if (!Updating)
            {
                ForceSort();
            }
            else
                m_sortNeeded = true;
        }

        private void ForceSort()
        {
            m_sortNeeded = false;
            // Always sorts the tree column ascending; the order comes from m_cellComparer.
            m_tv.Sort(m_tv.Columns[0], CyTableViewSortDirection.Ascending);
        }

        /// <summary>
        /// Walks every row in the grid, collapsed or not, and returns the matches in grid row
        /// order.
        /// </summary>
        public ICyEnumerable<CyTreeNode> Find(Func<CyTreeNode, bool> findCriteria)
        {
            var result = new CyVector<CyTreeNode>();

            foreach (CyTreeNode node in GetAllNodesInTree())
            {
                if (findCriteria(node)) result.Add(node);
            }

            return result;
        }

        public ICyEnumerable<CyTreeNode> Find(string text)
        {
            // Matches exact, case-sensitive text. A null search text matches only nodes whose Text
            // is null.
            return Find(node => node.Text == null ? text == null : node.Text.Equals(text));
        }

        public CyTreeViewState SaveState()
        {
            return CyTreeViewState.Save(this);
        }

        public void RestoreState(CyTreeViewState state)
        {
            state.Restore(this);
        }

        /// <summary>
        /// Scrolls the node's row to the top-left instead of just into view, because scrolling into
        /// view does not always move for a row that is only slightly visible.
        /// </summary>
        internal void ScrollToTopLeft(CyTreeNode node)
        {
            // Force scroll seems to be necessary
            // Occassionally .Net will not scroll if ScrollControlIntoView is called on a slightly visible item, even if the item is no longer visible
            // By force scrolling (bringing the item to the top), we avoid this issue all together
            var rowToScrollTo = GetRowFrom(node);
            m_tv.ScrollToTopLeft(rowToScrollTo);
        }

        /// <summary>
        /// Wraps cell comparison so users can supply a comparer over tree nodes instead of grid
        /// cells.
        /// </summary>
        private class CyTreeNodeCellComparer : IComparer<CyTableViewCell>
        {
            private CyTableViewBase Table { get; set; }

            public IComparer<CyTreeNode> NodeComparer { get; set; }

            public CyTreeNodeCellComparer(CyTableViewBase table)
            {
                Table = table;
            }

            /// <summary>
            /// With no NodeComparer set, the table's default cell comparison is used. Otherwise the
            /// custom comparer sees the nodes, not the cells.
            /// </summary>
            public int Compare(CyTableViewCell x, CyTableViewCell y)
            {
                CyTreeNodeCell cellX = x as CyTreeNodeCell;
                CyTreeNodeCell cellY = y as CyTreeNodeCell;
                if (NodeComparer == null)
                    return Table.DefaultComparer(cellX, cellY);
                return NodeComparer.Compare(cellX.Node, cellY.Node);
            }
        }
    }
}
