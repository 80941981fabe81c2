/*
 * Points the read-only text operations at the pane of the Output window's selected log. Reading,
 * selecting and clearing the active display are passed to the window itself.
 */
using ActiproSoftware.SyntaxEditor;
using NorleNo.JalneMex;

namespace NorleNo.Framework
{
    /// <summary>
    /// The automation face of the Output window: the text of the display it shows.
    /// </summary>
    public class CyAutoFwkOutputWindow : CyAutoFwkReadOnlyTextDoc, ICyAutoFwkOutputWindow
    {
        private readonly CyOutputToolWindow m_window;

        public CyAutoFwkOutputWindow(CyOutputToolWindow window)
        {
            m_window = window;
        }

        protected override SyntaxEditor Editor
        {
            // Fetched again on every use, so each text call acts on whichever log is selected at
            // that moment.
            get { return m_window.GetSelectedOutputLog().Pane; }
        }

        public CyAutoFwkOutputDisplay ActiveDisplay
        {
            get { return m_window.GetSelectedDisplay(); }
            set { m_window.SetSelectedDisplay(value); }
        }

        public CyAutoErr ClearActiveDisplay()
        {
            // Returns Ok in every case.
            m_window.ClearAll();
            return CyAutoErr.Ok;
        }
    }
}
