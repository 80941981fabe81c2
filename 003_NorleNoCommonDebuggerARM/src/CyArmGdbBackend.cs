/*
 * Adapts the GDB backend to ARM targets. It maps tool requests to arm-none-eabi toolchain
 * executables or the server stub, picks a stop address when a step lands on a short branch, and
 * reads the reset address from the default address space. Interrupt state goes through the core
 * register selector and data registers: a selector word naming PRIMASK is written to DCRSR, then
 * the value is read from or written to DCRDR. Results reach the caller asynchronously through the
 * memory callbacks, and a zero in byte 0 of that value means interrupts are enabled, both when
 * reading and when toggling.
 */
using System;
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Debugger.GDB;
using NorleNo.Common.Transport;

namespace NorleNo.Common.Debugger.ARM
{
    public abstract class CyArmGdbBackend : CyGdbBackend
    {
        protected CyArmGdbBackend(ICyArmHardware hardware, string stubExe)
            : base(hardware)
        {
            StubExe = stubExe;
        }

        private const UInt16 ARM_ELF_MACHINE_CODE = 40;
        /// <summary>
        /// Selector value placed in byte 0 of every DCRSR write made here.
        /// </summary>
        private const Byte PRIMASK = 0x14;
        private const UInt64 DCRSR_ADDRESS = 0xE000EDF4;
        private const UInt64 DCRDR_ADDRESS = 0xE000EDF8;

        /// <summary>
        /// File name of the server stub, combined with the install location's bin folder in
        /// GetExePath.
        /// </summary>
        private String StubExe { get; set; }

        #region overrides

        protected override UInt16 ElfMachineCode
        {
            get
            {
                return ARM_ELF_MACHINE_CODE;
            }
        }

        /// <summary>
        /// Lookup order: the project's toolchain folder, or ARM_BIN when that setting is empty; if
        /// the file is missing there, the ARM_BIN path is returned without a further existence
        /// check. The server stub comes from the install location instead, and any enum value
        /// without a case returns null.
        /// </summary>
        protected override string GetExePath(CyGdbDebuggerExe file)
        {
            CyApp app = CyApp.GetCurrentApp();
            String defaultToolChainBinPath = CyExternalExecutables.ARM_BIN;

            CyProjectDebugData debugData = GarneZaPlugin.GetAppPlugin().ProjectData;
            string toolChainBinPath = debugData.ToolchainBinDirectory;

            // The EXE path is not always set, i.e. when the debug configuration dialog
            // has not been opened. Because of this, default the setting to the
            // toolchain found in the /bin directory.
            if ( string.IsNullOrEmpty(toolChainBinPath) )
            {
                toolChainBinPath = defaultToolChainBinPath;
            }

            string toolChainFilename = String.Empty;
            switch (file)
            {
                case CyGdbDebuggerExe.ADD2LINE:  toolChainFilename = "arm-none-eabi-addr2line.exe"; break;
                case CyGdbDebuggerExe.AR:  toolChainFilename = "arm-none-eabi-ar.exe";  break;
                case CyGdbDebuggerExe.CPPFILT:  toolChainFilename = "arm-none-eabi-c++filt.exe";  break;
                case CyGdbDebuggerExe.GDB:  toolChainFilename = "arm-none-eabi-gdb.exe";  break;
                case CyGdbDebuggerExe.NM:  toolChainFilename = "arm-none-eabi-nm.exe";  break;
                case CyGdbDebuggerExe.OBJCOPY:  toolChainFilename = "arm-none-eabi-objcopy.exe";  break;
                case CyGdbDebuggerExe.OBJDUMP:  toolChainFilename = "arm-none-eabi-objdump.exe";  break;
                case CyGdbDebuggerExe.RANLIB:  toolChainFilename = "arm-none-eabi-ranlib.exe";  break;
                case CyGdbDebuggerExe.READELF:  toolChainFilename = "arm-none-eabi-readelf.exe";  break;
                case CyGdbDebuggerExe.RUN:  toolChainFilename = "arm-none-eabi-run.exe";  break;
                case CyGdbDebuggerExe.SIZE:  toolChainFilename = "arm-none-eabi-size.exe";  break;
                case CyGdbDebuggerExe.STRINGS:  toolChainFilename = "arm-none-eabi-strings.exe";  break;
                case CyGdbDebuggerExe.STRIP:  toolChainFilename = "arm-none-eabi-strip.exe";  break;
                case CyGdbDebuggerExe.GDB_SERVER:
                    toolChainBinPath = Path.Combine(app.InstallLocation, "bin");
                    return Path.Combine(toolChainBinPath,StubExe);
                default : break;
            }

            if (toolChainFilename != String.Empty)
            {
                toolChainBinPath = Path.Combine(toolChainBinPath, toolChainFilename);
                if (!File.Exists(toolChainBinPath))
                {
                    // Use the default tool chain if the preferred one doesn't contain the exe
                    toolChainBinPath = Path.Combine(defaultToolChainBinPath, toolChainFilename);
                }
            }
            else
            {
                toolChainBinPath = null;
            }

            return toolChainBinPath;
        }

        /// <summary>
        /// Looks only at the instructions on the stopping line. For the first branch whose text
        /// contains "bls.n" or "b.n" and names one of that line's instruction addresses, a
        /// breakpoint is made at that address. For example, "b.n 0x8a4 &lt;main+20&gt;" matches an
        /// instruction at 0x8a4, because its lowercase hex "8a4" occurs in the text. With no match
        /// bpt stays null and Ok is still returned.
        /// </summary>
        protected override CyErr CheckStepBreakpointNeeded(CyProgramCode programData, UInt64 parentAddr, CyReturnedBreakPoint stopLoc, out CyAddressBreakpoint bpt)
        {
            CyErr err = CyErr.Ok;
            bpt = null;

            if (programData.ContainsAddress(stopLoc.Address))
            {
                CyDisassemblyAssembly[] instInfo;
                programData.GetAssembly(stopLoc.FileName, stopLoc.LineNumber, stopLoc.Address, out instInfo);

                UInt64 jmpAddr = ulong.MaxValue;
                foreach (CyDisassemblyAssembly instType in instInfo)
                {
                    if (instType.Instr.Contains("bls.n") || instType.Instr.Contains("b.n"))
                    {
                        foreach (CyDisassemblyAssembly currentAssembly in instInfo)
                        {
                            string searchForAddress = instType.Instr;
                            UInt64 searchForAddressCurrent = currentAssembly.Address;
                            
                            // Matching is by substring, so when several instruction addresses
                            // occur in the text, the last one in instInfo is kept.
                            if (searchForAddress.Contains(searchForAddressCurrent.ToString("x")))
                            {
                                jmpAddr = currentAssembly.Address;
                            }
                        }

                        // ulong.MaxValue marks no match, and the outer loop ends at the first
                        // branch that produced one.
                        if (jmpAddr != ulong.MaxValue)
                        {
                            bpt = new CyAddressBreakpoint(jmpAddr, true, true);
                            break;
                        }
                    }
                }
            }
            return err;
        }

        /// <summary>
        /// The selector write is issued without a callback; only the DCRDR read reports back,
        /// through AreInterruptsEnabledCallback with the caller's callback and tag bundled
        /// together. If either request fails to be issued, the error is returned directly.
        /// </summary>
        public override CyErr AreGlobalInterruptsEnabled<T>(CyCommandComplete<Boolean, T> cb, T tag)
        {
            byte[] writeVal = new byte[] { PRIMASK, 0, 0, 0 };
            CyErr err = WriteMemory(null, tag, m_hardware.AddressSpaces[0], DCRSR_ADDRESS, writeVal);
            if (err.IsOk)
            {
                CyCallbackAssoc<Boolean, T> t = new CyCallbackAssoc<Boolean, T>(cb, tag);
                err = ReadMemory(AreInterruptsEnabledCallback<T>, t, m_hardware.AddressSpaces[0], DCRDR_ADDRESS, 4);
            }
            return err;
        }

        /// <summary>
        /// The enable flag travels in a pair with the caller's callback, because the new value can
        /// only be built in InterruptMemoryReadCallback once the current DCRDR contents have been
        /// read.
        /// </summary>
        public override CyErr ToggleGlobalInterruptEnable<T>(Boolean enable, CyCommandComplete<T> cb, T tag)
        {
            CyPair<bool, CyCallbackAssoc<T>> pair = new CyPair<bool, CyCallbackAssoc<T>>(enable, new CyCallbackAssoc<T>(cb, tag));
            byte[] writeVal = new byte[] { PRIMASK, 0, 0, 0 };
            CyErr err = WriteMemory(null, tag, m_hardware.AddressSpaces[0], DCRSR_ADDRESS, writeVal);
            if (err.IsOk)
            {
                err = ReadMemory(InterruptMemoryReadCallback, pair, m_hardware.AddressSpaces[0], DCRDR_ADDRESS, 4);
            }
            return err;
        }

        private void InterruptMemoryReadCallback<T>(CyCompletedCommandStatus<CyReturnedMemory, CyPair<bool, CyCallbackAssoc<T>>> status)
        {
            CyErr err = status.Error;

            if (err.IsOk)
            {
                // Copies the 4 bytes read and changes only byte 0, to 0 for enable and 1 for
                // disable; the other bytes are written back as they were read.
                byte[] newVal = new byte[] { status.Data.Data[0], status.Data.Data[1], status.Data.Data[2], status.Data.Data[3] }; 
                newVal[0] = status.Tag.First ? (byte)(0) : (byte)(1); 
                err = WriteMemory(InterruptMemoryWriteCallback, status.Tag.Second, m_hardware.AddressSpaces[0], DCRDR_ADDRESS, newVal);
                if (err.IsOk)
                {
                    // This selector write differs from the read request only in byte 2 and is
                    // issued after the DCRDR write that holds the new value. It has no callback,
                    // so the caller hears back through the DCRDR write's callback.
                    byte[] empty = new byte [] { PRIMASK, 0, 0x1, 0 };
                    err = WriteMemory(null, status.Tag.Second, m_hardware.AddressSpaces[0], DCRSR_ADDRESS, empty);
                }
            }
            
            // A failed read, or a failure to issue either write, goes straight to the caller's
            // callback when one was given.
            if (err.IsNotOk)
            {
                if (status.Tag.Second.Callback != null)
                {
                    CyCompletedCommandStatus<T> completedStatus = new CyCompletedCommandStatus<T>(status.Tag.Second.ClientData, err);
                    status.Tag.Second.Callback(completedStatus);
                }
            }
        }

        /// <summary>
        /// Ends a toggle by passing the write's error state and the caller's tag to the caller's
        /// callback.
        /// </summary>
        private void InterruptMemoryWriteCallback<T>(CyCompletedCommandStatus<CyReturnedMemory, CyCallbackAssoc<T>> status)
        {
            if (status.Tag.Callback != null)
            {
                CyCompletedCommandStatus<T> err = new CyCompletedCommandStatus<T>(status.Tag.ClientData, status.Error);
                status.Tag.Callback(err);
            }
        }
        
        private static void AreInterruptsEnabledCallback<T>(CyCompletedCommandStatus<CyReturnedMemory, CyCallbackAssoc<bool, T>> status)
        {
              if (status.Tag.Callback != null)
              {
                  // A failed read reports false together with the error.
                  bool enabled = status.Error.IsOk ? status.Data.Data[0] == 0 : false;
                  CyCompletedCommandStatus<bool, T> err = new CyCompletedCommandStatus<bool, T>(status.Tag.ClientData, status.Error, enabled );
                  status.Tag.Callback(err);
              }
        }

        /// <summary>
        /// Reads 4 bytes at address 4 of the default address space and passes them to cb as a
        /// 32-bit address; cb is called on success and on error alike.
        /// </summary>
        protected override CyErr GetResetAddress<T>(CyCommandComplete<UInt64, T> cb, T cbData)
        {
            return ReadMemory(delegate(CyCompletedCommandStatus<CyReturnedMemory, T> status)
            {
                if (status.Error.IsOk)
                {
                    // CreateNumber reads the least significant byte first, so the bytes are reversed
                    // on big-endian targets before conversion. The reversal changes the returned
                    // buffer in place.
                    if (Endian == CyDataEncoding.MSB)
                    {
                        Array.Reverse(status.Data.Data, 0, 4);
                    }
                    UInt32 address = CyDebugUtil.CreateNumber(status.Data.Data);
                    cb((new CyCompletedCommandStatus<UInt64,T>(status.Tag, (UInt64)address)));
                }
                else
                {
                    cb(new CyCompletedCommandStatus<UInt64, T>(status.Tag, status.Error));
                }
            }, cbData, DeviceHardware.DefaultAddressSpace, 4, 4);
        }
        #endregion overrides
    }
}
