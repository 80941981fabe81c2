/*
 * A group box that folds down to a title row. A collapse button and a padded label replace the
 * usual caption, and the button's CollapsedStateChanged drives every change. On a toggle, children
 * other than the button and label are hidden, a thin line is shown in place of the frame (OnPaint
 * skips the frame while collapsed), and Height switches between CollapsedHeight and the last
 * height the group had while expanded. OnResize keeps that expanded height current, except while a
 * toggle is running. When CollapseParentWithGroup is on, each ancestor is grown or shrunk by the
 * same amount, and the controls below the group's path are shifted, with anchors pinned to
 * Top|Left during the move.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace NorleNo.Common.Base.Controls
{
    [ToolboxBitmap(typeof(System.Windows.Forms.GroupBox))]
    [ToolboxItem(true)]
    public class CyCollapsibleGroup : System.Windows.Forms.GroupBox
    {
        #region Members
        private const int m_hLineY = 7;
        private const int m_collapseLabelX = 6;
        /// <summary>
        /// Leading spaces on the label's text leave blank room at its start, where the collapse
        /// button sits on top of it at its default location.
        /// </summary>
        private const string m_textPadding = "    ";
        private bool m_collapseFormWithControl = true;
        private CyCollapseButton m_collapseButton;
        private Label m_label;
        private GroupBox m_hLine;
        /// <summary>
        /// Height to return to on expand; OnResize updates it on any height change that a toggle
        /// did not cause.
        /// </summary>
        private int m_expandedHeight;
        /// <summary>
        /// True only inside the toggle handler, so the Height it sets is not taken as a new
        /// expanded height.
        /// </summary>
        private bool m_changingState;
        /// <summary>
        /// Height seen by the last OnResize, used to tell height changes from width-only ones.
        /// </summary>
        private int m_prevHeight;
        private readonly Object m_lock = new Object();
        #endregion

        #region Events
        private event EventHandler m_collapsedStateChanging;
        /// <summary>
        /// Subscriptions are changed under m_lock; raising passes the current delegate to
        /// CyBasic.RaiseEvent.
        /// </summary>
        public event EventHandler CollapsedStateChanging
        {
            add
            {
                lock (m_lock)
                {
                    m_collapsedStateChanging += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_collapsedStateChanging -= value;
                }
            }
        }
        private event EventHandler m_collapsedStateChanged;
        public event EventHandler CollapsedStateChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_collapsedStateChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_collapsedStateChanged -= value;
                }
            }
        }
        #endregion

        #region Properties
        public bool CollapseParentWithGroup
        {
            get
            {
                return m_collapseFormWithControl;
            }
            set
            {
                m_collapseFormWithControl = value;
            }
        }
        /// <summary>
        /// The state lives on the button; the group keeps no copy of its own.
        /// </summary>
        public bool Collapsed
        {
            get
            {
                return m_collapseButton.Collapsed;
            }
            set
            {
                m_collapseButton.Collapsed = value;
            }
        }
        /// <summary>
        /// Always reports empty so the base group box draws no caption; a set goes to
        /// DisplayedText, which the label shows.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string Text
        {
            get
            {
                return string.Empty;
            }
            set
            {
                DisplayedText = value;
            }
        }
        /// <summary>
        /// The getter strips the first m_textPadding.Length characters, so it returns what was set
        /// without the padding.
        /// </summary>
        [Browsable(true)]
        public string DisplayedText 
        {
            get
            {
                return m_label.Text.Remove(0, m_textPadding.Length);
            }
            set
            {
                m_label.Text = m_textPadding + value;
            }
        }
        /// <summary>
        /// The constructor gave the label its own Font, so it no longer follows the group's; the
        /// setter copies the value to it. BackColor below works the same way.
        /// </summary>
        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                Control f = m_label;
                base.Font = value;
                f.Font = value;
            }
        }
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                Control t = m_label;
                base.BackColor = value;
                t.BackColor = value;
            }
        }

        /// <summary>
        /// Matches the collapse button's default height; the constructor makes it the group's
        /// minimum height.
        /// </summary>
        public static int CollapsedHeight
        {
            get
            {
                return CyCollapseButton.DeafultSize.Height;
            }
        }
        public bool UserChangedCollapsedState
        {
            get
            {
                return m_collapseButton.UserChangedCollapsedState;
            }
        }

        private bool HeightChanged
        {
            get
            {
                return m_prevHeight != Height;
            }
        }
        #endregion

        #region Constructors and Initialization
        public CyCollapsibleGroup()
        {
            // A group box 2 pixels high acts as a horizontal line at y = m_hLineY; it stays hidden
            // until the group collapses, and OnResize keeps it as wide as the group.
            m_hLine = new GroupBox();
            m_hLine.Width = Width;
            m_hLine.Height = 2;
            m_hLine.Location = new Point(0, m_hLineY);
            Controls.Add(m_hLine);
            m_hLine.SendToBack();
            m_hLine.Visible = false;

            m_label = new Label();
            m_label.ForeColor = Color.FromArgb(255, 0, 70, 213);
            m_label.BackColor = BackColor;
            m_label.Location = new Point(m_collapseLabelX, 0);
            m_label.Font = Font;
            m_label.AutoSize = true;
            DisplayedText = "Collapsible Group";
            Controls.Add(m_label);
            m_label.BringToFront();


            m_collapseButton = new CyCollapseButton();
            m_collapseButton.CollapsedStateChanged += new EventHandler(m_collapseButton_CollapsedStateChanged);
            Controls.Add(m_collapseButton);
            m_collapseButton.BringToFront();
            m_collapseButton.Name = "m_collapseButton";

            // The starting height counts as the expanded height.
            m_expandedHeight = Height;
            m_prevHeight = Height;
            base.Text = string.Empty;
            // The group can't be sized shorter than the title row.
            MinimumSize = new Size(0, CollapsedHeight);
            m_collapseButton.TabIndex = 0;
            m_label.TabIndex = 1;
            m_hLine.TabIndex = 2;

        }
        #endregion

        #region General methods
        public override Size GetPreferredSize(Size proposedSize)
        {
            Size s = base.GetPreferredSize(proposedSize);
            // While collapsed, layout is told the group wants only its minimum height, so it stays
            // folded.
            if (Collapsed)
            {
                return new Size(s.Width, MinimumSize.Height);
            }
            else
                return s;
        }
        #endregion

        #region Event handling
        private void m_collapseButton_CollapsedStateChanged(object sender, EventArgs e)
        {
            // Listeners hear Changing before any child or size is touched.
            OnCollapsedStateChanging(EventArgs.Empty);
            m_changingState = true;
            // Every child is hidden or shown, then the button and label are forced visible again
            // because they are children too.
            foreach (Control c in Controls)
            {
                c.Visible = !m_collapseButton.Collapsed;
            }
            m_collapseButton.Visible = true;
            m_label.Visible = true;
            m_hLine.Visible = m_collapseButton.Collapsed;
            // This Height change runs OnResize with m_changingState set, so m_expandedHeight keeps
            // the expanded value.
            Height = m_collapseButton.Collapsed ? CollapsedHeight : m_expandedHeight;

            if (CollapseParentWithGroup)
            {
                CyDictionary<Control, AnchorStyles> savedAnchors = new CyDictionary<Control, AnchorStyles>();
                CyDictionary<Control, Control> otherThings = new CyDictionary<Control, Control>();
                // Example: an expanded height of 100 and a CollapsedHeight of 20 give 102 here, so
                // heightDiff is 20 - 102 = -82 on collapse and 102 - 20 = +82 on expand.
                int myHeightDifference = m_expandedHeight + 2;
                int heightDiff = m_collapseButton.Collapsed ? 
                    CollapsedHeight - myHeightDifference : myHeightDifference - CollapsedHeight;

                // Walks up from the parent to the topmost control. Each step suspends layout on
                // the ancestor and on the child on the path, pins the anchors of the ancestor's
                // whole subtree, and records ancestor to path child. A control is suspended once
                // as ancestor and once as path child, which matches the two ResumeLayout calls per
                // pair below.
                Control c = this;
                for (Control p = Parent; p != null; p = c.Parent)
                {
                    p.SuspendLayout();
                    c.SuspendLayout();
                    ResetAnchors(savedAnchors, p);
                    otherThings.Add(p, c);
                    c = p;
                }

                foreach( KeyValuePair<Control, Control> pair in otherThings )
                {
                    // Each ancestor grows or shrinks by heightDiff and keeps its width.
                    pair.Key.Size = new Size(pair.Key.Width, 
                        pair.Key.Height + heightDiff);
                    // Move the things that are below this.
                    foreach( Control o in pair.Key.Controls )
                    {
                        // Only controls whose top lies below the path child's top are moved; those
                        // at the same Y or above stay put.
                        if( o.Location.Y > pair.Value.Location.Y )
                        {
                            o.Location = new Point(o.Location.X, 
                                o.Location.Y + heightDiff);
                        }
                    }
                }

                // Restore the anchors.
                foreach( KeyValuePair<Control, AnchorStyles> p in savedAnchors )
                {
                    // Anchors are restored only after every size and position change is done.
                    p.Key.Anchor = p.Value;
                }

                // Resume
                foreach (KeyValuePair<Control, Control> o in otherThings)
                {
                    o.Key.ResumeLayout();
                    o.Value.ResumeLayout();
                }
            }

            // Cleared before Changed is raised, so resizes made by listeners update the expanded
            // height again.
            m_changingState = false;
            OnCollapsedStateChanged(EventArgs.Empty);
        }

        private void ResetAnchors(CyDictionary<Control, AnchorStyles> savedAnchors, Control currentControl)
        {
            // Only the first anchor seen is saved, because each higher ancestor's walk revisits
            // subtrees already set to Top|Left; this way the saved value stays the original.
            if (!savedAnchors.ContainsKey(currentControl))
            {
                savedAnchors.Add(currentControl, currentControl.Anchor);
            }
            // With Top|Left, controls neither stretch nor move when their container's height
            // changes.
            currentControl.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            foreach (Control c in currentControl.Controls)
            {
                ResetAnchors(savedAnchors, c);
            }
        }

        protected virtual void OnCollapsedStateChanged(EventArgs e)
        {
            CyBasic.RaiseEvent(m_collapsedStateChanged, this, e);
        }

        protected virtual void OnCollapsedStateChanging(EventArgs e)
        {
            CyBasic.RaiseEvent(m_collapsedStateChanging, this, e);
        }
        #endregion

        #region Inherited Methods
        protected override void OnPaint(PaintEventArgs e)
        {
            // While collapsed, the base frame is not painted; m_hLine stands in for it.
            if (!m_collapseButton.Collapsed)
            {
                base.OnPaint(e);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            // Only a height change outside a toggle updates the expanded height; width-only
            // resizes leave it alone.
            if (!m_changingState)
            {
                if (HeightChanged)
                {
                    m_expandedHeight = Height;
                }
            }
            m_hLine.Width = Width;
            m_prevHeight = Height;
            base.OnResize(e);
        }
        #endregion
    }
}
