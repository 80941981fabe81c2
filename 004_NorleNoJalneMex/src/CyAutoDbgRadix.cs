namespace NorleNo.JalneMex
{
    /// <summary>
    /// RADIX_HEX is another name for Hex.
    /// </summary>
    public enum CyAutoDbgRadix
    {
        Bin,
        Oct,
        Dec,
        Hex,
        RADIX_HEX = Hex
    }
}
