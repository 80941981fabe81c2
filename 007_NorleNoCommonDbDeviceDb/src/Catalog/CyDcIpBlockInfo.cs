/*
 * Builds per-device views of hardware IP blocks by correcting the die-level INI parameters and
 * instance counts with the resources the device catalog reports for a specific device, and also
 * holds the catalog's marketing family and series containers, an FFB-to-resource name map, and a
 * parser for the misc-architecture XML data file. CyDcIpBlockInfo wraps each die block in a
 * CyHardwareIPBlock. On the first request for a device count or a parameter value, that wrapper
 * copies the die parameters once under a lock. It then applies per-IP-type overrides taken from
 * device resources, such as removed-instance lists, memory sizes and unit counts. The results are
 * cached for later calls. CyDcMiscArch.Parse reads the XML sections in a fixed order because pin
 * packages depend on the silicon revisions parsed before them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Globalization;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>
    /// Device-level IP block lookup that pairs every die-level block with one device so its
    /// parameters can be corrected for that device.
    /// </summary>
    internal class CyDcIpBlockInfo : ICyDcIPBlockInfo
    {
        #region Fields

        /// <summary>
        /// Keyed by IP type using the default ordinal, case-sensitive string comparer, so lookups
        /// must match the die's type name exactly.
        /// </summary>
        private readonly IDictionary<string, ICyHardwareIPBlock> m_ipBlocks;

        #endregion

        /// <summary>
        /// Wraps every die block with the same device; keys come from the source dictionary, so Add
        /// cannot meet a duplicate key here.
        /// </summary>
        internal CyDcIpBlockInfo(ICyDcDevice device, IDictionary<string, CyDcIpBlockInfoDie.CyIPBlockDie> ipBlocks)
        {
            m_ipBlocks = new Dictionary<string, ICyHardwareIPBlock>();
            foreach (KeyValuePair<string, CyDcIpBlockInfoDie.CyIPBlockDie> kvp in ipBlocks)
            {
                m_ipBlocks.Add(kvp.Key, new CyHardwareIPBlock(device, kvp.Value));
            }
        }

        /// <summary>
        /// An IP type the device does not have yields a new placeholder on every call, with version
        /// -1 and hardware count 0, that reports a device count of 0 and null for every parameter,
        /// so callers never receive null.
        /// </summary>
        public ICyHardwareIPBlock GetIPBlockInfo(string ipType)
        {
            ICyHardwareIPBlock ipBlock;
            return m_ipBlocks.TryGetValue(ipType, out ipBlock) ? ipBlock : new CyHardwareIPBlock(ipType);
        }

        /// <summary>
        /// Returns the live key collection of the internal dictionary, which holds only types
        /// present in the die info, never the placeholder types.
        /// </summary>
        public IEnumerable<string> IPBlockTypes
        {
            get
            {
                return m_ipBlocks.Keys;
            }
        }

        //
        // This class converts watered-down IP block info into actual (read wounded) IP block info
        // so that all resource related parameters in IP block INI files can be 
        // overriden with the right values.
        //
        private class CyHardwareIPBlock : ICyHardwareIPBlock
        {
            #region Fields

            /// <summary>
            /// Set once the corrected values are cached; read and written under m_lock by
            /// DeviceCount and GetParameterValue so Wound runs at most once per instance.
            /// </summary>
            private bool m_wounded;
            private readonly object m_lock = new object();
            /// <summary>
            /// Holds the catalog-derived instance count only after Wound has run; before that it is
            /// 0.
            /// </summary>
            private int m_deviceCount;

            private readonly ICyDcDevice m_device;
            private readonly IDictionary<string, string> m_parameters;
            /// <summary>
            /// Copy of the die parameters with device overrides applied; has the same keys as
            /// m_parameters because overrides only replace existing names.
            /// </summary>
            private IDictionary<string, string> m_parametersWounded;

            #endregion

            /// <summary>
            /// Keeps the die's parameter dictionary by reference; the corrected copy is built later
            /// by Wound, not here.
            /// </summary>
            internal CyHardwareIPBlock(ICyDcDevice device, CyDcIpBlockInfoDie.CyIPBlockDie dieIP)
            {
                m_device = device;
                IPType = dieIP.IPType;
                Version = dieIP.Version;
                HwCount = dieIP.HwCount;
                m_parameters = dieIP.Parameters;
            }

            /// <summary>
            /// Placeholder for an IP type missing from the device: the flag set below stops Wound
            /// from ever running, which matters because SetWoundParameters copies the parameters
            /// and here they are null.
            /// </summary>
            internal CyHardwareIPBlock(string ipType) : this(null, new CyDcIpBlockInfoDie.CyIPBlockDie(ipType, -1, 0, null))
            {
                m_wounded = true; // since the IP is not in the device's IP info, assume they are all 0
            }

            public string IPType { get; private set; }
            public int Version { get; private set; }
            public int HwCount { get; private set; }

            /// <summary>
            /// Lazily computes the device count on first read, so the first caller pays for the
            /// catalog lookups and every later caller gets the cached value.
            /// </summary>
            public int DeviceCount
            {
                get
                {
                    lock (m_lock)
                    {
                        if (!m_wounded)
                        {
                            Wound();
                        }

                        return m_deviceCount;
                    }
                }

                private set
                {
                    m_deviceCount = value;
                }
            }

            /// <summary>
            /// Lists names from the die dictionary; the corrected dictionary has the same keys, so
            /// this also lists every name GetParameterValue can resolve.
            /// </summary>
            public IEnumerable<string> Parameters
            {
                get { return m_parameters != null ? m_parameters.Keys : Enumerable.Empty<string>(); }
            }

            /// <summary>
            /// Returns the device-corrected value, running Wound first if needed; a name not in the
            /// die parameters, or any name on a placeholder block, returns null.
            /// </summary>
            public string GetParameterValue(string name)
            {
                lock (m_lock)
                {
                    if (!m_wounded)
                    {
                        Wound();
                    }
                }

                var value = (string)null;
                if (m_parametersWounded != null)
                {
                    m_parametersWounded.TryGetValue(name, out value);
                }
                return value;
            }

            /// <summary>
            /// Returns the uncorrected die value, bypassing Wound entirely, which lets callers
            /// compare the raw INI setting against the device-specific one.
            /// </summary>
            public string GetParameterValueDie(string name)
            {
                string value = null;
                if(m_parameters != null)
                    m_parameters.TryGetValue(name, out value);
                return value;
            }

            #region Helpers

            /// <summary>
            /// Assigns both cached results before raising the flag so that, under the caller's
            /// lock, no reader sees the flag set with the values missing.
            /// </summary>
            private void Wound()
            {
                var parametersWounded = SetWoundParameters(m_device, IPType, Version, HwCount, m_parameters);
                m_deviceCount = parametersWounded.Item1;
                m_parametersWounded = parametersWounded.Item2;
                m_wounded = true;
            }

            /// <summary>
            /// Returns the device instance count and the corrected parameter copy; the count starts
            /// from the catalog mapping below and falls back to the die hardware count, then some
            /// IP types replace it from removed-resource lists.
            /// </summary>
            private static Tuple<int, IDictionary<string, string>> SetWoundParameters(ICyDcDevice device, string type, int version, int hwCount, IDictionary<string, string> parameters)
            {
                // The die dictionary is copied and never modified, so GetParameterValueDie keeps
                // returning the original values.
                IDictionary<string, string> parametersWounded = new Dictionary<string, string>(parameters);
                // Returns -1 when the IP type has no catalog mapping or the device lacks every
                // mapped resource.
                int resourceCount = GetResourceCountFromDeviceCatalog(device, type);
                // Example: an "m0s8udb" block has no entry in IP_DEVCAT_MAP, so -1 comes back and
                // the die hardware count becomes the device count.
                if (resourceCount < 0)
                {
                    resourceCount = hwCount;
                }

                // Cases are exact IP type names; any other type keeps the copied die parameters
                // unchanged with the count chosen above.
                switch (type)
                {
                    case "m0s8cpuss":
                    case "m0s8cpussv2":
                    case "m0s8cpussv3":
                        {
                            // A missing resource gives -1, so these become -1024 and fail the >= 0
                            // checks below; a 16 KB catalog value gives 16384 bytes.
                            var sramBytes = GetResourceCountFromDeviceCatalog(device, CyDevCatRscs.SRAM_KB) * 1024;
                            var flashBytes = GetResourceCountFromDeviceCatalog(device, CyDevCatRscs.FLASH_KB) * 1024;
                            // SRAM_SIZE is written back in kilobytes, so 16384 bytes becomes "16".
                            if (sramBytes >= 0)
                            {
                                OverrideIfExists(parameters, parametersWounded, "SRAM_SIZE", sramBytes / 1024);
                            }

                            if (flashBytes >= 0)
                            {
                                OverrideIfExists(parameters, parametersWounded, "FLASH_SIZE", flashBytes / 1024);
                                // The same flash size is also written as bytes divided by 256: a
                                // 128 KB part gives 131072 / 256 = 512.
                                OverrideIfExists(parameters, parametersWounded, "SPCIF.FLASH_SIZE", flashBytes / 256);
                            }
                            // DMAC_CH_NR is overridden only when the catalog reports a DMA channel
                            // count.
                            int count = GetResourceCountFromDeviceCatalog(device, CyDevCatRscs.DMACHANNELS_COUNT);
                            if(count != -1)
                            {
                                OverrideIfExists(parameters, parametersWounded, "DMAC_CH_NR", count);
                            }
                        }
                        break;
                    case "m0s8lpcomp":
                        {
                            // Removed comparators are listed by index, and index / 2 selects the
                            // block, so each block is treated as owning two consecutive indices.
                            var ds = device.GetResource(CyDevCatRscs.LPCOMP_REMOVED);
                            if (ds != null && hwCount != 0)
                            {
                                // Sized by the die hardware count; a removed index of 2 * hwCount
                                // or more would fall outside this array.
                                var counter = new int[hwCount];
                                foreach (int i in ds.RemovedListValue)
                                {
                                    // Example with hwCount 2 and removed indices {0, 1, 2}:
                                    // counters become [2, 1].
                                    counter[i / 2]++;
                                }
                                var rc = 0;
                                for (int i = 0; i < hwCount; i++)
                                {
                                    // A block stays available unless both of its indices are
                                    // removed, so the example above yields a device count of 1.
                                    if (counter[i] < 2)
                                    {
                                        rc++;
                                    }
                                }
                                resourceCount = rc;
                            }
                            break;
                        }
                    case "s8pass4al":
                    case "m0s8pass4a":
                    case "m0s8pass4b":
                        {
                            // SAR_CHANNELS is zeroed only when the catalog explicitly reports zero
                            // SAR blocks; a missing SAR resource (-1) leaves the die value.
                            if (GetResourceCountFromDeviceCatalog(device, CyDevCatRscs.SAR12_COUNT) == 0)
                            {
                                OverrideIfExists(parameters, parametersWounded, "SAR.SAR_CHANNELS", 0);
                            }
                            int count = GetResourceCountFromDeviceCatalog(device, CyDevCatRscs.UAB_COUNT);
                            if (count != -1)
                            {
                                OverrideIfExists(parameters, parametersWounded, "NR_UABS", count);
                            }
                            count = GetResourceCountFromDeviceCatalog(device, CyDevCatRscs.OPAMP_COUNT);
                            if (count != -1)
                            {
                                // Opamp count is halved rounding up: 3 opamps give 2, 4 give 2, 0
                                // gives 0.
                                OverrideIfExists(parameters, parametersWounded, "NR_CTBS", (count + 1) / 2);
                            }
                            break;
                        }
                    case "m0s8scb":
                        var scbRemoved = device.GetResource(CyDevCatRscs.SCB_REMOVED);
                        if (scbRemoved != null && hwCount != 0)
                        {
                            // Device count is hardware count minus the number of removed entries,
                            // so 4 blocks with 1 removed gives 3.
                            resourceCount = hwCount - scbRemoved.RemovedListValue.Count;
                        }
                        break;
                    case "m0s8tcpwm":
                        String CNTbitsstr;
                        int CNTbits;
                        // Without CNT_NR in the die parameters, or with no hardware, the device
                        // count stays at the earlier value; int.Parse throws if CNT_NR is not a
                        // plain integer.
                        if (hwCount != 0 && parameters.TryGetValue("CNT_NR", out CNTbitsstr))
                        {
                            CNTbits = int.Parse(CNTbitsstr, CultureInfo.InvariantCulture);
                            CyDcResource CounterRemoved = device.GetResource(CyDevCatRscs.TIMERCOUNTERPWM_REMOVED);
                            // tcpwm with at least 1 channel on device
                            if (CounterRemoved != null)
                            {
                                var counterUnused = new int[hwCount];
                                foreach (int instance in CounterRemoved.RemovedListValue)
                                {
                                    // CNT_NR is the counter count per block, so instance / CNTbits
                                    // selects the owning block; with 8 counters per block,
                                    // instance 11 belongs to block 1.
                                    counterUnused[instance / CNTbits]++;
                                }

                                int maxChannels = 0;
                                int tcpwmCount = 0;
                                for (int i = 0; i < hwCount; i++)
                                {
                                    // Counters left in this block; the widest block decides CNT_NR
                                    // and any block with one counter left counts as present.
                                    int banked = CNTbits - counterUnused[i];
                                    if (banked > maxChannels)
                                    {
                                        maxChannels = banked;
                                    }
                                    if (banked > 0)
                                    {
                                        tcpwmCount++;
                                    }
                                }
                                // Example with 8 counters, 2 blocks and removed
                                // {4,5,6,7,8,...,15}: block 0 keeps 4, block 1 keeps 0, so the
                                // count is 1 and CNT_NR becomes "4".
                                resourceCount = tcpwmCount;
                                OverrideIfExists(parameters, parametersWounded, "CNT_NR", maxChannels);
                            }
                        }
                        break;
                    case "m0s8udb":
                    case "m0s8udbif":
                        {
                            int count = GetResourceCountFromDeviceCatalog(device, CyDevCatRscs.UDB_COUNT);
                            if (count != -1)
                            {
                                OverrideIfExists(parameters, parametersWounded, "NUMUDB", count);
                                // UDB pairs are the UDB count divided by two with integer
                                // division, so 8 gives 4 and 5 gives 2.
                                OverrideIfExists(parameters, parametersWounded, "NUMUDBPAIR", count / 2);
                            }
                        }
                        break;
                    case "m0s8lcd":
                        {
                            int lcd = GetResourceCountFromDeviceCatalog(device, CyDevCatRscs.DIRDRIVELCD);
                            // Only a device reporting direct-drive LCD support (catalog value
                            // above 0) gets a recomputed PIN_NR, and only if the die defines it.
                            if (lcd > 0)
                            {
                                if (parameters.ContainsKey("PIN_NR"))
                                {
                                    int count = GetLCDSegCount(device);
                                    OverrideIfExists(parameters, parametersWounded, "PIN_NR", count);
                                }
                            }
                        }
                        break;
                    case "baz":
                        OverrideIfExists(parameters, parametersWounded, "p1", 13);
                        break;
                }

                return Tuple.Create(resourceCount, parametersWounded);
            }

            /// <summary>
            /// Counts distinct LCD segment numbers routable to bonded pads; pads sharing a segment
            /// number count once, and the result is capped at the package pin count.
            /// </summary>
            private static int GetLCDSegCount(ICyDcDevice device)
            {
                var seg = new System.Collections.Generic.HashSet<int>();
                foreach (var pad in device.PinPackage.BondedPads)
                {
                    var ret = SegForPad(pad, device);
                    if (ret >= 0)
                        seg.Add(ret);
                }
                // Example: 30 distinct segments on a 28-pin package gives 28.
                return Math.Min(seg.Count, device.PinPackage.Pins.Count);
            }

            /// <summary>
            /// Scans the pad's HSIOM entries in order and returns the segment number of the first
            /// one matching the LCD segment pattern, or -1 if none match or the number does not fit
            /// an int.
            /// </summary>
            private static int SegForPad(CyPad pad, ICyDcDevice dev)
            {
                // The pattern captures the digits inside seg[...] as group "id"; for
                // "M0S8LCD[0].seg[12]" it yields 12.
                var re = new Regex(@"M0S8LCD\[\d+\]\.seg\[(?<id>\d+)\]");
                var hsiom = dev.DeviceParams.GetHsiomForPad(pad.Number);
                foreach (var i in hsiom.Select(pair => pair.Second))
                {
                    var m = re.Match(i);
                    if (m.Success)
                    {
                        var group = m.Groups["id"];
                        int id;
                        if (int.TryParse(group.Value, out id))
                            return id;
                    }
                }
                return -1;
            }

            /// <summary>
            /// Helper function that overrides a wounded parameter if it existed in the
            /// original die-specific IP block info.
            /// </summary>
            /// <param name="parameters">The die-specific parameters.</param>
            /// <param name="parametersWounded">The wounded parameters to override.</param>
            /// <param name="name">The name of the parameter to override.</param>
            /// <param name="value">The value to set if exists.</param>
            private static void OverrideIfExists(IDictionary<string, string> parameters, IDictionary<string, string> parametersWounded, string name, int value)
            {
                // Names absent from the die parameters are never added, which keeps the corrected
                // dictionary's keys identical to the die's.
                string oldValue;
                if (parameters.TryGetValue(name, out oldValue))
                {
                    var newValue = value.ToString(CultureInfo.InvariantCulture);
                    // Compared as strings using the invariant culture form, so a die value of "16"
                    // against 16 leaves the copied entry as is.
                    if (newValue != oldValue)
                    {
                        parametersWounded[name] = newValue;
                    }
                }
            }

            /// <summary>
            /// Gets an actual resource count on a device from the device catalog.
            /// </summary>
            /// <param name="device">The cy device.</param>
            /// <param name="resourceType">Type of the resource.</param>
            /// <returns> -1 if nothing was found </returns>
            private static int GetResourceCountFromDeviceCatalog(ICyDcDevice device, CyDevCatRscs resourceType)
            {
                // Only bool and int resources give a count; a missing resource or one of any other
                // kind returns -1.
                var resource = device.GetResource(resourceType);
                if (resource != null)
                {
                    if (resource.IsBool)
                    {
                        return resource.BoolValue ? 1 : 0;
                    }

                    if (resource.IsInt)
                    {
                        return resource.IntValue;
                    }
                }

                return -1;
            }

            /// <summary>
            /// Maps IP type names to the catalog resources whose values are summed into a device
            /// instance count; types with several resources, such as the DSM and decimator entries,
            /// add DSM12 and DSM20 counts together.
            /// </summary>
            private static readonly Dictionary<string, IEnumerable<CyDevCatRscs>> IP_DEVCAT_MAP = new Dictionary<string, IEnumerable<CyDevCatRscs>>
            {
                { "P3_CAPSENSE", new CyDevCatRscs[] { CyDevCatRscs.CAPSENSE } },
                { "P3_CAN", new CyDevCatRscs[] { CyDevCatRscs.CAN20B_COUNT } },
                { "P3_COMP", new CyDevCatRscs[] { CyDevCatRscs.COMP_COUNT } },
                { "P3_DECIMATOR", new CyDevCatRscs[] { CyDevCatRscs.DSM12_COUNT, CyDevCatRscs.DSM20_COUNT } },
                { "P3_DFB", new CyDevCatRscs[] { CyDevCatRscs.DFB_COUNT } },
                { "P3_DSM", new CyDevCatRscs[] { CyDevCatRscs.DSM12_COUNT, CyDevCatRscs.DSM20_COUNT } },
                { "P3_I2C", new CyDevCatRscs[] { CyDevCatRscs.I2C_COUNT } },
                { "P3_LCD", new CyDevCatRscs[] { CyDevCatRscs.DIRDRIVELCD } },
                { "m0s8usbdss", new CyDevCatRscs[] { CyDevCatRscs.USB_TYPE } },
                { "P3_OPAMP", new CyDevCatRscs[] { CyDevCatRscs.OPAMP_COUNT } },
                { "P3_USB", new CyDevCatRscs[] { CyDevCatRscs.USB_TYPE } },
                { "P3_SCCT", new CyDevCatRscs[] { CyDevCatRscs.ANALOGBLOCKS_COUNT } },
                { "P3_TIMER", new CyDevCatRscs[] { CyDevCatRscs.TIMERCOUNTERPWM_COUNT } },
                { "P3_VIDAC", new CyDevCatRscs[] { CyDevCatRscs.DAC8_COUNT } },
                { "m0s8can", new CyDevCatRscs[] { CyDevCatRscs.CAN20B_COUNT } },
                { "m0s8csd", new CyDevCatRscs[] { CyDevCatRscs.CAPSENSE } },
                { "m0s8csdv2", new CyDevCatRscs[] { CyDevCatRscs.CAPSENSE } },
                { "m0s8lcd", new CyDevCatRscs[] { CyDevCatRscs.DIRDRIVELCD } },
                { "m0s8scb", new CyDevCatRscs[] { CyDevCatRscs.SCB_COUNT } },
                { "m0s8sar", new CyDevCatRscs[] { CyDevCatRscs.SAR12_COUNT } },
            };

            /// <summary>
            /// Returns -1 for an unmapped type or when the device lacks every mapped resource, so
            /// the caller falls back to the die hardware count; a resource that exists but adds
            /// nothing still yields 0.
            /// </summary>
            private static int GetResourceCountFromDeviceCatalog(ICyDcDevice device, string ipType)
            {
                var count = 0;
                var found = false;
                IEnumerable<CyDevCatRscs> resources;
                if (IP_DEVCAT_MAP.TryGetValue(ipType, out resources))
                {
                    foreach (var dcResource in resources)
                    {
                        var resource = device.GetResource(dcResource);
                        if (resource != null)
                        {
                            found = true;
                            if (resource.IsBool)
                            {
                                count += resource.BoolValue ? -1 : 0;
                            }
                            else if (resource.IsInt)
                            {
                                count += resource.IntValue;
                            }
                            else if (resource.StringValue.ToLowerInvariant() != "no" && !resource.IsNA)
                            {
                                // A string-valued resource adds one instance unless its text is
                                // "no" in any letter case or it is marked not applicable.
                                ++count;
                            }
                        }
                    }
                }

                // Example: P3_DSM with DSM12 = 1 and DSM20 = 1 returns 2; with neither resource
                // present it returns -1.
                return found ? count : -1;
            }

            #endregion
        }
    }
    /// <summary>
    /// 
    /// This class, CyResourceMap, is just a grabbag of mappings that are
    /// useful when trying to determine, based upon design-wide settings
    /// (such as pin packages), what resources should be shown to users/designers
    /// in Device Resources, Device Configuration, Resource Conflict Report,
    /// and any other debit or credit reporters that may be added in the future
    /// (such as add part report).
    /// 
    /// </summary>

    public class CyResourceMap
    {
        /// <summary>
        /// Maps an FFB type string name to the proper removed resource in the device catalog
        /// (i.e. removed_comparator_count).
        /// </summary>
        /// <param name="ffbType">Type of the FFB.</param>
        public static CyDevCatRscs MapFFBTypeToDevCatResource(string ffbType)
        {
            // Matching is exact and case-sensitive; the analog and digital names map to
            // removed-instance resources, so callers can learn which instances a device lacks.
            switch (ffbType)
            {
                case "Comparator": return CyDevCatRscs.COMP_REMOVED;
                case "SC": return CyDevCatRscs.ANALOGBLOCKS_REMOVED;
                case "VIDAC":
                case "CSIDAC7":
                case "CSIDAC8": return CyDevCatRscs.DAC8_REMOVED;
                case "OA":
                case "OpAmp": return CyDevCatRscs.OPAMP_REMOVED;
                case "SAR":
                case "SARADC":
                case "TEMP": return CyDevCatRscs.SAR12_REMOVED;
                case "LPCOMP": return CyDevCatRscs.LPCOMP_REMOVED;
                case "SCB": return CyDevCatRscs.SCB_REMOVED;
                case "Timer":
                case "TCPWM": return CyDevCatRscs.TIMERCOUNTERPWM_REMOVED;

                // FM resource map -- looks a little funny because we want to label things
                // somewhat well for users.

                case "fm_adc": return CyDevCatRscs.SAR12_COUNT;
                // The fm_ names map to count or type resources rather than removed lists, so
                // callers get totals for these types.
                case "fm_lcd": return CyDevCatRscs.DIRDRIVELCD;
                case "fm_mft": return CyDevCatRscs.MFT_COUNT;
                case "fm_bt": return CyDevCatRscs.BT_COUNT;
                case "fm_mfs": return CyDevCatRscs.MFS_COUNT;
                case "fm_dstc": return CyDevCatRscs.DSTCCHANNELS_COUNT;
                case "fm_dma": return CyDevCatRscs.DMACHANNELS_COUNT;
                case "fm_usb": return CyDevCatRscs.USB_TYPE;
                // Unknown types return the invalid sentinel rather than throwing, so callers must
                // check for it.
                default:
                    return CyDevCatRscs.ZZZ_INVALID;
            }
        }
    }


    /// <summary>
    /// Top-level catalog container whose children are marketing series, looked up by name through
    /// the base container.
    /// </summary>
    internal class CyDcMarketingFamily : CyDcElementContainer, ICyDcMarketingFamily
    {
        internal CyDcMarketingFamily(string name, string legacyName, string defaultDeviceName = null, bool shyAwayFromShowingSeries = false)
            : base(name, null, defaultDeviceName)
        {
            LegacyName = legacyName;
            ShyAwayFromShowingSeries = shyAwayFromShowingSeries;
        }

        public bool ShyAwayFromShowingSeries { get; private set; }

        public string LegacyName { get; private set; }

        public IEnumerable<ICyDcMarketingSeries> MarketingSeries
        {
            get
            {
                // Enumerates only children that implement the series interface, so other child
                // kinds are skipped.
                return GetChildren<ICyDcMarketingSeries>();
            }
        }

        public ICyDcMarketingSeries GetMarketingSeries(string seriesName)
        {
            return GetChild<ICyDcMarketingSeries>(seriesName);
        }
    }

    internal class CyDcMarketingSeries : CyDcElementContainer, ICyDcMarketingSeries
    {
        private readonly string m_blockDiagram;
        private readonly bool m_allowUserCustomization;
        private readonly string m_componentWhitelist;

        /// <summary>
        /// Created under a parent container; the whitelist string is kept as given and checked for
        /// emptiness only when queried.
        /// </summary>
        internal CyDcMarketingSeries(string name, CyDcElementContainer parent, string blockDiagram, string defaultDeviceName, bool allowUserCustomization, string componentWhitelist) : base(name, parent, defaultDeviceName)
        {
            m_blockDiagram = blockDiagram;
            m_allowUserCustomization = allowUserCustomization;
            m_componentWhitelist = componentWhitelist;
        }

        public ICyDcMarketingFamily MarketingFamily
        {
            get
            {
                // Walks up the container ancestry to the nearest family, so a series nested under
                // intermediate containers still finds its family.
                return GetAncestor<CyDcMarketingFamily>();
            }
        }

        public string BlockDiagramImagePath
        {
            get
            {
                return m_blockDiagram;
            }
        }

        public bool AllowUserCustomization
        {
            get
            {
                return m_allowUserCustomization;
            }
        }

        public bool SupportsComponentWhitelist
        {
            get
            {
                // A null or empty whitelist string means whitelisting is off; any non-empty text
                // turns it on.
                return !String.IsNullOrEmpty(m_componentWhitelist);
            }
        }

        public string ComoponentWhitelist
        {
            get
            {
                return m_componentWhitelist;
            }
        }
    }

    /// <summary>
    /// Immutable holder of the misc-architecture data for a device type; Parse builds it from the
    /// XML file and EMPTY gives a value with no entries.
    /// </summary>
    internal class CyDcMiscArch
    {
        public readonly CyDcSiliconRev DefaultSilconRev;
        public readonly Dictionary<uint, string> UdbOptions;
        public readonly Dictionary<CyDcSiliconRev, IDictionary<string, string>> PinPackages;
        public readonly Dictionary<CyDcSiliconRev, IDictionary<string, string>> MiscResources;
        public readonly Dictionary<CyDcSiliconRev, string> RegisterMaps;
        public readonly Dictionary<CyDcSiliconRev, string> IpBlocks;
        public readonly Dictionary<CyDcSiliconRev, CyDcRevInfo> SiliconRevisions;
        public readonly Dictionary<CyDevCatRscs, CyDcResource> AdditionalDevCatResources;

        /// <summary>
        /// Shared instance with every map empty and an unassigned default revision, for callers
        /// that need a value without parsing a file.
        /// </summary>
        public static readonly CyDcMiscArch EMPTY = new CyDcMiscArch(CyDcSiliconRev.UNASSIGNED,
            new Dictionary<uint, string>(),
            new Dictionary<CyDcSiliconRev, IDictionary<string, string>>(),
            new Dictionary<CyDcSiliconRev, IDictionary<string, string>>(),
            new Dictionary<CyDcSiliconRev, string>(),
            new Dictionary<CyDcSiliconRev, string>(),
            new Dictionary<CyDcSiliconRev, CyDcRevInfo>(),
            new Dictionary<CyDevCatRscs, CyDcResource>());

        /// <summary>
        /// Reads the miscarch, udbcounts, siliconrevs, pinpackages, registermaps and ipblocks
        /// sections, all required, plus optional fixeddevcatresources; any exception inside the
        /// try, including a missing section, a bad enum name or a duplicate key, is reported and
        /// null returned.
        /// </summary>
        public static CyDcMiscArch Parse(string miscArchFile)
        {
            // Read outside the try, so a failure here propagates to the caller instead of
            // producing null; relative paths from the file are combined with this location.
            string installLocation = CyApp.Current.InstallLocation;

            try
            {
                using (var stream = CyDcDeviceParams.OpenCyDataFileStream(miscArchFile))
                {
                    var silconRev = CyDcSiliconRev.UNASSIGNED;
                    var udbOptions = new Dictionary<uint, string>();
                    var pinPackages = new Dictionary<CyDcSiliconRev, IDictionary<string, string>>();
                    var miscResources = new Dictionary<CyDcSiliconRev, IDictionary<string, string>>();
                    var registerMaps = new Dictionary<CyDcSiliconRev, string>();
                    var ipBlocks = new Dictionary<CyDcSiliconRev, string>();
                    var siliconRevisions = new Dictionary<CyDcSiliconRev, CyDcRevInfo>();
                    var additionalDevCatResources = new Dictionary<CyDevCatRscs, CyDcResource>();

                    var doc = new XmlDocument();
                    // A null resolver keeps XmlDocument from resolving external entities or DTDs
                    // while loading.
                    doc.XmlResolver = null;
                    doc.Load(stream);

                    var root = doc.SelectSingleNode("/devicetype");

                    var miscarch = root.SelectSingleNode("miscarch");
                    // Attributes on the miscarch element itself form the defaults stored under the
                    // unassigned revision.
                    miscResources.Add(CyDcSiliconRev.UNASSIGNED, new Dictionary<string, string>());
                    foreach (XmlAttribute attribute in miscarch.Attributes)
                    {
                        miscResources[CyDcSiliconRev.UNASSIGNED].Add(attribute.Name, attribute.Value);
                    }
                    
                    // Each child element gives per-revision settings keyed by its "value"
                    // attribute; two children naming the same revision make Add throw, and the
                    // whole parse returns null.
                    foreach (XmlNode child in miscarch.ChildNodes)
                    {
                        // Enum.Parse is case-sensitive here and throws on unknown names, which the
                        // catch turns into a parse error.
                        var sirev = (CyDcSiliconRev)Enum.Parse(typeof(CyDcSiliconRev), child.Attributes["value"].Value);
                        miscResources.Add(sirev, new Dictionary<string, string>());
                        foreach (XmlAttribute attribute in child.Attributes)
                        {
                            if (attribute.Name != "value")
                            {
                                miscResources[sirev].Add(attribute.Name, attribute.Value);
                            }
                        }
                    }

                    var udbcounts = root.SelectSingleNode("udbcounts");
                    foreach (XmlNode child in udbcounts.ChildNodes)
                    {
                        // Keys are parsed UDB counts; a repeated count throws and fails the parse.
                        udbOptions.Add(uint.Parse(child.Attributes["count"].Value), Path.Combine(installLocation, child.Attributes["path"].Value));
                    }

                    var siliconrevs = root.SelectSingleNode("siliconrevs");
                    silconRev = (CyDcSiliconRev)Enum.Parse(typeof(CyDcSiliconRev), siliconrevs.Attributes["default"].Value);
                    foreach (XmlNode child in siliconrevs.ChildNodes)
                    {
                        // hwVersions is a comma list parsed to bytes, so "1,2" gives {1, 2};
                        // values outside 0 to 255 throw.
                        var tmp = child.Attributes["hwVersions"].Value.Split(new[] { ',' });
                        var hwVersions = new byte[tmp.Length];
                        for (int i = 0; i < hwVersions.Length; i++)
                        {
                            hwVersions[i] = byte.Parse(tmp[i]);
                        }
                        var revInfo = new CyDcRevInfo(hwVersions, byte.Parse(child.Attributes["jtagVersion"].Value), bool.Parse(child.Attributes["supported"].Value));
                        var sirev = (CyDcSiliconRev)Enum.Parse(typeof(CyDcSiliconRev), child.Attributes["name"].Value);
                        siliconRevisions.Add(sirev, revInfo);
                    }

                    // Seeds a dictionary for each known revision, so this must run after
                    // siliconrevs is read and before pin packages are added.
                    foreach (CyDcSiliconRev key in siliconRevisions.Keys)
                    {
                        pinPackages.Add(key, new Dictionary<string, string>());
                    }

                    // An entry with a sirev attribute goes to that revision only; a revision
                    // missing from siliconrevs throws KeyNotFoundException. An entry without one
                    // goes to every revision.
                    Action<string> getpinpackages = (xpath) =>
                    {
                        foreach (XmlNode child in root.SelectNodes(xpath))
                        {
                            var sirevAttribute = child.Attributes["sirev"];
                            var value = child.Attributes["name"].Value;
                            var path = child.Attributes["path"].Value;
                            if (sirevAttribute != null)
                            {
                                var sirev = (CyDcSiliconRev)Enum.Parse(typeof(CyDcSiliconRev), sirevAttribute.Value);
                                pinPackages[sirev].Add(value, Path.Combine(installLocation, path));
                            }
                            else
                            {
                                foreach (CyDcSiliconRev sirev in siliconRevisions.Keys)
                                {
                                    pinPackages[sirev].Add(value, Path.Combine(installLocation, path));
                                }
                            }
                        }
                    };

                    // Pin packages and modules share the same per-revision maps, so a module and a
                    // package with the same name on one revision throw a duplicate-key error.
                    getpinpackages("pinpackages/pinpackage");
                    getpinpackages("pinpackages/module");

                    var registermaps = root.SelectSingleNode("registermaps");
                    foreach (XmlNode child in registermaps.ChildNodes)
                    {
                        var sirev = (CyDcSiliconRev)Enum.Parse(typeof(CyDcSiliconRev), child.Attributes["sirev"].Value);
                        registerMaps.Add(sirev, Path.Combine(installLocation, child.Attributes["path"].Value));
                    }

                    var ipblocks = root.SelectSingleNode("ipblocks");
                    foreach (XmlNode child in ipblocks.ChildNodes)
                    {
                        var sirev = (CyDcSiliconRev)Enum.Parse(typeof(CyDcSiliconRev), child.Attributes["sirev"].Value);
                        ipBlocks.Add(sirev, Path.Combine(installLocation, child.Attributes["path"].Value));
                    }

                    // The only optional section; when it is absent the additional resources map
                    // stays empty.
                    var fixedDevCatResources = root.SelectSingleNode("fixeddevcatresources");
                    if (fixedDevCatResources != null)
                    {
                        foreach (XmlNode child in fixedDevCatResources.ChildNodes)
                        {
                            var dcrName = (CyDevCatRscs)Enum.Parse(typeof(CyDevCatRscs), child.Attributes["name"].Value);
                            // The display name is looked up in the resource table by enum name; a
                            // missing entry gives null as the name.
                            var name = Resource1.ResourceManager.GetString(dcrName.ToString());
                            var dc = new CyDcResource(name, child.Attributes["count"].Value);
                            additionalDevCatResources.Add(dcrName, dc);
                        }
                    }

                    return new CyDcMiscArch(silconRev, udbOptions, pinPackages, miscResources, registerMaps, ipBlocks, siliconRevisions, additionalDevCatResources);
                }
            }
            catch (Exception e)
            {
                // Errors go to the current application's message manager with the full exception
                // text, and the null return signals failure to callers.
                CyApp app = CyApp.GetCurrentApp();
                ddb.DataFileParseError(app.MessageManager, e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Stores the given dictionaries as they are; Parse and EMPTY are the only places that
        /// build instances.
        /// </summary>
        private CyDcMiscArch(CyDcSiliconRev defaultSilconRev, 
                Dictionary<uint, string> udbOptions,
                Dictionary<CyDcSiliconRev, IDictionary<string, string>> pinPackages,
                Dictionary<CyDcSiliconRev, IDictionary<string, string>> miscResources,
                Dictionary<CyDcSiliconRev, string> registerMaps,
                Dictionary<CyDcSiliconRev, string> ipBlocks,
                Dictionary<CyDcSiliconRev, CyDcRevInfo> siliconRevisions,
                Dictionary<CyDevCatRscs, CyDcResource> additionalDevCatResources)
        {
            DefaultSilconRev = defaultSilconRev;
            UdbOptions = udbOptions;
            PinPackages = pinPackages;
            MiscResources = miscResources;
            RegisterMaps = registerMaps;
            IpBlocks = ipBlocks;
            SiliconRevisions = siliconRevisions;
            AdditionalDevCatResources = additionalDevCatResources;
        }
    }
}
