namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// The bootloader a bootloadable project is built against.
    /// </summary>
    public class CyBootloadableBuildData
    {
        public CyBootloadableBuildData(string bootloaderHexFilePath)
        {
            BootloaderHexFilePath = bootloaderHexFilePath;
        }

        public string BootloaderHexFilePath { get; private set; }
    }
}
