/*
 * Checks the byte framing of the BLE dongle protocol in both directions. Commands start with 43
 * 59, then a little-endian opcode, a little-endian parameter length and the parameters. Events
 * start with BD A7, then a little-endian length that counts the event opcode and its parameters,
 * then the opcode. CyBleUtils.TryMakePacket takes at most one whole event from the front of a
 * CyByteStream per call, removes its bytes and returns null while an event is incomplete. The
 * tests feed it garbage, split events, back-to-back events and malformed lengths.
 */
using System.Linq;
using NorleNo.Common.Base.Containers;
using NorleNo.Common.BleCommon.BleStackCommands;
using NorleNo.Common.BleCommon.BleStackEvents;
using NorleNo.Common.Transport;
using Xunit;

namespace NorleNo.Common.Transport.Tests
{
    /// <summary>
    /// The BLE dongle protocol: commands as sent, events as received byte by byte.
    /// </summary>
    public class BleProtocolTests
    {
        /// <summary>
        /// Wraps the bytes in a new CyByteStream, the buffer type that TryMakePacket reads from and
        /// consumes.
        /// </summary>
        private static CyByteStream Stream(params byte[] bytes)
        {
            var stream = new CyByteStream();
            stream.AddRange(bytes);
            return stream;
        }

        [Fact]
        public void CommandsEncodeHeaderOpcodeLengthAndParameters()
        {
            // Start-scan has opcode 0xFE93, sent low byte first, and no parameters, so its length
            // field is 00 00.
            Assert.Equal(new byte[] { 0x43, 0x59, 0x93, 0xFE, 0x00, 0x00 }, new CyBleCmdStartScan().GetBytes());

            var discover = new CyBleCmdDiscoverPrimaryServicesByUUID(0x0001, new CyBlePacketParamUuid((ushort)0x180F));
            // Five parameter bytes: the handle 0x0001 as 01 00, then the UUID parameter, three
            // bytes ending with 0x180F low byte first.
            Assert.Equal(new byte[] { 0x43, 0x59, 0x01, 0xFE, 0x05, 0x00, 0x01, 0x00, 0x01, 0x0F, 0x18 }, discover.GetBytes());
            Assert.Equal(5000u, discover.TimeOutMs);

            var include = new CyBleCmdFindIncludedServices(0x0002, 0x0010, 0x0020);
            // Opcode 0xFE02 and six parameter bytes: the three ushort handles 0x0002, 0x0010 and
            // 0x0020, each low byte first.
            Assert.Equal(new byte[] { 0x43, 0x59, 0x02, 0xFE, 0x06, 0x00, 0x02, 0x00, 0x10, 0x00, 0x20, 0x00 }, include.GetBytes());
            Assert.Equal(5000u, include.TimeOutMs);
        }

        [Fact]
        public void EventsAreDecodedAfterGarbageAndOnlyOnceWhole()
        {
            byte[] complete = new CyBleEvtCmdComplete(0xFE93, CyBleEvtCmdStatus.StatusCode.STATUS_OK).GetBytes();
            // Length 6 covers the event opcode 0x047F (7F 04), the completed command's opcode
            // 0xFE93 (93 FE) and the two status bytes.
            Assert.Equal(new byte[] { 0xBD, 0xA7, 0x06, 0x00, 0x7F, 0x04, 0x93, 0xFE, 0x00, 0x00 }, complete);

            // One byte of garbage, then the first half of the event: the garbage goes, the half stays.
            CyByteStream stream = Stream(new byte[] { 0x55 }.Concat(complete.Take(7)).ToArray());
            // The stream holds 8 bytes; this call drops the 0x55 before the BD A7 header and
            // returns null, as only 7 of the 10 event bytes are there.
            Assert.Null(CyBleUtils.TryMakePacket(stream));
            Assert.Equal(7, stream.Count);
            // A second call on the same partial event neither decodes nor removes anything.
            Assert.Null(CyBleUtils.TryMakePacket(stream));
            Assert.Equal(7, stream.Count);

            stream.AddRange(complete.Skip(7).ToArray());
            var evt = Assert.IsType<CyBleEvtCmdComplete>(CyBleUtils.TryMakePacket(stream));
            Assert.Equal(0xFE93, evt.CommandOpCode);
            Assert.Equal(CyBleEvtCmdStatus.StatusCode.STATUS_OK, evt.Status);
            // All ten bytes of the decoded event were removed.
            Assert.Equal(0, stream.Count);
        }

        [Fact]
        public void EventsOfEachKindRoundTrip()
        {
            var version = new CyBleEvtGetBleStackVersionRsp(0xFC0C, 3, 2, 1, 7);
            var caps = new CyBleEvtGetDeviceIoCapabilitiesRsp(0xFE81, CyDeviceIoCapabilities.KEYBOARD_DISPLAY);
            var chars = new CyBleEvtDiscoverAllCharacteristicsResultProgress(0xFE03, 0x0004, new[]
            {
                new CyBlePacketParamCharacteristicWithUuid(new CyBlePacketParamCharacteristic(0x0010, CyCharacteristicPropertiesFlag.NONE, 0x0011), new CyBlePacketParamUuid((ushort)0x2A19)),
            });
            // Three events back to back; each call must take exactly one, in order, leaving the
            // next one's header at the front.
            CyByteStream stream = Stream(version.GetBytes().Concat(caps.GetBytes()).Concat(chars.GetBytes()).ToArray());

            var v = Assert.IsType<CyBleEvtGetBleStackVersionRsp>(CyBleUtils.TryMakePacket(stream));
            Assert.Equal(new ushort[] { 0xFC0C, 3, 2, 1, 7 }, new[] { v.CommandOpCode, v.VersionMajor, v.VersionMinor, v.VersionPatch, v.VersionBuild });
            var c = Assert.IsType<CyBleEvtGetDeviceIoCapabilitiesRsp>(CyBleUtils.TryMakePacket(stream));
            Assert.Equal(CyDeviceIoCapabilities.KEYBOARD_DISPLAY, c.IoCapabilities);
            var d = Assert.IsType<CyBleEvtDiscoverAllCharacteristicsResultProgress>(CyBleUtils.TryMakePacket(stream));
            Assert.Equal(0x0011, d.Characteristics.Single().Characteristic.ValueHandle);
            Assert.Equal(new byte[] { 0x19, 0x2A }, d.Characteristics.Single().CharacteristicUUID.Uuid);
            Assert.Equal(0, stream.Count);
        }

        [Fact]
        public void UnknownAndMalformedEvents()
        {
            // An opcode without a decoder comes back raw.
            CyByteStream stream = Stream(0xBD, 0xA7, 0x04, 0x00, 0x34, 0x12, 0xAA, 0xBB);
            // Length 4 counts the opcode 0x1234 (34 12) and two data bytes, which end up in Data.
            var unknown = Assert.IsType<CyUnknownBleEventPacket>(CyBleUtils.TryMakePacket(stream));
            Assert.Equal(0x1234, unknown.OpCode);
            Assert.Equal(new byte[] { 0xAA, 0xBB }, unknown.Data);

            // A command-complete too short for its parameters is left in the buffer untouched.
            stream = Stream(0xBD, 0xA7, 0x02, 0x00, 0x7F, 0x04);
            // Length 2 covers only the opcode 7F 04, with none of the four parameter bytes a
            // command-complete needs.
            Assert.Null(CyBleUtils.TryMakePacket(stream));
            Assert.Equal(6, stream.Count);
            // So is one whose length, counting the opcode, is two bytes short, though a packet follows.
            stream = Stream(new byte[] { 0xBD, 0xA7, 0x04, 0x00, 0x7F, 0x04, 0x93, 0xFE }.Concat(
                new CyBleEvtCmdComplete(0xFE93, CyBleEvtCmdStatus.StatusCode.STATUS_OK).GetBytes()).ToArray());
            // The declared length 4 ends after 93 FE and leaves out the status bytes; the call
            // returns null rather than decoding the whole command-complete that follows.
            Assert.Null(CyBleUtils.TryMakePacket(stream));
        }

        [Fact]
        public void EnumsAndErrorsHaveDisplayTexts()
        {
            Assert.Equal("Keyboard Only", CyBleUtils.GetPrettyNameForEnum(CyDeviceIoCapabilities.KEYBOARD_ONLY));
            Assert.Equal("No Security", CyBleUtils.GetPrettyNameForEnum(CyLocalDeviceSecurityLevel.NO_SECURITY));
            Assert.Equal("Invalid parameter provided.", CyBleUtils.GetMessageForErrorCode(CyBleEvtCmdStatus.StatusCode.ERROR_INVALID_PARAMETER));
        }
    }
}
