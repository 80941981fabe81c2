namespace NorleNo.Common.Base.Controls {
    using System;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using System.ComponentModel;
    using System.ComponentModel.Design.Serialization;
    using System.Diagnostics;

    /// <summary>
    /// A basic table cell type that performs standard drawing and data handling for text cells. This class is a good base for creating other cell types because
    /// it provides logic for plain text content.
    /// </summary>
    [DebuggerDisplay("Text={Text}")]
    public class CyTableViewTextCell : CyTableViewCell, ICyTableViewEditingCell
    {
        #region Fields

        private string m_cueText;

        /// <summary>
        /// Set by each DrawContents pass, so it describes the last painted layout and stays false
        /// until the cell has been drawn once.
        /// </summary>
        private bool m_ellipsisDisplayed = false;

        #endregion

        #region Properties

        /// <summary>
        /// Indicates whether or not ellipsis has been displayed to indicate that an overflow has occurred.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool EllipsisDisplayed {
            get {
                return m_ellipsisDisplayed;
            }
        }

        /// <summary>
        /// Gets or sets the text value of the cell. This will set the cells Value property to the specified text. It is equivalent to the internal edit value.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string Text {
            get {
                // A null Value yields null rather than an empty string, which lets CyTextInfo
                // substitute the style's NullValue when drawing.
                if (Value == null) {
                    return null;
                } else {
                    return Value.ToString();
                }
            }
            set {
                // Stores the string itself as Value, so Text round-trips through Value.ToString().
                this.Value = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string CueText {

            get {
                return m_cueText;
            }
            set {
                m_cueText = value;
            }

        }

        private Color m_cueTextForeColor;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Drawing.Color CueTextForeColor {
            get {
                return m_cueTextForeColor;
            }
            set {
                m_cueTextForeColor = value;
            }
        }

        /// <summary>
        /// Called while creating the tool tip for the cell. It this tooltip text has not been overriden and this cell has ellipsis due to space shortage 
        /// the text of the cell will be shown in this tooltip.
        /// </summary>
        [Browsable(false)]
        public override string ToolTipText {
            get {
                string toolTip = base.ToolTipText;
                // The cell text is offered as a tooltip only when it was cut off at the last paint
                // and no explicit tooltip was set; an explicit tooltip always wins.
                if (EllipsisDisplayed && string.IsNullOrEmpty(toolTip)) {

                    return this.Text;
                } else {
                    return toolTip;
                }
            }
            set {
                base.ToolTipText = value;
            }
        }

        object ICyTableViewEditingCell.CellEditValue {
            get {
                return GetCellEditValueImpl();
            }
            set {
                SetCellEditValueImpl(value);
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Instantiates a new cell instance.
        /// </summary>
        public CyTableViewTextCell(bool spansAllColumns) : base(spansAllColumns) {
            // Cue text defaults to the system grey so it reads as a hint rather than content.
            this.CueTextForeColor = SystemColors.GrayText;
        }

        public CyTableViewTextCell(bool spansAllColumns, string text) : this(spansAllColumns) {
            this.Text = text;
        }

        #endregion

        #region API

        protected override void DrawContents(Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style) {

            /* 
             * This cell type uses the standard GDI+ DrawString call for drawing which allows for basic layout control, 
             * such as word wrap, text alignment, and basic row heights.
             */

            if (!String.IsNullOrEmpty(CueText) && String.IsNullOrEmpty(Text)) {
                // The style is copied so the italic font and grey colours apply to the cue text
                // only and never leak into the shared cell style.
                CyTableViewStyle cueTextStyle = new CyTableViewStyle(style);
                // Every fore colour variant is overridden because GetForeColor may pick the
                // selection or disabled colour, and cue text must stay grey in each state.
                cueTextStyle.ForeColor = this.CueTextForeColor;
                cueTextStyle.DisabledForeColor = this.CueTextForeColor;
                cueTextStyle.UnfocusedSelectionForeColor = this.CueTextForeColor;
                cueTextStyle.SelectionForeColor = this.CueTextForeColor;
                cueTextStyle.Font = new Font(cueTextStyle.Font, FontStyle.Italic);

                CyTextInfo ti = new CyTextInfo(g, CueText, cueTextStyle, contentBounds);

                Color foreColor = GetForeColor(cueTextStyle);
                using (SolidBrush brush = new SolidBrush(foreColor)) {
                    g.DrawString(ti.FormattedText, cueTextStyle.Font, brush, ti.FormattedBounds, ti.Format);
                }

                // Cue text never counts as overflow, so no tooltip shows cue text.
                m_ellipsisDisplayed = false;
            } else {

                // Text may be null here; CyTextInfo then draws the style's NullValue or an empty
                // string.
                CyTextInfo ti = new CyTextInfo(g, Text, style, contentBounds);

                Color foreGroundColor = GetForeColor(style);

                using (SolidBrush brush = new SolidBrush(foreGroundColor)) {
                    // Drawing goes through an overridable hook so derived cells can change how the
                    // string is rendered without redoing the layout.
                    _drawContents(g, ti.FormattedText, style.Font, brush, ti.FormattedBounds, ti.Format);
                }

                //calculate if ellipsis has been shown as well
                m_ellipsisDisplayed = (ti.TextSize.Width > ti.FormattedBounds.Width || ti.TextSize.Height > ti.FormattedBounds.Height);

            }
        }

        /// <summary>
        /// The default drawing uses GDI+ DrawString with the trimming set up by CyTextInfo, so
        /// ellipsis appears at word boundaries.
        /// </summary>
        protected virtual void _drawContents(Graphics g, string text, Font font, SolidBrush brush, Rectangle bounds, StringFormat fmt) {
            g.DrawString(text, font, brush, bounds, fmt);
        }

        public override Size GetPrefferedContentSize(Graphics g, int widthRestriction, int heightRestriction, CyTableViewStyle style) {
            // A restriction of -1 means unbounded and is mapped to int.MaxValue, so MeasureString
            // gets an open layout area in that direction.
            int fixedWidth = widthRestriction == -1 ? int.MaxValue : widthRestriction;
            int fixedHeight = heightRestriction == -1 ? int.MaxValue : heightRestriction;

            Size sz = new Size(fixedWidth, fixedHeight);
            Rectangle r = new Rectangle(this.ContentBounds.Location, sz);
            // The result includes padding, so callers get a full content size and not just the
            // text extent.
            return CyTextInfo.CalculatePreferredSize(g, Text, style, r);
        }

        protected internal override void SetContentBounds(int x, int y, int width, int height) {
            base.SetContentBounds(x, y, width, height);

            //The content bounds of the cell has changed. In particular this means that the edit control might be misaligned due to the the potentially changed
            //vertical alignment of the content.
            if (this.IsInEditMode) {
                ((ICyTableViewEditingCell)this).PositionEditingControl();
            }
        }

        ICyTabelViewEditingControl ICyTableViewEditingCell.CreateEditingControl() {
            return CreateEditingControlImpl();
        }

        protected virtual ICyTabelViewEditingControl CreateEditingControlImpl() {
            // The editing box starts with the current Text, which it also keeps for Escape to
            // restore.
            return new CyEditingTextBox(this.OwningTable, Text);
        }

        bool ICyTableViewEditingCell.KeyEntersEditMode(KeyEventArgs e) {
            return KeyEntersEditModeImpl(e);
        }

        protected virtual bool KeyEntersEditModeImpl(KeyEventArgs e) {
            // Delete does not start editing, so it stays free for other handling such as clearing
            // the cell; every other key enters edit mode.
            return e.KeyCode != Keys.Delete;
        }

        void ICyTableViewEditingCell.PositionEditingControl() {
            PositionEditingControlImpl();
        }

        protected virtual void PositionEditingControlImpl() {
            // EditBounds are converted through the cell's coordinate system so frozen and scrolled
            // cells place the editor correctly.
            Rectangle r = this.OwningTable.RectangleToClient(EditBounds, CoordinateSystem);

            if (InheritedStyle.BorderStyle != ButtonBorderStyle.None) {
                //The explorer style design of table is to not have borders on the embedded 
                //control thus we make sure the editing control only occupies the inside of the cell.
                OwningTable.EditingPanel.Bounds = new Rectangle(r.X, r.Y, r.Width - SystemInformation.BorderSize.Width,
                                                                            r.Height - SystemInformation.BorderSize.Height);
            } else {
                OwningTable.EditingPanel.Bounds = new Rectangle(r.X, r.Y, r.Width, 
                                                                            r.Height);
            }

            //Make sure the control fills the right height of the cell when we have a horizontal layout.
            //In the vertical layout the control adjusts itself based on the input.
            if (!InheritedStyle.LineWrap) {
                // A single-line editor is placed vertically to match the cell's line alignment
                // instead of stretching.
                VerticalAlignEditControl();
            } else {
                //Since MeasureString can be unprecise we do not want it to cause wrapping when the height 
                //of the resulting edit control is a tiny bit higher than the cell. Thus we fill it completely in he vertical direction.
                OwningTable.EditingControl.EditingControl.Dock = DockStyle.Fill;
            }
        }


        protected virtual void SetCellEditValueImpl(object value) {
            // Edit values go straight to the editing control, so this requires an active editing
            // control on the owning table.
            this.OwningTable.EditingControl.EditingControlFormattedValue = value;
        }

        protected virtual object GetCellEditValueImpl() {
            return OwningTable.EditingControl.EditingControlFormattedValue;
        }

        bool ICyTableViewEditingCell.EditingControlWantsKey(Keys keyData) {
            return EditingControlWantsKeyImpl();
        }

        protected virtual bool EditingControlWantsKeyImpl() {
            // The editing control gets every key while editing, so the table does not act on keys
            // the text box could use.
            return true;
        }

        void ICyTableViewEditingCell.EditingControlShowing() {
            EditingControlShowingImpl();
        }

        /// <summary>
        /// Empty hook for derived cells to adjust the control just before it is shown.
        /// </summary>
        protected virtual void EditingControlShowingImpl() {

        }

        #endregion

        #region Helper Classes

        /// <summary>
        /// Encapsulates commonly used formatting information such as the format text that lets .net format the text into lines counting from the given rectangle.
        /// It also stores the format flags used by TextRenderer when using the Windows Forms functionality to format text.
        /// </summary>
        protected internal class CyTextInfo {
            private string m_formattedText;
            private TextFormatFlags m_flags;
            private Size m_textSize;
            private Rectangle m_formattedBounds;
            private StringFormat m_fmt;

            public string FormattedText {
                get {
                    return m_formattedText;
                }
            }

            public StringFormat Format {
                get {
                    return m_fmt;
                }
            }

            public TextFormatFlags FormatFlags {
                get {
                    return m_flags;
                }
            }

            public Size TextSize {
                get {
                    return m_textSize;
                }
            }

            public Rectangle FormattedBounds {
                get {
                    return m_formattedBounds;
                }
            }

            public CyTextInfo(Graphics g, string text, CyTableViewStyle style, Rectangle contentBounds) {
                // Null text shows the style's NullValue, or an empty string when NullValue is also
                // null.
                m_formattedText = text == null ? (style.NullValue == null ? string.Empty : style.NullValue.ToString()) : text;
                int x = contentBounds.X + style.Padding.Left;
                int y = contentBounds.Y + style.Padding.Top;
                // Padding is removed from both sides, so a 100 pixel wide cell with padding 2 on
                // each side leaves 96 pixels for text; a narrow cell can give zero or negative
                // values.
                int width = contentBounds.Width - (style.Padding.Left + style.Padding.Right);
                int height = contentBounds.Height - (style.Padding.Top + style.Padding.Bottom);
                m_formattedBounds = new Rectangle(x, y, width, height);

                m_fmt = new StringFormat();
                if (!style.LineWrap) {
                    m_fmt.FormatFlags |= StringFormatFlags.NoWrap;
                }
                m_fmt.LineAlignment = style.LineAlignment;
                m_fmt.Alignment = style.Alignment;
                // Trailing spaces are measured so overflow detection sees text that ends in spaces
                // as wider.
                m_fmt.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;

                //Compute the size of the string so that we can use it to determine if Ellipsis are shown.
                string strToCompute = m_formattedText != null && m_formattedText.EndsWith(Environment.NewLine) ? m_formattedText + " " : m_formattedText;
                // Only the wrapping direction is constrained: wrapped text is bounded by width and
                // grows in height, unwrapped text is bounded by height and grows in width, so
                // overflow shows up as excess size.
                Size size = new Size(style.LineWrap ? m_formattedBounds.Width : int.MaxValue, style.LineWrap ? int.MaxValue : m_formattedBounds.Height);
                m_textSize = Size.Ceiling(g.MeasureString(strToCompute, style.Font, size, m_fmt));

                //Trailing spaces are only measured; drawing trims with ellipsis at word boundaries.
                m_fmt.Trimming = StringTrimming.EllipsisWord;
                m_fmt.FormatFlags &= ~StringFormatFlags.MeasureTrailingSpaces;
                // These TextRenderer flags mirror the StringFormat settings for callers that draw
                // with TextRenderer.
                m_flags = TextFormatFlags.PreserveGraphicsClipping
                    | TextFormatFlags.PreserveGraphicsTranslateTransform
                    | GetFormattingFlagFromAlignment(style.Alignment)
                    | GetFormattingFlagFromLineAlignment(style.LineAlignment)
                    | TextFormatFlags.EndEllipsis
                    | TextFormatFlags.TextBoxControl
                    | (style.LineWrap ? TextFormatFlags.WordBreak : TextFormatFlags.SingleLine);
            }

            /// <summary>
            /// Same layout rules as the constructor, but measured within the given bounds and with
            /// padding added back into the result.
            /// </summary>
            public static Size CalculatePreferredSize(Graphics g, string text, CyTableViewStyle style, Rectangle contentBounds) {
                string formattedText = text == null ? (style.NullValue == null ? string.Empty : style.NullValue.ToString()) : text;

                int x = contentBounds.X + style.Padding.Left;
                int y = contentBounds.Y + style.Padding.Top;
                int width = contentBounds.Width - (style.Padding.Left + style.Padding.Right);
                int height = contentBounds.Height - (style.Padding.Top + style.Padding.Bottom);
                Rectangle clientBounds = new Rectangle(x, y, width, height);

                StringFormat fmt = new StringFormat();
                if (!style.LineWrap) {
                    fmt.FormatFlags |= StringFormatFlags.NoWrap;
                }
                fmt.LineAlignment = style.LineAlignment;
                fmt.Alignment = style.Alignment;
                fmt.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;

                //Compute preferred size.
                string strToCompute = formattedText != null && formattedText.EndsWith(Environment.NewLine) ? formattedText + " " : formattedText;
                Size textSize = Size.Ceiling(g.MeasureString(strToCompute, style.Font, clientBounds.Size, fmt));
                textSize = new Size(textSize.Width + style.Padding.Left + style.Padding.Right, textSize.Height + style.Padding.Top + style.Padding.Bottom);
                return textSize;
            }
            private static TextFormatFlags GetFormattingFlagFromAlignment(StringAlignment alignment) {
                switch (alignment) {
                    case StringAlignment.Near:
                        return TextFormatFlags.Default;
                    case StringAlignment.Center:
                        return TextFormatFlags.HorizontalCenter;
                    case StringAlignment.Far:
                        return TextFormatFlags.Right;
                    default:
                        return TextFormatFlags.Default;
                }
            }

            private static TextFormatFlags GetFormattingFlagFromLineAlignment(StringAlignment lineAlignment) {
                switch (lineAlignment) {
                    case StringAlignment.Near:
                        return TextFormatFlags.Default;
                    case StringAlignment.Center:
                        return TextFormatFlags.VerticalCenter;
                    case StringAlignment.Far:
                        return TextFormatFlags.Bottom;
                    default:
                        // An unknown line alignment centres vertically, while an unknown
                        // horizontal alignment falls back to near.
                        return TextFormatFlags.VerticalCenter;
                }
            }
        }


        /// <summary>
        /// Implements an editing control that inherits from the Windows Forms TextBox control in order to provide a seemless editing experience
        /// that inherits all TextBox editing niceties.
        /// </summary>
        protected class CyEditingTextBox : TextBox, ICyTabelViewEditingControl {
            private const int WM_PASTE = 0x0302;

            private CyTableViewBase m_tableView;

            /// <summary>
            /// Stores the text that was send in the constructor in order to enable support for cancel edit.
            /// </summary>
            private readonly string m_initialValue;

            /// <summary>
            /// Whether or not editing functionality such as paste can be handled at this point in time.
            /// </summary>
            public bool CanCopy {
                get {
                    return true;
                }
            }

            /// <summary>
            /// Whether or not editing functionality such as paste can be handled at this point in time.
            /// </summary>
            public bool CanCut {
                get {
                    return true;
                }
            }

            /// <summary>
            /// Whether or not editing functionality such as paste can be handled at this point in time.
            /// </summary>
            public bool CanPaste {
                get {
                    return true;
                }
            }

            /// <summary>
            /// Gets a reference to this text box insance. 
            /// </summary>
            public Control EditingControl {
                get {
                    return this;
                }
            }

            /// <summary>
            /// Returns the text as it is in the editing control. This text might not be the same as commited text passed in as OldValue. 
            /// Thus the client can choose to transform intermediate text from the control at commit time.
            /// </summary>
            public object EditingControlFormattedValue {
                get {
                    return this.Text;
                }
                set {
                    // A null value throws here, since ToString is called on it directly.
                    this.Text = value.ToString();
                }
            }

            /// <summary>
            /// Set only for the duration of the constructor so the initial Text assignment does not
            /// mark the cell dirty.
            /// </summary>
            private readonly bool m_initializing = true;

            /// <summary>
            /// Instantiates a new seemless text box.
            /// </summary>
            /// <param name="tableView"></param>
            /// <param name="initialValue"></param>
            public CyEditingTextBox(CyTableViewBase tableView, string initialValue) {

                m_tableView = tableView;

                this.Text = initialValue;
                m_initialValue = initialValue;
                m_initializing = false;
            }

            /// <summary>
            /// Applies the layout and styling given to the cell to this editing control.
            /// </summary>
            /// <param name="style"></param>
            public virtual void ApplyCellStyleToEditingControl(CyTableViewStyle style) {
                this.BackColor = style.BackColor;
                this.ForeColor = style.ForeColor;
                this.Font = style.Font;
                // WordWrap and Multiline both follow LineWrap, which also decides Up/Down handling
                // and whether each change commits at once.
                this.WordWrap = this.Multiline = style.LineWrap;
                this.TextAlign = GetHorizontalAlignment(style.Alignment);
                this.BorderStyle = BorderStyle.None;
            }

            private HorizontalAlignment GetHorizontalAlignment(StringAlignment alignment) {
                switch (alignment) {
                    case StringAlignment.Near:
                        return HorizontalAlignment.Left;
                    case StringAlignment.Center:
                        return HorizontalAlignment.Center;
                    case StringAlignment.Far:
                        return HorizontalAlignment.Right;
                }
                return HorizontalAlignment.Left;
            }

            /// <summary>
            /// Called to notify the editing control that it is about to be displayed.
            /// </summary>
            /// <param name="selectAll"></param>
            public void PrepareEditingControlForEdit(bool selectAll) {
                if (selectAll) {
                    this.SelectAll();
                }
            }

            /// <summary>
            /// We override this to ignore paste operations when the clipboard holds no text.
            /// </summary>
            /// <param name="m"></param>
            protected override void WndProc(ref Message m) {
                // Paste is only passed on when the clipboard holds text; otherwise the message is
                // dropped.
                if (m.Msg == WM_PASTE
                    && !Clipboard.ContainsText()) {

                    //Nothing to paste, so the message is swallowed.
                } else {
                    base.WndProc(ref m);
                }
            }

            protected override void OnTextChanged(EventArgs e) {
                // Changes made while hidden or during construction do not mark the current cell
                // dirty.
                if (!m_initializing && Visible) {
                    m_tableView.NotifyCurrentCellDirty(true);

                    //If multiline we want to propagate the edit result as soon as it is done rather than at a later time.
                    //This will ensure that entries in the text area such as a newline to perform the expected return 
                    //Conversely can the Escape key no longer cancel edit. 
                    if (this.Multiline) {
                        // Multiline edits are committed on every change, so Escape can only
                        // restore the text committed at edit start, not skip a commit.
                        m_tableView.CommitEdit();
                    }
                }

                base.OnTextChanged(e);
            }

            protected override bool IsInputKey(Keys keyData) {
                switch (keyData) {
                    case Keys.Up:
                    case Keys.Down:
                        //A multiline text box uses the Up/Down keys for cursor movement, otherwise they trigger table navigation.
                        return this.Multiline;
                    default:
                        return base.IsInputKey(keyData);
                }
            }

            protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
                if (keyData == Keys.Return) {
                    //This method is only called if the TextBox has been configured in a state not wanting the Enter key so
                    //we perform the equivalent of an ok key.
                    if (!AcceptsReturn) {
                        // Return ends the edit only when the box does not accept Return; otherwise
                        // the base handler inserts a newline.
                        m_tableView.EndEdit();
                        return true;
                    }
                } else if (keyData == Keys.Escape) {
                    //Cancel the edit and revert to initial text. TextChanged should be raised so that the tableview will be notified
                    //about the dirty state index.
                    Text = m_initialValue;
                    m_tableView.CommitEdit();
                    m_tableView.CancelEdit();
                    // Focus goes back to the table so keyboard navigation continues after cancel.
                    m_tableView.Focus();
                    return true;
                }

                return base.ProcessCmdKey(ref msg, keyData);
            }


            void ICyTabelViewEditingControl.SelectAll() {
                this.SelectAll();
            }

            void ICyTabelViewEditingControl.Copy() {
                this.Copy();
            }

            void ICyTabelViewEditingControl.Cut() {
                Cut();
            }

            void ICyTabelViewEditingControl.Paste() {
                //the base class will handle "Paste" to text boxes.
                base.Paste();
            }
        }

        #endregion
    }
}
