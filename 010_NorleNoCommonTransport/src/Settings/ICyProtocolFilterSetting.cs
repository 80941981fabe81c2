
/*
 * Flags that choose which of USB, UART, I2C, SPI and BLE to show. The USB vendor and product
 * filters are strings, while ICyUsbTarget exposes ushort IDs, so comparing them needs a
 * conversion.
 */
namespace NorleNo.Common.Transport.Settings
{
    public interface ICyProtocolFilterSetting
    {
        #region Properties

        bool FilterShowUsb { get; set; }
        string FilterUsbVid { get; set; }
        string FilterUsbPid { get; set; }
        bool FilterShowUart { get; set; }
        bool FilterShowI2c { get; set; }
        bool FilterShowSpi { get; set; }
        bool FilterShowBle { get; set; }

        #endregion
    }
}
