/*
 * Holds an ARM device's fixed description, given once to the constructor, and manages access
 * limits for its memory-mapped registers. LoadRdlLimits fetches the register map for a silicon ID
 * and revision from the device catalog, walks its nested blocks, and turns registers with special
 * access into write-only or read-only limits. The collected list goes to the subclass through
 * ApplyRdlLimits; UnLoadRdlLimits hands the same list to UnApplyRdlLimits and empties it. The
 * address helpers convert backend or hardware addresses into CyDebugAddress values against the
 * AddressSpaces array.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Transport;

namespace NorleNo.Common.Debugger.ARM
{
    public abstract class CyArmHardware : ICyArmHardware
    {
        private const int INVALID_RDL_VERSION = -1;
        /// <summary>
        /// Revision whose limits are held in m_rdlLimits; ES is also the value after construction
        /// and after unloading.
        /// </summary>
        private CyDcSiliconRev m_rdlVersion;
        /// <summary>
        /// Limits from the last load, kept so the same list can later be passed to
        /// UnApplyRdlLimits.
        /// </summary>
        private List<CyAddressSpaceLimit> m_rdlLimits;
        #region ICyDeviceHardware Methods
        public abstract CyPortAcquireData PortAcquireData{ get; }
        
        public abstract ICyDebugControlRegister DebugControlRegister {get;}
        public abstract ICyDebugXferSizeRegister DebugTransferSizeRegister {get;}
        
        protected abstract void ApplyRdlLimits(IEnumerable<CyAddressSpaceLimit> limits);
        protected abstract void UnApplyRdlLimits(IEnumerable<CyAddressSpaceLimit> limits);
        
        protected CyArmHardware( CyRegister[] registers, CyAddressSpace[] addrSpaces
                    , CyAddressSpace defaultAddrSpace, string arch, uint pcIndex
                    , CyDataEncoding endian, uint siRevRegAddr, CyPair<CyAddressSpace, CyAddrRange> codeSpace )
        {
            GeneralRegisters = registers;
            AddressSpaces = addrSpaces;
            DefaultAddressSpace = defaultAddrSpace;
            CodeSpace = codeSpace;
            Architecture = arch;
            ProgramCounterIndex = pcIndex;
            DefaultEndian = endian;

            m_rdlVersion = CyDcSiliconRev.ES;
            m_rdlLimits = new List<CyAddressSpaceLimit>();
            // The silicon revision register has size 8, no fields, and the address the subclass
            // supplies.
            SiliconRevisionRegister = new CyRegister(String.Empty, "Rev", siRevRegAddr, 8, null, null, false);
        }
        
        
        public CyDataEncoding DefaultEndian{get; private set;}
        
        public CyRegister[] GeneralRegisters{get; private set;}
        
        public CyAddressSpace[] AddressSpaces{get; private set;}
        
        public CyAddressSpace DefaultAddressSpace{get; private set;}
        
        public CyPair<CyAddressSpace, CyAddrRange> CodeSpace{get; private set;}
        
        public String Architecture{get; private set;}
        
        public uint ProgramCounterIndex{get; private set;}
        #endregion ICyDeviceHardware Methods
        
        
        #region ICyArmHardware Methods
        
        public void LoadRdlLimits(uint siliconID, CyDcSiliconRev version, bool useCord)
        {
            // A different revision first removes and clears the current limits, so limits of two
            // revisions are not applied together.
            if (m_rdlVersion != version)
            {
                // Unload existing memory
                UnLoadRdlLimits();
            }
            
            // Load register maps from the device catalog.
            ICyDcDevice deviceData = CyDcPlugin.GetAppPlugin().DeviceCatalog.GetDevice(siliconID, version);
            CyBlockRegMap regMap = deviceData.RegisterMap;
            // With no register map nothing is added, but ApplyRdlLimits still runs with the
            // current list and the version is still recorded.
            if( regMap != null )
            {
                foreach( CyBlockInst blockInst in regMap.Blocks )
                {
                    GetInvalidReadRegions(blockInst, m_rdlLimits, useCord);
                }
            }
            ApplyRdlLimits(m_rdlLimits);
            m_rdlVersion = version;
        }
        
        public void UnLoadRdlLimits()
        {
            // The list is passed to UnApplyRdlLimits before it is cleared; the reverse order would
            // hand the subclass an empty list.
            m_rdlVersion = CyDcSiliconRev.ES;
            UnApplyRdlLimits(m_rdlLimits);
            m_rdlLimits.Clear();
        }
        
        public CyRegister SiliconRevisionRegister { get; private set; }
        #endregion ICyArmHardware Methods
        
        /// <summary>
        /// Matches the value against AddressSpaces through CyDebugAddress; err carries whatever
        /// that conversion reports.
        /// </summary>
        public virtual CyErr CreateAddressFromBackend(uint beAddress, out CyDebugAddress address)
        {
            CyErr err;
            address = CyDebugAddress.FromBackendAddress(AddressSpaces, beAddress, out err);
            return err;
        }
        
        /// <summary>
        /// Accepts text such as "0x8000 &lt;main&gt;": everything from the first space on is cut
        /// off, which leaves "0x8000" for CyRadixConverter, and the parsed number then goes through
        /// the numeric overload.
        /// </summary>
        public virtual CyErr CreateAddressFromBackend(string beAddress, out CyDebugAddress address)
        {
            address = null;
            string valueString = beAddress;
            string descriptionString = string.Empty;

            // Discover if the address has a simple description associated with it
            // CyRadixConverter.TryParseUnsignedInt() cannot handle the description
            if (valueString.Contains(" "))
            {
                descriptionString = valueString.Substring(beAddress.IndexOf(' '));
                valueString = valueString.Substring(0,  beAddress.Length - descriptionString.Length);
            }

            UInt64 addr;
            if (!CyRadixConverter.TryParseUnsignedInt(valueString, out addr))
            {
                return new CyErr("Unable to parse address : {0}", beAddress);
            }

            return CreateAddressFromBackend((uint)addr, out address);
        }
        
        
        public virtual CyErr CreateAddressFromHardware(uint hwAddress, out CyDebugAddress address)
        {
            CyErr err;
            address = CyDebugAddress.FromHardwareAddress(AddressSpaces, hwAddress, out err);
            return err;
        }
        
        
        #region Helper Functions
        /// <summary>
        /// Recurses through nested blocks and collects a limit for each register that GetReadLimit
        /// flags; elements that are neither registers nor blocks are skipped.
        /// </summary>
        private void GetInvalidReadRegions(CyBlockElement element, List<CyAddressSpaceLimit> limits, bool cord)
        {
            if (element is CyRegister)
            {
                CyAddressSpaceLimit rl = GetReadLimit((CyRegister)element, cord);
                if (rl != null)
                {
                    limits.Add(rl);
                }
            }
            else if (element is CyBlockInst )
            {
                CyBlockInst blockInst = (CyBlockInst)element;
                foreach (CyBlockElement register in blockInst.Elements )
                {
                    GetInvalidReadRegions(register, limits, cord);
                }
            }
        }
        
        /// <summary>
        /// Finds registers within a register map that cannot be accessed and returns the limit.
        /// </summary>
        protected virtual CyAddressSpaceLimit GetReadLimit(CyRegister reg, bool cord)
        {
            bool readable = false;
            bool writeOnly = false;

            CyAddressSpaceLimit limit = null;

            // UDB registers should be ignored because they may be affected by
            // non-debug functions of other associated registers.
            // E.g. writing anything to UDB0F0 clears the UDBxMSW.
            if (reg.Name.StartsWith("UDB") && (reg.Name.EndsWith("F0") || reg.Name.EndsWith("F1")))
            {
                writeOnly = true;
            }
            else
            {
                // Any W field marks the register write-only; clear-on-read fields (RCLR, RWCLR)
                // set the readable flag only when cord is false.
                foreach (CyRegField field in reg.Fields)
                {
                    if (field.Access == CyRegisterAccess.W)
                    {
                        writeOnly = true;
                    }
                    else if (cord == false)
                    {
                        if (field.Access == CyRegisterAccess.RCLR || field.Access == CyRegisterAccess.RWCLR)
                        {
                            readable = true;
                        }
                    }
                }
            }

            // The readable flag is checked first: with cord false, a register with both a W field
            // and an RCLR field gets a ReadOnly limit, and a register with neither flag gets no
            // limit (null).
            if (readable)
            {
                limit = new CyAddressSpaceLimit(reg.Address, reg.Size, CyAddressSpaceLimit.CyLimitType.ReadOnly);
            }
            else if(writeOnly)
            {
                limit = new CyAddressSpaceLimit(reg.Address, reg.Size, CyAddressSpaceLimit.CyLimitType.WriteOnly);
            }

            return limit;
        }
        

        /// <summary>
        /// Builds a register with one read-only field that has the register's name and spans every
        /// bit; size 8 gives bits 7 down to 0.
        /// </summary>
        protected static CyRegister CreateSingleFieldRegister(String name, UInt32 addr, UInt32 size, String desc)
        {
            CyDictionary<String, CyRegField> fields = new CyDictionary<string,CyRegField>();
            CyRegField f = new CyRegField(name, size - 1, 0, CyRegisterAccess.R, null, desc);
            fields.Add(f.Name, f);
            
            
            return new CyRegister(String.Empty, name, addr, size, fields, desc, false);
        }
        #endregion Helper Functions
    }
}
