/*
 * Represents one catalog part, built from a name, a status, a resource table, a hardware die and a
 * marketing series; the constructor registers the part as a child of its series. Identity queries
 * read the JTAGID, SILICONID and SILICON_REVISION resources, and hand revision mapping, comparison
 * and equivalence to the die. Most callers first replace a DEFAULT revision with the die's
 * default. The pin package and device parameters are built on first access, under one shared lock,
 * and then cached. CheckResourceCompatability decides whether another part can stand in for this
 * one: first by exact ID, then by same die, then by comparing each resource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Base;
using System.IO;
using System.Xml.Serialization;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    internal class CyDcDevice : CyDcElement, ICyDcDevice
    {
        /// <summary>
        /// Shared by GetPinPackage and GetDeviceParams, so the two lazy builds serialize with each
        /// other as well as with themselves.
        /// </summary>
        private readonly object m_lock = new object();
        /// <summary>
        /// Stays null until a package create succeeds; a failed create leaves it null, so the next
        /// access tries again.
        /// </summary>
        private CyPinPackage m_package;
        private CyDcDeviceParams m_deviceParams;
        private CyDcMarketingSeries m_series;
        private CyDcHardwareDie m_die;
        /// <summary>
        /// Built on the first whitelist query for a series that supports whitelists. Unlike the
        /// package and params, it is not guarded by m_lock.
        /// </summary>
        private CyPlmComponentMap m_whitelist;

        /// <summary>
        /// The die goes both to the base and to m_die. A null series throws a
        /// NullReferenceException at AddChild, after the base constructor has run.
        /// </summary>
        internal CyDcDevice(string name, CyDcDeviceStatus status, IDictionary<CyDevCatRscs, CyDcResource> resources, CyDcHardwareDie die, CyDcMarketingSeries series)
            : base(name, die, resources)
        {
            Status = status;
            m_die = die;
            m_series = series;
            series.AddChild(this);
        }

        #region ICyDcDevice Members

        public string PartNumber
        {
            get { return Name; }
        }

        public ICyDcHardwareDie HardwareDie { get { return m_die; } }

        public ICyDcMarketingSeries MarketingSeries { get { return m_series; } }

        public CyDcSiliconRev Revision
        {
            get
            {
                // Any parse failure falls back to UNASSIGNED, including an unknown or empty name
                // or a null string. The match against enum member names ignores case.
                string revisonName = GetResource(CyDevCatRscs.SILICON_REVISION).StringValue;
                try
                {
                    return (CyDcSiliconRev)Enum.Parse(typeof(CyDcSiliconRev), revisonName, true);
                }
                catch (Exception)
                {
                    return CyDcSiliconRev.UNASSIGNED;
                }
            }
        }

        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        public CyDcDeviceStatus Status { get; private set; }

        public CyBlockRegMap RegisterMap
        {
            get
            {
                return GetRegisterMap();
            }
        }

        public CyDcDeviceParams DeviceParams
        {
            get 
            {
                return GetDeviceParams();
            }
        }

        public CyPinPackage PinPackage
        {
            get { return GetPinPackage(); }
        }

        /// <summary>
        /// Not cached: each read computes and copies a fresh block info through GetIpBlockInfo.
        /// </summary>
        public ICyDcIPBlockInfo IpBlocks
        {
            get { return GetIpBlockInfo(); }
        }

        /// <summary>
        /// Annotations and the full-catalog feature return true before any whitelist work.
        /// Otherwise only series that support whitelists consult the lazily built map, keyed by the
        /// component's base name.
        /// </summary>
        public bool IsLegalComponentForPart(CyCompName comp, bool isAnnotation)
        {
            if (isAnnotation || CyApp.Current.IsFeatureCfgSet(CyAppFeatureCfg.USE_FULL_CATALOG))
            {
                // annotations are legal for all parts & component whitelists were ignored
                return true;
            }
            
            if (this.MarketingSeries.SupportsComponentWhitelist)
            {
                if (m_whitelist == null)
                {
                    m_whitelist = new CyPlmComponentMap(this);
                }
                return m_whitelist.IsLegalComponentForPart(comp.BaseName);
            }
            else
            {
                // whitelist are only used in new storage world
                // (old silicon id part whitelist is legacy of the past)
                return true;
            }
        }

        /// <summary>
        /// A DEFAULT rev becomes the die default first. Parts with a JTAG ID need an exact ID and
        /// an equivalent revision. Other parts compare silicon IDs with bits 8 to 15, the version
        /// byte, masked out. The revision then comes from that byte through the die's reverse
        /// mapping, not from rev. Example: 0x0E123469 and 0x0E120069 both mask to 0x0E120069, and
        /// 0x34 is the byte that gets mapped.
        /// </summary>
        public bool IsEquivilant(uint siliconID, CyDcSiliconRev rev)
        {
            if (rev == CyDcSiliconRev.DEFAULT)
            {
                rev = this.DefaultSiliconRevision;
            }

            if (this.HasResource(CyDevCatRscs.JTAGID))
            {
                // JTAG ids are different for different revisions
                return ((GetSiliconID() == siliconID) && this.IsRevisionEquivilant(rev));
            }
            else if ((siliconID & 0xffff00ff) == (this.GetSiliconID() & 0xffff00ff))
            {
                // the version byte of a legacy silicon id maps to a silicon revision
                CyDcSiliconRev legacySilRev = this.HardwareDie.GetReverseSiliconRevMapping((int)((siliconID & 0xff00) >> 8));
                // Equivalence needs the EQUIVALENT flag set and the OLDER flag clear in this
                // comparison of this part's revision against the mapped one.
                CyDcSiRevRelative relation = m_die.CompareRevisions(this.Revision, legacySilRev);
                return ((relation & CyDcSiRevRelative.EQUIVALENT) == CyDcSiRevRelative.EQUIVALENT)
                    && ((relation & CyDcSiRevRelative.OLDER) == 0);
            }
            else
            {
                // no match
                return false;
            }
        }

        /// <summary>
        /// Both sides have DEFAULT replaced by the die default before the die judges them.
        /// </summary>
        public bool IsRevisionEquivilant(CyDcSiliconRev rev)
        {
            CyDcSiliconRev a = Revision;
            if (a == CyDcSiliconRev.DEFAULT)
                a = DefaultSiliconRevision;

            if (rev == CyDcSiliconRev.DEFAULT)
                rev = DefaultSiliconRevision;

            return m_die.AreRevisionsEquivilant(a, rev);
        }

        /// <summary>
        /// Checks run in order: null gives NoMatch, full ID and revision equivalence gives
        /// ExactMatch, and a different die gives NoMatch. The die test compares interface
        /// references, so it checks identity. The method then walks the target's resources, and the
        /// first one that fails gives NoMatch. If every resource passes, the result is
        /// CompatibleMatch.
        /// </summary>
        public CyIdMatchType CheckResourceCompatability(ICyDcDevice targetDevice)
        {
            if (targetDevice == null)
            {
                return CyIdMatchType.NoMatch;
            }

            if (IsEquivilant(targetDevice.GetSiliconID(), targetDevice.Revision))
            {
                return CyIdMatchType.ExactMatch;
            }
            
            if (HardwareDie != targetDevice.HardwareDie)
            {
                return CyIdMatchType.NoMatch;
            }

            // This part is expected to carry every resource the target carries. A missing one
            // leaves devRes null, and reading its value throws.
            foreach (CyDevCatRscs rsc in targetDevice.GetResources())
            {
                CyDcResource compToRes = targetDevice.GetResource(rsc);
                CyDcResource devRes = GetResource(rsc);

                switch (rsc)
                {
				case CyDevCatRscs.SILICON_REVISION :
				{
					// The silicon revision strings must be equal, ignoring case.
					if (string.Compare(compToRes.StringValue, devRes.StringValue, StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        return CyIdMatchType.NoMatch;
                    }
				}
				break;
                // For counts, sizes and maximums, the target needs at least this part's value.
                // Example: a target FLASH_KB of 128 against this part's 256 gives 128 < 256, so
                // NoMatch.
                case CyDevCatRscs.ADCCHANNEL_COUNT:
                case CyDevCatRscs.ANALOGBLOCKS_COUNT:
                case CyDevCatRscs.BLUETOOTH:
                case CyDevCatRscs.CAN20B_COUNT:
                case CyDevCatRscs.COMP_COUNT:
                case CyDevCatRscs.DAC8_COUNT:
                case CyDevCatRscs.DFB_COUNT:
                case CyDevCatRscs.DMACHANNELS_COUNT:
                case CyDevCatRscs.DSM20_COUNT:
                case CyDevCatRscs.EEPROM_KB:
                case CyDevCatRscs.FLASH_KB:
                case CyDevCatRscs.IO_COUNT:
                case CyDevCatRscs.I2C_COUNT:
                case CyDevCatRscs.LPCOMP_COUNT:
                case CyDevCatRscs.OPAMP_COUNT:
                case CyDevCatRscs.PLL_COUNT:
                case CyDevCatRscs.SAR12_COUNT:
                case CyDevCatRscs.SAR12SAMPLE_KSPS:
                case CyDevCatRscs.SCB_COUNT:
                case CyDevCatRscs.SPEED_MHZ:
                case CyDevCatRscs.SRAM_KB:
                case CyDevCatRscs.TIMERCOUNTERPWM_COUNT:
                case CyDevCatRscs.TRACEBUFF_KB:
                case CyDevCatRscs.UAB_COUNT:
                case CyDevCatRscs.UDB_COUNT:
                case CyDevCatRscs.VDDAMAX_VOLTS:
                case CyDevCatRscs.VDDDMAX_VOLTS:
                case CyDevCatRscs.VDDMAX_VOLTS:
                    {
                        if (compToRes.DoubleValue < devRes.DoubleValue)
                        {
                            return CyIdMatchType.NoMatch;
                        }
                    }
                    break;
                // For minimums, the target must not be higher. Example: a target TEMPMIN of 0
                // against this part's -40 gives 0 > -40, so NoMatch.
                case CyDevCatRscs.BOOSTCONVERTER_VOLTS:
                case CyDevCatRscs.TEMPMIN_CELSIUS:
                case CyDevCatRscs.VDDAMIN_VOLTS:
                case CyDevCatRscs.VDDDMIN_VOLTS:
                case CyDevCatRscs.VDDMIN_VOLTS:
                    {
                        if (compToRes.DoubleValue > devRes.DoubleValue)
                        {
                            return CyIdMatchType.NoMatch;
                        }
                    }
                    break;
                // For feature flags, the test fails only when this part has the feature and the
                // target lacks it.
                case CyDevCatRscs.CAPSENSE:
                case CyDevCatRscs.DIRDRIVELCD:
                case CyDevCatRscs.ETM:
                case CyDevCatRscs.TMG:
                    {
                        if (!compToRes.BoolValue && devRes.BoolValue)
                        {
                            return CyIdMatchType.NoMatch;
                        }
                    }
                    break;
                // Every index the target removes must also be removed on this part. The
                // intersection shrinks if it keeps an index this part lacks. Example: target {1,3}
                // and this part {3} give {3}, the count drops from 2 to 1, so NoMatch.
                case CyDevCatRscs.ANALOGBLOCKS_REMOVED:
                case CyDevCatRscs.COMP_REMOVED:
                case CyDevCatRscs.DAC8_REMOVED:
                case CyDevCatRscs.LPCOMP_REMOVED:
                case CyDevCatRscs.OPAMP_REMOVED:
                case CyDevCatRscs.SAR12_REMOVED:
                case CyDevCatRscs.SCB_REMOVED:
                case CyDevCatRscs.TIMERCOUNTERPWM_REMOVED:
                    {
                        HashSet<int> allBadResources = new HashSet<int>(compToRes.RemovedListValue);

                        int sizeBeforeOp = allBadResources.Count();
                        allBadResources.IntersectWith(devRes.RemovedListValue);

                        int sizeAfterOp = allBadResources.Count();
                        if (sizeBeforeOp != sizeAfterOp)
                        {
                            return CyIdMatchType.NoMatch;
                        }
                    }
                    break;
                case CyDevCatRscs.USB_TYPE:
                    {
                        // Compares USB speeds by their enum order.
                        if (compToRes.EnumValue<CyUsbSpeed>() < devRes.EnumValue<CyUsbSpeed>())
                        {
                            return CyIdMatchType.NoMatch;
                        }
                    }
                    break;
                // DSM12 and DSM20 rows are counted together. Example: a target with 1+1=2 against
                // this part's 2+0=2 passes. Both parts must carry DSM20_COUNT.
                case CyDevCatRscs.DSM12_COUNT:
                    {
                        CyDcResource devDSM20RowRes = GetResource(CyDevCatRscs.DSM20_COUNT);
                        CyDcResource cTDSM20RowRes = targetDevice.GetResource(CyDevCatRscs.DSM20_COUNT);
                        if ((compToRes.DoubleValue + cTDSM20RowRes.DoubleValue) < (devRes.DoubleValue + devDSM20RowRes.DoubleValue))
                        {
                            return CyIdMatchType.NoMatch;
                        }
                    }
                    break;
                // Informational resources take no part in compatibility.
                case CyDevCatRscs.PARTNUMBER:
                case CyDevCatRscs.PARTAVAILABILITY:
                case CyDevCatRscs.DEVICESERIES:
                case CyDevCatRscs.DEVICEDIE:
                case CyDevCatRscs.AUTOMOTIVE_QUALIFIED:
                case CyDevCatRscs.JTAGID:
                case CyDevCatRscs.MODULE:
                case CyDevCatRscs.PACKAGE:
                case CyDevCatRscs.PDL_ID:
                case CyDevCatRscs.PRECONFIGURED_BLOCKS:
				case CyDevCatRscs.PVT_COMPLEX_ADC:
                case CyDevCatRscs.SILICONID:
                case CyDevCatRscs.STATUS:
                case CyDevCatRscs.TEMPMAX_CELSIUS:
                case CyDevCatRscs.USBIO_ENABLED:
                case CyDevCatRscs.REQUIRED_KITS:
                case CyDevCatRscs.PVT_ANALOG_IN_VOLT_RANGE:
                case CyDevCatRscs.PVT_DIGITAL_IN_VOLT_RANGE:
                case CyDevCatRscs.NEXT_BEST_ALT_PART:
				case CyDevCatRscs.DATASHEET:
                case CyDevCatRscs.EDITING_SUPPORT:
                case CyDevCatRscs.PROJECT_TEMPLATE:
                case CyDevCatRscs.ZZZ_INVALID:
                    break;
                // Any resource kind not listed above makes the parts incompatible, so a new
                // resource kind needs its own case.
                default:
                    {
                        return CyIdMatchType.NoMatch;
                    }
                }
            }

            return CyIdMatchType.CompatibleMatch;
        }

        /// <summary>
        /// Get the default silicon rev mapping for this part
        /// </summary>
        public int GetSiliconRevMapping()
        {
            return GetSiliconRevMapping(Revision);
        }

        public uint GetSiliconID()
        {
            // JTAGID wins over SILICONID. With neither present, the null resource throws on
            // UintValue.
            CyDcResource jtagId = this.GetResource(CyDevCatRscs.JTAGID) ?? this.GetResource(CyDevCatRscs.SILICONID);
            return jtagId.UintValue;
        }

        /// <summary>
        /// The MODULE flag picks the package type. A create error is not reported here: the method
        /// returns null and a later call retries.
        /// </summary>
        private CyPinPackage GetPinPackage()
        {
            lock (m_lock)
            {
                if (m_package == null)
                {
                    // different types of package object for different parts
                    CyDcResource modRes = GetResource(CyDevCatRscs.MODULE);
                    if (modRes != null && modRes.BoolValue)
                    {
                        CyRsltOrErr<CyModulePackage> modResult = CyModulePackage.CreatePinPackage(this);
                        if (modResult.IsOk)
                        {
                            m_package = modResult.Value;
                        }
                    }
                    else
                    {
                        CyRsltOrErr<CyBasicPinPackage> basicResult = CyBasicPinPackage.CreatePinPackage(this);
                        if (basicResult.IsOk)
                        {
                            m_package = basicResult.Value;
                        }
                    }
                }
                return m_package;
            }
        }

        private CyDcDeviceParams GetDeviceParams()
        {
            lock (m_lock)
            {
                if (m_deviceParams == null)
                {
                    CyDcSiliconRev silRev  = this.Revision; // getting silicon rev, so if assert fires - it points to the problem area
                    
                    // The object is cached before Initialize runs. On failure the error is
                    // reported once, and the partly initialized params are still returned on this
                    // call and every later one.
                    m_deviceParams = new CyDcDeviceParams();
                    bool success = m_deviceParams.Initialize(this);
                    if (!success)
                    {
                        CyStsMsgMgr msgMgr = CyApp.GetCurrentApp().MessageManager;
                        ddb.DataFileParseError(msgMgr, "File does not exist or is corrupt.");
                    }
                }
                return m_deviceParams;
            }
        }

        public CyDcSiliconRev DefaultSiliconRevision
        {
            get { return HardwareDie.DefaultSiliconRevision; }
        }

        public CyDcMiscArch MiscArchData
        {
            get { return m_die.MiscArch; }
        }
        
        /// <summary>
        /// Returns the mapped silicon revision for the revision specified.
        /// Returns -1 if no such mapping exists.
        /// </summary>
        public int GetSiliconRevMapping(CyDcSiliconRev rev)
        {
            // DEFAULT is replaced by the die default before the die lookup.
            if (rev == CyDcSiliconRev.DEFAULT)
            {
                rev = DefaultSiliconRevision;
            }
            return HardwareDie.GetSiliconRevMapping(rev);
        }

		public CyDcSiliconRev GetReverseSiliconRevMapping(int revision)
		{
            return m_die.GetReverseSiliconRevMapping(revision);
		}

        /// <summary>
        /// The die's per-revision block info comes first. If the die has none and the params name a
        /// resources file, block info is built from the resource counts and the current MCU core;
        /// reading DeviceParams here can trigger its lazy build. Otherwise EMPTY is used, and each
        /// result is copied for this part.
        /// </summary>
        private CyDcIpBlockInfo GetIpBlockInfo()
        {
            CyDcSiliconRev a = Revision;
            if (a == CyDcSiliconRev.DEFAULT)
                a = DefaultSiliconRevision;

            CyDcIpBlockInfoDie m_ipBlockInfo = m_die.GetIpBlockInfo(a);

            if (m_ipBlockInfo == null && !string.IsNullOrEmpty(DeviceParams.ResourcesFile))
            {
                m_ipBlockInfo = CyDcIpBlockInfoDie.CreateFromResources(
                    DeviceParams.ResourceCounts, DeviceParams.GetCurrentMcuCore(this));
            }

            return (m_ipBlockInfo ?? CyDcIpBlockInfoDie.EMPTY).CopyForDevice(this);
        }

        /// <summary>
        /// Register maps are held per revision by the die, after DEFAULT is resolved.
        /// </summary>
        private CyBlockRegMap GetRegisterMap()
        {
            CyDcSiliconRev a = Revision;
            if (a == CyDcSiliconRev.DEFAULT)
                a = DefaultSiliconRevision;

            return m_die.RegisterMap(a);
        }

        #endregion

		/// <summary>
		/// Returns 1 when NEWER is set, else -1 when OLDER is set, else 0. NEWER is tested first,
		/// so it wins if both flags are present. Unlike the other revision helpers, neither
		/// revision is defaulted here.
		/// </summary>
		public int CompareRevision(CyDcSiliconRev rev)
		{
            CyDcSiRevRelative result = m_die.CompareRevisions(Revision, rev);

            int ret = 0;
            if ((result & CyDcSiRevRelative.NEWER) == CyDcSiRevRelative.NEWER)
                ret = 1;
            else if ((result & CyDcSiRevRelative.OLDER) == CyDcSiRevRelative.OLDER)
                ret = -1;

            return ret;
		}
    }
}
