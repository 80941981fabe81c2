/*
 * Draws a table cell as a push button whose caption is its value converted to a string. Mouse
 * enter and leave flip a hot flag and repaint the cell, and DrawContents turns that flag plus the
 * live mouse button state into a normal, hot, pressed or disabled look. A mouse click or the Enter
 * key goes through OnClicked, which calls ClickedHandler unless the cell is read-only. Preferred
 * size is measured by loading a single static Button, shared by all instances, with this cell's
 * font, text and image and asking for its preferred size. The same Button's Margin insets the
 * focus rectangle.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms.VisualStyles;
using System.Windows.Forms.Layout;
using System.Windows.Forms.Design;

namespace NorleNo.Common.Base.Controls
{
    [DebuggerDisplay("Text={Text}")]
    public class CyTableViewButtonCell : CyTableViewCell
    {
        private bool m_hot;
        /// <summary>
        /// One hidden Button shared by every cell, used only to measure and to read margins. Each
        /// GetPrefferedContentSize call overwrites its properties before measuring.
        /// </summary>
        private static System.Windows.Forms.Button m_button = new System.Windows.Forms.Button();
        private CyTableViewButtonClickedDelegate m_clickedHandler;

        public CyTableViewButtonClickedDelegate ClickedHandler
        {
            get { return m_clickedHandler; }
            set
            {
                m_clickedHandler = value;
            }
        }

        /// <summary>
        /// Null when Value is null, so the button is then drawn and measured with no caption.
        /// </summary>
        protected virtual string ValueAsString
        {
            get
            {
                return this.Value != null ? this.Value.ToString() : null;
            }
        }

        public string Text
        {
            get { return ValueAsString; }
            // Any string assigned here becomes the cell's Value, so Text and Value stay the same
            // data.
            set { Value = value; }
        }

        public CyTableViewButtonCell(bool spansAllColumns)
            : base(spansAllColumns)
        {
        }

        protected override void OnMouseEnter()
        {
            m_hot = true;
            OwningTable.Invalidate(this);
            base.OnMouseEnter();
        }

        protected override void OnMouseLeave()
        {
            m_hot = false;
            OwningTable.Invalidate(this);
            base.OnMouseLeave();
        }

        /// <summary>
        /// Down and up only repaint: the pressed look is decided at draw time from
        /// Control.MouseButtons, so a repaint on each transition is enough to show or clear it.
        /// </summary>
        protected override void OnMouseDown(CyTableViewMouseEventArgs e)
        {
            OwningTable.Invalidate(this);
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(CyTableViewMouseEventArgs e)
        {
            OwningTable.Invalidate(this);
            base.OnMouseUp(e);
        }

        protected override void OnMouseClick(CyTableViewMouseEventArgs e)
        {
            OnClicked();
            base.OnMouseClick(e);
        }

        /// <summary>
        /// Returns true, meaning the key is consumed, only for editable cells. A read-only cell
        /// leaves Enter to the base handling.
        /// </summary>
        protected internal override bool ProcessEnterKey(System.Windows.Forms.Keys keyData)
        {
            if (!Readonly)
            {
                OnClicked();
                return true;
            }
            return base.ProcessEnterKey(keyData);
        }

        /// <summary>
        /// The Readonly test here also covers the mouse-click path, because OnMouseClick calls this
        /// without checking.
        /// </summary>
        protected virtual void OnClicked()
        {
            if (ClickedHandler != null && !Readonly)
            {
                ClickedHandler(this);
            }
        }

        /// <summary>
        /// Where the image sits inside the content bounds. Changing it, or Image, tells an attached
        /// table that the cell changed so it can re-layout and repaint.
        /// </summary>
        private System.Drawing.ContentAlignment m_imageAlignment = System.Drawing.ContentAlignment.MiddleCenter;
        public System.Drawing.ContentAlignment ImageAlignment
        {
            get { return m_imageAlignment; }
            set
            {
                m_imageAlignment = value;
                if (OwningTable != null)
                {
                    OwningTable.OnCellValueChange(new CyTableViewCellEventArgs(this));
                }
            }
        }
        private System.Drawing.Image m_image;
        public System.Drawing.Image Image
        {
            get { return m_image; }
            set
            {
                m_image = value;
                if (OwningTable != null)
                {
                    OwningTable.OnCellValueChange(new CyTableViewCellEventArgs(this));
                }
            }
        }
        /// <summary>
        /// Always Overlay: text and image share the full content area. The measuring button is
        /// given this same value so its size matches what is drawn.
        /// </summary>
        public System.Windows.Forms.TextImageRelation TextImageRelation
        {
            get
            {
                return System.Windows.Forms.TextImageRelation.Overlay;
            }
        }
        /// <summary>
        /// Aligns the image at its natural size inside the content bounds; e.g. a 16x16 image
        /// centered in a 100x24 area lands at offset (42,4). Requires Image to be non-null, which
        /// DrawContents checks before calling.
        /// </summary>
        private Rectangle GetImageBounds(Rectangle contentBounds)
        {
            return CyBasic.AlignRectOnRect(new Rectangle(Point.Empty, Image.Size), contentBounds, ImageAlignment);
        }

        protected override void DrawContents(Graphics g, Rectangle clipBounds, Rectangle contentBounds,
            CyTableViewStyle style)
        {
            string buttonText = ValueAsString;
            System.Windows.Forms.VisualStyles.PushButtonState state;
            // A read-only cell looks disabled only when the style asks for it. Otherwise it is
            // drawn Normal, because the hot and pressed looks are limited to editable cells.
            if (style.ShowDisabledOnReadonly && Readonly)
            {
                state = PushButtonState.Disabled;
            }
            else
            {
                if (!Readonly && m_hot)
                {
                    // This is the global mouse state: the left button held down while the pointer
                    // is over this cell gives the pressed look.
                    if (System.Windows.Forms.Control.MouseButtons == System.Windows.Forms.MouseButtons.Left)
                    {
                        state = PushButtonState.Pressed;
                    }
                    else
                    {
                        state = PushButtonState.Hot;
                    }
                }
                else
                {
                    state = PushButtonState.Normal;
                }
            }
            // CyTextInfo supplies the text format flags used for the caption, so button text is
            // laid out like a text cell's.
            var textInfo = new CyTableViewTextCell.CyTextInfo(g, buttonText, style, contentBounds);
            if (Image == null)
            {
                System.Windows.Forms.ButtonRenderer.DrawButton(g, contentBounds, buttonText, style.Font, textInfo.FormatFlags, false, state);
            }
            else
                System.Windows.Forms.ButtonRenderer.DrawButton(g, contentBounds, buttonText, style.Font,
                textInfo.FormatFlags, Image, GetImageBounds(contentBounds), false, state);
        }

        /// <summary>
        /// Ignores the focus bounds passed in and insets the cell's own Bounds by the shared
        /// button's margin; e.g. with a margin of 3 on each side, a 100x24 cell at (0,0) gets a
        /// 94x18 focus rectangle at (3,3).
        /// </summary>
        protected override void DrawFocusRectangle(Graphics g, Rectangle clipBounds, CyTableViewStyle style, Rectangle focusBounds)
        {
            Rectangle rect = Bounds;
            rect.X += m_button.Margin.Left;
            rect.Y += m_button.Margin.Top;
            rect.Width -= m_button.Margin.Left + m_button.Margin.Right;
            rect.Height -= m_button.Margin.Top + m_button.Margin.Bottom;
            base.DrawFocusRectangle(g, clipBounds, style, rect);
        }

        /// <summary>
        /// A restriction of -1 means unbounded and becomes Int32.MaxValue. The result is the
        /// measuring Button's preferred size for the formatted text, image and alignment.
        /// </summary>
        public override System.Drawing.Size GetPrefferedContentSize(Graphics g, int widthRestriction, int heightRestriction, CyTableViewStyle style)
        {
            int width = widthRestriction == -1 ? Int32.MaxValue : widthRestriction;
            int height = heightRestriction == -1 ? Int32.MaxValue : heightRestriction;
            Size size = new Size(width, height);
            Rectangle contentBounds = new Rectangle(ContentBounds.Location, size);
            string buttonText = ValueAsString;
            var textInfo = new CyTableViewTextCell.CyTextInfo(g, buttonText, style, contentBounds);
            // The size is reset before measuring so a size left over from an earlier cell cannot
            // affect this result.
            m_button.Size = Size.Empty;
            m_button.Font = style.Font;
            m_button.Text = textInfo.FormattedText;
            m_button.Image = Image;
            m_button.ImageAlign = ImageAlignment;
            m_button.TextImageRelation = this.TextImageRelation;
            return m_button.GetPreferredSize(size);
        }
    }
}
