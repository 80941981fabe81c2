/*
 * A toggle button that flips a collapsed flag on each click, shows "+" when collapsed and "-" when
 * expanded, and raises CollapsedStateChanged only when the flag actually changes. A click also
 * sets UserChangedCollapsedState, which nothing sets back to false. Setting Collapsed from code
 * leaves UserChangedCollapsedState alone.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace NorleNo.Common.Base.Controls
{
    [ToolboxBitmap(typeof(System.Windows.Forms.Button))]
    [System.ComponentModel.ToolboxItem(true)]
    public class CyCollapseButton : Button
    {
        #region Fields

        public static readonly Size DeafultSize = new Size(18, 18);

        #endregion

        #region Ctor

        public CyCollapseButton()
        {
            this.Size = DeafultSize;
            this.Padding = new Padding(0);
            this.Margin = new Padding(0);
            this.FlatStyle = FlatStyle.System;
            m_collapsed = false;
            this.Text = "-";
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Handlers are added and removed under m_lock, so concurrent subscribe and unsubscribe
        /// calls cannot overwrite each other's change to the delegate.
        /// </summary>
        public event EventHandler CollapsedStateChanged
        {
            add
            {
                lock ( m_lock )
                {
                    m_collapsedStateChanged += value;
                }
            }

            remove
            {
                lock ( m_lock )
                {
                    m_collapsedStateChanged -= value;
                }
            }
        }

        public bool UserChangedCollapsedState
        {
            get { return m_userChangedCollapsedState; }
            private set { m_userChangedCollapsedState = value; }
        }

        #endregion

        #region Public Properties

        public bool Collapsed
        {
            get { return m_collapsed; }
            set
            {
                // Assigning the current value does nothing: the text stays and no event is raised.
                if ( m_collapsed != value )
                {
                    m_collapsed = value;
                    this.Text = ( m_collapsed ) ? ( "+" ) : ( "-" );
                    CyBasic.RaiseEvent( m_collapsedStateChanged, this, EventArgs.Empty );
                }
            }
        }

        #endregion

        #region Fields

        private readonly object m_lock = new object();

        private bool m_collapsed;
        private bool m_userChangedCollapsedState;

        #endregion

        #region Overriden Methods

        protected override void OnClick( EventArgs e )
        {
            // This is set before toggling, so CollapsedStateChanged handlers already see it as
            // true.
            UserChangedCollapsedState = true;
            Collapsed = !Collapsed;

            base.OnClick( e );
        }

        #endregion

        #region Events

        private event EventHandler m_collapsedStateChanged;

        #endregion

        #region Internal "Hooky Version Of" Public Methods

        public void pvt_RaiseClickEvent()
        {
            // This takes the same path as a real click: it marks the change as user-made, toggles
            // the state and then raises Click through the base class.
            OnClick( EventArgs.Empty );
        }

        #endregion
    }
}
