/*
 * Checks how CyBleUtils.ExtractResponsePacketsForCommand picks a command's answers out of a list
 * of received events and removes what it returns from that list. A plain command takes its events
 * only once a command-complete with its own opcode is in the list. A discovery command takes its
 * progress events even before that. Also checks that a saved device without JTAG survives XML
 * serialization.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using NorleNo.Common.Base;
using NorleNo.Common.BleCommon.BleStackCommands;
using NorleNo.Common.Transport;
using Xunit;

namespace NorleNo.Common.Transport.Tests
{
    /// <summary>
    /// The events that answer a BLE command, and a user-defined device without JTAG read back.
    /// </summary>
    public class ResponseMatchingTests
    {
        static ResponseMatchingTests()
        {
            // Runs once, before the first test of the class.
            CyTypeMapper.pvt_MapTypesFromAssembly(typeof(CySavedDevice).Assembly);
        }

        [Fact]
        public void CommandTakesItsEventsOnceItsCompletionArrives()
        {
            var caps = new CyBleEvtGetDeviceIoCapabilitiesRsp(0xFE81, CyDeviceIoCapabilities.DISPLAY_ONLY);
            var otherComplete = new CyBleEvtCmdComplete(0xFE93, CyBleEvtCmdStatus.StatusCode.STATUS_OK);
            var events = new List<CyBleEventPacket> { caps, otherComplete };
            var cmd = new CyBleCmdGetDeviceIoCapabilities();

            // The only command-complete carries 0xFE93, not the command's 0xFE81, so nothing is
            // taken and the list keeps both events.
            Assert.Empty(CyBleUtils.ExtractResponsePacketsForCommand(events, cmd));
            Assert.Equal(2, events.Count);

            var complete = new CyBleEvtCmdComplete(0xFE81, CyBleEvtCmdStatus.StatusCode.STATUS_OK);
            events.Add(complete);
            // Once the matching completion is in, the response and its completion come back in
            // list order and are removed, while the unrelated completion stays.
            Assert.Equal(new CyBleEventPacket[] { caps, complete }, CyBleUtils.ExtractResponsePacketsForCommand(events, cmd));
            Assert.Equal(new CyBleEventPacket[] { otherComplete }, events);
        }

        [Fact]
        public void DiscoveryWithoutCompletionTakesAllItsProgressEvents()
        {
            var first = new CyBleEvtDiscoverAllPrimaryServicesResultProgress(0xFE00, 1, new CyBlePacketParamServiceWithUuid[0]);
            var second = new CyBleEvtDiscoverAllPrimaryServicesResultProgress(0xFE00, 1, new CyBlePacketParamServiceWithUuid[0]);
            var other = new CyBleEvtCmdComplete(0xFE93, CyBleEvtCmdStatus.StatusCode.STATUS_OK);
            var events = new List<CyBleEventPacket> { first, other, second };

            // Both progress events for opcode 0xFE00 are taken without a completion, skipping the
            // unrelated event between them.
            Assert.Equal(new CyBleEventPacket[] { first, second },
                CyBleUtils.ExtractResponsePacketsForCommand(events, new CyBleCmdDiscoverAllPrimaryServices(1)));
            Assert.Equal(new CyBleEventPacket[] { other }, events);
        }

        [Fact]
        public void DeviceWithoutJtagReadsBackWithoutJtag()
        {
            var serializer = new XmlSerializer(typeof(CySavedDevice));
            var text = new StringWriter();
            serializer.Serialize(text, new CySavedDevice("Swd only", 7, CySavedDevice.CyJtagOptions.NOT_AVAILABLE));
            var device = (CySavedDevice)serializer.Deserialize(new StringReader(text.ToString()));
            // The read-back JTAG options are the same NOT_AVAILABLE instance, so a reference
            // comparison with it still holds.
            Assert.Same(CySavedDevice.CyJtagOptions.NOT_AVAILABLE, device.JTAG);
        }
    }
}
