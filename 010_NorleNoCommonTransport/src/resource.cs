using System.Drawing;
using System.Resources;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// The transport's strings and image strip (resource.resx); the strip holds five blank 16x16
    /// placeholder images.
    /// </summary>
    internal static class resource
    {
        private static ResourceManager m_resourceManager;

        internal static ResourceManager ResourceManager
        {
            get { return m_resourceManager ?? (m_resourceManager = new ResourceManager("NorleNo.Common.Transport.resource", typeof(resource).Assembly)); }
        }

        internal static string ARMDAPName { get { return ResourceManager.GetString("ARMDAPName"); } }
        internal static string BleStartScan { get { return ResourceManager.GetString("BleStartScan"); } }
        internal static string BleStopScan { get { return ResourceManager.GetString("BleStopScan"); } }
        internal static string CM0DeviceName { get { return ResourceManager.GetString("CM0DeviceName"); } }
        internal static string CM0PDeviceName { get { return ResourceManager.GetString("CM0PDeviceName"); } }
        internal static string CommErrConfiguration { get { return ResourceManager.GetString("CommErrConfiguration"); } }
        internal static string CommErrConfiguring { get { return ResourceManager.GetString("CommErrConfiguring"); } }
        internal static string CommErrNoConfiguration { get { return ResourceManager.GetString("CommErrNoConfiguration"); } }
        internal static string CommErrNoConnection { get { return ResourceManager.GetString("CommErrNoConnection"); } }
        internal static string DeviceConfigurationTransport { get { return ResourceManager.GetString("DeviceConfigurationTransport"); } }
        internal static string I2cAddrToolTip { get { return ResourceManager.GetString("I2cAddrToolTip"); } }
        internal static string I2cBusDesc { get { return ResourceManager.GetString("I2cBusDesc"); } }
        internal static string I2cBusName { get { return ResourceManager.GetString("I2cBusName"); } }
        internal static string I2cErrorPacketAck { get { return ResourceManager.GetString("I2cErrorPacketAck"); } }
        internal static string I2cSetupError { get { return ResourceManager.GetString("I2cSetupError"); } }
        internal static string PrivoNo3DeviceName { get { return ResourceManager.GetString("PrivoNo3DeviceName"); } }
        internal static string PrivoNo5DeviceName { get { return ResourceManager.GetString("PrivoNo5DeviceName"); } }
        internal static string SpiBusDesc { get { return ResourceManager.GetString("SpiBusDesc"); } }
        internal static string SpiBusName { get { return ResourceManager.GetString("SpiBusName"); } }
        internal static string UnknownTargetDesc { get { return ResourceManager.GetString("UnknownTargetDesc"); } }
        internal static string UnknownTargetName { get { return ResourceManager.GetString("UnknownTargetName"); } }
        internal static string UnsupportedDeviceDesc { get { return ResourceManager.GetString("UnsupportedDeviceDesc"); } }
        internal static Bitmap images { get { return (Bitmap)ResourceManager.GetObject("images"); } }
    }
}
