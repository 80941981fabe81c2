/*
 * A table-view cell that stores a decimal in the base Value, draws it as text, and edits it
 * through a nested numeric up-down control. The explicit ICyTableViewEditingCell members forward
 * to protected virtual Impl methods that subclasses can override. Drawing records whether the text
 * overflowed its bounds, and ToolTipText then falls back to the full value. Each edit builds a
 * control carrying the cell's limits and format options. After its constructor finishes, that
 * control marks the table's current cell dirty on changes. Leaving it or pressing Return ends the
 * edit; Escape cancels it.
 */
using System;
using System.Linq;
using System.Drawing;

namespace NorleNo.Common.Base.Controls
{
    [System.Diagnostics.DebuggerDisplay("Value={Value}")]
    public class CyTableViewNumericUpDownCell : CyTableViewCell, ICyTableViewEditingCell
    {
        /// <summary>
        /// Set only by DrawContents, so it reflects the last paint and stays false before the first
        /// draw.
        /// </summary>
        private bool m_ellipsisDisplayed;

        /// <summary>
        /// Gets whether the cell is currently displaying a ellipsis value.
        /// </summary>
        public bool EllipsisDisplayed
        {
            get { return m_ellipsisDisplayed; }
        }

        public decimal ValueAsDecimal
        {
            // Unboxing cast: throws if the base Value holds anything other than a boxed decimal.
            get { return (decimal)base.Value; }
            set { base.Value = value; }
        }

        public virtual string ValueAsString
        {
            // Uses the value's default ToString, so DecimalPlaces, Hexadecimal and
            // UseThousandsSeperator affect only the editing control unless a subclass overrides
            // this.
            get { return base.Value.ToString(); }
        }

        /// <summary>
        /// The limits reach only the editing control; ValueAsDecimal itself is never clamped to
        /// them.
        /// </summary>
        public decimal MinValue { get; set; }
        public decimal MaxValue { get; set; }
        public bool UseThousandsSeperator { get; set; }
        public bool Hexadecimal { get; set; }
        public int DecimalPlaces { get; set; }
        
        public override string ToolTipText
        {
            get
            {
                string toolTipText = base.ToolTipText;
                // An explicit tooltip always wins. For example, a value cut off in a narrow column
                // with no tooltip set shows its full text on hover.
                if (this.EllipsisDisplayed && string.IsNullOrEmpty(toolTipText))
                {
                    return ValueAsString;
                }
                else
                {
                    return toolTipText;
                }
            }
            set { base.ToolTipText = value; }
        }

        /// <summary>
        /// Reads and writes the owning table's current editing control, so it is meaningful only
        /// while that control belongs to this cell.
        /// </summary>
        object ICyTableViewEditingCell.CellEditValue
        {
            get { return GetCellEditValueImpl(); }
            set { SetCellEditValueImpl(value); }
        }

        public CyTableViewNumericUpDownCell(bool spansAllColumns, decimal value)
            : base(spansAllColumns)
        {
            // Until limits are set, any value can be edited.
            MinValue = decimal.MinValue;
            MaxValue = decimal.MaxValue;
            // Assigned after the limits but not checked against them.
            this.ValueAsDecimal = value;
        }
        
        protected override void DrawContents(Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style)
        {
            CyTableViewTextCell.CyTextInfo textInfo = new CyTableViewTextCell.CyTextInfo(g, this.ValueAsString, style, contentBounds);
            Color foreColor = GetForeColor(style);
            using (SolidBrush brush = new SolidBrush(foreColor))
            {
                _drawContents(g, textInfo.FormattedText, style.Font, brush, textInfo.FormattedBounds, textInfo.Format);
            }
            // Measured after drawing, comparing the full text size to the formatted bounds;
            // overflow in either dimension counts. For example, text 120 px wide in 80 px bounds
            // sets the flag.
            m_ellipsisDisplayed = textInfo.TextSize.Width > textInfo.FormattedBounds.Width || textInfo.TextSize.Height > textInfo.FormattedBounds.Height;
        }

        /// <summary>
        /// Overridable hook for how the formatted text is painted.
        /// </summary>
        protected virtual void _drawContents(Graphics g, string text, Font font, SolidBrush brush, Rectangle bounds, StringFormat fmt)
        {
            g.DrawString(text, font, brush, bounds, fmt);
        }
        
        public override Size GetPrefferedContentSize(Graphics g, int widthRestriction, int heightRestriction, CyTableViewStyle style)
        {
            // A restriction of -1 means unbounded and becomes Int32.MaxValue. For example, (-1,
            // 20) gives a Size of (Int32.MaxValue, 20).
            int width = widthRestriction == -1 ? Int32.MaxValue : widthRestriction;
            int height = heightRestriction == -1 ? Int32.MaxValue : heightRestriction;
            Size sizeRestriction = new Size(width, height);
            // Only the location of ContentBounds is used; the size comes from the restrictions.
            Rectangle textBounds = new Rectangle(this.ContentBounds.Location, sizeRestriction);
            return CyTableViewTextCell.CyTextInfo.CalculatePreferredSize(g, this.ValueAsString, style, textBounds);
        }

        protected internal override void SetContentBounds(int x, int y, int width, int height)
        {
            base.SetContentBounds(x, y, width, height);

            // Keeps the open editing panel over the cell when the cell's bounds change.
            if (this.IsInEditMode)
            {
                ((ICyTableViewEditingCell)this).PositionEditingControl();
            }
        }

        #region ICyTableViewEditingCell Members

        ICyTabelViewEditingControl ICyTableViewEditingCell.CreateEditingControl()
        {
            return CreateEditingControlImpl();
        }

        protected virtual ICyTabelViewEditingControl CreateEditingControlImpl()
        {
            // A new control is built for every edit from the current value and settings. It gets
            // OwningTable so it can report dirty state and end edits.
            return new CyEditingNumericUpDown(this.OwningTable, this.ValueAsDecimal, MinValue, MaxValue)
            {
                ThousandsSeparator = UseThousandsSeperator,
                DecimalPlaces = DecimalPlaces,
                Hexadecimal = Hexadecimal
            };
        }

        bool ICyTableViewEditingCell.KeyEntersEditMode(System.Windows.Forms.KeyEventArgs e)
        {
            return KeyEntersEditModeImpl(e);
        }

        protected virtual bool KeyEntersEditModeImpl(System.Windows.Forms.KeyEventArgs e)
        {
            // Every key except Delete starts editing.
            return e.KeyCode != System.Windows.Forms.Keys.Delete;
        }
        
        void ICyTableViewEditingCell.PositionEditingControl()
        {
            PositionEditingControlImpl();
        }

        protected virtual void PositionEditingControlImpl()
        {
            // EditBounds are converted from the cell's coordinate system to the table's client
            // coordinates.
            Rectangle bounds = this.OwningTable.RectangleToClient(EditBounds, this.CoordinateSystem);

            // Shrinks by the system border size; with a 1x1 border, 100x20 edit bounds give a
            // 99x19 panel.
            this.OwningTable.EditingPanel.Bounds = new System.Drawing.Rectangle(
                bounds.X,
                bounds.Y,
                bounds.Width - System.Windows.Forms.SystemInformation.BorderSize.Width,
                bounds.Height - System.Windows.Forms.SystemInformation.BorderSize.Height);

            // Runs after the panel has its final bounds.
            VerticalAlignEditControl();
        }

        protected virtual void SetCellEditValueImpl(object value)
        {
            // With CyEditingNumericUpDown the value must be a boxed decimal, because its setter
            // casts it.
            OwningTable.EditingControl.EditingControlFormattedValue = value;
        }

        protected virtual object GetCellEditValueImpl()
        {
            return OwningTable.EditingControl.EditingControlFormattedValue;
        }

        bool ICyTableViewEditingCell.EditingControlWantsKey(System.Windows.Forms.Keys keyData)
        {
            return EditingControlWantsKeyImpl();
        }

        protected virtual bool EditingControlWantsKeyImpl()
        {
            // The editing control is given every key, whatever keyData is.
            return true;
        }

        void ICyTableViewEditingCell.EditingControlShowing()
        {
            EditingControlShowingImpl();
        }

        /// <summary>
        /// Empty hook for subclasses.
        /// </summary>
        protected virtual void EditingControlShowingImpl()
        {
        }

        #endregion

        #region CyEditingNumericUpDown
        protected class CyEditingNumericUpDown : CyNumericUpDown, ICyTabelViewEditingControl
        {
            /// <summary>
            /// True only during the constructor, so setting the limits and initial Value there does
            /// not mark the cell dirty.
            /// </summary>
            private readonly bool m_initializing = true;
            private CyTableViewBase m_tableView;

            #region ICyTableViewEditingControl Members

            /// <summary>
            /// Clipboard operations are not offered: all three flags are false and Copy, Cut and
            /// Paste do nothing.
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

            public System.Windows.Forms.Control EditingControl
            {
                get { return this; }
            }

            public object EditingControlFormattedValue
            {
                get { return this.Value; }
                // Unboxing cast: anything but a boxed decimal throws.
                set { this.Value = (decimal)value; }
            }

            public CyEditingNumericUpDown(CyTableViewBase tableView, decimal initialValue, decimal minValue, decimal maxValue)
            {
                m_tableView = tableView;
                // The limits are assigned before Value, so the initial value is applied within the
                // cell's range.
                Minimum = minValue;
                Maximum = maxValue;
                UserMinimum = minValue;
                UserMaximum = maxValue;
                Value = initialValue;

                m_initializing = false;
            }

            protected override void OnLeave(EventArgs e)
            {
                base.OnLeave(e);
                // Losing focus ends the table's edit.
                m_tableView.EndEdit();
            }

            protected override void OnValueChanged(EventArgs e)
            {
                if (!m_initializing)
                {
                    // After construction, every value change marks the table's current cell dirty.
                    m_tableView.NotifyCurrentCellDirty(true);
                }

                base.OnValueChanged(e);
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

            public virtual void ApplyCellStyleToEditingControl(CyTableViewStyle style)
            {
                this.BackColor = style.BackColor;
                this.ForeColor = style.ForeColor;
                this.Font = style.Font;
                this.TextAlign = GetHorizontalAlignment(style.Alignment);
                this.BorderStyle = System.Windows.Forms.BorderStyle.None;
            }

            private System.Windows.Forms.HorizontalAlignment GetHorizontalAlignment(StringAlignment alignment)
            {
                // Near maps to Left, Center to Center and Far to Right; any other value falls back
                // to Left.
                switch (alignment)
                {
                    case StringAlignment.Near:
                        return System.Windows.Forms.HorizontalAlignment.Left;
                    case StringAlignment.Center:
                        return System.Windows.Forms.HorizontalAlignment.Center;
                    case StringAlignment.Far:
                        return System.Windows.Forms.HorizontalAlignment.Right;
                    default:
                        return System.Windows.Forms.HorizontalAlignment.Left;
                }
            }

            public void SelectAll()
            {
                // Selects the whole displayed text, from position 0 to its length.
                this.Select(0, this.Text.Length);
            }

            public void PrepareEditingControlForEdit(bool selectAll)
            {
                if (selectAll)
                {
                    SelectAll();
                }
            }

            #endregion

            #region event overrides
            protected override void OnTextChanged(EventArgs e)
            {
                // Text edits also mark the cell dirty, but only while the control is visible.
                if (!m_initializing && this.Visible)
                {
                    m_tableView.NotifyCurrentCellDirty(true);
                }
                base.OnTextChanged(e);
            }

            protected override bool IsInputKey(System.Windows.Forms.Keys keyData)
            {
                switch (keyData)
                {
                    // Up and Down are reported as non-input keys; all other keys follow the base
                    // rule.
                    case System.Windows.Forms.Keys.Up:
                    case System.Windows.Forms.Keys.Down:
                        return false;
                }
                return base.IsInputKey(keyData);
            }

            protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
            {
                // Return ends the edit and Escape cancels it and returns focus to the table. Both
                // return true so the base does not process them further.
                if (keyData == System.Windows.Forms.Keys.Return)
                {
                    m_tableView.EndEdit();
                    return true;
                }
                else if (keyData == System.Windows.Forms.Keys.Escape)
                {
                    m_tableView.CancelEdit();
                    m_tableView.Focus();
                    return true;
                }
                return base.ProcessCmdKey(ref msg, keyData);
            }
            #endregion
        }
        #endregion
    }
}
