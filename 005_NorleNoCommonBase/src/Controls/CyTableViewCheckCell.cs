/*
 * Provides event-argument types for table rows and editing controls, plus an abstract check cell
 * whose glyph size and drawing come from subclasses. The cell keeps its committed state as a bool
 * in Value and keeps a separate edit copy in m_editingValue. CreateEditingControl fills that copy
 * from Checked without raising a dirty notification. Mouse events track whether the pointer is
 * over the glyph and whether a left press began there, which chooses the drawn state. In edit
 * mode, a click, Enter or Space flips the edit copy, marks the cell dirty and commits at once.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    public class CyTableViewRowEventArgs : EventArgs
    {
        CyTableViewRow m_row;

        public CyTableViewRow Row
        {
            get { return m_row; }
        }

        public CyTableViewRowEventArgs(CyTableViewRow row)
        {
            m_row = row;
        }
    }

    public class CyTableViewRowCollectionEventArgs : EventArgs
    {
        CyTableViewRowCollection m_collection;
        CyTableViewRow m_row;

        public CyTableViewRowCollection Collection
        {
            get { return m_collection; }
            private set { m_collection = value; }
        }

        public CyTableViewRow Row
        {
            get { return m_row; }
            private set { m_row = value; }
        }

        public CyTableViewRowCollectionEventArgs(CyTableViewRowCollection collection, CyTableViewRow row)
        {
            Collection = collection;
            Row = row;
        }
    }

    public class CyTableViewEditingControlShowingEventArgs : EventArgs
    {
        Control m_control;

        public Control Control
        {
            get { return m_control; }
            private set { m_control = value; }
        }

        public CyTableViewEditingControlShowingEventArgs(Control editingControl)
        {
            Control = editingControl;
        }
    }

    [DebuggerDisplay("Checked={Checked}")]
    public abstract class CyTableViewCheckCell : CyTableViewCell, ICyTableViewEditingCell
    {
        /// <summary>
        /// DrawContents picks one of these states on each paint, checking in the order DISABLED,
        /// then PRESSED or HOT, then NORMAL.
        /// </summary>
        protected enum CyState { DISABLED, PRESSED, HOT, NORMAL };

        /// <summary>
        /// Recomputed on every paint. Hot-state hit testing and the preferred size both rely on the
        /// value from the most recent paint.
        /// </summary>
        Rectangle m_glyphBounds;
        bool m_hot;
        object m_editingValue;
        /// <summary>
        /// True only inside CreateEditingControl, so copying Checked into the edit value does not
        /// mark the cell dirty.
        /// </summary>
        bool m_initializingEditing;
        /// <summary>
        /// True when the left button went down while the pointer was hot. It selects the PRESSED
        /// state and is required for a click to toggle the value.
        /// </summary>
        bool m_mouseDownOn;
        /// <summary>
        /// Set to true by the constructor.
        /// </summary>
        bool m_autoCommitOnUserClick;
        /// <summary>
        /// When true, the hot test uses the whole cell bounds instead of only the glyph bounds.
        /// </summary>
        bool m_relaxedHitTest;

        protected abstract Size GetGlyphSize(Graphics g, CyState state, bool drawChecked);
        protected abstract void DrawGlyph(Graphics g, Rectangle bounds, CyTableViewStyle style, CyState state, bool focused, bool drawChecked);

        public bool AutoCommitOnUserClick
        {
            get { return m_autoCommitOnUserClick; }
            set { m_autoCommitOnUserClick = value; }
        }

        public bool RelaxedHitTest
        {
            get { return m_relaxedHitTest; }
            set { m_relaxedHitTest = value; }
        }

        public virtual bool Checked
        {
            // Value must hold a bool for this cast to succeed; the constructor initializes it to
            // one.
            get { return (bool)Value; }
            set
            {
                Value = value;
                if (OwningTable != null)
                {
                    OwningTable.Invalidate(this);
                }
            }
        }

        private bool EditValue
        {
            // Goes through the interface property so that every set also triggers the dirty
            // notification and the repaint below.
            get { return (bool)((ICyTableViewEditingCell)this).CellEditValue; }
            set { ((ICyTableViewEditingCell)this).CellEditValue = value; }
        }

        object ICyTableViewEditingCell.CellEditValue
        {
            get
            {
                return m_editingValue;
            }
            set
            {
                m_editingValue = value;
                if (OwningTable != null)
                {
                    // The dirty notification is skipped while editing is being initialized and for
                    // invisible cells, but the repaint still happens.
                    if (!m_initializingEditing && this.Visible)
                    {
                        OwningTable.NotifyCurrentCellDirty(true);
                    }
                    OwningTable.Invalidate(this);
                }
            }
        }

        protected CyTableViewCheckCell(bool spansAllColumns)
            : this(spansAllColumns, false)
        {
        }

        protected CyTableViewCheckCell(bool spansAllColumns, bool isChecked)
            : base(spansAllColumns)
        {
            // Value is given a bool before anything can read Checked.
            this.Value = isChecked;
            this.AutoCommitOnUserClick = true;
        }

        protected override void DrawContents(Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style)
        {
            CyState state;
            // DISABLED is used only when the style asks for it. A read-only cell under a style
            // with ShowDisabledOnReadonly false therefore falls through to NORMAL even while
            // hovered, because the hot branch also requires !Readonly.
            if (style.ShowDisabledOnReadonly && this.Readonly)
            {
                state = CyState.DISABLED;
            }
            else if (!Readonly && m_hot)
            {
                if (m_mouseDownOn)
                {
                    state = CyState.PRESSED;
                }
                else
                {
                    state = CyState.HOT;
                }
            }
            else
            {
                state = CyState.NORMAL;
            }

            // During editing the glyph shows the pending edit value, not the committed value.
            bool value = IsInEditMode ? EditValue : Checked;
            using (Graphics tmpGraphics = OwningTable.CreateGraphics())
            {
                Size glyphSize = GetGlyphSize(tmpGraphics, state, value);
                // The glyph is centered in the content area, and its bounds are saved so that hit
                // testing and the preferred size use this paint's layout.
                m_glyphBounds = CyBasic.CenterRectOnRect(new Rectangle(Point.Empty, glyphSize), contentBounds);

                bool focusBounds = (OwningTable != null && OwningTable.CurrentCell == this);
                RectangleF oldClip = g.ClipBounds;
                // Clipping to the overlap keeps a glyph larger than the content area from painting
                // outside it. The previous clip is restored right after drawing.
                g.SetClip(Rectangle.Intersect(m_glyphBounds, contentBounds));
                DrawGlyph(g, m_glyphBounds, style, state, focusBounds, value);
                g.SetClip(oldClip);
            }
        }

        public override Size GetPrefferedContentSize(Graphics g, int widthRestriction, int heightRestrction, CyTableViewStyle style)
        {
            // Returns the glyph size from the last paint, which is an empty size before the first
            // paint.
            return m_glyphBounds.Size;
        }

        protected override void OnMouseEnter()
        {
            UpdateHotState();
            base.OnMouseEnter();
        }

        protected override void OnMouseMove(CyTableViewMouseEventArgs e)
        {
            UpdateHotState();
            base.OnMouseMove(e);

        }

        private void UpdateHotState()
        {
            // Converts the hit area to screen coordinates and compares it with the current mouse
            // position, so the result does not depend on the event arguments.
            bool newHot = OwningTable.RectangleToScreen(RelaxedHitTest ? Bounds : m_glyphBounds, CoordinateSystem).Contains(Control.MousePosition);
            if (m_hot != newHot)
            {
                m_hot = newHot;
                // Clears the pressed flag unless the left button is still held, so dragging back
                // onto the glyph with the button down keeps the PRESSED look.
                if (Control.MouseButtons != MouseButtons.Left)
                {
                    m_mouseDownOn = false;
                }
                OwningTable.Invalidate(this);
            }
        }

        protected override void OnMouseLeave()
        {
            if (m_hot)
            {
                m_hot = false;
                if (OwningTable != null)
                {
                    OwningTable.Invalidate(this);
                }
            }

            base.OnMouseLeave();
        }

        protected override void OnMouseDown(CyTableViewMouseEventArgs e)
        {
            // m_mouseDownOn copies m_hot, so a press that starts outside the hit area leaves it
            // false and the following click will not toggle.
            if (e.Button == MouseButtons.Left && m_mouseDownOn != m_hot)
            {
                m_mouseDownOn = m_hot;
                OwningTable.Invalidate(this);
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(CyTableViewMouseEventArgs e)
        {
            if (m_mouseDownOn)
            {
                m_mouseDownOn = false;
                OwningTable.Invalidate(this);
            }
            base.OnMouseUp(e);
        }

        protected override void OnMouseClick(CyTableViewMouseEventArgs e)
        {
            // A toggle needs edit mode, the pointer still hot, and a press that began hot. The
            // flag is cleared first so one press toggles at most once.
            if (IsInEditMode && m_hot && m_mouseDownOn)
            {
                m_mouseDownOn = false;
                HandleUserToggledValue();
            }
            base.OnMouseClick(e);
        }

        private bool HandleUserToggledValue()
        {
            // Subclasses can veto the change through CanUserToggleValue. A false return then tells
            // the key handlers that the key was not consumed.
            if (CanUserToggleValue(this.EditValue))
            {
                this.EditValue = !this.EditValue;
                // The flipped value is committed right away instead of waiting for the user to
                // leave the cell.
                OwningTable.CommitEdit();
                return true;
            }
            return false;
        }

        protected virtual bool CanUserToggleValue(bool currentValue)
        {
            return true;
        }

        protected internal override bool ProcessEnterKey(Keys keyData)
        {
            if (IsInEditMode)
            {
                // Enter and Space toggle only in edit mode; otherwise the base handling applies.
                return HandleUserToggledValue();
            }
            else
            {
                return base.ProcessEnterKey(keyData);
            }
        }

        protected internal override bool ProcessSpaceKey(Keys keyData)
        {
            if (IsInEditMode)
            {
                return HandleUserToggledValue();
            }
            else
            {
                return base.ProcessSpaceKey(keyData);
            }
        }

        ICyTabelViewEditingControl ICyTableViewEditingCell.CreateEditingControl()
        {
            // The flag brackets the copy so the EditValue setter repaints without reporting the
            // cell as dirty.
            m_initializingEditing = true;
            this.EditValue = this.Checked;
            m_initializingEditing = false;
            // No separate editing control is created; editing happens in the cell itself through
            // the edit value.
            return null;
        }

        bool ICyTableViewEditingCell.KeyEntersEditMode(KeyEventArgs e)
        {
            // Any key except Delete puts the cell into edit mode.
            return e.KeyCode != Keys.Delete;
        }

        void ICyTableViewEditingCell.PositionEditingControl()
        {

        }

        bool ICyTableViewEditingCell.EditingControlWantsKey(Keys keyData)
        {
            // Of all keys, only Enter is claimed while editing.
            return keyData == Keys.Enter;
        }

        void ICyTableViewEditingCell.EditingControlShowing()
        {

        }
    }
}
