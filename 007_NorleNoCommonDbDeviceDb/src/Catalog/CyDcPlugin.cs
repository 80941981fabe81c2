/*
 * Registers the device catalog plugin with the framework and loads the catalog once all plugins
 * have loaded. `PostPluginsLoadedInit` fills `DeviceCatalog` from the device tree data file,
 * checked against its schema, and `Closed` sets it back to null, so the catalog exists only
 * between those two calls. Other code finds the live instance through `GetAppPlugin`, which looks
 * it up in the current app's data repository under this class's GUID string. `ManuallyLoadCatalog`
 * repeats the startup steps by hand: first the addin manager, then this plugin. The tag helpers
 * split comma-separated tag strings and ask the addin manager whether any tag is unlocked.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Framework;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>
    /// The Guid attribute sets `typeof(CyDcPlugin).GUID`, which is both the id passed to
    /// `CyPluginInfo` and the repository key that `GetAppPlugin` builds, so changing it changes
    /// both.
    /// </summary>
    [Guid("DB5490C3-0458-41e6-90F0-1CDEC4A3BFC9")]
    public class CyDcPlugin : ICyPlugin
    {
        public const string CMD_LINE_DEVICE_ID_OVERRIDE = "-.device";
        public const string CMD_LINE_EXTRA_DEVICES_DIR = "-devices";

        #region Properties

        public NorleNo.Framework.CyPluginInfo PluginInfo { get; private set; }
            
        #endregion

        #region Constructors
        
        public CyDcPlugin()
        {
            // The version is read from the assembly that holds the runtime type, not from any
            // constant written here.
            PluginInfo = new NorleNo.Framework.CyPluginInfo(
                typeof(CyDcPlugin),
                typeof(CyDcPlugin).GUID,
                NorleNo.Framework.CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(GetType())),
                "Device Catalog",
                "Northwind Microsystems",
                "Device Catalog Plugin");
        }

        #endregion

        #region Device Specific Constants

        internal const string ARCHITECTURE_NAME_PRIVONO3 = "PrivoNo3";
        internal const string ARCHITECTURE_NAME_PRIVONO4 = "PrivoNo4";
        internal const string ARCHITECTURE_NAME_PRIVONO5 = "PrivoNo5";
        internal const string ARCHITECTURE_NAME_FM0P = "FM0p";
        internal const string ARCHITECTURE_NAME_FM3 = "FM3";
        internal const string ARCHITECTURE_NAME_FM4 = "FM4";

        #endregion

        #region Internal Data and Types

        /// <summary>
        /// Both relative paths are passed together to `CyDcDeviceLoader.LoadCatalog`, which pairs
        /// the device tree data with its XSD schema.
        /// </summary>
        private const string DEVICE_TREE_XML_PATH = "dev/cydevicetree.cydata";
        private const string DEVICE_TREE_SCHEMA_PATH = "dtd/cydevicetree.xsd";

        internal const string GEN4_SYSTEM_NAME = "TMA4";
        internal const string PRIVONO4U_SYSTEM_NAME = "PrivoNo4U";
        internal const string PRIVONO4A_SYSTEM_NAME = "PrivoNo4A";
        internal const string PRIVONO4ABLE_SYSTEM_NAME = "PrivoNo4ABLE";
        internal const string PRIVONO4AL_SYSTEM_NAME = "PrivoNo4AL";
        internal const string PRIVONO4C_SYSTEM_NAME = "PrivoNo4C";

        #endregion

        #region ICyPlugin Members

        public void Init(NorleNoFramework framework)
        {
        }

        /// <summary>
        /// The catalog is built here rather than in `Init`, so `DeviceCatalog` stays null until
        /// every plugin has loaded or until `ManuallyLoadCatalog` calls this directly.
        /// </summary>
        public void PostPluginsLoadedInit()
        {
            DeviceCatalog = CyDcDeviceLoader.LoadCatalog(DEVICE_TREE_XML_PATH, DEVICE_TREE_SCHEMA_PATH);
        }

        public CyClosingResult Closing()
        {
            return CyClosingResult.Ok;
        }

        public void Closed()
        {
            // After this runs, `CyDcUtils.DeviceCatalog` and any other reader of this property get
            // null.
            DeviceCatalog = null;
        }

        #endregion

        #region Public Methods and Operations

        public ICyDcCatalog DeviceCatalog { get; private set; }

        /// <summary>
        /// Returns null in three cases: there is no current app, the repository has no entry under
        /// the GUID string, or the stored object is not a `CyDcPlugin`, because the `as` cast
        /// yields null.
        /// </summary>
        public static CyDcPlugin GetAppPlugin()
        {
            object data;
            CyApp app = CyApp.GetCurrentApp();
            if (app != null)
            {
                // Retrieve the data. Return null if there is no actual data.
                string dataKey = typeof(CyDcPlugin).GUID.ToString();
                if (app.DataRepository.TryGetValue(dataKey, out data))
                {
                    return data as CyDcPlugin;
                }
            }
            return null;
        }

        /// <summary>
        /// The split runs lazily, at the first enumeration and not at the call. Blank or
        /// whitespace-only pieces are dropped, so " a, ,b " yields "a" and "b".
        /// </summary>
        internal static IEnumerable<string> ParseDeviceTagResourceString(string deviceTagRsrc)
        {
            foreach (string tag in deviceTagRsrc.Split(','))
            {
                string trimTag = tag.Trim();
                if (!string.IsNullOrEmpty(trimTag))
                {
                    yield return tag.Trim();
                }
            }
        }

        /// <summary>
        /// The bypass feature makes this return true whatever the tags are. Otherwise it returns
        /// true at the first tag the addin manager reports as present, and false when there is no
        /// addin manager or the list is empty.
        /// </summary>
        internal static bool AreAnyDeviceTagsUnlocked(IEnumerable<string> tags)
        {
            if (CyApp.GetCurrentApp().IsFeatureCfgSet(CyAppFeatureCfg.BTSlaveBypassAuthentication))
            {
                return true;
            }

            CyAddinManager addinMgr = CyAddinManager.GetAppPlugin();

            // Tag present in KitDeviceTags list
            bool retVal = false;
            if (addinMgr != null)
            {
                foreach (string tag in tags)
                {
                    if (addinMgr.IsKitDeviceTagPresent(tag))
                    {
                        retVal = true;
                        break;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Each plugin is loaded only when `GetAppPlugin` finds none, so repeated calls do nothing.
        /// The `GetAppPlugin().PostPluginsLoadedInit()` call straight after each `Load` expects
        /// that `Load` has made the new instance findable.
        /// </summary>
        public static void ManuallyLoadCatalog()
        {
            if (CyAddinManager.GetAppPlugin() == null)
            {
                NorleNo.Framework.CyPlugin.Load<CyAddinManager>();
                CyAddinManager.GetAppPlugin().PostPluginsLoadedInit();
            }
            if (GetAppPlugin() == null)
            {
                CyPlugin.Load<CyDcPlugin>();
                GetAppPlugin().PostPluginsLoadedInit();
            }
        }
        #endregion
    }
}
