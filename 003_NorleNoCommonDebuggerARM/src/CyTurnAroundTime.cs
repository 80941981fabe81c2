namespace NorleNo.Common.Debugger.ARM
{
    /// <summary>
    /// Turnaround period of the wire protocol, as coded in the wire control register.
    /// </summary>
    public enum CyTurnAroundTime : byte
    {
        ONE_CYCLE = 0x00,
        TWO_CYCLES = 0x01,
        THREE_CYCLES = 0x02,
        FOUR_CYCLES = 0x03,
    }
}
