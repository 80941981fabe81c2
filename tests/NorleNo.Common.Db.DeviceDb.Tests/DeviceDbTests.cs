/*
 * Loads the device catalog from the installed data, optionally adding devices from a folder given
 * with -devices, and checks lookups, resources and pin packages. It also checks how extra,
 * obsolete, kit-only and damaged device files are handled. Each test builds a CyApp from its own
 * command line and then calls Load, which reads the catalog into the process-wide DeviceCatalog. A
 * message display can be attached to the app's manager before Load to catch load-time reports.
 * Extra device files are produced by WriteDataFile through CyDataFile, so they are in the form the
 * loader expects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using Xunit;

namespace NorleNo.Common.Db.DeviceDb.Tests
{
    /// <summary>
    /// The device catalog loaded as the program loads it, from the data shipped in the install
    /// folder, plus devices of a -devices folder written with the project's CyDataFile.
    /// </summary>
    public class DeviceDbTests : IDisposable
    {
        /// <summary>
        /// The one installed part that the assertions are written around.
        /// </summary>
        private const string PART = "NN4B45AXI-483";
        /// <summary>
        /// The silicon ID expected for PART; the override test uses a value one higher.
        /// </summary>
        private const uint SILICON_ID = 0x04C81193;
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "NorleNo.DeviceDb.Tests." + Guid.NewGuid().ToString("N"));

        private class RecordingDisp : CyStsMsgDisp
        {
            public readonly List<CyStsMsg> Shown = new List<CyStsMsg>();
            public override IEnumerable<ICyStsMsgDisp> Displays { get { return new ICyStsMsgDisp[0]; } }
            public override CyDialogResult DisplayMsg(CyStsMsgMgr msgMgr, string module, CyStsMsg msg, string msgSummary, string msgDesc)
            {
                Shown.Add(msg);
                // OK is returned so a load reporting a problem does not wait on a choice.
                return CyDialogResult.OK;
            }
            public override void UpdateNotices(IEnumerable<CyStsMsg> add, IEnumerable<CyStsMsg> remove) { }
            public override void Write(string msg, CyStsMsgLevel level, IEnumerable<CyDocLoc> locs) { }
        }

        public DeviceDbTests()
        {
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        /// <summary>
        /// Loads the catalog into the given (current) app the way tools do, without the IDE.
        /// </summary>
        private static ICyDcCatalog Load(CyApp app)
        {
            // The app parameter is not used here; the catalog is loaded for the current app and
            // then taken from the static DeviceCatalog.
            CyDcPlugin.ManuallyLoadCatalog();
            return CyDcUtils.DeviceCatalog;
        }

        private void WriteDataFile(string name, string text)
        {
            using (Stream inS = new MemoryStream(Encoding.ASCII.GetBytes(text)))
            using (Stream outS = File.Create(Path.Combine(m_dir, name)))
            {
                // Converts the plain text into the data-file form and writes it into the -devices
                // folder.
                CyDataFile.WriteFile(inS, outS);
            }
        }

        [Fact]
        public void CatalogLoadsAndFindsTheDeviceByPartAndSiliconId()
        {
            ICyDcCatalog cat = Load(new CyApp(new string[0]));

            // The installed data holds exactly one family, one series and one die for PrivoNo4.
            ICyDcMarketingFamily family = Assert.Single(cat.MarketingFamilies);
            ICyDcMarketingSeries series = Assert.Single(family.MarketingSeries);
            ICyDcHardwareDie die = Assert.Single(cat.GetHardwareArchitecture("PrivoNo4").HardwareDies);
            ICyDcDevice dev = cat.GetDevice(PART);
            Assert.Equal(PART, dev.PartNumber);
            Assert.Same(die, dev.HardwareDie);
            Assert.Same(series, dev.MarketingSeries);
            Assert.Equal(CyDcProcessorType.CortexM0, die.ProcessorType);
            Assert.Equal(CyDcSiliconRev.PRODUCTION, dev.Revision);
            Assert.Equal(17, dev.GetSiliconRevMapping());
            Assert.Equal(SILICON_ID, dev.GetSiliconID());
            Assert.Equal(32, dev.GetResource(CyDevCatRscs.FLASH_KB).IntValue);
            Assert.Equal("Flash (KB)", dev.GetResource(CyDevCatRscs.FLASH_KB).DisplayName);
            Assert.False(dev.HasResource(CyDevCatRscs.JTAGID));

            // Lookups by silicon ID, with or without a revision, return the very same device
            // instance as the lookup by part number.
            Assert.Same(dev, cat.GetDevice(SILICON_ID));
            Assert.Same(dev, cat.GetDevice(SILICON_ID, CyDcSiliconRev.PRODUCTION));
            Assert.Same(dev, family.DefaultDevice);
            Assert.Same(dev, series.LargestDevice);
            Assert.Same(dev, cat.GetLargestDevice(CyDcSiliconRev.PRODUCTION));
            // No ES1 device is installed, so no largest device exists for that revision.
            Assert.Null(cat.GetLargestDevice(CyDcSiliconRev.ES1));
            Assert.Equal(PART, cat.LookupDeviceDisplayName(SILICON_ID, false));
            Assert.Equal(CyIdMatchType.ExactMatch, dev.CheckResourceCompatability(dev));
            string nba;
            Assert.True(cat.DeviceIsValid(PART, out nba));
            Assert.Same(series, CyDcUtils.GetPreferredMarketingCategory(dev));

            // Unknown parts and silicon IDs are not found.
            Assert.Null(cat.GetDevice("NN0000"));
            Assert.Null(cat.GetDevice(0x12345678));
            Assert.Null(cat.LookupDeviceDisplayName(0x12345678, true));
            Assert.False(cat.DeviceIsValid("NN0000", out nba));
            // Checking against null gives NoMatch rather than throwing.
            Assert.Equal(CyIdMatchType.NoMatch, dev.CheckResourceCompatability(null));
        }

        [Fact]
        public void DeviceParamsAndPinPackageLoadFromTheArchitectureData()
        {
            ICyDcDevice dev = Load(new CyApp(new string[0])).GetDevice(PART);

            CyDcDeviceParams prms = dev.DeviceParams;
            Assert.NotNull(prms);
            Assert.Empty(dev.IpBlocks.GetIPBlockInfo("nosuch").Parameters);
            CyPinPackage pkg = dev.PinPackage;
            Assert.Equal("44-TQFP", pkg.PackageName);
            // The package has three pins, and P4[0] is the one at index 2.
            Assert.Equal(3, pkg.Pins.Count);
            CyPin pin = pkg.GetPinFromName("P4[0]");
            Assert.Same(pin, pkg.GetPin(2));
            CyPad pad = Assert.Single(pin.Pads);
            // The pin has a single pad, and port 4, pin 0 reaches that same pad.
            Assert.Same(pad, pkg.GetPad(4, 0));
            Assert.True(pad.HasIoCapability(CyIOCapability.I2C_SCL));
            Assert.False(pkg.GetPad(2, 0).HasIoCapability(CyIOCapability.I2C_SCL));
            Assert.Equal(2, pkg.BondedPads.Count(p => p.IsPortPin));
            // A port and pin with no pad give null.
            Assert.Null(pkg.GetPad(7, 7));

            string file = Path.Combine(m_dir, "pins.xml");
            Assert.True(pkg.Export(file).IsOk);
            // The exported file names the pin, which shows the package was written out.
            Assert.Contains("P4[0]", File.ReadAllText(file));
        }

        [Fact]
        public void KitDevicesStayOutWithoutTheirKit()
        {
            // The header sets the columns. The first part is marked Obsolete. The second part
            // lists two required kits in one quoted field, so its comma stays inside the field.
            WriteDataFile("extra.cydata",
                "PARTNUMBER,DEVICEDIE,DEVICESERIES,PARTAVAILABILITY,SILICONID,SILICON_REVISION,FLASH_KB,REQUIRED_KITS\r\n" +
                "NN4B65AXI-473,PrivoNo4B,PrivoNo 4B00,Obsolete,0x04C91193,PRODUCTION,64,none\r\n" +
                "NN4B45KIT-001,PrivoNo4B,PrivoNo 4B00,Active,0x04CA1193,PRODUCTION,32,\"KitA, KitB\"\r\n");

            ICyDcCatalog cat = Load(new CyApp(new[] { "-devices", m_dir }));
            ICyDcDevice obsolete = cat.GetDevice("NN4B65AXI-473");
            Assert.NotNull(obsolete);
            Assert.Null(cat.GetDevice("NN4B45KIT-001"));
            // An obsolete part is no valid choice and is left out of the display names and sizes.
            string nba;
            Assert.False(cat.DeviceIsValid("NN4B65AXI-473", out nba));
            // Without the third argument set to true, the obsolete part's ID gives no display
            // name.
            Assert.Null(cat.LookupDeviceDisplayName(0x04C91193, false));
            Assert.Equal("NN4B65AXI-473", cat.LookupDeviceDisplayName(0x04C91193, true));
            // The obsolete part has 64 KB of flash against PART's 32, yet PART is still reported
            // as the largest device.
            Assert.Equal(PART, cat.LargestDevice.PartNumber);
            // The larger part of the same die can stand in for the smaller.
            Assert.Equal(CyIdMatchType.CompatibleMatch, cat.GetDevice(PART).CheckResourceCompatability(obsolete));

            // The kit gate stays shut in every run; in a unit-test run -.device overrides an ID.
            CyApp app = new CyApp(new[] { "-devices", m_dir, "-.device", PART + "=0x04C81194" }) { IsUnitTest = true };
            cat = Load(app);
            Assert.Null(cat.GetDevice("NN4B45KIT-001"));
            // The override replaces PART's ID with 0x04C81194, one above the installed value.
            Assert.Equal(0x04C81194u, cat.GetDevice(PART).GetSiliconID());
        }

        [Fact]
        public void BadDeviceFileIsReportedAndTheInstalledDevicesStillLoad()
        {
            // Plain text, not written through CyDataFile, so it cannot be parsed as a data file.
            File.WriteAllText(Path.Combine(m_dir, "broken.cydata"), "not a data file");
            CyApp app = new CyApp(new[] { "-devices", m_dir });
            RecordingDisp disp = new RecordingDisp();
            app.MessageManager.AddUnattenedDisplay(disp);

            ICyDcCatalog cat = Load(app);

            // Exactly one message is shown, from module "ddb" with ID DataFileParseError, and the
            // installed part still loads.
            CyStsMsg msg = Assert.Single(disp.Shown);
            Assert.Equal("ddb", msg.MsgModule);
            Assert.Equal("DataFileParseError", msg.MsgId);
            Assert.NotNull(cat.GetDevice(PART));
        }

        [Fact]
        public void TruncatedDeviceFileIsReportedAsDamagedAndTheCatalogStillLoads()
        {
            // One hundred GUIDs make a file long enough that cutting it below removes most of its
            // content.
            WriteDataFile("cut.cydata", string.Concat(Enumerable.Range(0, 100).Select(i => Guid.NewGuid() + ",")));
            string file = Path.Combine(m_dir, "cut.cydata");
            // The file is cut to its first 60 bytes.
            File.WriteAllBytes(file, File.ReadAllBytes(file).Take(60).ToArray());
            CyApp app = new CyApp(new[] { "-devices", m_dir });
            RecordingDisp disp = new RecordingDisp();
            app.MessageManager.AddUnattenedDisplay(disp);

            ICyDcCatalog cat = Load(app);

            // The single message says the file is not in the expected format, and the catalog
            // still holds the installed part.
            Assert.Contains("not in the expected data file format", Assert.Single(disp.Shown).MsgSummary);
            Assert.NotNull(cat.GetDevice(PART));
        }
    }
}
