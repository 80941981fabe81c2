/*
 * USB target identified by 16-bit vendor and product IDs and a device path string.
 */
namespace NorleNo.Common.Transport
{
    #region Interface

    public interface ICyUsbTarget : IBrinoVexTarget
    {
        #region Properties

        ushort VendorID { get; }

        ushort ProductID { get; }

        string DevicePath { get; }

        #endregion
    }

    #endregion
}
