/*
 * Checks the table of known silicon ids and the persistence of user-defined devices. Known ids map
 * to SWD and JTAG target objects through CyKnownDevices. User-defined devices go through
 * BrinoVexMgr into the settings file and are read back through CySavedDevicesSettings.
 * CySavedDevice also round-trips through XmlSerializer with a version check. The static
 * constructor points the settings location at a test folder and maps types before any test runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using NorleNo.Common.Base;
using NorleNo.Common.Transport;
using Xunit;

namespace NorleNo.Common.Transport.Tests
{
    /// <summary>
    /// Known silicon ids and the devices the user defines, kept in the settings file.
    /// </summary>
    public class DeviceTests
    {
        static DeviceTests()
        {
            // The settings files go to a folder of the tests, not the user's.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "NorleNo.Common.Transport.Tests"));
            // Runs once, before the first test of the class, after the configuration folder has
            // been set.
            CyTypeMapper.pvt_MapTypesFromAssembly(typeof(CySavedDevice).Assembly);
        }

        [Fact]
        public void KnownDevicesGiveNamedTargets()
        {
            Assert.True(CyKnownDevices.IsKnownDevice(0x1E0AB069));
            Assert.True(CyKnownDevices.IsKnownDevice(CyKnownDevices.ARM_CM0P_ID));
            Assert.False(CyKnownDevices.IsKnownDevice(0x12345678));

            // A known id with no supported SWD implementation still gives a placeholder target
            // that carries the device's name and id.
            ICySwdTarget swd = CyKnownDevices.GetSwdTargetInstance(null, CyKnownDevices.ARM_CM0_ID);
            Assert.IsType<CyUnsupportedSwdTarget>(swd);
            Assert.Equal("ARM Cortex-M0", swd.DisplayName);
            Assert.Equal(CyKnownDevices.ARM_CM0_ID, swd.SiliconID);

            ICyJtagTarget jtag = CyKnownDevices.GetJtagTargetInstance(null, 0x4BA00477);
            Assert.Equal(4, jtag.InstrRegisterSize);
            // The Cortex-M0 id has no JTAG target, so null comes back rather than a placeholder.
            Assert.Null(CyKnownDevices.GetJtagTargetInstance(null, CyKnownDevices.ARM_CM0_ID));
        }

        [Fact]
        public void UserDefinedDevicesAreSavedAndReadBack()
        {
            var mgr = new BrinoVexMgr();
            mgr.AddUserDefinedDevice(new CySavedDevice("Mine", 0x1234, new CySavedDevice.CyJtagOptions(5)), true);
            mgr.AddUserDefinedDevice(new CySavedDevice("Other", 0x99, CySavedDevice.CyJtagOptions.NOT_AVAILABLE), true);
            // A second device with silicon id 0x1234 replaces the first in place, so "Mine again"
            // keeps the first position and "Other" stays second.
            mgr.AddUserDefinedDevice(new CySavedDevice("Mine again", 0x1234, new CySavedDevice.CyJtagOptions(6)), true);

            var saved = new CySavedDevicesSettings().SavedDevices;
            // ToString writes the id as 0x and eight hex digits, then " : " and the name.
            Assert.Equal(new[] { "0x00001234 : Mine again", "0x00000099 : Other" }, saved.Select(d => d.ToString()));
            Assert.Equal(6u, saved[0].JTAG.IrSize);
            // A device saved as NOT_AVAILABLE reads back with IR size 0.
            Assert.Equal(0u, saved[1].JTAG.IrSize);
        }

        [Fact]
        public void SavedDeviceOfAnotherVersionIsRejected()
        {
            var serializer = new XmlSerializer(typeof(CySavedDevice));
            var text = new StringWriter();
            serializer.Serialize(text, new CySavedDevice("Mine", 7, CySavedDevice.CyJtagOptions.NOT_AVAILABLE));
            string xml = text.ToString();
            Assert.Equal("Mine", ((CySavedDevice)serializer.Deserialize(new StringReader(xml))).Name);

            // Turns every attribute value "1" in the XML into "2"; the NotEqual check below makes
            // sure there was one to change.
            string newer = xml.Replace("=\"1\"", "=\"2\"");
            Assert.NotEqual(xml, newer);
            // XmlSerializer wraps an exception thrown while reading in an
            // InvalidOperationException, so the version error is its inner exception.
            var e = Assert.Throws<InvalidOperationException>(() => serializer.Deserialize(new StringReader(newer)));
            Assert.IsType<CyXmlIllFormedVersionException>(e.InnerException);
        }
    }
}
