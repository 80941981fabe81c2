/*
 * Describes an ARMv6-M core for the debugger: a fixed 17-entry core register table, one address
 * space with a breakpoint limit below 0x20000000, and the debug and breakpoint register addresses
 * and bit constants. Both constructors pass these to the CyArmHardware base with little-endian
 * encoding and PC at index 15, then create the DP/AP register helpers for each instance. The
 * static ADDRESS_SPACES array is shared by every instance and subclass, and the RDL limit
 * overrides change it in place.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Transport;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Extensions.Debugger;

namespace NorleNo.Common.Debugger.ARM
{
    /// <summary>
    /// ARM Cortex M0 CPU
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "The coupling represents the types (objects) used by the base class and as shown in the SCM.")]
    public abstract class CyArmV6mHardware : CyArmHardware
    {
        public const int REG_PC_INDEX = 15;
        public const uint DBG_CORE_SEL_ADDR = 0xE000EDF4;
        public const uint DBG_CORE_DATA_ADDR = 0xE000EDF8;
        public const uint FPB_CONTROL_REG = 0xe0002000;
        public const uint FPB_COMP_BASE = 0xe0002008;
        public const uint DBG_EXCEPTION_MONITOR_CTRL_REG = 0xe000edfc;
        public const uint SW_RESET_REG = 0x400046f6;
        public const uint DWT_CTRL = 0xe0001000;
        public const uint DWT_COMP_BASE = 0xe0001020;
        /// <summary>
        /// Bit 24, so the value is 0x01000000.
        /// </summary>
        public const uint DWT_ENABLE = 1 << 24;

        /// <summary>
        /// These three values differ only in bits 31:30 (11, 01 and 10), above the bits that
        /// BPT_COMPARE_MASK keeps.
        /// </summary>
        public const uint BPT_COMPARE_FULL_WORD = 0xC0000000U;
        public const uint BPT_COMPARE_LOW_WORD = 0x40000000U;
        public const uint BPT_COMPARE_HIGH_WORD = 0x80000000U;

        /// <summary>
        /// Keeps address bits 28:2, so 0x00001236 masked gives 0x00001234.
        /// </summary>
        public const uint BPT_COMPARE_MASK = 0x1FFFFFFC;
        public const uint BPT_COMPARE_ENABLE = 1;

        public const uint BPT_MIN_ADDR = 0x00000000;
        /// <summary>
        /// Exclusive upper bound: the breakpoint limit covers addresses 0x00000000 through
        /// 0x1FFFFFFF.
        /// </summary>
        public const uint BPT_MAX_ADDR_EXCL = 0x20000000;
        public const int WPT_REGISTER_SIZE = 4;
        public const int WPT_HIT_BYTE = 3;
        public const byte WPT_HIT_MASK = 1 << 0;

        private ICyDebugControlRegister m_debugControlRegister;
        

        /// <summary>
        /// maxAddr 0xFFFFFFFF spans the whole 32-bit space, and the only limit at startup is the
        /// BPT range built from the two constants above.
        /// </summary>
        private static readonly CyAddressSpace[] ADDRESS_SPACES = new[] {
                new CyAddressSpace(resource.HardwareMemoryTitle,
                                   resource.HardwareMemoryDesc,
                                   0xFFFFFFFF, // maxAddr
                                   0x0, // startAddr
                                   0x0, // endAddr
                                   new[] {
                                       // BPT address
                                       new CyAddressSpaceLimit(BPT_MIN_ADDR, BPT_MAX_ADDR_EXCL , CyAddressSpaceLimit.CyLimitType.BPT)
                                   })
                };

        internal static readonly CyRegister[] REGISTERS = CreateRegisters();

        private static CyRegister[] CreateRegisters()
        {
            CyRegField field;
            CyDictionary<String, CyRegField> fieldMap;
            // Indexed by register number: r0..r12 at 0..12, sp 13, lr 14, pc 15, xpsr 16; every
            // entry is 32 bits wide.
            CyRegister[] regs = new CyRegister[17];

            for (uint ii = 0; ii <= 12; ii++)
            {
                // Each register gets its own dictionary holding one read-write field that spans
                // bits 31:0 and has the register's name.
                fieldMap = new CyDictionary<String, CyRegField>();
                field = new CyRegField("r" + ii, 31, 0, CyRegisterAccess.RW, null, String.Empty);
                fieldMap.Add(field.Name, field);
                regs[ii] = new CyRegister(String.Empty, "r" + ii, ii, 32, fieldMap, String.Empty, false);
            }
            fieldMap = new CyDictionary<String, CyRegField>();
            field = new CyRegField("sp", 31, 0, CyRegisterAccess.RW, null, String.Empty);
            fieldMap.Add(field.Name, field);
            regs[13] = new CyRegister(String.Empty, "sp", 13, 32, fieldMap, String.Empty, false);

            fieldMap = new CyDictionary<String, CyRegField>();
            field = new CyRegField("lr", 31, 0, CyRegisterAccess.RW, null, String.Empty);
            fieldMap.Add(field.Name, field);
            regs[14] = new CyRegister(String.Empty, "lr", 14, 32, fieldMap, String.Empty, false);

            fieldMap = new CyDictionary<String, CyRegField>();
            field = new CyRegField("pc", 31, 0, CyRegisterAccess.RW, null, String.Empty);
            fieldMap.Add(field.Name, field);
            // REG_PC_INDEX and the literal 15 passed as the register number must stay equal, since
            // the base class also receives REG_PC_INDEX.
            regs[REG_PC_INDEX] = new CyRegister(String.Empty, "pc", 15, 32, fieldMap, String.Empty, false);

            fieldMap = new CyDictionary<String, CyRegField>();
            field = new CyRegField("xpsr", 31, 0, CyRegisterAccess.RW, null, String.Empty);
            fieldMap.Add(field.Name, field);
            regs[16] = new CyRegister(String.Empty, "xpsr", 16, 32, fieldMap, String.Empty, false);

            return regs;
        }

        /// <summary>
        /// Uses the shared static address space table, so instances built this way all see the same
        /// limits.
        /// </summary>
        protected CyArmV6mHardware(uint siRevAddr, uint codeSize)
            : this(ADDRESS_SPACES, siRevAddr, codeSize)
        {
        }

        /// <summary>
        /// The first entry of addrSpace becomes the default space, and the code range runs from 0
        /// to codeSize inside ADDRESS_SPACES[0].
        /// </summary>
        protected CyArmV6mHardware(CyAddressSpace[] addrSpace, uint siRevAddr, uint codeSize)
            : base(REGISTERS, addrSpace, addrSpace[0], "arm", REG_PC_INDEX, CyDataEncoding.LSB, siRevAddr,
                   new CyPair<CyAddressSpace, CyAddrRange>(ADDRESS_SPACES[0], new CyAddrRange(0, codeSize)))
        {      
            // These helper objects are created per instance, unlike the register and address-space
            // tables.
            this.ApaccSelectRegister = new CyArmDpaccApaccSelectRegister();
            this.CtrlStatRegister = new CyArmDpaccCtrlStatRegister();
            this.CtrlStatWordRegister = new CyArmApaccCtrlStatWrdRegister();
            m_debugControlRegister = new CyArmDebugControlRegister();
        }

        /// <summary>
        /// General method to add or remove ADDRESS_SPACES[0] limits
        /// </summary>
        /// <param name="limits"></param>
        protected override void ApplyRdlLimits(IEnumerable<CyAddressSpaceLimit> limits)
        {
            // Adding to the static ADDRESS_SPACES[0] changes the limits for every instance in the
            // process; UnApplyRdlLimits below removes the same limits again.
            foreach (CyAddressSpaceLimit limit in limits)
            {
                ADDRESS_SPACES[0].AddLimit(limit);
            }
        }

        protected override void UnApplyRdlLimits(IEnumerable<CyAddressSpaceLimit> limits)
        {
            foreach (CyAddressSpaceLimit limit in limits)
            {
                ADDRESS_SPACES[0].RemoveLimit(limit);
            }
        }

        public CyArmDpaccApaccSelectRegister ApaccSelectRegister
        {
            get;
            private set;
        }

        public CyArmDpaccCtrlStatRegister CtrlStatRegister
        {
            get;
            private set;
        }

        public CyArmApaccCtrlStatWrdRegister CtrlStatWordRegister
        {
            get;
            private set;
        }

        public override ICyDebugControlRegister DebugControlRegister
        {
            get { return m_debugControlRegister; }
        }

        /// <summary>
        /// Returns the same object as CtrlStatWordRegister, so changes made through either property
        /// are seen by both.
        /// </summary>
        public override ICyDebugXferSizeRegister DebugTransferSizeRegister
        {
            get { return CtrlStatWordRegister; }
        }
    }
}
