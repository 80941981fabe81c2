/*
 * A table-view check cell that adds an indeterminate (mixed) state and draws its box with the
 * WinForms CheckBoxRenderer. The cell's interaction state, its checked flag and the indeterminate
 * flag together pick one of twelve renderer states. Setting Checked always clears the
 * indeterminate flag, so the two states never show at once after that setter runs.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Forms.VisualStyles;

namespace NorleNo.Common.Base.Controls {
    [System.Diagnostics.DebuggerDisplay("Checked={Checked}")]
    public class CyTableViewCheckBoxCell : CyTableViewCheckCell {

        /// <summary>
        /// Backing flag; while true, the glyph is drawn as mixed whatever the checked value is.
        /// </summary>
        private bool m_checkStateIndeterminate;

        /// <summary>
        /// This checkbox cell state determines whether the checkbox is in an indeterminate state, i.e., is neither checked
        /// nor unchecked.
        /// </summary>
        public bool CheckStateIndeterminate {
            get { return m_checkStateIndeterminate; }
            set {
                // Acts only on a change. Turning the flag on sets Value to true and invalidates
                // the cell. Turning it off only clears the flag, with no Value change and no
                // invalidation here.
                if ( m_checkStateIndeterminate != value ) {
                    m_checkStateIndeterminate = value;
                    if ( m_checkStateIndeterminate ) {
                        Value = value;
                        if ( OwningTable != null ) {
                            OwningTable.Invalidate( this );
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// This checkbox cell state determines whether the checkbox is checked or unchecked.
        /// </summary>
        public override bool Checked {
            get { return base.Checked; }
            set {
                // The flag is cleared before the base setter, so any redraw after that setter
                // already sees a plain checked or unchecked state.
                CheckStateIndeterminate = false;
                base.Checked = value;
            }
        }

        /// <summary>
        /// Starts unchecked, since false is passed as the checked value.
        /// </summary>
        public CyTableViewCheckBoxCell( bool spansAllColumns )
            : base( spansAllColumns, false ) {
        }

        public CyTableViewCheckBoxCell( bool spansAllColumns, bool isChecked )
            : base( spansAllColumns, isChecked ) {
        }

        protected override Size GetGlyphSize( Graphics g, CyState state, bool drawChecked ) {
            // Measures with the same state mapping used for drawing, so the measured size matches
            // the drawn glyph.
            return CheckBoxRenderer.GetGlyphSize( g, GetState( state, drawChecked, CheckStateIndeterminate ) );
        }

        protected override void DrawGlyph( Graphics g, Rectangle bounds, CyTableViewStyle style, CyState state, bool focused, bool drawChecked ) {
            // The empty text and text rectangle draw only the box, anchored at the top-left corner
            // of bounds; the size of bounds is not used.
            CheckBoxRenderer.DrawCheckBox( g, bounds.Location, Rectangle.Empty, string.Empty, style.Font, focused, GetState( state, drawChecked, CheckStateIndeterminate ) );
        }

        private static CheckBoxState GetState( CyState state, bool drawChecked, bool checkStateIndeterminate ) {
            // Any state not listed falls back to the normal look, the same as NORMAL.
            switch ( state ) {
                case CyState.DISABLED: return GetDisabledState( drawChecked, checkStateIndeterminate );			
                case CyState.PRESSED:  return GetPressedState( drawChecked, checkStateIndeterminate );
                case CyState.HOT:      return GetHotState( drawChecked, checkStateIndeterminate );
                case CyState.NORMAL:   return GetNormalState( drawChecked, checkStateIndeterminate );
                default:               return GetNormalState( drawChecked, checkStateIndeterminate );
            }
        }

        private static CheckBoxState GetNormalState( bool drawChecked, bool checkStateIndeterminate ) {
            // Indeterminate wins over the checked flag: with drawChecked true and the flag set,
            // the result is MixedNormal rather than CheckedNormal.
            if ( checkStateIndeterminate ) { return CheckBoxState.MixedNormal; }
            return drawChecked ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal;
        }

        private static CheckBoxState GetHotState( bool drawChecked, bool checkStateIndeterminate ) {
            if ( checkStateIndeterminate ) { return CheckBoxState.MixedHot; }
            return drawChecked ? CheckBoxState.CheckedHot : CheckBoxState.UncheckedHot;
        }

        private static CheckBoxState GetPressedState( bool drawChecked, bool checkStateIndeterminate ) {
            if ( checkStateIndeterminate ) { return CheckBoxState.MixedPressed; }
            return drawChecked ? CheckBoxState.CheckedPressed : CheckBoxState.UncheckedPressed;
        }

        private static CheckBoxState GetDisabledState( bool drawChecked, bool checkStateIndeterminate ) {
            if ( checkStateIndeterminate ) { return CheckBoxState.MixedDisabled; }
            return drawChecked ? CheckBoxState.CheckedDisabled : CheckBoxState.UncheckedDisabled;
        }
    }
}
