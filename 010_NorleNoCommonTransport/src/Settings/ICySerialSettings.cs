/*
 * Serial settings that keep baud, data bits, stop bits and parity as settable ints, with a Save
 * method.
 */
namespace NorleNo.Common.Transport.Settings
{
    public interface ICySerialSettings : IBrinoVexSettings
    {
        #region Properties

        int SelectedSerialBaud { get; set; }
        int SelectedSerialDataBits { get; set; }
        int SelectedSerialStopBits { get; set; }
        int SelectedSerialParity { get; set; }

        #endregion

        void Save();
    }
}
