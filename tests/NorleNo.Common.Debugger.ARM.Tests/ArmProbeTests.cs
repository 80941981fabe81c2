/*
 * Sends ARMv6-M SWD memory packets straight through the probe channel: an eight-byte write to RAM,
 * then a word read and a forced single-byte read of the same bytes, then a check that no bus error
 * is latched. The static constructor builds the app, the two plug-ins and the one channel once for
 * the whole class. The test acquires the channel and selects SWD itself, and Dispose releases the
 * channel after each test.
 */
using System;
using System.IO;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.ARM;
using NorleNo.Common.Transport;
using NorleNo.Common.Transport.PPDeviceIO;
using NorleNo.Framework;
using NorleNo.JalneMex;
using Xunit;

namespace NorleNo.Common.Debugger.ARM.Tests
{
    /// <summary>
    /// The ARM memory packets sent over SWD through the probe plug-in's channel (stand-in probe).
    /// </summary>
    public class ArmProbeTests : IDisposable
    {
        private static readonly IBrinoVexChannel m_channel;

        static ArmProbeTests()
        {
            // The config folder is pointed at a temp folder before the app exists, so any settings
            // read or written during the tests stay out of the user's folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "NorleNo.Common.Debugger.ARM.Tests"));
            new CyApp(new string[0]) { IsUnitTest = true };
            CyPlugin.Load<BrinoVexPlugin>().PostPluginsLoadedInit();
            CyPlugin.Load<SolmeRexPlugin>().PostPluginsLoadedInit();
            // Single() demands exactly one PPIO channel manager holding exactly one channel;
            // anything else throws and fails the type initializer, so no test of the class can
            // run.
            m_channel = BrinoVexPlugin.GetAppPlugin().TransportManager.ChannelManagers.OfType<CyPPIOChannelMgr>().Single().Channels.Single();
        }

        public void Dispose()
        {
            m_channel.UnacquireChannel();
        }

        [Fact]
        public void MemoryWrittenAndReadBackOverSwd()
        {
            Assert.True(m_channel.AcquireChannel().IsOk);
            Assert.True(m_channel.SetActiveTransferType(CyAutoDbgProtocol.SWD).IsOk);
            bool changed;
            Assert.True(m_channel.EnumerateDevices(true, out changed).IsOk);
            var channel = (ICySwdChannel)m_channel;
            // The cast gives null unless the single enumerated target implements ICySwdTarget.
            var target = m_channel.Targets.Single() as ICySwdTarget;
            var csw = new CyArmApaccCtrlStatWrdRegister();

            // Bytes 1 to 8 go to 0x20000100, so 0x20000104 holds 5, 6, 7, 8 and 0x20000102 holds
            // 3, which is what the two reads below expect.
            var write = CyArmV6mTarget.MemoryWrite_Swd(0x20000100, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, csw).Value;
            Assert.True(channel.SendPacket(target, write).IsOk);
            Assert.True(CySwdPacket.CheckError(write).IsOk);

            byte[] data;
            var read = CyArmV6mTarget.MemoryRead_Swd(0x20000104, 4, csw).Value;
            Assert.True(CyArmInstrBuilder.GetData(channel.SendPacket(target, read), read, out data).IsOk);
            Assert.Equal(new byte[] { 5, 6, 7, 8 }, data);
            // ONEBYTE forces a byte-wide access, so the read at an address that is not a multiple
            // of 4 returns only the byte at offset 2.
            read = CyArmV6mTarget.MemoryRead_Swd(0x20000102, 1, csw, CyArmV6mTarget.CyForcedAccess.ONEBYTE).Value;
            Assert.True(CyArmInstrBuilder.GetData(channel.SendPacket(target, read), read, out data).IsOk);
            Assert.Equal(new byte[] { 3 }, data);

            CyArmV6mTarget.CyArmBusErrorType type;
            // Asked last, so a fault left by any transfer above would show as a type other than
            // NONE.
            Assert.True(CyArmV6mTarget.ResolveDataError_Swd(channel, target, out type).IsOk);
            Assert.Equal(CyArmV6mTarget.CyArmBusErrorType.NONE, type);
        }
    }
}
