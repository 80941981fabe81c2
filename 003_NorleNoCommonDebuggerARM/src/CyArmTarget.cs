/*
 * Implements an abstract ARM debug target that reaches the device over JTAG or SWD, choosing the
 * transport on each call by asking the channel which one is active. Initialize first powers up and
 * configures the debug and access port registers. It then requests the Stepping state, sets up the
 * breakpoint unit, and resumes the core only if it was running beforehand. Memory and register
 * access builds packet sequences through CyArmV6mTarget helpers, sends them in one batch, pulls
 * the data out with CyArmInstrBuilder.GetData and swaps byte order for LSB targets. Run control
 * and halt detection both go through the debug control register via WriteMem and ReadMem, so
 * Initialize, GetHaltReason and PostResetInitialize all depend on memory access working.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NorleNo.Common.Base;
using NorleNo.Common.Transport;
using NorleNo.Common.Debugger.Extensions.Debugger;

namespace NorleNo.Common.Debugger.ARM
{
    /// <summary>
    /// ARM target base class that serves both the SWD and JTAG target interfaces;
    /// transport-specific packet building is delegated to CyArmV6mTarget and CyArmInstrBuilder, and
    /// hardware comparator programming to CyArmBreakpoints.
    /// </summary>
    public abstract class CyArmTarget : CyDebuggableTarget, ICySwdTarget, ICyJtagTarget
    {
        /// <summary>
        /// Owns the hardware breakpoint and watchpoint state for this target. GetHaltReason uses
        /// its Watchpoints entries as base addresses when reading comparator state.
        /// </summary>
        private CyArmBreakpoints m_breakpoints;

        /// <summary>
        /// A null Breakpoints array counts as zero, so the property never throws before the
        /// breakpoint unit has been set up.
        /// </summary>
        public override int NumBreakpoints
        {
            get { return (null == m_breakpoints.Breakpoints ? 0 : m_breakpoints.Breakpoints.Length); }
        }

        public override int NumWatchpoints
        {
            get { return (null == m_breakpoints.Watchpoints ? 0 : m_breakpoints.Watchpoints.Length); }
        }

        /// <summary>
        /// The breakpoint helper is only constructed here; it is not programmed until Initialize
        /// calls m_breakpoints.Initialize, or InitBreakpointsForUnitTest in tests.
        /// </summary>
        protected CyArmTarget(IBrinoVexChannel channel, int jtagChainIdx, uint siliconID, uint galdeniaSiliconID, ICyArmHardware hardware)
            : base(channel, siliconID, galdeniaSiliconID, hardware)
        {
            Index = jtagChainIdx;
            m_breakpoints = new CyArmBreakpoints(this);
        }

        /// <summary>
        /// Narrows the base Hardware to ICyArmHardware; the constructor only accepts that type, so
        /// the cast holds for the hardware passed in.
        /// </summary>
        protected ICyArmHardware Hardware
        {
            get { return (ICyArmHardware)base.Hardware; }
        }

        /// <summary>
        /// Returns at once if base initialization fails. Otherwise it configures the debug port,
        /// checks the halt state, halts, initializes breakpoints and restores the earlier run
        /// state. Every later step runs only while err is still Ok.
        /// </summary>
        public override CyErr Initialize(long handle)
        {
            CyErr err = base.Initialize(handle);
            if (err.IsNotOk)
            {
                return err;
            }

            // This cast requires the hardware to be a CyArmV6mHardware; any other ICyArmHardware
            // raises InvalidCastException here.
            CyArmV6mHardware hw = (CyArmV6mHardware)(Hardware);
            CyArmDpaccApaccSelectRegister apacc = hw.ApaccSelectRegister;
            CyArmDpaccCtrlStatRegister dpaccCs = hw.CtrlStatRegister;
            CyArmApaccCtrlStatWrdRegister apaccCs = hw.CtrlStatWordRegister;

            // Each register is reset first so that only the fields set below differ from the
            // register's reset value in the packets built next.
            apacc.Reset();

            dpaccCs.Reset();
            dpaccCs.DbgPowerReq = true;
            dpaccCs.SysPowerReq = true;

            apaccCs.Reset();
            apaccCs.MasterType = true;
            apaccCs.UserPrivilege = true;
            apaccCs.TransferSize = CyDataTransferSize.Half;


            CyJtagPacket[] jtagPackets;
            CySwdPacket[] swdPackets;

            // If neither transport is active, no packets are sent and err keeps the result of
            // base.Initialize.
            if (Channel.IsTransportActive<ICyJtagChannel>())
            {
                // StickyError is set only on the JTAG path; the SWD path sends a separate write to
                // DP address 0 instead.
                dpaccCs.StickyError = true;

                // Order matters: select the DPACC instruction, write DP CTRL/STAT, then write
                // SELECT, and only then switch to APACC and write the AP control word. Per the ARM
                // debug interface, SELECT decides which AP and bank the later AP write reaches.
                jtagPackets = new[]
                {
                    CyArmInstrBuilder.IR_DPACC,
                    CyArmInstrBuilder.CreateCustomJtagWritePacket(dpaccCs.Address, dpaccCs.Value),
                    CyArmInstrBuilder.CreateCustomJtagWritePacket(apacc.Address, apacc.Value),
                    CyArmInstrBuilder.IR_APACC,
                    CyArmInstrBuilder.CreateCustomJtagWritePacket(apaccCs.Address, apaccCs.Value)
                };

                err = ((ICyJtagChannel)Channel).SendPacket(this, jtagPackets);
            }
            else if (Channel.IsTransportActive<ICySwdChannel>())
            {
                // Four writes in order: a DP write of 30 to address 0, then DP CTRL/STAT, SELECT
                // and the AP control word. Each packet takes its port type (APnDP), address and
                // value from the register object.
                swdPackets = new[]
                {
                    new CySwdPacket(false, false, 0, CyDebugUtil.GetBytes(30u), 0, 0),
                    new CySwdPacket(dpaccCs.APnDP, false, dpaccCs.Address, dpaccCs.Value, 0, 0),
                    new CySwdPacket(apacc.APnDP, false, apacc.Address, apacc.Value, 0, 0),
                    new CySwdPacket(apaccCs.APnDP, false, apaccCs.Address, apaccCs.Value, 0, 0),
                };

                err = ((ICySwdChannel) Channel).SendPacket(this, swdPackets);
                // On SWD a successful send is not enough, so each packet's own response is also
                // checked through CySwdPacket.CheckError.
                if (err.IsOk) err = CySwdPacket.CheckError(swdPackets);
            }


            // When an earlier step failed, a false placeholder is used so the later steps are
            // skipped by the err checks rather than by reading the device.
            CyRsltOrErr<bool> haltedBeforeInit = err.IsOk ? IsHalted : new CyRsltOrErr<bool>(false);
            if (err.IsOk) err = haltedBeforeInit.Error;

            // The Stepping state is requested twice in a row, each time only if the previous step
            // succeeded.
            if (err.IsOk) err = SetRunState(CyDeviceState.Stepping);
            if (err.IsOk) err = SetRunState(CyDeviceState.Stepping);
            if (err.IsOk) err = m_breakpoints.Initialize();

            //  the silicon revision is not valid pre-initialize, so clear it now.
            ClearSiliconRev();

            // Restores the state from before Initialize: a core that was running is set Running
            // again, while a core that was already halted stays halted.
            if (err.IsOk && !haltedBeforeInit.Value)
            {
                err = SetRunState(CyDeviceState.Running);
            }

            return err;
        }

        /// <summary>
        /// Sets up breakpoint counts without touching hardware, so the counts and slot logic can
        /// run in tests.
        /// </summary>
        internal void InitBreakpointsForUnitTest(int numBreakpoints, int numWatchpoints)
        {
            m_breakpoints.InitializeForUnitTest(numBreakpoints, numWatchpoints);
        }

        /// <summary>
        /// Writes DP CTRL/STAT back as Reset() leaves it, without the DbgPowerReq and SysPowerReq
        /// bits that Initialize sets. The send result is not inspected, and the return value comes
        /// from base.UnInitialize.
        /// </summary>
        public override CyErr UnInitialize()
        {
            CyArmV6mHardware hw = (CyArmV6mHardware)(Hardware);
            CyArmDpaccCtrlStatRegister dpaccCs = hw.CtrlStatRegister;
            dpaccCs.Reset();

            if (Channel.IsTransportActive<ICyJtagChannel>())
            {
                CyJtagPacket[] jtagPackets;

                jtagPackets = new[]
                {
                    CyArmInstrBuilder.IR_DPACC,
                    CyArmInstrBuilder.CreateCustomJtagWritePacket(dpaccCs.Address, dpaccCs.Value),
                };

                ((ICyJtagChannel) Channel).SendPacket(this, jtagPackets);
            }
            else if (Channel.IsTransportActive<ICySwdChannel>())
            {
                CySwdPacket[] swdPackets;

                swdPackets = new[]
                {
                    new CySwdPacket(dpaccCs.APnDP, false, dpaccCs.Address, dpaccCs.Value, 0, 0),
                };

                ((ICySwdChannel) Channel).SendPacket(this, swdPackets);
            }
            else
            {
                // With no active transport, InvalidMode runs and its result is discarded;
                // base.UnInitialize still runs.
                InvalidMode();
            }

            return base.UnInitialize();
        }

        /// <param name="accessSize">The access size in bytes. Set it to 1, 2 or 4 to force the transfer size.</param>
        public override CyErr ReadMem(uint addr, uint len, out byte[] buf, int accessSize = 0)
        {
            // buf starts empty so callers get a non-null array on every early return or failure.
            buf = new byte[0];
            CyErr err;
            bool dataError = false;

            // Only 0 (let the helpers choose the size), 1, 2 or 4 bytes are accepted. Any other
            // value returns before any packet is built.
            if (accessSize != 0 && accessSize != 1 && accessSize != 2 && accessSize != 4)
            {
                return new CyErr("accessSize out of range");
            }

            // The direct cast depends on CyForcedAccess values matching the byte counts 0, 1, 2
            // and 4.
            CyArmV6mTarget.CyForcedAccess accessRequest = (CyArmV6mTarget.CyForcedAccess)accessSize;


            var xferSizeRegister = Hardware.DebugTransferSizeRegister;

            if (Channel.IsTransportActive<ICyJtagChannel>())
            {
                // The helper returns both the packets and an error; packets are sent only when
                // building them succeeded.
                var jtagResult = CyArmV6mTarget.MemoryRead_Jtag(addr, len, xferSizeRegister, accessRequest);
                err = jtagResult.Error;

                if (err.IsOk)
                {
                    err = ((ICyJtagChannel)Channel).SendPacket(this, jtagResult.Value);

                    // dataError is set only for failures after a valid packet list exists (send or
                    // extraction), which is when a bus error may be pending on the device.
                    if (err.IsNotOk) dataError = true;
                }

                if (err.IsOk)
                {
                    err = CyArmInstrBuilder.GetData(err, jtagResult.Value, out buf);

                    if (err.IsNotOk) dataError = true;
                }
            }
            else if (Channel.IsTransportActive<ICySwdChannel>())
            {
                var swdResult = CyArmV6mTarget.MemoryRead_Swd(addr, len, xferSizeRegister, accessRequest);
                err = swdResult.Error;

                if (err.IsOk)
                {
                    err = ((ICySwdChannel)Channel).SendPacket(this, swdResult.Value);

                    if (err.IsNotOk) dataError = true;
                }

                if (err.IsOk)
                {
                    err = CyArmInstrBuilder.GetData(err, swdResult.Value, out buf);

                    if (err.IsNotOk) dataError = true;
                }
            }
            else
            {
                err = InvalidMode(out buf);
            }

            //if we don't read an integer multiple of words, we need to discard any extra data
            if (err.IsOk)
            {
                // For an unaligned address with forced access, the leading addr % accessSize bytes
                // are dropped. Example: addr 0x1001 with size 2 gives offset 1 and removes one
                // byte, while addr 0x1002 with size 4 removes two. With size 1 the offset is 0,
                // and with size 0 no trimming happens.
                uint idx = addr % 4;
                if (idx > 0 && accessRequest != 0)
                {
                    uint offset = addr % (uint)accessRequest;
                    var tmpBuf = new byte[buf.Length - offset];

                    Array.Copy(buf, offset, tmpBuf, 0, tmpBuf.Length);
                    buf = tmpBuf;
                }
            }

            // Asks the transport-specific resolver to examine the bus error on the device; the
            // errorType it returns is not used, and err is left as it was.
            if (dataError)
            {
                CyArmV6mTarget.CyArmBusErrorType errorType;

                if (Channel.IsTransportActive<ICyJtagChannel>())
                {
                    CyArmV6mTarget.ResolveDataError_Jtag((ICyJtagChannel)this.Channel,
                                                         this,
                                                         out errorType);
                }
                else if (Channel.IsTransportActive<ICySwdChannel>())
                {
                    CyArmV6mTarget.ResolveDataError_Swd((ICySwdChannel)this.Channel,
                                                         this,
                                                         out errorType);
                }
            }

            if (err.IsNotOk)
            {
                // Every failure, including validation errors from the packet helpers, is wrapped
                // into ErrorMemRead with the original message and the address range addr to addr +
                // len.
                err = new CyErr(brinovexerror.ErrorMemRead, new object[] { err.Message, addr, addr + len });
            }

            return err;
        }

        /// <summary>
        /// Mirrors ReadMem: validates accessSize, refuses code-space addresses, sends the write
        /// packets on the active transport and resolves a bus error on failure.
        /// </summary>
        public override CyErr WriteMem(uint addr, byte[] buf, int accessSize = 0)
        {
            bool dataError = false;

            if (accessSize != 0 && accessSize != 1 && accessSize != 2 && accessSize != 4)
            {
                return new CyErr("accessSize out of range");
            }

            CyArmV6mTarget.CyForcedAccess accessRequest = (CyArmV6mTarget.CyForcedAccess)accessSize;

            // Rejects addresses from HardwareAddress + Start up to and including HardwareAddress +
            // Size. For example, with HardwareAddress 0, Start 0 and Size 0x8000, every address
            // from 0 to 0x8000 fails with TargetErrorAddress.
            if (addr >= (Hardware.CodeSpace.First.HardwareAddress + Hardware.CodeSpace.Second.Start) &&
                addr <= (Hardware.CodeSpace.First.HardwareAddress + Hardware.CodeSpace.Second.Size))
            {
                return new CyErr(String.Format(resource.TargetErrorAddress, addr));
            }

            CyErr err;

            var xferSizeRegister = Hardware.DebugTransferSizeRegister;
            if (Channel.IsTransportActive<ICyJtagChannel>())
            {
                // As in ReadMem, the result's Error is checked before the packets are sent.
                var jtagResult = CyArmV6mTarget.MemoryWrite_Jtag(addr, buf, xferSizeRegister, accessRequest);
                err = jtagResult.Error;

                if (err.IsOk)
                {
                    err = ((ICyJtagChannel) Channel).SendPacket(this, jtagResult.Value);

                    if (err.IsNotOk) dataError = true;
                }
            }
            else if(Channel.IsTransportActive<ICySwdChannel>())
            {
                // The SWD path checks the per-packet responses after a successful send; the JTAG
                // path above only checks the send result.
                var swdResult = CyArmV6mTarget.MemoryWrite_Swd(addr, buf, xferSizeRegister, accessRequest);
                err = swdResult.Error;

                if (err.IsOk)
                {
                    err = ((ICySwdChannel)Channel).SendPacket(this, swdResult.Value);

                    if (err.IsNotOk) dataError = true;
                }

                if (err.IsOk)
                {
                    // A failed per-packet response also counts as a data error, so the bus error
                    // resolver runs for it.
                    err = CySwdPacket.CheckError(swdResult.Value);
                    if (err.IsNotOk) dataError = true;
                }
            }
            else
            {
                err = InvalidMode(out buf);
            }

            // Same bus error resolution as ReadMem, on whichever transport is active.
            if (dataError)
            {
                CyArmV6mTarget.CyArmBusErrorType errorType;

                if (Channel.IsTransportActive<ICyJtagChannel>())
                {
                    CyArmV6mTarget.ResolveDataError_Jtag((ICyJtagChannel) this.Channel,
                                                         this,
                                                         out errorType);
                }
                else if(Channel.IsTransportActive<ICySwdChannel>())
                {
                    CyArmV6mTarget.ResolveDataError_Swd((ICySwdChannel)this.Channel,
                                                         this,
                                                         out errorType);
                }
            }
            if (err.IsNotOk)
            {
                // Wraps failures into ErrorMemWrite with the range addr to addr + buf.Length.
                err = new CyErr(brinovexerror.ErrorMemWrite, new object[] {err.Message, addr, addr + buf.Length});
            }

            return err;
        }

        /// <summary>
        /// Reads one general register by index through the active transport and returns its bytes,
        /// reversed for LSB targets.
        /// </summary>
        public override CyErr ReadSingleRegister(uint regNum, out byte[] buf)
        {
            buf = new byte[0];

            CyErr result;

            // The bounds check keeps regNum below GeneralRegisters.Length before it is narrowed to
            // byte for the packet builders.
            if (regNum < Hardware.GeneralRegisters.Length)
            {
                var xferSizeRegister = Hardware.DebugTransferSizeRegister;
                if (Channel.IsTransportActive<ICyJtagChannel>())
                {
                    var packets = CyArmV6mTarget.RegisterRead_Jtag((byte)regNum, xferSizeRegister);

                    result = ((ICyJtagChannel)Channel).SendPacket(this, packets);
                    // On JTAG, GetData is called with the send result even when the send failed;
                    // on SWD it is called only after a successful send.
                    result = CyArmInstrBuilder.GetData(result, packets, out buf);
                }
                else if (Channel.IsTransportActive<ICySwdChannel>())
                {
                    var packets = CyArmV6mTarget.RegisterRead_Swd((byte)regNum, xferSizeRegister);

                    result = ((ICySwdChannel)Channel).SendPacket(this, packets);
                    if (result.IsOk)
                    {
                        result = CyArmInstrBuilder.GetData(result, packets, out buf);
                    }
                }
                else
                {
                    result = InvalidMode(out buf);
                }

                // For LSB targets the whole buffer is reversed, e.g. bytes 12 34 56 78 become 78
                // 56 34 12. This also runs after a failure, when buf may be empty.
                if (Endian == CyDataEncoding.LSB)
                {
                    Array.Reverse(buf);
                }
            }
            else
            {
                // The arguments describe the valid range as 0 up to but not including the register
                // count.
                result = new CyErr(brinovexerror.ErrorRegNumber, new object[] { regNum, 0, Hardware.GeneralRegisters.Length });
            }

            if (result.IsNotOk)
            {
                result = new CyErr(brinovexerror.ErrorRegRead, new object[] { result.Message, regNum });
            }

            return result;
        }

        /// <summary>
        /// Writes one general register after checking its index and that buf has exactly that
        /// register's size.
        /// </summary>
        public override CyErr WriteSingleRegister(uint regNum, byte[] buf)
        {
            CyErr result;

            if (regNum < Hardware.GeneralRegisters.Length)
            {
                CyRegister gralReg = Hardware.GeneralRegisters[regNum];
                // A length mismatch, such as 2 bytes for a 4-byte register, returns
                // ErrorDataLength and sends nothing.
                if (gralReg.Size == buf.Length)
                {
                    // The reversal happens in place, so after the call the caller's array holds
                    // the bytes in swapped order.
                    if (Endian == CyDataEncoding.LSB)
                    {
                        Array.Reverse(buf);
                    }

                    var xferSizeRegister = Hardware.DebugTransferSizeRegister;
                    if (Channel.IsTransportActive<ICyJtagChannel>())
                    {
                        var packets = CyArmV6mTarget.RegisterWrite_Jtag((byte)regNum, buf, xferSizeRegister);

                        result = ((ICyJtagChannel)Channel).SendPacket(this, packets);
                    }
                    else if (Channel.IsTransportActive<ICySwdChannel>())
                    {
                        var packets = CyArmV6mTarget.RegisterWrite_Swd((byte)regNum, buf, xferSizeRegister);

                        result = ((ICySwdChannel)Channel).SendPacket(this, packets);
                        if (result.IsOk) result = CySwdPacket.CheckError(packets);
                    }
                    else
                    {
                        result = InvalidMode(out buf);
                    }
                }
                else
                {
                    result = new CyErr(brinovexerror.ErrorDataLength, new object[] { gralReg.Size, buf.Length });
                }
            }
            else
            {
                result = new CyErr(brinovexerror.ErrorRegNumber, new object[] { regNum, 0, Hardware.GeneralRegisters.Length });
            }

            if (result.IsNotOk)
            {
                result = new CyErr(brinovexerror.ErrorRegWrite, new object[] { result.Message, regNum });
            }

            return result;
        }

        /// <summary>
        /// Reads every general register in one transport transaction and returns them concatenated
        /// in register-index order.
        /// </summary>
        public override CyErr ReadAllRegisters(out byte[] buf)
        {
            CyRegister[] generalRegisters = Hardware.GeneralRegisters;
            CyErr result;

            buf = new byte[0];

            var xferSizeRegister = Hardware.DebugTransferSizeRegister;
            if (Channel.IsTransportActive<ICyJtagChannel>())
            {
                var packets = new CyVector<CyJtagPacket>();

                // All per-register read sequences are appended into one batch, so a single
                // SendPacket call fetches every register.
                for (int i = 0; i < generalRegisters.Length; ++i)
                {
                    packets.AddRange(CyArmV6mTarget.RegisterRead_Jtag((byte)i, xferSizeRegister));
                }

                result = ((ICyJtagChannel)Channel).SendPacket(this, packets);
                if (result.IsOk) result = CyArmInstrBuilder.GetData(result, packets, out buf);
            }
            else if (Channel.IsTransportActive<ICySwdChannel>())
            {
                var packets = new CyVector<CySwdPacket>();

                for (int i = 0; i < generalRegisters.Length; ++i)
                {
                    packets.AddRange(CyArmV6mTarget.RegisterRead_Swd((byte)i, xferSizeRegister));
                }

                result = ((ICySwdChannel)Channel).SendPacket(this, packets);
                if (result.IsOk) result = CyArmInstrBuilder.GetData(result, packets, out buf);
            }
            else
            {
                result = InvalidMode(out buf);
            }

            // Reversal is done per register, using each register's own size. Example: two 4-byte
            // registers reverse bytes 0 to 3 and then 4 to 7, so the registers keep their order.
            if (result.IsOk && Endian == CyDataEncoding.LSB)
            {
                int bufIndex = 0;
                for (int i = 0; i < generalRegisters.Length; ++i)
                {
                    Array.Reverse(buf,
                                  bufIndex,
                                  (int)generalRegisters[i].Size);
                    bufIndex += (int)generalRegisters[i].Size;
                }
            }

            if (result.IsNotOk)
            {
                result = new CyErr(brinovexerror.ErrorRegReadAll, new object[] { result.Message });
            }

            return result;
        }

        /// <summary>
        /// Writes every general register from one buffer laid out as the registers in index order,
        /// each taking its Size bytes.
        /// </summary>
        public override CyErr WriteAllRegisters(byte[] writeBuf)
        {
            CyRegister[] generalRegisters = Hardware.GeneralRegisters;
            CyErr result;

            var xferSizeRegister = Hardware.DebugTransferSizeRegister;

            int bufferOffset = 0;
            // The per-register reversal modifies writeBuf in place, and it happens before the
            // transport is checked, so it occurs even when no transport is active.
            if (Endian == CyDataEncoding.LSB)
            {
                int bufIndex = 0;
                for (int i = 0; i < generalRegisters.Length; ++i)
                {
                    Array.Reverse(writeBuf, bufIndex, (int) generalRegisters[i].Size);
                    bufIndex += (int) generalRegisters[i].Size;
                }
            }

            if (Channel.IsTransportActive<ICyJtagChannel>())
            {
                var packets = new List<CyJtagPacket>();

                // writeBuf is cut into consecutive slices by register size. If it is shorter than
                // the sum of the sizes, Array.Copy throws instead of returning an error.
                for (int i = 0; i < generalRegisters.Length; ++i)
                {
                    int registerSize = (int)generalRegisters[i].Size;
                    byte[] tempInputBuf = new byte[registerSize];

                    Array.Copy(writeBuf, bufferOffset, tempInputBuf, 0, registerSize);
                    bufferOffset += registerSize;

                    packets.AddRange(CyArmV6mTarget.RegisterWrite_Jtag((byte)i, tempInputBuf, xferSizeRegister));
                }

                result = ((ICyJtagChannel)Channel).SendPacket(this, packets);
            }
            else if (Channel.IsTransportActive<ICySwdChannel>())
            {
                var packets = new List<CySwdPacket>();

                for (int i = 0; i < generalRegisters.Length; ++i)
                {
                    int registerSize = (int)generalRegisters[i].Size;
                    byte[] tempInputBuf = new byte[registerSize];

                    Array.Copy(writeBuf, bufferOffset, tempInputBuf, 0, registerSize);
                    bufferOffset += registerSize;

                    packets.AddRange(CyArmV6mTarget.RegisterWrite_Swd((byte)i, tempInputBuf, xferSizeRegister));
                }

                result = ((ICySwdChannel)Channel).SendPacket(this, packets);
                // As with the single write, only the SWD path checks per-packet responses after
                // sending.
                if (result.IsOk) result = CySwdPacket.CheckError(packets);
            }
            else
            {
                result = InvalidMode();
            }

            if (result.IsNotOk)
            {
                result = new CyErr(brinovexerror.ErrorRegWriteAll, new object[] { result.Message });
            }

            return result;
        }

        /// <summary>
        /// Inserts a hardware instruction breakpoint or a data watchpoint after the base class
        /// reserves a slot, then programs the comparator through m_breakpoints.
        /// </summary>
        protected override CyErr InsertBreakpoint2(CyHardwareBreakpointType type, CyDebugAddress address, uint length)
        {
            CyErr result;

            // A nonzero length must divide the address exactly; for example 0x1002 with length 4
            // is refused, while length 0 skips the check.
            if (length != 0 && (address.HardwareAddress % length) != 0)
            {
                return new CyErr("address 0x{0:X} is not a multiple of length {1}",
                                 address.HardwareAddress,
                                 length);
            }

            switch(type)
            {
                case CyHardwareBreakpointType.Software:
                    result = new CyErr("Software breakpoints are not supported");
                    break;
                case CyHardwareBreakpointType.Instruction:
                    uint breakpointId;
                    result = ReserveBreakpoint(address, length, type, out breakpointId);
                    // When reservation returns SW_BPT_ID, the reservation result is returned
                    // without programming a hardware comparator.
                    if (breakpointId == SW_BPT_ID) return result;

                    result = m_breakpoints.SetBreakpoint(breakpointId,
                                                         address.HardwareAddress,
                                                         true);
                    break;

                case CyHardwareBreakpointType.Read:
                case CyHardwareBreakpointType.Write:
                case CyHardwareBreakpointType.Access: // intentional fall-through
                    // sizePower is the integer log2 of length, found by repeated halving. Length 4
                    // gives 2, length 1 or 0 gives 0, and length 6 gives 2, since 6 goes to 3 and
                    // then to 1.
                    uint size = length;
                    uint sizePower = 0;
                    while (size > 1)
                    {
                        size = size / 2;
                        sizePower++;
                    }

                    // The values 0x5, 0x6 and 0x7 are the DWT FUNCTION encodings chosen here for
                    // read, write and access respectively. They replace the enum value, which is
                    // only a fallback.
                    uint type2 = ((uint)type);
                    switch (type)
                    {
                        case CyHardwareBreakpointType.Access:
                            type2 = 0x7;
                            break;
                        case CyHardwareBreakpointType.Write:
                            type2 = 0x6;
                            break;
                        case CyHardwareBreakpointType.Read:
                            type2 = 0x5;
                            break;
                    }

                    // breakpointId is the variable declared in the Instruction case; C# switch
                    // sections share one scope. The comparator is programmed only after the
                    // watchpoint slot was reserved.
                    result = ReserveWatchpoint(address, length, type, out breakpointId);
                    if (result.IsOk)
                    {
                        result = m_breakpoints.SetWatchpoint(breakpointId,
                                                 address.HardwareAddress,
                                                 (byte)sizePower,
                                                 type2);
                    }
                    break;

                default:
                    result = new CyErr("Failed inserting breakpoint, unknown state");
                    break;
            }

            return result;
        }

        /// <summary>
        /// Releases the base class slot first, then clears the matching hardware comparator.
        /// </summary>
        protected override CyErr RemoveBreakpoint2(CyHardwareBreakpointType type, CyDebugAddress address, uint length)
        {
            CyErr result;

            switch (type)
            {
                case CyHardwareBreakpointType.Software:
                    result = new CyErr("Software breakpoints are not supported");
                    break;
                case CyHardwareBreakpointType.Instruction:
                    uint inUseId;
                    result = FreeBreakpoint(address, type, out inUseId);
                    // Hardware is cleared only for a real slot: a freed SW_BPT_ID has no
                    // comparator to disable.
                    if (result.IsOk && inUseId != SW_BPT_ID)
                    {
                        result = m_breakpoints.SetBreakpoint(inUseId, 0, false);
                    }
                    break;

                case CyHardwareBreakpointType.Access: // intentional fall-through
                case CyHardwareBreakpointType.Read:
                case CyHardwareBreakpointType.Write:
                    // inUseId is the variable declared in the Instruction case above, reused
                    // within the shared switch scope.
                    result = FreeWatchpoint(address, type, out inUseId);
                    if (result.IsOk)
                    {
                        // Writing address, size and function as zero clears the watchpoint
                        // comparator in that slot.
                        result = m_breakpoints.SetWatchpoint(inUseId,
                                                 0,
                                                 0,
                                                 0);
                    }
                    break;

                default:
                    result = new CyErr("Unknown breakpoint type to remove " + type.ToString());
                    break;
            }

            return result;
        }

        /// <summary>
        /// Reports why the core halted by checking each set watchpoint's comparator state. It
        /// reports NotRunning when the core is not halted or a step has failed.
        /// </summary>
        public override CyErr GetHaltReason(out CyPair<CyHaltReason, CyDebugAddress> resultData)
        {
            CyDebugAddress debugAddress;
            // The default result is Unknown at hardware address 0; it is returned as is when no
            // watchpoint is found to have fired.
            CyErr err = Hardware.CreateAddressFromHardware(0, out debugAddress);
            resultData = new CyPair<CyHaltReason, CyDebugAddress>(CyHaltReason.Unknown, debugAddress);

            CyRsltOrErr<bool> result = IsHalted;
            if (err.IsOk) err = result.Error;

            // The else branch also covers errors, so a failed address creation or halt query
            // yields NotRunning along with the returned error.
            if (err.IsOk && result.Value)
            {
                foreach (var bptData in m_setWpts)
                {
                    // Reads 4 bytes starting 8 bytes past the watchpoint's stored base address.
                    // Only entries in m_setWpts are examined, so instruction breakpoints never set
                    // a reason here.
                    uint addr = m_breakpoints.Watchpoints[bptData.Index] + 8;
                    byte[] readBuf;
                    err = ReadMem(addr, 4, out readBuf);
                    // If ReadMem fails, the search stops and the read error is returned.
                    if (err.IsNotOk) break;
                    // A watchpoint counts as hit when the low bit of the fourth byte read is set.
                    byte compValue = (byte)(readBuf[3] & 0x1);
                    if (compValue == 1)
                    {
                        resultData.Second = bptData.Address;
                        switch (bptData.Type)
                        {
                            case CyHardwareBreakpointType.Access:
                                resultData.First = CyHaltReason.Watchpoint;
                                break;
                            case CyHardwareBreakpointType.Write:
                                resultData.First = CyHaltReason.WatchpointWrite;
                                break;
                            case CyHardwareBreakpointType.Read:
                                resultData.First = CyHaltReason.WatchpointRead;
                                break;
                        }

                        // Stops at the first hit, so if several watchpoints match, the earliest in
                        // m_setWpts wins.
                        break;
                    }
                }
            }
            else
            {
                resultData.First = CyHaltReason.NotRunning;
            }

            return err;
        }

        /// <summary>
        /// This target reports no Cord support to the base class.
        /// </summary>
        protected override bool SupportsCord { get { return false; } }

        /// <summary>
        /// After a reset, requests Stepping, then loads the program counter with the 4-byte word
        /// stored at address 0x04.
        /// </summary>
        public override CyErr PostResetInitialize()
        {
            byte[] buf = null;

            CyErr err = SetRunState(CyDeviceState.Stepping);
            if (err.IsOk) err = ReadMem(0x04, 4, out buf);
            // The 4 bytes read must match the program counter register's size, or
            // WriteSingleRegister returns ErrorDataLength. It also reverses buf for LSB targets.
            if (err.IsOk) err = WriteSingleRegister(Hardware.ProgramCounterIndex, buf);

            return err;
        }

        /// <summary>
        /// Enable is always set. Stepping sets Halt, Debugging sets Step, and Running clears both,
        /// e.g. Running writes Enable=1, Halt=0, Step=0.
        /// </summary>
        protected override CyErr _SetRunState(CyDeviceState state)
        {
            Hardware.DebugControlRegister.Enable = true;
            Hardware.DebugControlRegister.Halt = state == CyDeviceState.Stepping;
            Hardware.DebugControlRegister.Step = state == CyDeviceState.Debugging;

            // The write goes through WriteMem, so the control register address must lie outside
            // the code-space range that WriteMem refuses.
            return WriteMem(Hardware.DebugControlRegister.Address, Hardware.DebugControlRegister.Value);
        }

        /// <summary>
        /// Reads the debug control register from the device and reports its Halt bit, or the read
        /// error.
        /// </summary>
        protected override CyRsltOrErr<bool> IsHalted
        {
            get
            {
                ICyDebugControlRegister debugControl = Hardware.DebugControlRegister;
                byte[] buffer;
                CyErr err = ReadMem(debugControl.Address, (uint)debugControl.Value.Length, out buffer);
                if (err.IsOk)
                {
                    // The value is parsed into the same register object that _SetRunState later
                    // sets fields on and writes from.
                    debugControl.ParseValue(buffer);
                    return new CyRsltOrErr<bool>(debugControl.Halt);
                }

                return new CyRsltOrErr<bool>(err);
            }
        }

        /// <summary>
        /// Default instruction register size of 4; derived targets can override it.
        /// </summary>
        public virtual int InstrRegisterSize { get { return 4; } }

        /// <summary>
        /// Default soft reset does nothing and succeeds; derived targets can override it.
        /// </summary>
        public virtual CyErr SoftReset()
        {
            return CyErr.Ok;
        }

        /// <summary>
        /// The JTAG chain index given to the constructor; it can only be set there.
        /// </summary>
        public int Index { get; private set; }
    }
}
