#region Using

using System;

#endregion

namespace NorleNo.Common.Base.Controls
{
	#region CyTableViewBand

    /// <summary>
    /// Represents an individual Column or Row within the TableView control.
    /// </summary>
	public abstract class CyTableViewBand : CyTableViewElement
	{
		#region Properties

        private bool m_frozen;
        private bool m_visible;
        private bool m_reorderable;
        private int  m_fillWeight;

        /// <summary>
        /// Gets the index within TableView that this band has. This is the unsorted index and will not change even if the columns are
        /// reordered or sorted.
        /// </summary>
        /// <value>The index.</value>
		public abstract int Index
		{
			get;
		}

        /// <summary>
        /// Gets the next band in the TableView or null if there are no more bands.
        /// </summary>
        /// <value>
        /// The next band in the TableView or null if there are no more bands.
        /// </value>
        public abstract CyTableViewBand GetNextItem();

        /// <summary>
        /// Gets the previous band in the TableView or null if there are no more bands.
        /// </summary>
        /// <value>
        /// The previous band in the TableView or null if there are no more bands.
        /// </value>
        public abstract CyTableViewBand GetPrevItem();

        internal abstract CyTableViewHeaderCell GetHeaderCell();

        /// <summary>
        /// Gets or sets a value indicating whether this band is resizable. If true, then it can be resized by draggin the header
        /// with the mouse.
        /// </summary>
        /// <value><c>true</c> if resizable; otherwise, <c>false</c>.</value>
        public abstract bool Resizable
        {
            get; set;
        }

		// Overrides
        /// <summary>
        /// Gets a value indicating whether this instance is currently being displayed.
        /// </summary>
        /// <value><c>true</c> if displayed; otherwise, <c>false</c>.</value>
        public override bool Displayed
        {
            get
            {
                // A band is shown only when it is Visible and the base class also reports it as
                // displayed.
                return (Visible && base.Displayed);
            }
        }

        /// <summary>
        /// Gets or sets the fill weight. This value should be between 0 - 100. It is used when the band uses the fill
        /// mode as its width option. It represents the relative weight this band should have against its peers when the remaining
        /// "Fill" space is allocated within the table.
        /// </summary>
        /// <value>The fill weight.</value>
        public int FillWeight
        {
            get { return m_fillWeight; }
            set { m_fillWeight = value; }
        }

        /// <summary>
        /// Gets or sets the intial Style to use.
        /// </summary>
        public CyTableViewStyle DefaultCellStyle
        {
            get { return base.Style; }
            // The handler is removed from the old style before the new style is set, so an old
            // shared style stops notifying this band. Afterwards a change for all properties is
            // raised even when the value is null.
            set
            {
                // Disconnect old style
                if (base.Style != null)
                {
                    base.Style.StyleChanged -= StyleChanged;
                }
                // Connect new style
                base.Style = value;
                if (base.Style != null)
                {
                    base.Style.StyleChanged += StyleChanged;
                }
                StyleChanged(this, new CyTableViewStyleChangedEventArgs(null, CyTableViewStyle.CyProperties.All));
            }
        }

		// Properties

        /// <summary>
        /// Gets or sets a value indicating whether this band is frozen. Frozen bands will "stick" in place if the table is scrolled and
        /// maintain their position at the edge. They will also not scroll with the rest of the region.
        /// </summary>
        /// <value><c>true</c> if frozen; otherwise, <c>false</c>.</value>
		public bool Frozen
		{
			get { return m_frozen; }
            set { m_frozen = value;}
        }

		// Overrides
        /// <summary>
        /// Gets a value indicating whether this instance is frozen.
        /// </summary>
        /// <value><c>true</c> if this instance is frozen; otherwise, <c>false</c>.</value>
        internal override bool IsFrozen
        {
            get
            {
                return this.Frozen;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this band is visible in the table.
        /// </summary>
        /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
        public virtual bool Visible
        {
            get { return m_visible; }
            set
            {
                // Only a real change notifies the table, so setting the same value does nothing.
                if (m_visible != value)
                {
                    m_visible = value;
                    // If there is no element owner, then we were just created and do not need to tell the element owner of the change
                    if (OwningTable != null)
                    {
                        OwningTable.OnVisibleChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this band can be reordered by the user in UI or not.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if reorderable; otherwise, <c>false</c>.
        /// </value>
        public bool Reorderable
        {
            get { return m_reorderable; }
            set { m_reorderable = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CyTableViewBand"/> class.
        /// </summary>
        protected CyTableViewBand()
        {
            // Defaults
            m_frozen = false;
            m_visible = true;
            m_reorderable = false;
            m_fillWeight = 100;
        }

        #endregion

        #region Virtual Function Implementations

        /// <summary>
        /// Checks to see if any of the properties of the Element match the requested values.
        /// </summary>
        /// <param name="state">Requested values for the properties of the Element.</param>
        /// <returns>true: All properties match the requested values.</returns>
        public override bool IsMatch(CyTableViewState state)
        {
            bool ret = base.IsMatch(state);

            if ((ret) && ((state & CyTableViewState.Visible) != 0))
            {
                ret = Visible;
            }

            if ((ret) && ((state & CyTableViewState.Frozen) != 0))
            {
                ret = Frozen;
            }

            if ((ret) && ((state & CyTableViewState.Readonly) != 0))
            {
                ret = Readonly;
            }

            if ((ret) && ((state & CyTableViewState.Reorderable) != 0))
            {
                ret = Reorderable;
            }

            if ((ret) && ((state & CyTableViewState.Resizable) != 0))
            {
                ret = Resizable;
            }

            if ((ret) && ((state & CyTableViewState.Selectable) != 0))
            {
                ret = Selectable;
            }

            if ((ret) && ((state & CyTableViewState.Selected) != 0))
            {
                ret = Selected;
            }

            return ret;
        }

        #endregion

        #region Virtual Event Handler Overrides

        /// <summary>
        /// Called when [style changed].
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">The e.</param>
        protected virtual void StyleChanged(Object sender, CyTableViewStyleChangedEventArgs e)
        {
            // The style change is forwarded again with this band as the source element, keeping
            // the changed property. With no owning table it is dropped.
            if (OwningTable != null)
            {
                OwningTable.OnElementStyleChanged(new CyTableViewStyleChangedEventArgs(this, e.Property));
            }
        }
        #endregion
    }
	#endregion
}
