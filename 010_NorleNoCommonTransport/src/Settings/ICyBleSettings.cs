/*
 * BLE settings that hold the pairing device as a string, a security level, IO capabilities and an
 * unsigned 32-bit passkey, all settable, with a Save method.
 */
using System;

namespace NorleNo.Common.Transport.Settings
{
    public interface ICyBleSettings : IBrinoVexSettings
    {
        #region Properties

        string SelectedBlePairingDevice { get; set; }
        CyLocalDeviceSecurityLevel SelectedBleSecurityLevel { get; set; }
        CyDeviceIoCapabilities SelectedBleIoCapabilities { get; set; }
        UInt32 SelectedBlePasskey { get; set; }

        #endregion

        void Save();
    }
}
