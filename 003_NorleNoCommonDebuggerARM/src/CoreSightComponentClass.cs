namespace NorleNo.Common.Debugger.ARM
{
    /// <summary>
    /// Component class, bits 15:12 of a CoreSight component ID.
    /// </summary>
    public enum CoreSightComponentClass
    {
        GenericVerification = 0x0,
        RomTable = 0x1,
        DebugComponent = 0x9,
        PeripheralTestBlock = 0xB,
        DataEngine = 0xD,
        GenericIP = 0xE,
        PrimeCell = 0xF,
    }
}
