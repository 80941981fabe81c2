/*
 * Finds and programs the hardware breakpoint and watchpoint comparators of an ARM target, using
 * memory reads and writes through an ICySupportedTarget. Initialize enables each unit and reads
 * its control register to learn how many comparators exist. It records each comparator's register
 * address in the public arrays and then zeroes the comparators. The Set and Clear methods index
 * into those arrays, which stay null until Initialize or InitializeForUnitTest has run, so either
 * must be called before the methods that use them.
 */
using System;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger;
using NorleNo.Common.Debugger.Extensions.Debugger;

namespace NorleNo.Common.Debugger.ARM
{
    public class CyArmBreakpoints
    {
        private const UInt32 FPB_CTRL = 0xE0002000;
        private const UInt32 FPB_SIZEOF_CTRL_REGISTER = 4;
        private const UInt32 FPB_COMP_BASE_ADDRESS = 0xE0002008;
        private const UInt32 FPB_SIZEOF_COMP_REGISTER = 4;

        private const UInt32 DEMCR = 0xE000EDFC;
        private const UInt32 DWT_BASE_ADDRESS = 0xE0001000;
        private const UInt32 DWT_SIZEOF_CTRL_REGISTER = 4;
        private const UInt32 DWT_COMP_BASE_ADDRESS = 0xE0001020;
        private const UInt32 DWT_SIZEOF_COMP_REGISTER = 16;
        private const UInt32 DWT_FUNCTION_OFFSET = 8;
        private const UInt32 DWT_SIZEOF_FUNCTION_REGISTER = 4;

        /// <summary>
        /// Target used for every register read and write in this class; set once by the
        /// constructor.
        /// </summary>
        private ICySupportedTarget m_target;

        public CyArmBreakpoints(ICySupportedTarget target)
        {
            m_target = target;
        }

        /// <summary>
        /// Register address of each instruction comparator, in ascending order 4 bytes apart from
        /// FPB_COMP_BASE_ADDRESS; SetBreakpoint's index selects from this array.
        /// </summary>
        public UInt32[] Breakpoints { get; private set; }
        /// <summary>
        /// Addresses of the literal comparators, which follow the instruction comparators at the
        /// same 4-byte stride; here they are only zeroed by ClearBreakpoints.
        /// </summary>
        public UInt32[] LiteralComparers { get; private set; }
        /// <summary>
        /// Address of each watchpoint comparator block, 16 bytes apart from DWT_COMP_BASE_ADDRESS;
        /// each block holds the comparator, mask and function words written by SetWatchpoint.
        /// </summary>
        public UInt32[] Watchpoints { get; private set; }

        public CyErr Initialize()
        {
            // Clear just in case repeat calls is made to init
            Breakpoints = null;
            LiteralComparers = null;
            Watchpoints = null;

            // Steps run in order and stop at the first failure. Each unit is enabled before its
            // control register is read, and each clear uses the arrays that the preceding Init
            // step built, so a failure leaves the later arrays null.
            CyErr err = EnableBreakpointUnit();
            if (err.IsOk)
            {
                err = InitBreakpoints();
            }
            if (err.IsOk)
            {
                err = ClearBreakpoints();
            }
            if (err.IsOk)
            {
                err = EnableWatchpointUnit();
            }
            if (err.IsOk)
            {
                err = InitWatchpoints();
            }
            if (err.IsOk)
            {
                err = ClearWatchpoints(); 
            }
            return err;
        }

        /// <summary>
        /// Builds the same address layout as Initialize for the given counts without touching the
        /// target, and with no literal comparators; for example, 2 breakpoints give 0xE0002008 and
        /// 0xE000200C.
        /// </summary>
        public void InitializeForUnitTest(int numBreakpoints, int numWatchpoints)
        {
            // Create Arrays
            Breakpoints = new UInt32[numBreakpoints];
            for (UInt32 i = 0; i < Breakpoints.Length; ++i)
            {
                Breakpoints[i] = FPB_COMP_BASE_ADDRESS + (FPB_SIZEOF_COMP_REGISTER * i);
            }
            LiteralComparers = new UInt32[0];

            Watchpoints = new UInt32[numWatchpoints];
            for (UInt32 i = 0; i < Watchpoints.Length; ++i)
            {
                Watchpoints[i] = DWT_COMP_BASE_ADDRESS + (DWT_SIZEOF_COMP_REGISTER * i);
            }
        }

        #region Breakpoint functions

        public CyErr EnableBreakpointUnit()
        {
            // Differs from the 0x02 written by DisableBreakpointUnit only in bit 0; both values
            // keep bit 1 set.
            byte[] type = CyDebugUtil.GetBytes((UInt32)0x03);
            return m_target.WriteMem(FPB_CTRL, type, 0);
        }

        public CyErr DisableBreakpointUnit()
        {
            byte[] type = CyDebugUtil.GetBytes((UInt32)0x02);
            return m_target.WriteMem(FPB_CTRL, type, 0);
        }

        private CyErr InitBreakpoints()
        {
            byte[] buffer;
            CyErr err = m_target.ReadMem(FPB_CTRL, FPB_SIZEOF_CTRL_REGISTER, out buffer, 0);
            if (err.IsNotOk)
            {
                return err;
            }

            UInt32 ctrl = CyDebugUtil.CreateNumber(buffer);
            // The comparator count is split across two fields: bits 7:4 give the low four bits,
            // and bits 14:12, shifted right by 8, land at bits 6:4. For ctrl = 0x260 this gives
            // (0x2 & 0x70) | (0x26 & 0xF) = 6 comparators, and bits 11:8 give 2 literal
            // comparators.
            UInt32 numComps = (ctrl >> 8 & 0x70) | (ctrl >> 4 & 0xF);
            UInt32 numLCs = (ctrl >> 8) & 0xF;

            Breakpoints = new UInt32[numComps];
            LiteralComparers = new UInt32[numLCs];

            // Literal comparators continue where the instruction comparators end, so all of them
            // form one contiguous run of 4-byte registers.
            UInt32 addr = FPB_COMP_BASE_ADDRESS;
            for (UInt32 i = 0; i < numComps; ++i)
            {
                Breakpoints[i] = addr;
                addr += FPB_SIZEOF_COMP_REGISTER;
            }

            for (UInt32 i = 0; i < numLCs; ++i)
            {
                LiteralComparers[i] = addr;
                addr += FPB_SIZEOF_COMP_REGISTER;
            }

            return err;
        }

        public CyErr ClearBreakpoints()
        {
            // One zero-filled write covers every instruction and literal comparator, which relies
            // on the contiguous layout built by InitBreakpoints; 6 plus 2 comparators give 32
            // bytes.
            byte[] data = new byte[(Breakpoints.Length + LiteralComparers.Length) * FPB_SIZEOF_COMP_REGISTER];
            return m_target.WriteMem(FPB_COMP_BASE_ADDRESS, data, 0);
        }

        public CyErr SetBreakpoint(UInt32 index, UInt32 address, Boolean enable)
        {
            if (index >= Breakpoints.Length)
            {
                return new CyErr("{0} is not a valid breakpoint", index);
            }

            // Only addresses below 0x20000000 are accepted; anything higher is refused before any
            // write.
            if (address < 0 || address >= 0x20000000)
            {
                return new CyErr("Hardware breakpoint not supported at 0x{0:X8}", address);
            }

            UInt32 compType = 0;
            // Disabling skips the alignment test, so any address is accepted and written with zero
            // type bits and bit 0 clear.
            if (!enable)
            {
                compType = 0;
            }
            else if ((address & 0x3) == 2)
            {
                // An address ending in 2 gets 0x80000000 and one ending in 0 gets 0x40000000. The
                // written address drops bits 1:0, so only these top bits tell the two halfwords
                // apart; odd addresses fall through to the error.
                compType = 0x80000000;
            }
            else if ((address & 0x3) == 0)
            {
                compType = 0x40000000;
            }
            else
            {
                return new CyErr("Breakpoint not supported at {0}", address);
            }

            // Example: enabling at 0x00000802 writes 0x80000000 | 0x800 | 1 = 0x80000801.
            UInt32 newValue = compType | (address & 0x1FFFFFFC) | (enable ? (UInt32)1 : 0);
            return m_target.WriteMem(Breakpoints[index], CyDebugUtil.GetBytes(newValue), 0);
        }

        #endregion Breakpoint functions

        #region Watchpoint functions

        public CyErr EnableWatchpointUnit()
        {
            // The value written to DEMCR has only bit 24 set.
            byte[] enableType = CyDebugUtil.GetBytes((UInt32)0x01000000);
            return m_target.WriteMem(DEMCR, enableType, 0);
        }

        private CyErr InitWatchpoints()
        {
            byte[] buffer;
            CyErr err = m_target.ReadMem(DWT_BASE_ADDRESS, DWT_SIZEOF_CTRL_REGISTER, out buffer, 0);
            if (err.IsNotOk)
            {
                return err;
            }

            UInt32 ctrl = CyDebugUtil.CreateNumber(buffer);
            // The comparator count sits in bits 31:28 of the DWT control word; 0x40000000 gives 4
            // blocks at 0xE0001020, 0xE0001030, 0xE0001040 and 0xE0001050.
            UInt32 numComps =  ctrl >> 28 & 0xF;

            Watchpoints = new UInt32[numComps];

            UInt32 addr = DWT_COMP_BASE_ADDRESS;
            for (UInt32 i = 0; i < numComps; ++i)
            {
                Watchpoints[i] = addr;
                addr += DWT_SIZEOF_COMP_REGISTER;
            }

            return err;
        }

        public CyErr ClearWatchpoints()
        {
            // Clear function by setting function to 0
            byte[] empty = new byte[DWT_SIZEOF_FUNCTION_REGISTER];
            // Every watchpoint is cleared even after a failed write, and the first error is the
            // one returned; an empty array returns Ok.
            CyErr cumErr = CyErr.Ok;
            foreach (UInt32 watchpoint in Watchpoints)
            {
                CyErr err = m_target.WriteMem(watchpoint + DWT_FUNCTION_OFFSET, empty, 0);
                if (cumErr.IsOk)
                {
                    cumErr = err;
                }
            }
            return cumErr;
        }

        public CyErr SetWatchpoint(UInt32 index, UInt32 comp, Byte mask, UInt32 function)
        {
            if (index >= Watchpoints.Length)
            {
                return new CyErr("{0} is not a valid watchpoint", index);
            }

            // The mask takes a whole byte in the block, but only values 0 to 15 are accepted.
            if (mask >= (1 << 4))
            {
                return new CyErr("Invalid mask");
            }

            byte[] compBytes = CyDebugUtil.GetBytes(comp);
            byte[] funcBytes = CyDebugUtil.GetBytes(function);

            // The 12 bytes fill the block from its start: comparator at offset 0, mask at offset 4
            // with the next three bytes zero, and function at offset 8, the same word that
            // ClearWatchpoints zeroes.
            byte[] newValue = new byte[] {
                compBytes[0], compBytes[1], compBytes[2], compBytes[3],
                (byte)(mask), 0, 0, 0,
                funcBytes[0], funcBytes[1], funcBytes[2], funcBytes[3],
            };

            return m_target.WriteMem(Watchpoints[index], newValue, 0);
        }

        #endregion Watchpoint functions
    }
}
