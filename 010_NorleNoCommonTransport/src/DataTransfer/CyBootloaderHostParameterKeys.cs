/*
 * Defines string constants used as parameter keys, grouped into BLE, serial (UART) and I2C
 * sections. Because they are const, their values are compiled into each caller, so changing a
 * string means rebuilding every assembly that uses it.
 */
namespace NorleNo.Common.Transport.DataTransfer
{
    public static class CyBootloaderHostParameterKeys
    {
        #region Ble
        public const string KEY_BLE_SCAN = "bleScan";
        public const string KEY_BLE_SET_PAIRING_DEVICE = "bleTargetDevice";
        public const string KEY_BLE_SET_PASSKEY = "blePasskey";
        public const string KEY_BLE_SET_SECURITY_LEVEL = "bleSecurityLevel";
        public const string KEY_BLE_SET_IO_CAPABILITIES = "bleIOCapabilities";
        #endregion

        #region Serial
        public const string KEY_SERIAL_BAUD = "uartBaud";
        public const string KEY_SERIAL_DATA_BIT = "uartDataBits";
        public const string KEY_SERIAL_STOP_BIT = "uartStopBits";
        public const string KEY_SERIAL_PARITY = "uartParity";
        #endregion

        #region I2c
        public const string KEY_I2C_ADDRESS = "i2cAddress";
        #endregion
    }
}
