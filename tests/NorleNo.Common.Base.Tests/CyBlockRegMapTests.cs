/*
 * Checks that a block register map read from XML resolves nested blocks into registers with full
 * names, addresses, field masks and a combined reset value, and that those registers feed the C
 * header generator. It also checks that a map written back to XML parses to the same field values,
 * and that an element the parser does not expect makes parsing fail. Each test parses the same MAP
 * text through CyBlockRegMap.Parse, which reports problems through its out CyErr.
 */
using System.IO;
using System.Linq;
using NorleNo.Common.Base;
using Xunit;

namespace NorleNo.Common.Base.Tests
{
    public class CyBlockRegMapTests
    {
        /// <summary>
        /// Register DR sits in block PRT0 inside block IO, so its full name carries both block
        /// names while the short name asserted below, PRT0_DR, drops IO. PIN3 gives its bit range
        /// high to low, from 4 to 3.
        /// </summary>
        private const string MAP =
            "<blockRegMap xmlns=\"http://cypress.com/xsd/cyblockregmap\">" +
            "<block name=\"IO\" baseAddr=\"0x40005000\" size=\"0x100\">" +
            "<block name=\"PRT0\" baseAddr=\"0x40005000\" size=\"0x10\" unique_name_space=\"true\">" +
            "<register name=\"DR\" baseAddr=\"0x40005004\" size=\"0x4\" bitWidth=\"32\">" +
            "<field name=\"PIN1\" from=\"1\" to=\"1\" access=\"RW\"><value name=\"HIGH\" value=\"1\" /></field>" +
            "<field name=\"PIN3\" from=\"4\" to=\"3\" access=\"RW\" reset=\"10\" />" +
            "</register></block></block></blockRegMap>";

        public CyBlockRegMapTests()
        {
            // xUnit builds a new instance of the class for every test, so this runs before each
            // one; the CyApp made here is not stored.
            new CyApp(new string[0]);
        }

        [Fact]
        public void RegisterMapBecomesCHeader()
        {
            CyErr err;
            CyBlockRegMap map = CyBlockRegMap.Parse(new StringReader(MAP), out err);
            Assert.True(err.IsOk, err.Message);
            // GetElementByFullName joins the block and register names with underscores, IO, PRT0
            // and DR giving IO_PRT0_DR; the cast expects a register back.
            CyRegister dr = (CyRegister)map.GetElementByFullName("IO_PRT0_DR");
            Assert.Equal(0x40005004u, dr.Address);
            Assert.Equal("PRT0_DR", dr.ShortName);
            // PIN1 covers bit 1 alone, so its mask is 1 << 1 = 2.
            Assert.Equal(2u, dr.GetFieldByName("PIN1").Mask);
            // PIN1 has no reset value; PIN3's "10" sets bit 4.
            Assert.Equal(0x10u, dr.GetResetValue());

            StringWriter header = new StringWriter();
            // The generator writes into the StringWriter; the name cydevice.h becomes the
            // CYDEVICE_H include guard checked below, and defines go between the header call that
            // opens the guard and the footer call that closes it.
            CyIncludeFileGenerator gen = CyIncludeFileGenerator.Create(CyIncludeFileType.C, header, "cydevice.h", "Test map");
            gen.GenerateFileHeader();
            // DefineAddress gives the long name CYDEV_IO_PRT0_DR and ShortDefineAddress the short
            // CYREG_PRT0_DR; both print the address in hex with a u suffix.
            gen.GenerateDefine(dr.DefineAddress, dr.Address);
            gen.GenerateDefine(dr.ShortDefineAddress, dr.Address);
            gen.GenerateFileFooter();
            string text = header.ToString();
            Assert.Contains("#if !defined(CYDEVICE_H)", text);
            Assert.Contains("#define CYDEV_IO_PRT0_DR 0x40005004u", text);
            Assert.Contains("#define CYREG_PRT0_DR 0x40005004u", text);
            // EndsWith pins the footer as the last text written, ending in Environment.NewLine.
            Assert.EndsWith("#endif /* CYDEVICE_H */" + System.Environment.NewLine, text);
        }

        [Fact]
        public void WrittenMapReadsBack()
        {
            CyErr err;
            CyBlockRegMap map = CyBlockRegMap.Parse(new StringReader(MAP), out err);
            StringWriter xml = new StringWriter();
            // Disposing the XmlWriter flushes its buffer into the StringWriter before the text is
            // read back.
            using (System.Xml.XmlWriter w = System.Xml.XmlWriter.Create(xml))
            {
                map.GenerateXML(w);
            }
            // err is reused, so only the second parse's outcome is asserted.
            CyBlockRegMap again = CyBlockRegMap.Parse(new StringReader(xml.ToString()), out err);
            Assert.True(err.IsOk, err.Message);
            CyRegField pin = ((CyRegister)again.GetElementByFullName("IO_PRT0_DR")).GetFieldByName("PIN1");
            // Single fails unless exactly one named value survived the round trip, and it must
            // still hold 1.
            Assert.Equal(1u, pin.RegFieldValues.Single().Value);
        }

        [Fact]
        public void UnexpectedElementIsAnError()
        {
            CyErr err;
            // Renaming every field element to bogus gives a register a child it does not expect;
            // Parse returns null and sets the error instead of throwing.
            Assert.Null(CyBlockRegMap.Parse(new StringReader(MAP.Replace("<field", "<bogus").Replace("</field>", "</bogus>")), out err));
            Assert.True(err.IsNotOk);
        }
    }
}
