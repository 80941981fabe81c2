/*
 * Gives typed access to the catalog's localized strings. Every property looks up its own key
 * through one shared ResourceManager, which reads the embedded resources named after this class
 * from this class's assembly. The keys are resource counts and capabilities, flash-security level
 * names and processor names.
 */
using System.Resources;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>
    /// The catalog's strings (Resource1.resx): display names of the device-catalog resources,
    /// keyed by their CyDevCatRscs names, processor and flash-security names.
    /// </summary>
    internal static class Resource1
    {
        /// <summary>
        /// Stays null until the ResourceManager property first runs; after that it is reused for
        /// every lookup.
        /// </summary>
        private static ResourceManager m_resourceManager;

        internal static ResourceManager ResourceManager
        {
            // The base name must match the embedded resources' namespace-qualified name, or
            // lookups cannot find them. GetString searches the current UI culture's resources and
            // falls back to the neutral ones.
            get { return m_resourceManager ?? (m_resourceManager = new ResourceManager("NorleNo.Common.Db.DeviceDb.Catalog.Resource1", typeof(Resource1).Assembly)); }
        }

        /// <summary>
        /// Each property looks its key up on every read, so the string follows the thread's UI
        /// culture at that moment; a key absent from the resources gives null.
        /// </summary>
        internal static string ANALOGBLOCKS_COUNT { get { return ResourceManager.GetString("ANALOGBLOCKS_COUNT"); } }
        internal static string CAN20B_COUNT { get { return ResourceManager.GetString("CAN20B_COUNT"); } }
        internal static string CAPSENSE { get { return ResourceManager.GetString("CAPSENSE"); } }
        internal static string COMP_COUNT { get { return ResourceManager.GetString("COMP_COUNT"); } }
        internal static string DAC8_COUNT { get { return ResourceManager.GetString("DAC8_COUNT"); } }
        internal static string DFB_COUNT { get { return ResourceManager.GetString("DFB_COUNT"); } }
        internal static string DMACHANNELS_COUNT { get { return ResourceManager.GetString("DMACHANNELS_COUNT"); } }
        internal static string EMIF_COUNT { get { return ResourceManager.GetString("EMIF_COUNT"); } }
        /// <summary>
        /// Display names of the flash-security levels.
        /// </summary>
        internal static string FS_FactoryUpgradeName { get { return ResourceManager.GetString("FS_FactoryUpgradeName"); } }
        internal static string FS_FieldUpgradeName { get { return ResourceManager.GetString("FS_FieldUpgradeName"); } }
        internal static string FS_FullProtectionName { get { return ResourceManager.GetString("FS_FullProtectionName"); } }
        internal static string FS_UnprotectedName { get { return ResourceManager.GetString("FS_UnprotectedName"); } }
        internal static string I2C_COUNT { get { return ResourceManager.GetString("I2C_COUNT"); } }
        internal static string IO_COUNT { get { return ResourceManager.GetString("IO_COUNT"); } }
        internal static string LPCOMP_COUNT { get { return ResourceManager.GetString("LPCOMP_COUNT"); } }
        internal static string LPF_COUNT { get { return ResourceManager.GetString("LPF_COUNT"); } }
        internal static string OPAMP_COUNT { get { return ResourceManager.GetString("OPAMP_COUNT"); } }
        internal static string TIMERCOUNTERPWM_COUNT { get { return ResourceManager.GetString("TIMERCOUNTERPWM_COUNT"); } }
        internal static string USB_TYPE { get { return ResourceManager.GetString("USB_TYPE"); } }
        /// <summary>
        /// Processor display names, looked up under these lower-case keys.
        /// </summary>
        internal static string arm_cm0 { get { return ResourceManager.GetString("arm_cm0"); } }
        internal static string arm_cm0_plus { get { return ResourceManager.GetString("arm_cm0_plus"); } }
        internal static string arm_cm3 { get { return ResourceManager.GetString("arm_cm3"); } }
        internal static string arm_cm4 { get { return ResourceManager.GetString("arm_cm4"); } }
        internal static string arm_cm7 { get { return ResourceManager.GetString("arm_cm7"); } }
        internal static string dp8051 { get { return ResourceManager.GetString("dp8051"); } }
    }
}
