using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using NorleNo.Common.Controls;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Cell that displays a color with an option for 'not using a specific color'
    ///    Comes with a column that can check any specific color,
    ///     and a more colors option that will display a colors picker.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Color={Color}")]
    public class CyTableViewColorCell : CyTableViewTextCell
    {
        /// <summary>
        /// Side length in pixels of the swatch before padding; the padded box is 16 + 2*2 = 20
        /// pixels square.
        /// </summary>
        private const int COLOR_SIZE                        = 16;
        /// <summary>
        /// Added on each side around the swatch when laying out, then removed again when drawing,
        /// so the swatch itself stays 16 pixels.
        /// </summary>
        private const int COLOR_PADDING                     = 2;

        private bool        m_buttonHot;
        private bool        m_leftMouseDownOnButton;

        private string      m_useNoColorSelectionText;

        /// <summary>
        /// Starts as the shared default palette array; assigning Colors replaces the reference, it
        /// does not copy.
        /// </summary>
        private Color[]                 m_colors            = CyToolStripColorPicker.DefaultColors;
        private int                     m_columnCount       = 8;
        /// <summary>
        /// Toggled on every click so that a click that closes the open menu does not immediately
        /// reopen it.
        /// </summary>
        private bool                    m_menuDisplayed;
        private bool                    m_showNoColorOption;

        ///<summary>Handler that is called when 'More colors...' button is selected.</summary>
        private Func<IWin32Window, Color, CyRsltOrErr<Color>> m_moreColorsHandler;

        ///<summary>
        ///   Colors displayed at the start of a drop-down.
        ///   If not set, will display the default colors.
        /// </summary>
        public Color[] Colors
        {
            get { return m_colors; }
            set { m_colors = value; }
        }

        /// <summary>
        /// The number of columns to display the colors in.
        /// </summary>
        public int ColorsColumnCount
        {
            get { return m_columnCount; }
            set { m_columnCount = value; }
        }

        /// <summary>
        ///  The color being applied on this cell.
        /// </summary>
        public Color Color
        {
            get 
            {
                // Value is expected to always hold a CyColorItem, set in the constructor; any
                // other value makes this throw on null.
                CyColorItem val = this.Value as CyColorItem;

                return val.Color;
            }

            set 
            {
                CyColorItem val = this.Value as CyColorItem;
                // A new item is built rather than mutating the old one, carrying over IsColorUsed,
                // Undefined and the not-used text.
                CyColorItem newValue = new CyColorItem(val, value);

                this.Value = newValue;
            }
        }

        /// <summary>
        /// Wether this cell should apply a color or not.
        /// </summary>
        public bool IsColorUsed
        {
            get
            {
                CyColorItem val = this.Value as CyColorItem;

                return val.IsColorUsed;
            }

            set
            {
                // Unlike Color, this mutates the existing item in place and then reassigns it to
                // Value.
                CyColorItem val = this.Value as CyColorItem;

                val.IsColorUsed = value;
                this.Value = val;
            }
        }

        /// <summary>
        /// Wether a 'Not used' item is dispalyed in the color picker drop down.
        /// </summary>
        public bool ShowNoColorOption
        {
            get { return m_showNoColorOption; }
            set { m_showNoColorOption = value; }
        }

        /// <summary>
        /// The edit bounds, excluding the drop down button.
        /// </summary>
        protected override Rectangle EditBounds
        {
            get
            {
                Rectangle editBounds = base.EditBounds;
                // Uses ContentBounds, not the base edit bounds, to size the button; in read-only
                // mode the button width is zero so nothing is removed.
                Rectangle buttonBounds = this.CalcButtonBounds(this.ContentBounds);
                return new Rectangle(editBounds.X, editBounds.Y, editBounds.Width - buttonBounds.Width, editBounds.Height);
            }
        }

        public CyTableViewColorCell(Color defaultColor) 
            : this(defaultColor, string.Empty, string.Empty, false)
        {

        }

        public CyTableViewColorCell(Color defaultColor, string noColorUsedText, string useNoColorSelectionText) 
            : this(defaultColor, noColorUsedText, useNoColorSelectionText, true)
        {
            
        }

        /// <summary>
        /// Only the public overloads reach here; the single-color overload turns the no-color
        /// option off and passes empty texts.
        /// </summary>
        private CyTableViewColorCell(Color defaultColor, string noColorUsedText, string useNoColorSelectionText, bool showNoColorOption)
            : base(false)
        {
            // The cell always starts with its color in use.
            this.Value = new CyColorItem(defaultColor, true, noColorUsedText);
            m_useNoColorSelectionText = useNoColorSelectionText;
            this.ShowNoColorOption = showNoColorOption;
        }

        /// <summary>
        /// Gets the bounds of the actual color part of the paddedColorBounds
        /// that was returned from GetPaddedColorBounds
        /// </summary>
        /// <param name="paddedColorBounds"></param>
        /// <returns></returns>
        private Rectangle GetColorDrawBounds(Rectangle paddedColorBounds)
        {
            Rectangle drawBounds = new Rectangle(paddedColorBounds.Location, paddedColorBounds.Size);
            drawBounds.Inflate(-COLOR_PADDING, -COLOR_PADDING);
            return drawBounds;
        }

        /// <summary>
        /// Returns a rectangle where the color should be displayed, and where padding should be applied.
        ///  every bound which contains the color (even padded bounds) will be translated in 2 pixels::
        ///  rect.Origin = new Point(rect.X -2, rect.Y -2) rect.Size = (rect.Width + 2, rect.Height + 2)
        /// </summary>
        /// <returns></returns>
        private Rectangle GetPaddedColorBounds()
        {
            // The swatch is centered in the content left of the button, so the swatch moves when
            // the row height changes the button width.
            Rectangle contentBounds = this.ContentBounds;
            Rectangle idealColorBounds = new Rectangle(0, 0, COLOR_SIZE, COLOR_SIZE);

            // take padding into account
            idealColorBounds.Inflate(COLOR_PADDING, COLOR_PADDING);

            Rectangle buttonBounds = this.CalcButtonBounds(contentBounds);
            Rectangle availableSpaceBounds = new Rectangle(contentBounds.X, contentBounds.Y, contentBounds.Width - buttonBounds.Width, contentBounds.Height);

            // With 20x20 padded bounds centered in 100x24 space at the origin, the result sits
            // near (40, 2).
            Rectangle paddedColorBounds = CyBasic.CenterRectOnRect(idealColorBounds, availableSpaceBounds);
            return paddedColorBounds;
        }
        
        protected override void DrawContents(Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style)
        {
            Rectangle innerContentBounds = contentBounds;

            // Show the color on the cell
            if (this.IsColorUsed)
            {
                Rectangle paddedColorBounds = this.GetPaddedColorBounds();
                Rectangle colorDrawBounds = GetColorDrawBounds(paddedColorBounds);
                // fill the color
                using (SolidBrush brush = new SolidBrush(this.Color))
                {
                    g.FillRectangle(brush, colorDrawBounds);
                }

                // draw a black border around the color - always visible
                g.DrawRectangle(Pens.Black, colorDrawBounds.X, colorDrawBounds.Y, colorDrawBounds.Width - 1, colorDrawBounds.Height - 1);

                // Text starts at the right edge of the padded box, so the right padding doubles as
                // a gap between swatch and text.
                innerContentBounds = new Rectangle(paddedColorBounds.Right, contentBounds.Y,
                    contentBounds.Width - (paddedColorBounds.Right - contentBounds.X), contentBounds.Height);
            }

            // Draw the drop down button only when enabled.
            if (!this.Readonly)
            {
                //1. Calculate bounds
                Rectangle buttonBounds = this.CalcButtonBounds(contentBounds);
                
                ///The button bounds are outside the cell bounds. This is their way of hiding the bottom border - where it wouldnt draw
                /// due to the cell grid painting the row border
                //// now intersect with content bounds
                buttonBounds = Rectangle.Intersect(buttonBounds, contentBounds);

                // take the button out of the space we use to draw the color.
                innerContentBounds.Width -= buttonBounds.Width;

                //2. Calculate States
                if (ComboBoxRenderer.IsSupported)
                {
                    ComboBoxState comboBoxState         = GetComboBoxState(style);
                    
                    //3. Draw
                    ComboBoxRenderer.DrawDropDownButton(g, buttonBounds, comboBoxState);
                }
                else
                {
                    ButtonState state = GetButtonState(style);

                    ControlPaint.DrawComboButton(g, buttonBounds, state);
                }
            }

            // Text is drawn last, in whatever space the swatch and button left over.
            base.DrawContents(g, clipBounds, innerContentBounds, style);
        }

        public override Size GetPrefferedContentSize(Graphics g, int widthRestriction, int heightRestriction, CyTableViewStyle style)
        {
            // Measured from the current ContentBounds, so the result depends on the last layout,
            // not on the restriction passed in.
            Size colorSize = this.GetPaddedColorBounds().Size;
            int widthRestrictionCopy = widthRestriction;
            
            // take out some width for the color part
            if (this.IsColorUsed && widthRestrictionCopy != -1 )
            {
                widthRestrictionCopy -= colorSize.Width;
            }
            
            Rectangle buttonBounds = this.CalcButtonBounds(ContentBounds);
            // take out some width for the combo part.
            if (!this.Readonly && widthRestrictionCopy != -1)
            {
                widthRestrictionCopy -= buttonBounds.Width;
            }
            Size desiredSize = base.GetPrefferedContentSize(g, widthRestrictionCopy, heightRestriction, style);
            
            // add some width for the combo
            if (!this.Readonly)
            {
                // Added back after measuring so the caller's width covers text, button and swatch
                // together.
                desiredSize.Width += buttonBounds.Width;
            }
            if (this.IsColorUsed)
            {
                // add some width for the color.
                desiredSize.Width += colorSize.Width;

                // add some height for the size of the color
                desiredSize.Height = Math.Max(colorSize.Height, desiredSize.Height);
            }

            return desiredSize;
            
        }

        /// <summary>
        /// Gets the ComboBoxState that should be used to draw the combo box drop down button.
        /// </summary>
        /// <returns></returns>
        private ComboBoxState GetComboBoxState(CyTableViewStyle style)
        {
            ComboBoxState state;
            // A read-only cell only shows as disabled when the style asks for it; otherwise it
            // draws as normal.
            if (style.ShowDisabledOnReadonly && this.Readonly)
            {
                state = ComboBoxState.Disabled;
            }
            else if (!this.Readonly && m_buttonHot)
            {
                if (m_leftMouseDownOnButton)
                {
                    state = ComboBoxState.Pressed;
                }
                else
                {
                    state = ComboBoxState.Hot;
                }
            }
            else
            {
                state = ComboBoxState.Normal;
            }

            return state;
        }

        /// <summary>
        /// Gets the ButtonState that should be used to draw the combo box drop down button.
        /// </summary>
        /// <returns></returns>
        private ButtonState GetButtonState(CyTableViewStyle style)
        {
            ButtonState state;
            if (style.ShowDisabledOnReadonly && this.Readonly)
            {
                state = ButtonState.Inactive;
            }
            else if (!this.Readonly && m_buttonHot)
            {
                if (m_leftMouseDownOnButton)
                {
                    state = ButtonState.Pushed;
                }
                else
                {
                    // ButtonState has no hot value, so hover draws the same as normal on this
                    // path.
                    state = ButtonState.Normal;
                }
            }
            else
            {
                state = ButtonState.Normal;
            }

            return state;
        }

        /// <summary>
        /// Calc the button bounds based on this cell content bounds.
        /// </summary>
        /// <returns></returns>
        private Rectangle CalcButtonBounds(Rectangle contentBounds)
        {
            if (!this.Readonly)
            {
                // A cell not yet in a row sizes its button from the default row height.
                int rowHeight = this.OwningRow != null ? this.OwningRow.Height : CyTableViewRow.DefaultHeight;
                // Button width is two thirds of the row height; a 24-pixel row gives 16, truncated
                // toward zero.
                int buttonWidth = (int)(rowHeight / 1.5);

                //ButtonBounds are a few pixels outside the content bounds, that is because of this: 
                // the row borders are being painter after. the borders bottom might overlap our
                // drawing, so we want it completely outside. by removing 1 pixel from x and from height.
                Rectangle buttonBounds = new Rectangle(contentBounds.Right - (buttonWidth - 1), contentBounds.Y, buttonWidth - 2, contentBounds.Height - 1);
                return buttonBounds;
            }
            else
            {
                // return an empty bound. you see, in read only mode, there is no button, so allow 
                // drawing the color the entire width - all the way to the border, so that it is completely uniform with
                // the read only border.
                return new Rectangle(contentBounds.Right, contentBounds.Y, 0, contentBounds.Height - 1);
            }
        }

        protected override void OnMouseMove(CyTableViewMouseEventArgs e)
        {
            if (!this.Readonly)
            {
                // Mouse location is converted into the cell's coordinate system before the hit
                // test on the button.
                Point p = this.OwningTable.PointFromClient(e.Location, this.CoordinateSystem);

                bool buttonHot = this.CalcButtonBounds(ContentBounds).Contains(p);

                // Redraws only when the hot state changes, not on every mouse move.
                if (buttonHot != m_buttonHot)
                {
                    m_buttonHot = buttonHot;
                    this.OwningTable.Invalidate(this);
                }
            }

            base.OnMouseMove(e);
        }

        /// <summary>
        /// Display a color menu when clicked.
        /// </summary>
        /// <param name="e"></param>
        override protected void OnMouseClick(CyTableViewMouseEventArgs e)
        {
            // A click while the menu is up only flips the flag, so the menu is not shown again.
            if (!this.Readonly && !m_menuDisplayed)
            {
                DisplayColorMenu();
            }

            m_menuDisplayed = !m_menuDisplayed;
                       
            base.OnMouseClick(e);
        }

        /// <summary>
        /// Create a menu with config options and display.
        /// </summary>
        private void DisplayColorMenu()
        {
            ContextMenuStrip strip = new ContextMenuStrip();
            strip.ShowImageMargin = false;

            // optional 'Dont use a specific color'
            if (ShowNoColorOption)
            {
                ToolStripButton dontUseColor = new ToolStripButton(m_useNoColorSelectionText, null, UseNoColorClicked);
                dontUseColor.Checked         = !IsColorUsed;
                dontUseColor.CheckOnClick    = true;
                strip.Items.Add(dontUseColor);

                Bitmap colorButtonImage = CyToolStripColorPicker.CreateColorImage(this.Color);
                ToolStripButton colorButton = new ToolStripButton(CyToolStripColorPicker.ColorToString(this.Color), colorButtonImage, ColorClicked);
                colorButton.DisplayStyle    = ToolStripItemDisplayStyle.ImageAndText;
                colorButton.Checked         = IsColorUsed;
                colorButton.CheckOnClick    = true;
                strip.Items.Add(colorButton);

                strip.Items.Add(new ToolStripSeparator());
                
            }

            // display the colors in a drop down
            var colorPicker = new CyToolStripColorPicker(ColorPickerClicked, this.Colors, this.ColorsColumnCount);
            if (this.IsColorUsed)
            {
                colorPicker.Check(this.Color);
            }

            strip.Items.Add(colorPicker);

            strip.Items.Add(new ToolStripSeparator());

            var moreColors = new ToolStripButton(MiroVikResources.MoreColors, null, MoreColorsClicked);
            strip.Items.Add(moreColors);

            // The menu opens downward and to the left from the cell's bottom-right corner.
            Rectangle r = ClientBounds();
            strip.Opened += new EventHandler(menu_Opened);
            strip.Closed += new ToolStripDropDownClosedEventHandler(menu_Closed);
            // Show returns without waiting for a selection; the item handlers apply the chosen
            // value later.
            strip.Show(OwningTable, new Point(r.Right, r.Bottom), ToolStripDropDownDirection.BelowLeft);
        }

        /// <summary>
        /// Fix keyboard bug not letting us use arrow keys and escape onopen
        ///    in some instances.
        /// </summary>
        private void menu_Opened(object sender, EventArgs e)
        {
            ContextMenuStrip menu = sender as ContextMenuStrip;
            // Unhooked on first use so the focus call runs only once per menu.
            menu.Opened -= menu_Opened;
            menu.Focus();
        }

        /// <summary>
        /// Clears the menu flag when the menu closes other than by a click outside it.
        /// </summary>
        private void menu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            if (e.CloseReason != ToolStripDropDownCloseReason.AppClicked)
            {
                m_menuDisplayed = false;
            }
        }

        /// <summary>
        /// Called when DontUseColor is selected - we apply the cell's color edit.
        /// </summary>
        private void UseNoColorClicked(object sender, EventArgs e)
        {
            // Any edit in progress is cancelled before the value is written, so the new value is
            // not overwritten by it.
            this.OwningTable.CancelEdit();
            this.IsColorUsed = false;
        }

        /// <summary>
        /// Called when IsColorUsed is selected - we apply the cell's color edit.
        /// </summary>
        private void ColorClicked(object sender, EventArgs e)
        {
            this.OwningTable.CancelEdit();
            this.IsColorUsed = true;
        }

        /// <summary>
        /// Called when a color is selected - we apply the cell's color edit.
        /// </summary>
        private void ColorPickerClicked(object sender, CyColorEventArgs e)
        {
            this.OwningTable.CancelEdit();
            // Color and IsColorUsed are set as two separate Value writes; bounds updates are held
            // until both are done.
            this.OwningTable.SuspendBoundsUpdates();
            this.Color = e.Color;
            this.IsColorUsed = true;
            this.OwningTable.ResumeBoundsUpdates();
        }

        /// <summary>
        /// Called when MoreColors is selected - we apply the cell's color edit.
        /// </summary>
        private void MoreColorsClicked(object sender, EventArgs e)
        {
            if (m_moreColorsHandler != null)
            {
                // The handler receives the table as dialog owner plus the current color; a result
                // that is not Ok leaves the cell as it was.
                var newColor = this.m_moreColorsHandler(OwningTable, this.Color);
                if (newColor.IsOk)
                {
                    this.OwningTable.CancelEdit();
                    this.Color = newColor.Value;
                    this.IsColorUsed = true;
                }
            }
            else
            {
                using (ColorDialog dlg     = new ColorDialog())
                {
                    dlg.Color       = this.Color;
                    // Opens with the custom color section expanded.
                    dlg.FullOpen    = true;

                    if (dlg.ShowDialog(this.OwningTable) == System.Windows.Forms.DialogResult.OK)
                    {
                        this.OwningTable.CancelEdit();
                        this.Color          = dlg.Color;
                        this.IsColorUsed    = true;
                    }
                }
            }
        }

        
        protected override void OnMouseLeave()
        {
            // Clears both flags together so a press that leaves the cell does not leave the button
            // drawn pushed.
            if (m_buttonHot || m_leftMouseDownOnButton)
            {
                m_buttonHot = false;
                m_leftMouseDownOnButton = false;
                if (this.OwningTable != null)
                {
                    this.OwningTable.Invalidate(this);
                }
            }

            base.OnMouseLeave();
        }

        protected override void OnMouseDown(CyTableViewMouseEventArgs e)
        {
            // A press counts only when it lands on the hot button with the left mouse button.
            if (m_buttonHot && e.Button == MouseButtons.Left)
            {
                m_leftMouseDownOnButton = true;
                this.OwningTable.Invalidate(this);
            }

            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(CyTableViewMouseEventArgs e)
        {
            if (m_leftMouseDownOnButton)
            {
                m_leftMouseDownOnButton = false;
                this.OwningTable.Invalidate(this);
            }

            base.OnMouseUp(e);
        }

        protected override void EditingControlShowingImpl()
        {
            
        }

        protected override bool EditingControlWantsKeyImpl()
        {
            return false;
        }

        protected override ICyTabelViewEditingControl CreateEditingControlImpl()
        {
            // Editing opens the menu and no editing control is created; changes are applied
            // directly by the menu handlers.
            DisplayColorMenu();
            return null;
        }

        protected override bool KeyEntersEditModeImpl(KeyEventArgs e)
        {
            return false;
        }

        protected override void PositionEditingControlImpl()
        {
            
        }

        protected override object GetCellEditValueImpl()
        {
            return this.Value;
        }

        protected override void SetCellEditValueImpl(object value)
        {
            
        }

        /// <summary>
        /// Handler that is called when 'more colors' item is selected.
        /// </summary>
        public Func<IWin32Window, Color, CyRsltOrErr<Color>> MoreColorsHandler
        {
            get { return m_moreColorsHandler; }
            set { m_moreColorsHandler = value; }
        }

        /// <summary>
        /// The cell value - the cell's color and wether it should be applied or not.
        /// </summary>
        private class CyColorItem
        {
            private string m_notUsedText;

            public Color Color { get; set; }

            public bool IsColorUsed { get; set; }

            /// <summary>
            /// Only the parameterless constructor sets this; the copy constructor carries it over.
            /// </summary>
            public bool Undefined { get; private set; }

            public CyColorItem()
            {
                this.Undefined = true;
            }

            public CyColorItem(Color color, bool isColorUsed, string notUsedText)
            {
                this.Color = color;
                this.IsColorUsed = isColorUsed;
                m_notUsedText = notUsedText;
            }

            public CyColorItem(CyColorItem source, Color newColor)
            {
                this.Color = newColor;
                this.IsColorUsed = source.IsColorUsed;
                this.Undefined = source.Undefined;
                m_notUsedText = source.m_notUsedText;
            }

            public override string ToString()
            {
                // An empty string lets the cell show only the swatch; the not-used text appears
                // only once the color is switched off.
                if (IsColorUsed || this.Undefined)
                {
                    // If empty-string, the cell will take the color text and if a
                    // string is provided the cell will take that string - that is good.
                    return string.Empty;
                }
                else
                {
                    // if m_notUsedText == string.Empty then this is the
                    //  same as we wrote above - the color will be the only thing
                    //  displayed on the cell.
                    return m_notUsedText;
                }
            }
        }
    }
}
