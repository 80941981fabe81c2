/*
 * Tests the probe plug-in as the application loads it. A static constructor starts the app in
 * unit-test mode, loads both plug-ins, takes the single channel of the PPIO channel manager and
 * registers a user-defined JTAG device. Every test then works on that one static channel. Open
 * acquires it, picks a protocol, enumerates and returns its lone target, and Dispose, which xUnit
 * runs after each test, releases it again. The tests send SWD, JTAG and I2C packets, check SPI
 * discovery, and save, restore and reject port settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.JalneMex;
using Xunit;

namespace NorleNo.Common.Transport.PPDeviceIO.Tests
{
    /// <summary>
    /// The probe plug-in as the program loads it: its channel manager in the transport manager, the
    /// stand-in probe's channel, packets, port settings and the programmer.
    /// </summary>
    public partial class PPDeviceIOTests : IDisposable
    {
        /// <summary>
        /// Silicon ID given to the user-defined device in the static constructor; the enumerated
        /// target must report it and the JTAG IDCODE read must return it.
        /// </summary>
        private const uint SILICON_ID = 0x04C81193;
        /// <summary>
        /// Static, so all test instances share one channel; tests leave it acquired and Dispose
        /// releases it.
        /// </summary>
        private static readonly IBrinoVexChannel m_channel;

        static PPDeviceIOTests()
        {
            // The settings files go to a folder of the tests, not the user's.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "NorleNo.Common.Transport.PPDeviceIO.Tests"));
            new CyApp(new string[0]) { IsUnitTest = true };
            CyPlugin.Load<BrinoVexPlugin>().PostPluginsLoadedInit();
            CyPlugin.Load<SolmeRexPlugin>().PostPluginsLoadedInit();
            // Single throws unless exactly one PPIO channel manager exists; the type initializer
            // then fails and with it every test in the class.
            ICyChannelMgr mgr = BrinoVexPlugin.GetAppPlugin().TransportManager.ChannelManagers.OfType<CyPPIOChannelMgr>().Single();
            // Likewise, the manager must hold exactly one channel.
            m_channel = mgr.Channels.Single();
            // A JTAG chain needs the IR size of its device: the user defines it.
            BrinoVexPlugin.GetAppPlugin().TransportManager.AddUserDefinedDevice(new CySavedDevice("Target", SILICON_ID, new CySavedDevice.CyJtagOptions(4)), false);
        }

        public void Dispose()
        {
            m_channel.UnacquireChannel();
        }

        /// <summary>
        /// Acquires the shared channel, makes the protocol active and enumerates, asserting each
        /// step. Single then requires exactly one target.
        /// </summary>
        private static IBrinoVexTarget Open(CyAutoDbgProtocol protocol)
        {
            Assert.True(m_channel.AcquireChannel().IsOk);
            Assert.True(m_channel.SetActiveTransferType(protocol).IsOk);
            bool changed;
            Assert.True(m_channel.EnumerateDevices(true, out changed).IsOk);
            return m_channel.Targets.Single();
        }

        [Fact]
        public void ChannelMgrListsTheProbeAndItsTarget()
        {
            Assert.Equal("PPIO:PrivoNo3/0A1B2C3D", m_channel.Serialize);
            Assert.True(m_channel.AcquireChannel().IsOk);
            // The supported list is fixed in this order before any protocol is active.
            Assert.Equal(new[] { CyAutoDbgProtocol.I2C, CyAutoDbgProtocol.JTAG, CyAutoDbgProtocol.SPI, CyAutoDbgProtocol.SWD, CyAutoDbgProtocol.SWV },
                         m_channel.SupportedTransferTypes.ToArray());
            // With no protocol chosen for the port type, SWD is applied.
            SolmeRexPlugin.GetAppPlugin().SetupSettingsForUnitTest(new Dictionary<string, PP_Accessor.CyTransferProtocol>());
            // An empty protocol map passed to SetupSettingsForUnitTest makes ApplyAllProperties
            // fall back to SWD, as the next assertion checks.
            Assert.True(m_channel.ApplyAllProperties());
            Assert.True(m_channel.IsTransportActive<ICySwdChannel>());
            bool changed;
            Assert.True(m_channel.EnumerateDevices(false, out changed).IsOk);
            Assert.Equal(SILICON_ID, m_channel.Targets.Single().SiliconID);
            Assert.Contains("firmware version", m_channel.GetStatusReport(true));

            // Closed, the channel loses its targets and refuses packets and protocols.
            m_channel.UnacquireChannel();
            // After release, enumeration fails yet reports a change, because the one target found
            // earlier is dropped.
            Assert.True(m_channel.EnumerateDevices(false, out changed).IsNotOk);
            Assert.True(changed);
            Assert.Empty(m_channel.Targets);
            Assert.True(m_channel.SetActiveTransferType(CyAutoDbgProtocol.SWD).IsNotOk);
            Assert.True(((ICySwdChannel)m_channel).SendPacket(null, new CySwdPacket[0]).IsNotOk);
            Assert.True(m_channel.AcquireChannel().IsOk);
            // CMSIS_DAP is not in the supported list, so it is refused even on an acquired
            // channel.
            Assert.True(m_channel.SetActiveTransferType(CyAutoDbgProtocol.CMSIS_DAP).IsNotOk);
        }

        /// <summary>
        /// A null write builds a read packet (second argument true) with empty data. A value builds
        /// a write carrying its four bytes in BitConverter's order; Swd(true, 1, 0x20000000) writes
        /// 0x20000000 to AP address 1.
        /// </summary>
        private static CySwdPacket Swd(bool ap, byte addr, uint? write = null)
        {
            return new CySwdPacket(ap, write == null, addr, write == null ? new byte[0] : BitConverter.GetBytes(write.Value), 0, 4);
        }

        [Fact]
        public void SwdPacketsWriteAndReadTargetMemory()
        {
            Open(CyAutoDbgProtocol.SWD);
            // DP IDCODE, SELECT; AP CSW (word, auto-increment), TAR, DRW twice, TAR, DRW reads
            // (posted), DP RDBUFF.
            CySwdPacket[] packets = { Swd(false, 0), Swd(false, 2, 0), Swd(true, 0, 0x12), Swd(true, 1, 0x20000000), Swd(true, 3, 0xDEADBEEF),
                                      Swd(true, 3, 0x12345678), Swd(true, 1, 0x20000000), Swd(true, 3), Swd(true, 3), Swd(false, 3) };
            Assert.True(((ICySwdChannel)m_channel).SendPacket(null, packets).IsOk);
            Assert.All(packets, p => Assert.True(p.Error.IsOk));
            // packets[0] is the DP IDCODE read.
            Assert.Equal(0x0BB11477u, BitConverter.ToUInt32(packets[0].Data, 0));
            // Reads are posted, so packets[7] carries nothing checked. packets[8] returns the
            // first word written, 0xDEADBEEF, and the RDBUFF read in packets[9] returns the
            // second, 0x12345678.
            Assert.Equal(0xDEADBEEFu, BitConverter.ToUInt32(packets[8].Data, 0));
            Assert.Equal(0x12345678u, BitConverter.ToUInt32(packets[9].Data, 0));
        }

        /// <summary>
        /// Least-significant bit first: Bits(0xE, 4) gives {false, true, true, true}.
        /// </summary>
        private static bool[] Bits(uint value, int count)
        {
            return Enumerable.Range(0, count).Select(i => ((value >> i) & 1) != 0).ToArray();
        }

        private static uint Value(bool[] bits)
        {
            // Inverse of Bits; each set bit adds 1L << i as a long, so bit 31 cannot overflow int
            // before the cast. {false, true, true, true} sums to 2 + 4 + 8 = 14.
            return (uint)bits.Select((b, i) => b ? 1L << i : 0).Sum();
        }

        [Fact]
        public void JtagPacketsShiftTheTapRegisters()
        {
            var target = (ICyJtagTarget)Open(CyAutoDbgProtocol.JTAG);
            // idcode and read pass 32 where write passes 0, and only those two have their Result
            // checked.
            var idcode = new CyJtagPacket(CyJtagState.SHIFT_DR, 0, 32, Bits(0, 32));
            var write = new CyJtagPacket(CyJtagState.SHIFT_DR, 0, 0, Bits(0xA5A5F00F, 32));
            var read = new CyJtagPacket(CyJtagState.SHIFT_DR, 0, 32, Bits(0, 32));
            // IR 0xE comes before the IDCODE shift and IR 0x2 before the write and read. The
            // read's shift gets back the 0xA5A5F00F that the write left in that data register.
            var packets = new[] { new CyJtagPacket(CyJtagState.SHIFT_IR, 0, 0, Bits(0xE, 4)), idcode,
                                  new CyJtagPacket(CyJtagState.SHIFT_IR, 0, 0, Bits(0x2, 4)), write, read };
            Assert.True(((ICyJtagChannel)m_channel).SendPacket(target, packets).IsOk);
            Assert.Equal(SILICON_ID, Value(idcode.Result));
            Assert.Equal(0xA5A5F00Fu, Value(read.Result));
        }

        [Fact]
        public void I2cPacketsWriteAndReadTheSlave()
        {
            var channel = (ICyI2cChannel)m_channel;
            Open(CyAutoDbgProtocol.I2C);
            // The first byte, 0x10, precedes the data 1, 2, 3; the read sends 0x10 alone and asks
            // for three bytes back, which come back as 1, 2, 3.
            var write = new CyI2cPacket(0x08, false, new byte[] { 0x10, 1, 2, 3 });
            Assert.True(channel.SendPacket(null, write).IsOk);
            Assert.True(write.Ack);
            var read = new CyI2cPacket(0x08, true, new byte[] { 0x10 }, new byte[3]);
            Assert.True(channel.SendPacket(null, read).IsOk);
            Assert.True(read.Ack);
            Assert.Equal(new byte[] { 1, 2, 3 }, read.Result);

            // No slave answers at 0x09. SendPacket still succeeds and the NACK shows only in Ack.
            var nobody = new CyI2cPacket(0x09, false, new byte[] { 0x10, 1 });
            Assert.True(channel.SendPacket(null, nobody).IsOk);
            Assert.False(nobody.Ack);
        }

        [Fact]
        public void SpiPortFindsAnSpiTarget()
        {
            // Open's Single together with IsType requires exactly one target, of type CySpiBus.
            Assert.IsType<CySpiBus>(Open(CyAutoDbgProtocol.SPI));
            Assert.True(m_channel.IsTransportActive<ICySpiChannel>());
        }

        [Fact]
        public void PortSettingsAreSavedLoadedAndReset()
        {
            Open(CyAutoDbgProtocol.SWD);
            var mgr = (CyPPIOChannelMgr)m_channel.ChannelMgr;
            // The value is in Hz; OperatingFrequency reads in MHz, so 2000000 shows as 2.0.
            Assert.True(((ICyConfigurableChannel)m_channel).SetParameter("SWD", "FREQUENCY", "2000000").IsOk);
            // A property change saves the settings file.
            m_channel.VisualIdentify = true;
            Assert.True(m_channel.VisualIdentify);
            // Setting VisualIdentify saved the file while the frequency was still 2000000.
            Assert.True(File.Exists(mgr.SettingsFilePath));
            Assert.True(((ICyConfigurableChannel)m_channel).SetParameter("SWD", "FREQUENCY", "3000000").IsOk);
            Assert.Equal(3.0, m_channel.OperatingFrequency);
            // Restoring that file undoes the later 3000000 and brings back 2.0.
            Assert.True(mgr.PortMgrWrapper.RestoreSettings(mgr.SettingsFilePath).IsOk);
            Assert.Equal(2.0, m_channel.OperatingFrequency);
            // An empty path resets to the default, 1.5.
            Assert.True(mgr.PortMgrWrapper.RestoreSettings(String.Empty).IsOk);
            Assert.Equal(1.5, m_channel.OperatingFrequency);

            // A non-numeric value and an unknown protocol section are both refused.
            Assert.True(((ICyConfigurableChannel)m_channel).SetParameter("SWD", "FREQUENCY", "fast").IsNotOk);
            Assert.True(((ICyConfigurableChannel)m_channel).SetParameter("USB", "FREQUENCY", "1").IsNotOk);
            // A settings file not saved yet gives the defaults; a damaged one is refused.
            Assert.True(mgr.PortMgrWrapper.RestoreSettings(Path.Combine(Path.GetTempPath(), "none.xml")).IsOk);
            string damaged = Path.GetTempFileName();
            File.WriteAllText(damaged, "not xml");
            Assert.True(mgr.PortMgrWrapper.RestoreSettings(damaged).IsNotOk);

            // A channel of its own, so the shared one keeps its protocol: a setting given with no
            // port open, or one that the port refuses, is an error.
            m_channel.UnacquireChannel();
            // Same manager and name as the shared channel, but not acquired.
            CyPPIOChannel channel = new CyPPIOChannel(mgr, m_channel.Name);
            var parameters = new Dictionary<string, string> { { "PROTOCOL", "SWD" }, { "FREQUENCY", "1000000" } };
            // Fails because the channel is not yet acquired.
            Assert.True(channel.SetParameters(parameters).IsNotOk);
            Assert.True(channel.SetParameter("SWD", "FREQUENCY", "1000000").IsNotOk);
            Assert.True(channel.AcquireChannel().IsOk);
            parameters["PROTOCOL"] = "DAPLinkMODE";
            // After acquiring, an unknown protocol name is refused.
            Assert.True(channel.SetParameters(parameters).IsNotOk);
            channel.UnacquireChannel();
        }
    }
}
