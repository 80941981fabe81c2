/*
 * Tests the ARM target that the registered provider builds for the one device found over SWD: what
 * Initialize learns, run control through the debug control register, the limits of WriteMem, the
 * breakpoint and watchpoint comparators, and the ROM table walk. The static constructor sets up
 * the app, three plug-ins and the provider once and keeps the single channel. Each test instance
 * acquires that channel, enumerates and initializes a fresh target in its constructor, and Dispose
 * uninitializes it and releases the channel, so every test starts from an initialized target.
 * ReadWord and Address are the helpers the tests read registers and build debugger addresses with.
 */
using System;
using System.IO;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Transport;
using NorleNo.Common.Transport.PPDeviceIO;
using NorleNo.Framework;
using NorleNo.JalneMex;
using Xunit;

namespace NorleNo.Common.Debugger.ARM.Tests
{
    /// <summary>
    /// The ARM target of the catalog's Cortex-M0 chip on the probe stand-in, over SWD: the target
    /// provider, initialise, run control, breakpoints and watchpoints, and the ROM table.
    /// </summary>
    public class ArmTargetTests : IDisposable
    {
        private static readonly IBrinoVexChannel m_channel;
        private readonly CyArmTarget m_target;

        static ArmTargetTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "NorleNo.Common.Debugger.ARM.Tests"));
            // Another test class of the same assembly may already have made the app; a second one
            // is not created then.
            if (CyApp.GetCurrentApp() == null)
            {
                new CyApp(new string[0]) { IsUnitTest = true };
            }
            CyPlugin.Load<CyDcPlugin>().PostPluginsLoadedInit();
            CyPlugin.Load<BrinoVexPlugin>().PostPluginsLoadedInit();
            CyPlugin.Load<SolmeRexPlugin>().PostPluginsLoadedInit();
            // Registered once here, before any instance enumerates devices in its constructor.
            BrinoVexPlugin.GetAppPlugin().TransportManager.RegisterTargetProvider(new CyArmTargetProvider());
            // Single() throws unless there is exactly one PPIO channel manager with one channel,
            // which fails every test of the class.
            m_channel = BrinoVexPlugin.GetAppPlugin().TransportManager.ChannelManagers.OfType<CyPPIOChannelMgr>().Single().Channels.Single();
        }

        public ArmTargetTests()
        {
            Assert.True(m_channel.AcquireChannel().IsOk);
            Assert.True(m_channel.SetActiveTransferType(CyAutoDbgProtocol.SWD).IsOk);
            bool changed;
            Assert.True(m_channel.EnumerateDevices(true, out changed).IsOk);
            // IsType fails the test unless the one target is exactly a CyArmCortexM0Target, and
            // hands it back typed for the field.
            m_target = Assert.IsType<CyArmCortexM0Target>(m_channel.Targets.Single());
            Assert.True(m_target.Initialize(1).IsOk);
        }

        public void Dispose()
        {
            m_target.UnInitialize();
            m_channel.UnacquireChannel();
        }

        private uint ReadWord(uint address)
        {
            byte[] buf;
            Assert.True(m_target.ReadMem(address, 4, out buf).IsOk);
            // CreateNumber builds the word from the four bytes, lowest first.
            return CyDebugUtil.CreateNumber(buf);
        }

        private CyDebugAddress Address(uint address)
        {
            CyErr err;
            // Maps the raw address into the target's own address spaces; an address outside all of
            // them fails the assert here rather than later in the insert or remove call.
            CyDebugAddress result = CyDebugAddress.FromHardwareAddress(((ICySupportedTarget)m_target).Hardware.AddressSpaces, address, out err);
            Assert.True(err.IsOk);
            return result;
        }

        [Fact]
        public void InitializeFindsComparatorsAndReadsTheSiliconRevision()
        {
            Assert.Equal(0x04C81193u, m_target.SiliconID);
            // Four instruction comparators and two data watchpoint comparators are expected after
            // Initialize.
            Assert.Equal(4, m_target.NumBreakpoints);
            Assert.Equal(2, m_target.NumWatchpoints);
            Assert.True(m_target.Startup().IsOk);
            CyDcSiliconRev revision;
            Assert.True(m_target.GetSiliconRevision(out revision).IsOk);
            Assert.Equal(CyDcSiliconRev.PRODUCTION, revision);
            Assert.Contains("PRODUCTION", ((IBrinoVexTarget)m_target).Description);
        }

        [Fact]
        public void HaltRunAndStepThroughTheDebugControlRegister()
        {
            Assert.True(m_target.SetRunState(CyDeviceState.Halted).IsOk);
            Assert.False(m_target.IsRunning.Value);
            // 0xE000EDF0 is the ARMv6-M DHCSR; the mask keeps S_HALT (bit 17) and C_MASKINTS,
            // C_STEP, C_HALT and C_DEBUGEN (bits 3 to 0). Halted reads 0x20003: core halted, halt
            // requested, debug enabled.
            Assert.Equal(0x20003u, ReadWord(0xE000EDF0) & 0x2000F);

            Assert.True(m_target.SetRunState(CyDeviceState.Run).IsOk);
            Assert.True(m_target.IsRunning.Value);
            // Running leaves only C_DEBUGEN set, 0x00001.
            Assert.Equal(0x00001u, ReadWord(0xE000EDF0) & 0x2000F);

            Assert.True(m_target.SetRunState(CyDeviceState.StepInto).IsOk);
            // A step reads 0x20005, C_STEP and C_DEBUGEN with S_HALT, because the core halts again
            // after the single instruction, which is why IsRunning is false below.
            Assert.Equal(0x20005u, ReadWord(0xE000EDF0) & 0x2000F);
            Assert.False(m_target.IsRunning.Value);
        }

        [Fact]
        public void WriteMemReportsAWriteItCannotPlan()
        {
            // 0x20000001 is not a multiple of the 4-byte access width asked for, and an empty
            // buffer has nothing to write; both calls are expected to fail.
            Assert.True(m_target.WriteMem(0x20000001, new byte[] { 1, 2 }, 4).IsNotOk);
            Assert.True(m_target.WriteMem(0x20000000, new byte[0]).IsNotOk);
        }

        [Fact]
        public void BreakpointsAndWatchpointsProgramTheComparators()
        {
            Assert.True(m_target.InsertBreakpoint(CyHardwareBreakpointType.Instruction, Address(0x104), 2).IsOk);
            // 0xE0002008 is the first FPB comparator; bit 0 is its enable.
            Assert.NotEqual(0u, ReadWord(0xE0002008) & 1);
            Assert.True(m_target.InsertBreakpoint(CyHardwareBreakpointType.Write, Address(0x20000010), 4).IsOk);
            // DWT comparator 0 reads back the address, a mask of 2 (two low address bits ignored,
            // which covers the 4 bytes) and function 6, a write watch.
            Assert.Equal(new uint[] { 0x20000010, 2, 6 }, new[] { ReadWord(0xE0001020), ReadWord(0xE0001024), ReadWord(0xE0001028) });
            // 0x20000002 is not a multiple of 4, and this insert is expected to fail while one
            // watchpoint comparator is still free.
            Assert.True(m_target.InsertBreakpoint(CyHardwareBreakpointType.Read, Address(0x20000002), 4).IsNotOk);

            CyPair<CyHaltReason, CyDebugAddress> reason;
            Assert.True(m_target.SetRunState(CyDeviceState.Run).IsOk);
            Assert.True(m_target.GetHaltReason(out reason).IsOk);
            // While the core runs there is no halt reason to give.
            Assert.Equal(CyHaltReason.NotRunning, reason.First);
            Assert.True(m_target.SetRunState(CyDeviceState.Halted).IsOk);
            Assert.True(m_target.GetHaltReason(out reason).IsOk);
            // A halt asked for by the debugger matched no comparator, so the reason is Unknown.
            Assert.Equal(CyHaltReason.Unknown, reason.First);

            Assert.True(m_target.RemoveBreakpoint(CyHardwareBreakpointType.Instruction, Address(0x104), 2).IsOk);
            // Removal clears the whole comparator word, not only the enable bit.
            Assert.Equal(0u, ReadWord(0xE0002008));
            Assert.True(m_target.RemoveBreakpoint(CyHardwareBreakpointType.Write, Address(0x20000010), 4).IsOk);
            Assert.Equal(0u, ReadWord(0xE0001028));
            // The watchpoint is already gone, so the second removal fails.
            Assert.True(m_target.RemoveBreakpoint(CyHardwareBreakpointType.Write, Address(0x20000010), 4).IsNotOk);
        }

        [Fact]
        public void RomTableWalkFindsTheDebugComponents()
        {
            CyRsltOrErr<uint> baseAddr = CoreSightComponent.FindBase(m_target);
            Assert.True(baseAddr.IsOk);
            // The low bits 0b11 mark the table as present and in 32-bit format, so the table
            // itself starts at 0xE00FF000.
            Assert.Equal(0xE00FF003u, baseAddr.Value);
            CyRsltOrErr<CoreSightComponent> rom = CoreSightComponent.Read(baseAddr.Value, m_target);
            Assert.True(rom.IsOk);
            // The entries are the SCS, DWT and FPB blocks, in table order.
            Assert.Equal(new uint[] { 0xE000E000, 0xE0001000, 0xE0002000 }, rom.Value.SubComponents.Select(c => c.Base).ToArray());
            Assert.Contains("ROM table entry: 0xE0002000", rom.Value.ToString());

            // An entry of the 8-bit format is refused.
            uint entry = ReadWord(0xE00FF000);
            // Clearing bit 1 of the first entry marks it as 8-bit format.
            Assert.True(m_target.WriteMem(0xE00FF000, CyDebugUtil.GetBytes(entry & ~2u)).IsOk);
            Assert.Equal("8-bit ROM table format not supported", CoreSightComponent.Read(baseAddr.Value, m_target).Error.Message);
            // The original word goes back so the table is whole for later reads of the same
            // device.
            Assert.True(m_target.WriteMem(0xE00FF000, CyDebugUtil.GetBytes(entry)).IsOk);
        }
    }
}
