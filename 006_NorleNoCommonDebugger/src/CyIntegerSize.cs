namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// The width of an integer of the target, its value the number of bytes.
    /// </summary>
    public enum CyIntegerSize
    {
        CHAR = 1,
        SHORT = 2,
        INT = 4,
        LONG = 8,
    }
}
