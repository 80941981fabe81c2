namespace NorleNo.Common.Base.Controls {
    using System.Drawing;
    using System.Drawing.Design;
    using System.Windows.Forms;

    public class CyTableViewRowGlyphHeaderCell : CyTableViewRowHeaderCell {
        //Images we draw with the row header cells to indicate various states such as being new, being edited.
        private static Image m_rowContainsCurrentCellImage = MiroVikResources.RowSelectedImage;
        private static Image m_rowNewAndContainsCurrentCellImage = MiroVikResources.RowNewAndSelectedImage;
        private static Image m_rowNewImage = MiroVikResources.RowNewImage;
        private static Image m_rowEditImage = MiroVikResources.RowEditImage;
        private const int m_spaceBeforeGlyph = 5;
        private readonly Size m_glyphSize;

        private Size GlyphSize {
            get {
                return m_glyphSize;
            }
        }

        public CyTableViewRowGlyphHeaderCell() {
            // Every glyph is drawn at the size of the current row image, so the other images are
            // scaled to match.
            m_glyphSize = m_rowContainsCurrentCellImage.Size;
        }

        protected override void DrawBorder(Graphics g, Rectangle clipBounds, CyTableViewStyle style) {
            ControlPaint.DrawBorder(
                g,
                this.Bounds,
                style.BorderColor,
                1,
                ButtonBorderStyle.Solid, // Left
                style.BorderColor,
                0,
                ButtonBorderStyle.None, // Top
                style.BorderColor,
                1,
                ButtonBorderStyle.Solid, // Right
                style.BorderColor,
                1,
                style.BorderStyle
            );
        }

        protected override void DrawContents(Graphics g, Rectangle clipBounds, Rectangle contentBounds, CyTableViewStyle style) {

            //Determine the glyph to draw given we are in the state where we have a designated cell which should be decorated with a glyph.
            //A special exception is the NewRowCell played to the very end of the table which should be repsented by a decorator as well.

            Rectangle glyphBounds = CalcGlyphBounds(contentBounds);
            // Text starts right after the glyph, even when no glyph is drawn, so text stays
            // aligned across rows.
            Rectangle textBounds = new Rectangle(glyphBounds.Right, contentBounds.Y, contentBounds.Width - glyphBounds.Width, contentBounds.Height);

            Image glyph = GetGlyph();
            if (glyph != null) {
                g.DrawImage(glyph, glyphBounds);
            }
            // Text is laid out only in the space to the right of the glyph.
            base.DrawContents(g, clipBounds, textBounds, style);
        }

        private Image GetGlyph() {
            CyTableViewCell cell = this.OwningTable.CurrentCell;
            // The edit glyph wins over the new-row glyph, and both current-row glyphs win over the
            // plain new-row glyph.
            if ((cell != null) && ((object)cell.OwningRow == (object)this.OwningRow)) {
                //If this cell has been edited we want to indicate that.
                if (this.OwningTable.IsCurrentCellDirty) {
                    return m_rowEditImage;
                }
                //If this is also the right row for the NewRowCell we need to display a different indication to clarify this.
                else if (this.OwningRow.IsPlaceholder) {
                    return m_rowNewAndContainsCurrentCellImage;
                }
                else {
                    return m_rowContainsCurrentCellImage;
                }
            }

            if (OwningRow.IsPlaceholder) {
                return m_rowNewImage;
            }

            return null;
        }

        private Rectangle CalcGlyphBounds(Rectangle contentBounds) {
            // The glyph is placed 5 pixels in from the left and centred vertically, for example a
            // 16 pixel glyph in a 24 pixel row sits 4 pixels down.
            Rectangle glyphBounds = new Rectangle(contentBounds.Left + m_spaceBeforeGlyph, contentBounds.Y + ((contentBounds.Height - this.GlyphSize.Height) / 2), this.GlyphSize.Width, this.GlyphSize.Height);
            return glyphBounds;
        }

        public override Size GetPrefferedContentSize(Graphics g, int widthRestriction, int heightRestriction, CyTableViewStyle style) {
            Rectangle glyphBounds = CalcGlyphBounds(this.ContentBounds);

            int textRestriction = widthRestriction;
            // A restriction of -1 stays unbounded; any other value is reduced by the glyph width
            // and its leading space before the text is measured.
            if (textRestriction != -1) {
                textRestriction -= glyphBounds.Width + m_spaceBeforeGlyph;
            }
            Size prefSize = base.GetPrefferedContentSize(g, textRestriction, heightRestriction, style);
            // The glyph width and leading space are added back so the preferred size covers glyph
            // plus text.
            prefSize.Width += glyphBounds.Width + CyTableViewRowGlyphHeaderCell.m_spaceBeforeGlyph;

            return prefSize;
        }
    }

}
