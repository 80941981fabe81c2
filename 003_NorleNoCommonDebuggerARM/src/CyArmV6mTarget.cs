using System;
using System.Collections.Generic;
using System.Diagnostics;
using NorleNo.Common.Base;
using NorleNo.Common.Transport;
using NorleNo.Common.Debugger.Extensions.Debugger;


namespace NorleNo.Common.Debugger.ARM
{
    /// <summary>
    /// Builds JTAG and SWD packet sequences for Cortex-M0 memory and core register access and
    /// clears debug port sticky errors.
    /// </summary>
    public static class CyArmV6mTarget
    {
        /// <summary>
        /// register offset that stores the size of the DataWatchpoint
        /// </summary>
        public const int DWT_SIZE_OFFSET = 10;

        /// <summary>
        /// register offset that stores the mask of the DataWatchpoint
        /// </summary>
        public const uint DWT_MASK_OFFSET = 0x04;

        /// <summary>
        /// register offset that stores the function of the DataWatchpoint
        /// </summary>
        public const uint DWT_FUNCTION_OFFSET = 0x08;

        public const uint WORD_ALIGN = 4;

        ///<summary>
        ///DWT Function Values and their meaning
        /// 0x0  - disabled
        /// 0x1  - EMITRANGE = 0, CYCMATCH = 0. EMIT ITM Data
        /// 0x2  - EMITRANGE = 1, CYCMATCH = 0. EMIT ITM Data 
        /// 0x3  - CYCMATCH = 1. EMIT ITM Data
        /// 0x4  - watchpoint PC                trigger on any access at the PC
        /// 0x5  - READ    watchpoint           trigger on access that includes a read
        /// 0x6  - WRITE   watchpoint           trigger on access that includes a write
        /// 0x7  - read/write watchpoint        trigger on a read access, write access or both
        /// 0x8  - ETM trigger on PC match      trigger on instruction fetch that matches the PC value in the COMP register
        /// 0x9  - ETM trigger on data match    trigger on data read access
        /// 0xa  - ETM trigger on data match    trigger on data write acess
        /// 0xb  - ETM trigger on data match    trigger of data read ot write access
        ///</summary>
        public enum CyDwtFunctionSettings : uint
        {
            DISABLED = (uint)0x00,
            EMIT_ITM = (uint)0x01,
            EMIT_ITM_READ_WRITE = (uint)0x02,
            EMIT_ITM_READ_WRITE2 = (uint)0x03,
            WATCHPOINT_PC = (uint)0x04,
            WATCHPOINT_READ = (uint)0x05,
            WATCHPOINT_WRITE = (uint)0x06,
            WATCHPOINT_ACCESS = (uint)0x07,
            ETM_PC = (uint)0x08,
            ETM_READ = (uint)0x09,
            ETM_WRITE = (uint)0x0a,
            ETM_ACCESS = (uint)0x0b,
        }

        /// <summary>
        /// "DataSize" Values and their meaning
        /// 0x0 - Byte       - data object size 1 byte
        /// 0x1 - Half-word  - data object size 2 bytes
        /// 0x2 - Word       - data object size 4 bytes
        /// </summary>
        public enum CyDwtSizeSettings : uint
        {
            BYTE = (uint)0x0,
            HALFWORD = (uint)0x1,
            WORD = (uint)0x2
        }



        /// <summary>
        /// Forces a size for 32-bit JTAG transactions. This is for devices with 16-bit data 
        /// buses (e.g. PrivoNo4 and Fm4). In those cases, 32-bit writes revert to 16-bits by default.
        /// </summary>
        public enum CyForcedAccess
        {
            NONE = 0,
            ONEBYTE = 1,
            TWOBYTES = 2,
            FOURBYTES = 4
        }


        /// <summary>
        /// Flag values can be combined; one status read can report several errors at once.
        /// </summary>
        [Flags]
        public enum CyArmBusErrorType
        {
            NONE                = 0,    //not a bit, used as default argument
            WRITE_DATA_ERROR    = 1,    //ARMv6M TRM, table 19-3
            STICKY_ERROR        = 2,
            STICKY_OVERRUN      = 4
        }

        /// <summary>
        /// Gets the data error as indicated by the ARM CRTL_STAT register.
        /// </summary>
        /// <returns></returns>
        public static CyErr ResolveDataError_Swd(ICySwdChannel channel, ICySwdTarget target, out CyArmBusErrorType errType)
        {
            errType = CyArmBusErrorType.NONE;
            byte[] data;

            CyArmDpaccCtrlStatRegister reg = new CyArmDpaccCtrlStatRegister();
            CySwdPacket[] packets =  { new CySwdPacket(reg.APnDP, true, reg.Address, new byte[]{}, 0, (uint)reg.Value.Length) };
            CyErr err = channel.SendPacket(target, packets);
            err = CyArmInstrBuilder.GetData(err, packets, out data);

            // ParseValue is called first and is given data even when the read failed.
            if (reg.ParseValue(data) && err.IsOk)
            {
                //check for errors
                CyArmDpaccAbortRegister abortReg;
                errType = DecodeCtrlStatError(reg, out abortReg);
      
                //clear errors
                packets[0] = new CySwdPacket(abortReg.APnDP, false, abortReg.Address, abortReg.Value, 0, (uint)abortReg.Value.Length);
                err = channel.SendPacket(target, packets);
            }
            else
            {
                err = new CyErr("Error parsing data for ARM DP Control Status Register");
            }

            return err;
        }

        /// <summary>
        /// Gets the data error as indicated by the ARM CRTL_STAT register.
        /// </summary>
        /// <returns></returns>
        public static CyErr ResolveDataError_Jtag(ICyJtagChannel channel, ICyJtagTarget target, out CyArmBusErrorType errType)
        {
            errType = CyArmBusErrorType.NONE;
            byte[] data;

            CyArmDpaccCtrlStatRegister reg = new CyArmDpaccCtrlStatRegister();
            CyJtagPacket[] packets = new CyJtagPacket[2];
            packets[0] = CyArmInstrBuilder.IR_DPACC;
            packets[1] = CyArmInstrBuilder.CreateCustomJtagReadPacket(reg.Address);
            CyErr err = channel.SendPacket(target, packets);
            err = CyArmInstrBuilder.GetData(err, packets, out data);

            if (reg.ParseValue(data) && err.IsOk)
            {
                //check for errors
                CyArmDpaccAbortRegister abortReg;
                errType = DecodeCtrlStatError(reg, out abortReg);
      
                //clear errors
                packets[0] = CyArmInstrBuilder.IR_DPACC;
                packets[1] = CyArmInstrBuilder.CreateCustomJtagWritePacket(abortReg.Address, abortReg.Value);
                err = channel.SendPacket(target, packets);
            }
            else
            {
                err = new CyErr("Error parsing data for ARM DP Control Status Register");
            }

            return err;
         }


        /// <summary>
        /// Always asks to clear all three sticky flags, so even errors not reported here are
        /// cleared by the abort write.
        /// </summary>
        private static CyArmBusErrorType DecodeCtrlStatError(CyArmDpaccCtrlStatRegister ctrlStatReg, out CyArmDpaccAbortRegister abortReg)
        {
            CyArmBusErrorType outError = CyArmBusErrorType.NONE;
            abortReg = new CyArmDpaccAbortRegister();
            abortReg.ClearStickyErr   = true;
            abortReg.ClearWriteDataErr = true;
            abortReg.ClearOverrunErr = true;

            if (ctrlStatReg.StickyError)
            {
                outError |= CyArmBusErrorType.STICKY_ERROR;
            }

            if (ctrlStatReg.WriteDataError)
            {
                outError |= CyArmBusErrorType.WRITE_DATA_ERROR;
            }

            if (ctrlStatReg.OverRunDetect)
            {
                outError |= CyArmBusErrorType.STICKY_OVERRUN;
            }

            return outError;
        }



        /// <summary>
        /// Reads memory using JTAG
        /// </summary>
        /// <param name="addr"></param>
        /// <param name="len"></param>
        /// <param name="xferReg"></param>
        /// <param name="forceWriteSize"></param>
        /// <returns></returns>
        public static CyRsltOrErr<IList<CyJtagPacket>> MemoryRead_Jtag(uint addr, uint len, ICyDebugXferSizeRegister xferReg, CyForcedAccess forceWriteSize = CyForcedAccess.NONE)
        {
            return CyArmInstrBuilder.JTAG_ReadMem(addr, len, xferReg, false, forceWriteSize);
        }

        /// <summary>
        /// Reads memory using SWD
        /// </summary>
        /// <param name="addr"></param>
        /// <param name="len"></param>
        /// <param name="xferReg"></param>
        /// <param name="forceReadSize"></param>
        /// <returns></returns>
        public static CyRsltOrErr<IList<CySwdPacket>> MemoryRead_Swd(uint addr, uint len, ICyDebugXferSizeRegister xferReg, CyForcedAccess forceReadSize = CyForcedAccess.NONE)
        {
            return CyArmInstrBuilder.SWD_ReadMem(addr, len, xferReg, false, forceReadSize);
        }

        /// <summary>
        /// Writes memory using JTAG
        /// </summary>
        /// <param name="addr"></param>
        /// <param name="buf"></param>
        /// <param name="xferReg"></param>
        /// <param name="forcedAccess"></param>
        /// <returns></returns>
        public static CyRsltOrErr<IList<CyJtagPacket>> MemoryWrite_Jtag(uint addr, byte[] buf, ICyDebugXferSizeRegister xferReg, CyForcedAccess forcedAccess = CyForcedAccess.NONE)
        {
            return CyArmInstrBuilder.JTAG_WriteMem(addr, buf, xferReg, false, forcedAccess);
        }

        /// <summary>
        /// Writes memory using SWD
        /// </summary>
        /// <param name="addr"></param>
        /// <param name="buf"></param>
        /// <param name="xferReg"></param>
        /// <param name="forceWriteSize"></param>
        /// <returns></returns>
        public static CyRsltOrErr<IList<CySwdPacket>> MemoryWrite_Swd(uint addr, byte[] buf, ICyDebugXferSizeRegister xferReg, CyForcedAccess forceWriteSize = CyForcedAccess.NONE)
        {
            return CyArmInstrBuilder.SWD_WriteMem(addr, buf, xferReg, false, forceWriteSize);
        }

        /// <summary>
        /// Reads registers using JTAG
        /// </summary>
        /// <param name="reg"></param>
        /// <param name="xferReg"></param>
        public static IEnumerable<CyJtagPacket> RegisterRead_Jtag(byte reg, ICyDebugXferSizeRegister xferReg)
        {
            List<CyJtagPacket> totalPackets = new List<CyJtagPacket>();

            //01 into DBG_CORE_SEL_REG to prepare hardware to send the debug core register value during the
            //next transaction 
            IList<CyJtagPacket> packets = CyArmInstrBuilder.JTAG_WriteMem(CyArmV6mHardware.DBG_CORE_SEL_ADDR, new byte[4] { reg, 0, 0, 0 }, xferReg, false, CyForcedAccess.NONE).Value;
            totalPackets.AddRange(packets);

            //read the debug core register
            packets = CyArmInstrBuilder.JTAG_ReadMem(CyArmV6mHardware.DBG_CORE_DATA_ADDR, CyArmV6mHardware.REGISTERS[reg].Size, xferReg, false, CyForcedAccess.NONE).Value;
            totalPackets.AddRange(packets);

            return totalPackets;
        }

        /// <summary>
        /// Reads registers using SWD
        /// </summary>
        /// <param name="reg"></param>
        /// <param name="xferReg"></param>
        public static IEnumerable<CySwdPacket> RegisterRead_Swd(byte reg, ICyDebugXferSizeRegister xferReg)
        {
            List<CySwdPacket> totalPackets = new List<CySwdPacket>();

            //01 into DBG_CORE_SEL_REG to prepare hardware to send the debug core register value during the
            //next transaction 
            IList<CySwdPacket> packets = CyArmInstrBuilder.SWD_WriteMem(CyArmV6mHardware.DBG_CORE_SEL_ADDR, new byte[4] { reg, 0, 0, 0 }, xferReg, false, CyForcedAccess.NONE).Value;
            totalPackets.AddRange(packets);

            //read the debug core register
            packets = CyArmInstrBuilder.SWD_ReadMem(CyArmV6mHardware.DBG_CORE_DATA_ADDR, CyArmV6mHardware.REGISTERS[reg].Size, xferReg, false, CyForcedAccess.NONE).Value;
            totalPackets.AddRange(packets);

            return totalPackets;
        }

        /// <summary>
        /// Writes registers using JTAG
        /// </summary>
        /// <param name="reg"></param>
        /// <param name="data"></param>
        /// <param name="xferReg"></param>
        public static IEnumerable<CyJtagPacket> RegisterWrite_Jtag(byte reg, byte[] data, ICyDebugXferSizeRegister xferReg)
        {
            List<CyJtagPacket> totalPackets = new List<CyJtagPacket>();

            //put value to be loaded into debug register into CORE_DATA_REG
            IList<CyJtagPacket> packets = CyArmInstrBuilder.JTAG_WriteMem(CyArmV6mHardware.DBG_CORE_DATA_ADDR, data, xferReg, false, CyForcedAccess.NONE).Value;
            totalPackets.AddRange(packets);

            // Bit 16 of the select word (byte 2 = 1) marks a write; byte 0 holds the register
            // number.
            byte[] value = new byte[4] { 0, 0, 1, 0 };
            value[0] = reg;

            packets = CyArmInstrBuilder.JTAG_WriteMem(CyArmV6mHardware.DBG_CORE_SEL_ADDR, value, xferReg, false, CyForcedAccess.NONE).Value;
            totalPackets.AddRange(packets);

            return totalPackets;
        }

        /// <summary>
        /// Writes registers using SWD
        /// </summary>
        /// <param name="reg"></param>
        /// <param name="data"></param>
        /// <param name="xferReg"></param>
        public static IEnumerable<CySwdPacket> RegisterWrite_Swd(byte reg, byte[] data, ICyDebugXferSizeRegister xferReg)
        {
            List<CySwdPacket> totalPackets = new List<CySwdPacket>();

            //put value to be loaded into debug register into CORE_DATA_REG
            IList<CySwdPacket> packets = CyArmInstrBuilder.SWD_WriteMem(CyArmV6mHardware.DBG_CORE_DATA_ADDR, data, xferReg, false, CyForcedAccess.NONE).Value;
            totalPackets.AddRange(packets);

            byte[] value = new byte[4] { 0, 0, 1, 0 };
            value[0] = reg;

            packets = CyArmInstrBuilder.SWD_WriteMem(CyArmV6mHardware.DBG_CORE_SEL_ADDR, value, xferReg, false, CyForcedAccess.NONE).Value;
            totalPackets.AddRange(packets);

            return totalPackets;
        }

    }
}
