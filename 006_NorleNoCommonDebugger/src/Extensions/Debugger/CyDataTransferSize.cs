namespace NorleNo.Common.Debugger.Extensions.Debugger
{
    /// <summary>
    /// Size of one bus transfer, as coded in the two low bits of the ARM AP CSW register.
    /// </summary>
    public enum CyDataTransferSize
    {
        Byte = 0,
        Half = 1,
        Word = 2,
    }
}
