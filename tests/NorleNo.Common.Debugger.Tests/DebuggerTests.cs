/*
 * Tests the debugger's parts that need no device: breakpoints written to XML and read back, the
 * duplicate rules of the backend's breakpoint list, address spaces and their limits, number
 * parsing and formatting in each radix, the GDB MI record parser, breakpoint indicators, the
 * options page and plug-in loading. ToXml and FromXml are the helpers the XML tests round-trip
 * through. The static constructor runs once before any test and registers the breakpoint types by
 * their Guids so ReadXml can resolve them.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Debugger.Properties;
using NorleNo.JalneMex;
using Xunit;

namespace NorleNo.Common.Debugger.Tests
{
    /// <summary>
    /// The debugger's breakpoint model, addresses and number helpers.
    /// </summary>
    public class DebuggerTests
    {
        static DebuggerTests()
        {
            // The settings files go to a folder of the tests, not the user's.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "NorleNo.Common.Debugger.Tests"));
            // As the program does for the plug-in assemblies: the breakpoint types are read by their Guids.
            CyTypeMapper.pvt_MapTypesFromAssembly(typeof(CyBreakpoint).Assembly);
        }

        private static string ToXml(CyBreakpoint bpt)
        {
            StringWriter text = new StringWriter();
            // The writer is disposed before the text is taken, which flushes it; reading the
            // StringWriter inside the block could give incomplete XML. Omitting the declaration
            // leaves only the breakpoint element.
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                bpt.WriteXml(writer);
            }
            return text.ToString();
        }

        /// <summary>
        /// The new() constraint lets the helper make an empty breakpoint of the asked type for
        /// ReadXml to fill.
        /// </summary>
        private static T FromXml<T>(string xml) where T : CyBreakpoint, new()
        {
            T bpt = new T();
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                // Moves past any leading whitespace or declaration to the root element, where
                // ReadXml starts.
                reader.MoveToContent();
                bpt.ReadXml(reader);
            }
            return bpt;
        }

        [Fact]
        public void BreakpointsSurviveAnXmlRoundTrip()
        {
            // Hit count 3 and the condition are passed in, the two flags true and false, and
            // Enabled is switched off by the initializer, so every field read back differs from
            // its default.
            CyFileLineBreakpoint line = new CyFileLineBreakpoint("main.c", 42, true, false, 3, "i > 2") { Enabled = false };
            CyFileLineBreakpoint readLine = FromXml<CyFileLineBreakpoint>(ToXml(line));
            Assert.Equal("main.c:42", readLine.Location);
            // Boxed together so one assert compares all five fields; 3u matters because an int 3
            // would not equal the unsigned hit count.
            Assert.Equal(new object[] { 3u, "i > 2", false, true, false },
                         new object[] { readLine.HitCount, readLine.Condition, readLine.Enabled, readLine.Hardware, readLine.Temporary });

            // GetMaskedIgnoreBits(5) gives the mask that reads back below as IgnoreBits 3.
            CyMemoryWatchpoint watch = new CyMemoryWatchpoint(0x20000010, CyMemoryWatchpoint.GetMaskedIgnoreBits(5), CyAutoDbgWatchType.BOTH, true, 0, string.Empty);
            CyMemoryWatchpoint readWatch = FromXml<CyMemoryWatchpoint>(ToXml(watch));
            Assert.Equal(0x20000010UL, readWatch.HardwareAddress);
            Assert.Equal(3, readWatch.IgnoreBits);
            Assert.True(readWatch.Temporary);
            // Without a debug session the location shows the raw address.
            Assert.Equal("*536870928", readWatch.Location);
        }

        [Fact]
        public void BreakpointXmlOfAnUnknownVersionIsRejected()
        {
            // Every attribute value written as "1" becomes "9"; reading the result is expected to
            // throw.
            string xml = ToXml(new CyFileLineBreakpoint("a.c", 1, false, false, 0, string.Empty)).Replace("\"1\"", "\"9\"");
            Assert.ThrowsAny<Exception>(() => FromXml<CyFileLineBreakpoint>(xml));
        }

        [Fact]
        public void AddressesMapIntoTheirAddressSpace()
        {
            // The third argument bounds the space's offsets: here 0 to 0xFFFF for code and 0 to
            // 0xFF above 0x20000000 for data.
            CyAddressSpace code = new CyAddressSpace("Code", "code", 0xFFFF, 0x0, 0x0, null);
            CyAddressSpace data = new CyAddressSpace("Data", "data", 0xFF, 0x20000000, 0x0, new[] { new CyAddressSpaceLimit(0x20000000, 4, CyAddressSpaceLimit.CyLimitType.ReadOnly) });
            CyAddressSpace[] spaces = new[] { code, data };
            CyErr err;

            // 0x20000010 lies in the data space, at offset 0x10 from its base 0x20000000.
            CyDebugAddress address = CyDebugAddress.FromHardwareAddress(spaces, 0x20000010, out err);
            Assert.True(err.IsOk);
            Assert.Same(data, address.AddressSpace);
            Assert.Equal(0x10u, address.Offset);
            Assert.Equal(0x20000010u, address.HardwareAddress);
            // For this space a backend address equal to the hardware address gives an equal
            // CyDebugAddress.
            Assert.Equal(address, CyDebugAddress.FromBackendAddress(spaces, 0x20000010, out err));
            Assert.Equal("0x20000010", address.ToString());

            // 0x20000100 is offset 0x100 in the data space, one past its 0xFF bound, and below no
            // other space, so null comes back with an error.
            Assert.Null(CyDebugAddress.FromHardwareAddress(spaces, 0x20000100, out err));
            Assert.True(err.IsNotOk);

            // Removing the one read-only limit leaves the list empty.
            data.RemoveLimit(data.Limits[0]);
            Assert.Empty(data.Limits);
        }

        [Fact]
        public void NumbersAreParsedAndSplitAsTheBackEndWritesThem()
        {
            UInt64 value;
            // A 0x prefix means hex, with digits of either case.
            Assert.True(CyRadixConverter.TryParseUnsignedInt("0x2000abCD", out value));
            Assert.Equal(0x2000ABCDUL, value);
            // A leading 0 means octal: 017 is 1·8 + 7 = 15.
            Assert.True(CyRadixConverter.TryParseUnsignedInt("017", out value));
            Assert.Equal(15UL, value);
            Assert.True(CyRadixConverter.TryParseUnsignedInt("42", out value));
            Assert.Equal(42UL, value);
            // A prefix with no digits, a sign and a trailing non-digit are each refused.
            Assert.False(CyRadixConverter.TryParseUnsignedInt("0x", out value));
            Assert.False(CyRadixConverter.TryParseUnsignedInt("-1", out value));
            Assert.False(CyRadixConverter.TryParseUnsignedInt("12g", out value));

            // GetBytes writes the lowest byte first, and CreateNumber reads the bytes back in the
            // same order.
            Assert.Equal(new byte[] { 0x78, 0x56, 0x34, 0x12 }, CyDebugUtil.GetBytes(0x12345678));
            Assert.Equal(0x12345678u, CyDebugUtil.CreateNumber(CyDebugUtil.GetBytes(0x12345678)));
        }

        [Fact]
        public void NumericInputIsValidOnlyWithinItsBounds()
        {
            CyNumericInputValidator validator = new CyNumericInputValidator(1, 10);
            // The bounds are inclusive: 10, the upper bound, is valid, 0 is below 1 and "ten" is
            // not a number.
            Assert.True(validator.IsValid("10"));
            Assert.False(validator.IsValid("0"));
            Assert.False(validator.IsValid("ten"));
        }

        [Fact]
        public void FileLineBreakpointsAreKeptWithoutDuplicates()
        {
            CyBackendWrapper wrapper = new CyBackendWrapper();
            CyFileLineBreakpoint first;
            // The last argument is given as true for each info in this test.
            Assert.True(wrapper.AddFileLineBreakpoint(new CyAutoDbgFileBrkPtInfo("/p/main.c", 7, true, false, 0, string.Empty, true), null, out first).IsOk);

            // Moving another breakpoint onto line 7 is refused and the moved one stays where it was.
            CyFileLineBreakpoint second, moved;
            wrapper.AddFileLineBreakpoint(new CyAutoDbgFileBrkPtInfo("/p/main.c", 9, true, false, 0, string.Empty, true), null, out second);
            Assert.True(wrapper.AddFileLineBreakpoint(new CyAutoDbgFileBrkPtInfo("/p/main.c", 7, false, true, 0, string.Empty, true), second, out moved).IsNotOk);
            Assert.Null(moved);
            // The list keeps insertion order and holds no duplicate.
            Assert.Equal(new[] { "/p/main.c:7", "/p/main.c:9" }, wrapper.Breakpoints.Select(b => b.Location));

            Assert.True(wrapper.RemoveBreakpoint(first).IsOk);
            // first is gone after the first removal, so the second one fails.
            Assert.True(wrapper.RemoveBreakpoint(first).IsNotOk);
        }

        [Fact]
        public void BreakpointIndicatorsShowStateAndSettingsColours()
        {
            CyFileLineBreakpoint bpt = new CyFileLineBreakpoint("/p/main.c", 3, true, false, 0, string.Empty);
            // Enabled and hardware picks the plain breakpoint image.
            Assert.Equal(GarneZaImage.Breakpoint.Index, CyBreakpointIndicator.GetImageIndex(bpt));
            bpt.Enabled = false;
            bpt.Hardware = false;
            // Disabled and software picks the disabled software image.
            Assert.Equal(GarneZaImage.SoftwareBreakpointDisabled.Index, CyBreakpointIndicator.GetImageIndex(bpt));
            bpt.Condition = "x == 1";
            bpt.BackendData = CyReturnedBreakPoint.DATA_ERROR;
            // A condition the backend reported as a data error takes precedence over the disabled
            // state.
            Assert.Equal(GarneZaImage.SoftwareBreakpointConditionError.Index, CyBreakpointIndicator.GetImageIndex(bpt));

            using (CyBreakpointIndicator indicator = new CyBreakpointIndicator(bpt, "/p/main.c", 3))
            {
                Assert.Equal("/p/main.c", indicator.CanonicalDocName);
                // unchecked is needed because 0xff37a54b is above int.MaxValue; the cast keeps the
                // same 32 bits as an ARGB value.
                Assert.Equal(System.Drawing.Color.FromArgb(unchecked((int)0xff37a54b)), indicator.BackGround);
                Assert.Equal(System.Drawing.Color.White, indicator.ForeGround);
                Assert.NotNull(indicator.GetDisplayImage());
            }
            // An indicator name with no default gives null, not an exception.
            Assert.Null(new CyIndicatorSettings().GetDefault("NoSuchIndicator"));
        }

        [Fact]
        public void DebuggerOptionsAreShownSavedAndReset()
        {
            GarneZaSettings settings = new GarneZaSettings();
            settings.RunTo = CyRunDebugTill.RESET_VECTOR;
            settings.DefaultRadix = CyAutoDbgRadix.Oct;
            // The page is built from the settings object, so it shows RESET_VECTOR and Oct.
            using (GarneZaGeneralOptionsControl page = new GarneZaGeneralOptionsControl(settings))
            {
                // Height above 0 shows the "Run to" control was laid out on the page, not only
                // added.
                Assert.Contains(page.Controls.Cast<System.Windows.Forms.Control>(), c => c.Text == "Run to" && c.Height > 0);

                // The page writes back what it shows and saves it.
                page.OnApplyOk();
                // A fresh settings object reads what OnApplyOk saved, which proves the values
                // reached the settings file in the tests' folder.
                GarneZaSettings saved = new GarneZaSettings();
                Assert.Equal(CyRunDebugTill.RESET_VECTOR, saved.RunTo);
                Assert.Equal(CyAutoDbgRadix.Oct, saved.DefaultRadix);

                // ResetToDefaults writes the defaults into the page's settings object, MAIN and
                // Hex.
                page.ResetToDefaults();
                Assert.Equal(CyRunDebugTill.MAIN, settings.RunTo);
                Assert.Equal(CyAutoDbgRadix.Hex, settings.DefaultRadix);
            }
        }

        [Fact]
        public void GdbRecordsAreReadWithTheirTuplesListsAndEscapes()
        {
            // An async record: "*" then the class, then name=value results whose values are
            // strings, {} tuples or [] lists.
            NorleNo.Common.Debugger.GDB.CyMiRecord stopped = NorleNo.Common.Debugger.GDB.CyMiRecord.Parse(
                "*stopped,reason=\"breakpoint-hit\",disp=\"del\",bkptno=\"2\",frame={addr=\"0x0000000e\",func=\"main\",args=[],file=\"main.c\",line=\"16\"}");
            Assert.Equal("stopped", stopped.Class);
            Assert.Equal("del", stopped.GetString("disp"));
            // GetNumber reads the 0x prefix: "0x0000000e" is 14; "16" is read as decimal.
            Assert.Equal(0xeUL, stopped.GetTuple("frame").GetNumber("addr"));
            Assert.Equal(16UL, stopped.GetTuple("frame").GetNumber("line"));
            // args=[] parses to an empty list, not a missing value.
            Assert.Empty(stopped.GetTuple("frame").GetList("args"));

            // Lists of results keep the values; strings lose their escapes.
            NorleNo.Common.Debugger.GDB.CyMiRecord frames = NorleNo.Common.Debugger.GDB.CyMiRecord.Parse(
                "^done,stack=[frame={level=\"0\",func=\"add_step\"},frame={level=\"1\",func=\"main\"}],value=\"\\\"a\\tb\\\"\\101\"");
            Assert.Equal("done", frames.Class);
            // Each frame={...} of the list is kept as a record whose fields can be read with
            // GetString.
            Assert.Equal(new[] { "add_step", "main" }, frames.GetList("stack").Cast<NorleNo.Common.Debugger.GDB.CyMiRecord>().Select(f => f.GetString("func")));
            // The C escapes are decoded: \" becomes a quote, \t a tab and the octal \101 (65) the
            // letter A.
            Assert.Equal("\"a\tb\"A", frames.GetString("value"));
            Assert.Null(frames.GetString("missing"));
            // A missing name gives null from GetString and the default, 7 here, from GetNumber.
            Assert.Equal(7UL, frames.GetNumber("missing", 7));
        }

        [Fact]
        public void StopAddressesAreWrittenInTheRadixAndWidth()
        {
            // Hex of an INT is padded to 8 digits: 0x7a becomes 0x0000007a.
            Assert.Equal("0x0000007a", CyRadixConverter.SetRadix(0x7a, CyAutoDbgRadix.RADIX_HEX, CyIntegerSize.INT, CyVariableType.BaseType.UNSIGNED_INTEGER));
            // -1 in the 32 bits of an INT is all ones.
            Assert.Equal("0xffffffff", CyRadixConverter.SetRadix(-1, CyAutoDbgRadix.Hex, CyIntegerSize.INT, CyVariableType.BaseType.SIGNED_INTEGER));
            // 0xff read as a signed CHAR is -1; the same byte unsigned is 255 below.
            Assert.Equal("-1", CyRadixConverter.SetRadix(0xff, CyAutoDbgRadix.Dec, CyIntegerSize.CHAR, CyVariableType.BaseType.SIGNED_INTEGER));
            Assert.Equal("255", CyRadixConverter.SetRadix(0xff, CyAutoDbgRadix.Dec, CyIntegerSize.CHAR, CyVariableType.BaseType.UNSIGNED_INTEGER));
            // Binary is padded to the 8 bits of a CHAR: 5 becomes 0b00000101.
            Assert.Equal("0b00000101", CyRadixConverter.SetRadix(5, CyAutoDbgRadix.Bin, CyIntegerSize.CHAR, CyVariableType.BaseType.UNSIGNED_INTEGER));
            // Octal gets a leading 0 but no padding to the width: 15 becomes 017 even for a SHORT.
            Assert.Equal("017", CyRadixConverter.SetRadix(15, CyAutoDbgRadix.Oct, CyIntegerSize.SHORT, CyVariableType.BaseType.UNSIGNED_INTEGER));
        }

        [Fact]
        public void TheProgramsStartLoadsTheDebuggerPlugin()
        {
            // A graphical app, so the framework is given a form and the plug-ins that need one can
            // load.
            CyApp app = new CyApp(new string[0]) { IsGraphical = true };
            using (NorleNo.Framework.NorleNoFramework fwk = new NorleNo.Framework.NorleNoFramework())
            {
                app.AppForm = fwk.Form;
                // The static main framework is set before LoadPlugins, as plug-ins may look it up
                // while they load.
                NorleNo.Framework.NorleNoFramework.MainFramework = fwk;
                fwk.LoadPlugins();

                GarneZaPlugin plugin = GarneZaPlugin.GetAppPlugin();
                Assert.NotNull(plugin.BackendWrapper);
                // The plug-in shares the app's own message manager and does not create one of its
                // own.
                Assert.Same(app.MessageManager, plugin.DebugMessageMgr);
            }
        }
    }
}
