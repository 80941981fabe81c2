namespace NorleNo.JalneMex
{
    /// <summary>
    /// PROTOCOL_I2C and PROTOCOL_SPI are other names for I2C and SPI, so a probe's I2C or SPI
    /// transfer type gives a transport port of that protocol.
    /// </summary>
    public enum CyAutoDbgProtocol
    {
        JTAG,
        SWD,
        SWV,
        I2C,
        SPI,
        CMSIS_DAP,
        R8051_Debugger,
        KIT051_Bootloader,
        PROTOCOL_UART,
        PROTOCOL_I2C = I2C,
        PROTOCOL_SPI = SPI,
        PROTOCOL_USB,
        PROTOCOL_BLE
    }
}
