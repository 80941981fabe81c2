/*
 * Provides a table cell that shows its value as text beside a drop-down button and edits it
 * through a nested ComboBox. Mouse handlers track whether the pointer is over the button and
 * whether the left button went down on it. Painting reads those flags to pick the button state,
 * and EditingControlShowing reads the press flag to open the list at once. CreateEditingControl
 * seeds a CyEditingComboBox from Items, Value and the cell's settings. That control reports
 * changes back to the table by marking the current cell dirty and by committing, ending or
 * cancelling the edit. The non-generic variant at the end fixes the item type to object.
 */
namespace NorleNo.Common.Base.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;

    //Design Notes:
    //1. a cell can be outside of or intersect the bounds of the table

    [DebuggerDisplay("ValueAsString={ValueAsString}")]
    public class CyTableViewComboBoxCell<T> : CyTableViewCell, ICyTableViewEditingCell where T : class
    {
        /// <summary>
        /// Name of a property read by reflection on the value to get its display text; empty means
        /// the value's own ToString is used.
        /// </summary>
        public string DisplayMember { get; set; }
        /// <summary>
        /// Only ComboBox and DropDown draw a button and reserve its width; Nothing, or any other
        /// value, draws the text alone.
        /// </summary>
        public CyTableViewComboBoxDisplayStyle DisplayStyle { get; set; }
        public int DropDownWidth { get; set; } //in pixels
        public int MaxDropDownItems { get; set; }
        public ComboBoxStyle DropDownStyle { get; set; }
        public AutoCompleteSource AutoCompleteSource { get; set; }
        public AutoCompleteMode AutoCompleteMode { get; set; }
        public AutoCompleteStringCollection AutoCompleteCustomSource { get; set; }
        /// <summary>
        /// Copied onto the editing combo; when set, a user's selection change ends the edit instead
        /// of only committing it.
        /// </summary>
        public bool AutoEndEditOnUserChangedSelection { get; set; }

        private List<T> m_items;
        /// <summary>
        /// Set at the end of each paint: true when the measured text did not fit its bounds, so it
        /// reflects the last drawn layout.
        /// </summary>
        private bool m_ellipsisDisplayed;
        private Color m_selectedItemForecolor;
        /// <summary>
        /// True while the pointer is over the visible part of the drop-down button; maintained by
        /// OnMouseMove and OnMouseLeave.
        /// </summary>
        private bool m_buttonHot;
        /// <summary>
        /// True from a left press on the hot button until the next mouse up or mouse leave; drives
        /// the pressed look and opening the list when editing shows.
        /// </summary>
        private bool m_leftMouseDownOnButton;

        public bool EllipsisDisplayed
        {
            get { return m_ellipsisDisplayed; }
        }

        /// <summary>
        /// Color.Empty, set by the constructor, means text is painted in the style's fore color;
        /// any other color overrides it.
        /// </summary>
        public Color SelectedItemForeColor
        {
            get { return m_selectedItemForecolor; }
            set { m_selectedItemForecolor = value; }
        }

        /// <summary>
        /// Falls back to the full display text when the last paint truncated it and no explicit
        /// tooltip is set.
        /// </summary>
        public override string ToolTipText
        {
            get
            {
                string toolTipText = base.ToolTipText;

                if (EllipsisDisplayed && String.IsNullOrEmpty(toolTipText))
                    return ValueAsString;
                else
                    return toolTipText;
            }

            set { base.ToolTipText = value; }
        }

        public List<T> Items
        {
            get { return m_items; }
        }

        /// <summary>
        /// Example: with DisplayMember "Name" and a value whose Name property is "Red", this
        /// returns "Red". A null value, a missing property or a null property value all give null.
        /// </summary>
        public string ValueAsString
        {
            get
            {
                object objToStringValue = null;

                if (String.IsNullOrEmpty(DisplayMember))
                {
                    objToStringValue = Value;
                }
                else
                {
                    if (Value != null)
                    {
                        Type t = Value.GetType();
                        // Looked up on the runtime type on each call, so values of different types
                        // in one cell can each supply the member.
                        PropertyInfo pi = t.GetProperty(DisplayMember);
                        objToStringValue = pi == null ? null : pi.GetValue(Value, null);
                    }
                }

                if (objToStringValue != null)
                    return objToStringValue.ToString();
                else
                    return null;
            }
        }

        public T SelectedItem
        {
            // Reads null when the value is not a T, even if Value itself is non-null.
            get { return Value as T; }
            set { Value = value; }
        }

        #region ICyTableViewEditingCell Members

        /// <summary>
        /// Forwards to the table's current editing control rather than to Value, so it reflects
        /// what the user has picked or typed in the editor.
        /// </summary>
        object ICyTableViewEditingCell.CellEditValue
        {
            get { return (OwningTable.EditingControl).EditingControlFormattedValue; }
            set { (OwningTable.EditingControl).EditingControlFormattedValue = value; }
        }

        #endregion


        public CyTableViewComboBoxCell(bool spansAllColumns)
            : base(spansAllColumns)
        {
            // Starts empty; CreateEditingControl snapshots this list into the combo, so later
            // changes reach an open editor only through UpdateItemsOnEditingControl.
            m_items = new List<T>();
            DisplayMember = String.Empty;
            m_selectedItemForecolor = Color.Empty;

            //defaults...
            DisplayStyle = CyTableViewComboBoxDisplayStyle.DropDown;
            DropDownWidth = 100;
            MaxDropDownItems = 10;
            DropDownStyle = ComboBoxStyle.DropDownList;
            AutoCompleteMode = AutoCompleteMode.None;
            AutoCompleteSource = AutoCompleteSource.None;
            AutoCompleteCustomSource = null;
            AutoEndEditOnUserChangedSelection = false;

        }

        /// <summary>
        /// Rebuilds the open editor's list from Items, keeping the previously selected object and
        /// setting it back afterwards; does nothing outside edit mode.
        /// </summary>
        public void UpdateItemsOnEditingControl()
        {
            if (IsInEditMode)
            {
                CyEditingComboBox cmb = OwningTable.EditingControl as CyEditingComboBox;
                Object selectedItem = cmb.SelectedItem;
                cmb.Items.Clear();

                foreach (T item in Items)
                {
                    Object finalItem = item;
                    cmb.Items.Add(finalItem);
                }

                // The selection is restored by object, so it only matches an entry if an equal
                // item is still present in Items.
                cmb.SelectedItem = selectedItem;
                cmb.ForceItemRefresh();
            }
        }

        /// <summary>
        /// Redraws item texts in the open editor without rebuilding the list, for when the
        /// displayed members of existing items have changed.
        /// </summary>
        public void ForceItemsRefresh()
        {
            if (IsInEditMode)
            {
                CyEditingComboBox cmb = OwningTable.EditingControl as CyEditingComboBox;
                cmb.ForceItemRefresh();
            }
        }

        /// <summary>
        /// Pushes the cell's current inherited back color, fore color and font onto the open
        /// editor.
        /// </summary>
        public void UpdateStyleOnEditingControl()
        {
            if (IsInEditMode)
            {
                CyEditingComboBox cmb = OwningTable.EditingControl as CyEditingComboBox;
                cmb.ApplyCellStyleToEditingControl(InheritedStyle);
            }
        }

        protected override void DrawContents(Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style)
        {
            //let text span the full width if necessary, but given the choice it will span the width minus the button
            Rectangle textBounds = contentBounds;

            // Example: if CyTableViewRow.DefaultHeight were 20 and the content ran from x 0 to
            // 200, the button would cover x 181 up to 199 and the text would get a width of 182.
            switch (DisplayStyle)
            {
                case (CyTableViewComboBoxDisplayStyle.ComboBox):
                case (CyTableViewComboBoxDisplayStyle.DropDown):
                    Rectangle buttonBounds = CalcButtonBounds(contentBounds);
                    // Clips the button to the content, so in a cell narrower than the button only
                    // the overlap is drawn and subtracted; with no overlap the width is zero and
                    // the text keeps the full width.
                    buttonBounds = Rectangle.Intersect(buttonBounds, contentBounds);
                    textBounds.Width -= buttonBounds.Width;

                    // Uses themed drawing when visual styles are available, otherwise the classic
                    // control-paint combo button.
                    if (ComboBoxRenderer.IsSupported)
                    {
                        ComboBoxState comboState = GetComboBoxState(style);

                        //.Net 2.0 doesn't support (at least not on Windows XP) combo boxes that currently have focus
                        ComboBoxRenderer.DrawDropDownButton(g, buttonBounds, comboState);
                    }
                    else
                    {
                        ButtonState buttonState = GetButtonState(style);

                        //doesn't have the xp-styled hotness effect
                        ControlPaint.DrawComboButton(g, buttonBounds, buttonState);
                    }

                    break;
            }

            string text = ValueAsString;

            CyTableViewTextCell.CyTextInfo textInfo = new CyTableViewTextCell.CyTextInfo(g, text,
                                                                              style, textBounds);

            Color fontForeColor;
            // A non-empty SelectedItemForeColor wins over the style's color.
            if (SelectedItemForeColor != Color.Empty)
                fontForeColor = SelectedItemForeColor;
            else
                fontForeColor = GetForeColor(style);

            using (SolidBrush fontBrush = new SolidBrush(fontForeColor))
            {
                g.DrawString(textInfo.FormattedText, style.Font,
                             fontBrush, textInfo.FormattedBounds, textInfo.Format);
            }

            // Compares the measured size with the bounds left after the button was subtracted;
            // ToolTipText reads this result.
            m_ellipsisDisplayed = (textInfo.TextSize.Width > textBounds.Width) || (textInfo.TextSize.Height > textBounds.Height);
        }

        /// <summary>
        /// Priority: Disabled when the style shows read-only cells as disabled; otherwise Pressed
        /// or Hot only for an editable cell under the pointer, and Normal for everything else,
        /// including read-only cells in styles that don't dim them.
        /// </summary>
        private ComboBoxState GetComboBoxState(CyTableViewStyle style)
        {
            ComboBoxState comboState;

            if (style.ShowDisabledOnReadonly && Readonly)
                comboState = ComboBoxState.Disabled;
            else
            {
                if (!Readonly && m_buttonHot)
                {
                    if (m_leftMouseDownOnButton)
                        comboState = ComboBoxState.Pressed;
                    else
                        comboState = ComboBoxState.Hot;
                }
                else
                {
                    comboState = ComboBoxState.Normal;
                }
            }

            return comboState;
        }

        /// <summary>
        /// Same decision as GetComboBoxState for the classic renderer, which has no hot look:
        /// Inactive for dimmed read-only cells, Pushed while pressed, otherwise Normal.
        /// </summary>
        private ButtonState GetButtonState(CyTableViewStyle style)
        {
            ButtonState buttonState;

            if (style.ShowDisabledOnReadonly && Readonly)
                buttonState = ButtonState.Inactive;
            else
            {
                if (!Readonly && m_buttonHot)
                {
                    if (m_leftMouseDownOnButton)
                        buttonState = ButtonState.Pushed;
                    else
                        buttonState = ButtonState.Normal;
                }
                else
                {
                    buttonState = ButtonState.Normal;
                }
            }

            return buttonState;
        }


        /// <summary>
        /// A restriction of -1 means unlimited and becomes int.MaxValue. For the two button styles
        /// the width grows by the button width plus one, so with DefaultHeight D the result is the
        /// text width plus D - 1.
        /// </summary>
        public override Size GetPrefferedContentSize(Graphics g, int widthRestriction, int heightRestriction, CyTableViewStyle style)
        {
            int width = widthRestriction == -1 ? int.MaxValue : widthRestriction;
            int height = heightRestriction == -1 ? int.MaxValue : heightRestriction;
            Size restrictedContentSize = new Size(width, height);
            
            Rectangle textBounds = new Rectangle(ContentBounds.Location, restrictedContentSize);

            string text = ValueAsString;
            Size preferredTextSize = CyTableViewTextCell.CyTextInfo.CalculatePreferredSize(g, text, style, textBounds);

            switch (DisplayStyle)
            {
                case (CyTableViewComboBoxDisplayStyle.ComboBox):
                case (CyTableViewComboBoxDisplayStyle.DropDown):
                    // Not clipped to the content here, unlike in DrawContents, so the full button
                    // width is always added.
                    Rectangle buttonBounds = CalcButtonBounds(ContentBounds);
                    preferredTextSize.Width += buttonBounds.Width + 1;
                    break;
            }

            return preferredTextSize;
        }

        /// <summary>
        /// Repositions the open editor whenever the cell's content bounds change during an edit, so
        /// the combo follows the cell.
        /// </summary>
        protected internal override void SetContentBounds(int x, int y, int width, int height)
        {
            base.SetContentBounds(x, y, width, height);

            if (IsInEditMode)
            {
                ((ICyTableViewEditingCell)this).PositionEditingControl();
            }
        }

        /// <summary>
        /// Snapshots Items and the current settings into a new combo; T[] converts to object[]
        /// because T is constrained to reference types. The initializer runs after the constructor
        /// has seeded items, selection and text, and later setting changes reach the control only
        /// through the Update methods.
        /// </summary>
        public virtual ICyTabelViewEditingControl CreateEditingControl()
        {
            return new CyEditingComboBox(OwningTable, Items.ToArray(), Value, ValueAsString) {
                    DisplayMember = DisplayMember,
                    DropDownWidth = DropDownWidth,
                    MaxDropDownItems = MaxDropDownItems,
                    DropDownStyle = DropDownStyle,
                    AutoCompleteMode = AutoCompleteMode,
                    AutoCompleteSource = AutoCompleteSource,
                    AutoCompleteCustomSource = AutoCompleteCustomSource,
                    AutoEndEditOnUserChangedSelection = AutoEndEditOnUserChangedSelection
                };
        }

        /// <summary>
        /// Any key starts editing in this cell.
        /// </summary>
        bool ICyTableViewEditingCell.KeyEntersEditMode(KeyEventArgs e)
        {
            return true;
        }

        void ICyTableViewEditingCell.PositionEditingControl()
        {
            //combo box needs special positioning since they draw the ComboBox in the vertical center of the provided Bounds
            Rectangle editControlBounds = OwningTable.RectangleToClient(EditBounds, CoordinateSystem);

            // With a border, the panel keeps its top-left corner but is narrowed and shortened by
            // the system border size, so it ends short of the right and bottom edges.
            if (InheritedStyle.BorderStyle != ButtonBorderStyle.None)
            {
                OwningTable.EditingPanel.Bounds =
                        new Rectangle(editControlBounds.X, editControlBounds.Y,
                                      editControlBounds.Width - SystemInformation.BorderSize.Width,
                                      editControlBounds.Height - SystemInformation.BorderSize.Height);
            }
            else
            {
                OwningTable.EditingPanel.Bounds = new Rectangle(editControlBounds.X, editControlBounds.Y, editControlBounds.Width, editControlBounds.Height);
            }

            // Fills the panel, so the panel bounds set above decide the combo's size.
            OwningTable.EditingControl.EditingControl.Dock = DockStyle.Fill;

        }

        /// <summary>
        /// keyData includes modifiers, so DropDownList refuses only a bare Delete; Shift+Delete and
        /// every other key still go to the combo. Simple and DropDown take every key, and an
        /// out-of-range style takes none.
        /// </summary>
        bool ICyTableViewEditingCell.EditingControlWantsKey(Keys keyData)
        {
            //any keys that will modify the text in the cell should be fair game
            switch (DropDownStyle)
            {
                case (ComboBoxStyle.Simple):
                case (ComboBoxStyle.DropDown): 
                    return true;

                case (ComboBoxStyle.DropDownList):
                    return keyData != Keys.Delete;
                default:
                    return false;
            }

            
        }

        void ICyTableViewEditingCell.EditingControlShowing()
        {
            EditingControlShowing();
        }

        /// <summary>
        /// Overridable hook run through the interface method above; the base version opens the list
        /// only while the left button is still held from a press on the drop-down button.
        /// </summary>
        protected virtual void EditingControlShowing()
        {
            //popup the control right away if we're editing because of a mouse click on the button on this cell
            if (m_leftMouseDownOnButton && OwningTable.EditingControl != null)
            {
                var cmb = OwningTable.EditingControl.EditingControl as CyEditingComboBox;

                if (cmb != null)
                {
                    cmb.DroppedDown = true;
                }
            }
        }

        /// <summary>
        /// The button sits at the right of the content, ending one pixel in from the right edge,
        /// DefaultHeight - 2 wide and one pixel shorter than the content; styles without a button
        /// get Rectangle.Empty.
        /// </summary>
        private Rectangle CalcButtonBounds(Rectangle contentBounds)
        {
            Rectangle buttonBounds;

            switch (DisplayStyle)
            {
                case (CyTableViewComboBoxDisplayStyle.Nothing):
                    buttonBounds = Rectangle.Empty;
                    break;
                case (CyTableViewComboBoxDisplayStyle.ComboBox):
                case (CyTableViewComboBoxDisplayStyle.DropDown):
                    buttonBounds = new Rectangle(
                                    contentBounds.Right - (CyTableViewRow.DefaultHeight - 1),  //match the width of a row - 1 for the border
                                    contentBounds.Y,
                                    CyTableViewRow.DefaultHeight - 2,                          //..and the height minus some for the border
                                    contentBounds.Height - 1);
                    break;
                default:
                    buttonBounds = Rectangle.Empty;
                    break;
            }

            return buttonBounds;
        }

        protected override void OnMouseMove(CyTableViewMouseEventArgs e)
        {
            // Converts the client point into the cell's coordinate system so it can be compared
            // with ContentBounds.
            Point p = OwningTable.PointFromClient(e.Location, CoordinateSystem);
            Rectangle buttonBounds = CalcButtonBounds(ContentBounds);

            // Tests against the clipped button, matching what DrawContents paints; the cell is
            // invalidated only when the hot state flips, not on every move.
            bool buttonHot = Rectangle.Intersect(buttonBounds, ContentBounds).Contains(p);
            if (buttonHot != m_buttonHot)
            {
                m_buttonHot = buttonHot;
                OwningTable.Invalidate(this);
            }

            base.OnMouseMove(e);
        }

        protected override void OnMouseDown(CyTableViewMouseEventArgs e)
        {
            // Records the press before the base handler runs; the flag stays set until mouse up or
            // mouse leave.
            if (m_buttonHot && e.Button == MouseButtons.Left)
            {
                m_leftMouseDownOnButton = true;
                OwningTable.Invalidate(this);
            }

            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(CyTableViewMouseEventArgs e)
        {
            
            // Any button release clears the press, not only the left one.
            if (m_leftMouseDownOnButton)
            {
                m_leftMouseDownOnButton = false;
                OwningTable.Invalidate(this);
            }

            base.OnMouseUp(e);
        }

        protected override void OnMouseLeave()
        {
            // Clears both flags and repaints only if either was set; OwningTable is null-checked
            // here, unlike in the other mouse handlers.
            if (m_buttonHot || m_leftMouseDownOnButton)
            {
                m_buttonHot = false;
                m_leftMouseDownOnButton = false;
                if (OwningTable != null)
                {
                    OwningTable.Invalidate(this);
                }
            }

            base.OnMouseLeave();
        }

        #region class CyEditingComboBox

        /// <summary>
        /// Editing control for the cell: it reports user changes to the owning table by marking the
        /// current cell dirty and by committing, ending or cancelling the edit.
        /// </summary>
        protected class CyEditingComboBox : ComboBox, ICyTabelViewEditingControl
        {
            /// <summary>
            /// Set to true by the constructor; when false, selection changes only mark the cell
            /// dirty.
            /// </summary>
            public bool AutoCommitOnUserChangedSelection { get; set; }
            public bool AutoEndEditOnUserChangedSelection { get; set; }

            /// <summary>
            /// True only while the constructor seeds items, selection and text, so the change
            /// handlers ignore events raised by that seeding; being readonly still lets the
            /// constructor clear it.
            /// </summary>
            private readonly bool m_initializing = true;
            private CyTableViewBase m_tableView;
            /// <summary>
            /// Last seen text, and the selected index from creation or from the last committed
            /// selection; both are used to tell real changes apart.
            /// </summary>
            private string m_prevText;
            private int m_prevIndex;

            #region construction/destruction

            public CyEditingComboBox(CyTableViewBase tableView, object[] items, Object initialSelectedItem, string initialText)
            {
                m_tableView = tableView;
                Items.AddRange(items);
                SelectedItem = initialSelectedItem;
                Text = initialText;
                AutoCommitOnUserChangedSelection = true;

                // Baselines are taken after seeding, so the first real edit is compared against
                // the initial state.
                m_prevText = Text;
                m_prevIndex = SelectedIndex;

                m_initializing = false;
            }

            #endregion

            #region ICyTabelViewEditingControl Members

            /// <summary>
            /// Clipboard support is reported as absent: all three Can properties return false, and
            /// Copy, Cut and Paste have empty bodies.
            /// </summary>
            public bool CanCopy
            {
                get { return false; }
            }

            public bool CanCut
            {
                get { return false; }
            }

            public bool CanPaste
            {
                get { return false; }
            }

            public Control EditingControl
            {
                get { return this; }
            }

            /// <summary>
            /// Returns the selected item when there is one, otherwise the typed text, so free text
            /// in DropDown style still comes back; setting changes only the selection.
            /// </summary>
            public Object EditingControlFormattedValue
            {
                get
                {
                    if (SelectedItem != null)
                        return SelectedItem;
                    else
                        return Text;

                }
                set { SelectedItem = value; }
            }

            public void Copy()
            {
            }

            public void Cut()
            {
            }

            public void Paste()
            {
            }

            /// <summary>
            /// Applies only back color, fore color and font from the style.
            /// </summary>
            public virtual void ApplyCellStyleToEditingControl(CyTableViewStyle style)
            {
                BackColor = style.BackColor;
                ForeColor = style.ForeColor;
                Font = style.Font;
            }

            /// <summary>
            /// SelectAll selects the editable text; nothing happens when selectAll is false.
            /// </summary>
            public void PrepareEditingControlForEdit(bool selectAll)
            {
                if (selectAll)
                {
                    SelectAll();
                }
            }

            public void ForceItemRefresh()
            {
                RefreshItems();
            }


            #endregion

            /// <summary>
            /// Raised for selections the user commits; each marks the cell dirty, then commits or
            /// ends the edit according to the two Auto flags. The index is recorded afterwards, so
            /// Return won't mark the same selection dirty again.
            /// </summary>
            protected override void OnSelectionChangeCommitted(EventArgs e)
            {
                if (!m_initializing && (Visible)) //combo boxes [in some versions of .Net] can fire selection changed events on "tab" when losing focus.
                {
                    m_tableView.NotifyCurrentCellDirty(true);

                    //don't commit while initializing.
                    if (AutoCommitOnUserChangedSelection)
                    {
                        if (AutoEndEditOnUserChangedSelection)
                        {
                            m_tableView.EndEdit();
                        }
                        else
                        {
                            m_tableView.CommitEdit();
                        }
                    }
                }

                base.OnSelectionChangeCommitted(e);
                m_prevIndex = SelectedIndex;
            }

            protected override void OnTextChanged(EventArgs e)
            {
                // Marks dirty only on a real text difference; m_prevText is updated on every call,
                // including ignored ones during construction or while hidden.
                if (!m_initializing && (m_prevText != Text) && Visible) //combo boxes [in some versions of .Net] can fire text changed events on "tab" when losing focus.
                {   
                    m_tableView.NotifyCurrentCellDirty(true);
                }

                m_prevText = Text;
                base.OnTextChanged(e);
            }

            /// <summary>
            /// Up and Down count as input keys while visible, so the combo receives them instead of
            /// their being treated as navigation keys.
            /// </summary>
            protected override bool IsInputKey(Keys keyData)
            {
                
                if (keyData == Keys.Down)
                    return Visible;
                else if (keyData == Keys.Up)
                    return Visible;

                return base.IsInputKey(keyData);
            }

            /// <summary>
            /// Return marks the cell dirty only if the index moved since the last committed
            /// selection, then ends the edit and closes the list. Escape cancels and gives focus
            /// back to the table. Both keys are consumed, and modified keys fall through to the
            /// base.
            /// </summary>
            protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
            {
                if (keyData == Keys.Return)
                {
                    if (m_prevIndex != SelectedIndex)
                    {
                        m_tableView.NotifyCurrentCellDirty(true);
                    }

                    m_tableView.EndEdit();
                    DroppedDown = false;
                    return true;
                }
                else if (keyData == Keys.Escape)
                {
                    m_tableView.CancelEdit();
                    m_tableView.Focus();
                    return true;
                }

                return base.ProcessCmdKey(ref msg, keyData);
            }

            /// <summary>
            /// Explicit interface member forwarding to ComboBox.SelectAll.
            /// </summary>
            void ICyTabelViewEditingControl.SelectAll()
            {
                SelectAll();
            }
        }

        #endregion

    }

    /// <summary>
    /// Non-generic cell whose items and value are plain objects.
    /// </summary>
    public class CyTableViewComboBoxCell : CyTableViewComboBoxCell<Object>
    {
        public CyTableViewComboBoxCell(bool spansAllColumns)
            : base(spansAllColumns) { }
    }


}
