namespace NorleNo.JalneMex
{
    /// <summary>
    /// The output window parses a pane's Category back into this enum by name.
    /// </summary>
    public enum CyAutoFwkOutputDisplay
    {
        CyAutoFwkOutputDisplay_Debug,
        CyAutoFwkOutputDisplay_Build
    }
}
