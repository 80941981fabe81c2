/*
 * Describes one hardware die under an architecture. Most silicon-revision facts come from the
 * shared CyDcMiscArch object. Revision queries read its SiliconRevisions table, which maps each
 * revision to its hardware version bytes, its JTAG version and whether it is supported. Register
 * maps and IP-block descriptions are loaded from data files the first time each revision asks for
 * them. They are then cached per revision under a single lock, so concurrent callers share one
 * loaded copy.
 */
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    internal class CyDcHardwareDie : CyDcElementContainer, ICyDcHardwareDie
    {
        /// <summary>
        /// Per-revision cache filled by RegisterMap; entries appear only for revisions that have a
        /// register-map path in MiscArch.
        /// </summary>
        private IDictionary<CyDcSiliconRev, CyBlockRegMap> m_regMaps;
        /// <summary>
        /// Per-revision cache filled by GetIpBlockInfo. A null value records a load that failed, so
        /// that file is not read again.
        /// </summary>
        private IDictionary<CyDcSiliconRev, CyDcIpBlockInfoDie> m_ipBlocks;
        private readonly CyDcProcessorType m_processorType;

        /// <summary>
        /// Guards both caches, so a given revision is checked and loaded by one thread at a time.
        /// </summary>
        private readonly object m_lock = new object();

        internal readonly CyDcMiscArch MiscArch;

        internal CyDcHardwareDie(string name, string memberName, string archMemberName,
            CyDcProcessorType procType,
            CyDcElementContainer parent, CyDcMiscArch miscArch)
            : base(name, parent, miscArch.AdditionalDevCatResources, null)
        {
            MemberName = memberName;
            ArchMemberName = archMemberName;
            m_processorType = procType;

            m_regMaps = new Dictionary<CyDcSiliconRev, CyBlockRegMap>();
            m_ipBlocks = new Dictionary<CyDcSiliconRev, CyDcIpBlockInfoDie>();

            this.MiscArch = miscArch;
        }

        public string MemberName
        {
            get;
            private set;
        }

        public string ArchMemberName
        {
            get;
            private set;
        }

        public CyDcProcessorType ProcessorType
        {
            get
            {
                return m_processorType;
            }
        }
        public ICyDcHardwareArchitecture HardwareArchitecture
        {
            get
            {
                return GetAncestor<CyDcArchitecture>();
            }
        }

        #region Manage silicon revs I/F
        public IEnumerable<CyDcSiliconRev> SiliconRevisions
        {
            get
            {
                return SiliconRevInfo.Keys;
            }
        }

        public CyDcSiliconRev DefaultSiliconRevision
        {
            get
            {
                return MiscArch.DefaultSilconRev;
            }
        }

        /// <summary>
        /// Returns the first hardware version listed for the revision, or -1 when the revision is
        /// not in the table.
        /// </summary>
        public int GetSiliconRevMapping(CyDcSiliconRev rev)
        {
            if (!SiliconRevInfo.ContainsKey(rev))
            {
                return -1;
            }
            return SiliconRevInfo[rev].HwVersions[0];
        }

        /// <summary>
        /// Finds the revision whose hardware versions include the given number. For example, with
        /// A={1,2} and B={3}, 2 gives A. A number above every known version (7 here) gives the
        /// revision that owns the highest one (B). A number that is neither found nor above them
        /// all (0) gives UNASSIGNED. On a tie for highest, the first revision seen in dictionary
        /// order keeps it.
        /// </summary>
        public CyDcSiliconRev GetReverseSiliconRevMapping(int revision)
        {
            int highestHW = -1;
            var siliconOfHighestHW = CyDcSiliconRev.UNASSIGNED;
            foreach (var kvp in SiliconRevInfo)
            {
                foreach (var v in kvp.Value.HwVersions)
                {
                    if (v == revision)
                    {
                        return kvp.Key;
                    }
                    if (v > highestHW)
                    {
                        highestHW = v;
                        siliconOfHighestHW = kvp.Key;
                    }
                }
            }
            if (revision > highestHW)
            {
                return siliconOfHighestHW;
            }
            return CyDcSiliconRev.UNASSIGNED;
        }

        internal IDictionary<CyDcSiliconRev, CyDcRevInfo> SiliconRevInfo
        {
            get
            {
                return MiscArch.SiliconRevisions;
            }
        }

        public bool IsRevisionSupported(CyDcSiliconRev rev)
        {
            return SiliconRevInfo.ContainsKey(rev) && SiliconRevInfo[rev].Supported;
        }

        public bool AreRevisionsEquivilant(CyDcSiliconRev rev1, CyDcSiliconRev rev2)
        {
            return (CompareRevisions(rev1, rev2) & CyDcSiRevRelative.EQUIVALENT) == CyDcSiRevRelative.EQUIVALENT;
        }

        /// <summary>
        /// Starts from INVALID and ORs in flags. EQUIVALENT is added if any hardware version is
        /// shared. NEWER or OLDER is added by comparing each revision's highest version. For
        /// example, {2,3} against {3} gives EQUIVALENT only, and {4} against {3} gives NEWER. If
        /// either revision is unknown, INVALID is returned unchanged.
        /// </summary>
        public CyDcSiRevRelative CompareRevisions(CyDcSiliconRev rev1, CyDcSiliconRev rev2)
        {
            CyDcSiRevRelative retVal = CyDcSiRevRelative.INVALID;
            CyDcRevInfo revInfo1;
            CyDcRevInfo revInfo2;
            if (SiliconRevInfo.TryGetValue(rev1, out revInfo1) && SiliconRevInfo.TryGetValue(rev2, out revInfo2))
            {
                byte info1Best = 0;
                byte info2Best = 0;
                foreach (byte info1Cur in revInfo1.HwVersions)
                {
                    foreach (byte info2Cur in revInfo2.HwVersions)
                    {
                        if (info2Cur > info2Best)
                        {
                            info2Best = info2Cur;
                        }
                        if (info2Cur == info1Cur)
                        {
                            retVal |= CyDcSiRevRelative.EQUIVALENT;
                        }
                    }

                    if (info1Cur > info1Best)
                    {
                        info1Best = info1Cur;
                    }
                }

                if (info1Best > info2Best)
                {
                    retVal |= CyDcSiRevRelative.NEWER;
                }
                else if (info2Best > info1Best)
                {
                    retVal |= CyDcSiRevRelative.OLDER;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns 0 as the JTAG version for a revision missing from the table.
        /// </summary>
        internal byte GetJtagVersionFromRev(CyDcSiliconRev rev)
        {
            if (!SiliconRevInfo.ContainsKey(rev))
            {
                return 0;
            }
            return SiliconRevInfo[rev].JtagVersion;
        }
        #endregion

        /// <summary>
        /// Returns the cached map, or parses it from the file MiscArch lists for the revision and
        /// caches the result. A revision with no listed file returns null and is not cached.
        /// </summary>
        internal CyBlockRegMap RegisterMap(CyDcSiliconRev rev)
        {
            CyBlockRegMap retVal = null;

            lock (m_lock)
            {
                if (m_regMaps.ContainsKey(rev))
                {
                    retVal = m_regMaps[rev];
                }
                else
                {
                    string path;
                    if (MiscArch.RegisterMaps.TryGetValue(rev, out path))
                    {
                        CyErr err;
                        using (var stream = CyDataFile.ReadFile(path, out err))
                        using (var reader = new StreamReader(stream))
                        {
                            retVal = CyBlockRegMap.Parse(reader, out err);
                        }
                        m_regMaps[rev] = retVal;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Works like RegisterMap, but the listed path is relative to the install location and is
        /// loaded through LoadIpBlockInfo.
        /// </summary>
        internal CyDcIpBlockInfoDie GetIpBlockInfo(CyDcSiliconRev rev)
        {
            CyDcIpBlockInfoDie retVal = null;

            lock (m_lock)
            {
                if (m_ipBlocks.ContainsKey(rev))
                {
                    retVal = m_ipBlocks[rev];
                }
                else
                {
                    string path;
                    if (MiscArch.IpBlocks.TryGetValue(rev, out path))
                    {
                        path = Path.Combine(CyApp.GetCurrentApp().InstallLocation, path);
                        var result = CyDcIpBlockInfoDie.LoadIpBlockInfo(path);
                        if (result.IsOk)
                        {
                            retVal = result.Value;
                        }
                        m_ipBlocks[rev] = retVal;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// For the named architecture, bits 8 to 15 of the silicon ID are taken as a hardware
        /// version and mapped back to a revision. For example, 0x12340502 yields 0x05. Every other
        /// architecture uses the base lookup.
        /// </summary>
        public override ICyDcDevice GetDevice(uint siliconId)
        {
            if (HardwareArchitecture.Name == "PrivoNo4")
            {
                // PrivoNo4 is using part rev to index into what would be silicon revision
                // in all the other architectures, since PrivoNo4 does not have a separate
                // silicon revision and part revision like other architectures.
                return GetDevice(siliconId, GetReverseSiliconRevMapping((int)((siliconId >> 8) & 0x0000FF)));
            }
            return base.GetDevice(siliconId);
        }
    }
}
