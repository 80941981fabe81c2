/*
 * Turns a raw byte stream from the BLE device into typed event packets, matches those events to
 * the command that caused them, and turns status and enum values into display text. TryMakePacket
 * is called again and again on a CyByteStream owned by the caller. It checks a six-byte header,
 * drops one byte at a time until the signature lines up, and hands a complete packet to
 * ParseEvent, which picks a parser by op code. A caller that collects received events passes that
 * list, together with a sent command, to ExtractResponsePacketsForCommand. That method picks a
 * matching rule and removes the answering events from the caller's list. The remaining methods map
 * enum values to fixed strings and fall back to the name or number for values they do not list.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base.Containers;
using NorleNo.Common.BleCommon.BleStackCommands;
using NorleNo.Common.BleCommon.BleStackEvents;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Every method is static and the class has no fields, so the only shared state is the stream
    /// and event list that callers pass in and own.
    /// </summary>
    public static class CyBleUtils
    {
        /// <summary>
        /// Returns one parsed packet, or null when no whole packet can be taken yet: fewer than 6
        /// bytes buffered, a bad signature, or a body still arriving. A null does not mean the
        /// stream is empty, so callers loop as data arrives. A bad signature costs one byte per
        /// call, so getting past n stray bytes takes n calls. For example, with 5 bytes buffered
        /// the result is null and nothing is consumed.
        /// </summary>
        public static CyBleEventPacket TryMakePacket(CyByteStream buffer)
        {
            // Stays null on every path that does not reach ParseEvent.
            CyBleEventPacket packet = null;
            // Six bytes hold the signature, length and op code, two bytes each; with fewer the
            // header cannot be read at all.
            if (buffer.Count >= 6)
            {
                // The header is only peeked: this transaction is aborted rather than committed,
                // unlike the purge below, so these three reads are not meant to consume anything
                // and the parser later sees the packet from its first byte.
                buffer.TransactionStart();
                // Fields are read in the order signature, length, op code; the byte order is
                // whatever ExtractUInt16 uses, which has to agree with the device.
                ushort signature = buffer.ExtractUInt16();
                ushort length = buffer.ExtractUInt16();
                ushort opCode = buffer.ExtractUInt16();
                buffer.TransactionAbort();
                // Any other first two bytes mean the stream is not lined up on the start of a
                // packet.
                if (signature != 0xA7BD)
                {
                    // The signature was incorrect, so we purge the first byte
                    // to help find a packet later.  If we don't do this, we will
                    // hang.
                    buffer.TransactionStart();
                    // Only one byte is dropped, not two, because a valid signature may start at
                    // the second byte of the bad one.
                    buffer.ExtractUInt8();
                    buffer.TransactionCommit();
                }
                else
                {
                    // The length field counts the bytes after itself, so a whole packet is length
                    // + 4 bytes (signature and length fields included). With length 10 the stream
                    // must hold 14 bytes. Until then nothing is consumed, and the next call
                    // rechecks the same header.
                    if (buffer.Count >= length + 4)
                    {
                        // Consuming the packet's bytes is left to the parser chosen in ParseEvent;
                        // nothing in this method advances the stream on this path.
                        packet = ParseEvent(opCode, buffer);
                    }
                }
            }
            return packet;
        }

        /// <summary>
        /// Chooses a parser by op code alone; each case hands the same stream to that event type's
        /// static Parse. Op codes that are not listed, and the few listed ones that break out of
        /// the switch, end at the unknown-packet parser. The caller therefore gets a packet object
        /// back for any op code once a whole packet is buffered.
        /// </summary>
        static CyBleEventPacket ParseEvent(ushort opCode, CyByteStream buffer)
        {
            switch (opCode)
            {
                // GAP Management Event Packets 
                case CyBleEvtGetDeviceIdRsp.OPCODE:
                    return CyBleEvtGetDeviceIdRsp.Parse(buffer);
                case CyBleEvtGetSupportedToolVersionRsp.OPCODE:
                    return CyBleEvtGetSupportedToolVersionRsp.Parse(buffer);
                case CyBleEvtGetFirmwareVersionRsp.OPCODE:
                    return CyBleEvtGetFirmwareVersionRsp.Parse(buffer);
                case CyBleEvtGetBleStackVersionRsp.OPCODE:
                    return CyBleEvtGetBleStackVersionRsp.Parse(buffer);
                case CyBleEvtMiscNotification.OPCODE:
                    return CyBleEvtMiscNotification.Parse(buffer);
                case CyBleEvtGetSupportedGapRolesRsp.OPCODE:
                    return CyBleEvtGetSupportedGapRolesRsp.Parse(buffer);
                case CyBleEvtGetCurrentGapRoleRsp.OPCODE:
                    return CyBleEvtGetCurrentGapRoleRsp.Parse(buffer);
                case CyBleEvtGetSupportedGattRolesRsp.OPCODE:
                    return CyBleEvtGetSupportedGattRolesRsp.Parse(buffer);
                case CyBleEvtGetCurrentGattRoleRsp.OPCODE:
                    return CyBleEvtGetCurrentGattRoleRsp.Parse(buffer);
                // No dedicated parser is used for this op code: break leaves the switch and the
                // packet is handled by the unknown-packet parser at the end.
                case CyBleEvtEnterBootloaderRsp.OPCODE:
                    // event response for enter bootloader
                    break;
                case CyBleEvtGetDeviceDescriptionRsp.OPCODE:
                    return CyBleEvtGetDeviceDescriptionRsp.Parse(buffer);
                case CyBleEvtGetHardwareVersionRsp.OPCODE:
                    return CyBleEvtGetHardwareVersionRsp.Parse(buffer);

                // Host communication pakcet types
                case CyBleEvtCmdComplete.OPCODE:
                    // These two event types carry the outcome of a command; ProcessResponse finds
                    // CyBleEvtCmdComplete by its CommandOpCode to decide that a command has
                    // finished.
                    return CyBleEvtCmdComplete.Parse(buffer);
                case CyBleEvtCmdStatus.OPCODE:
                    return CyBleEvtCmdStatus.Parse(buffer);

                // CoC Management Event Packets
                case CyBleEvtCbfcConnectionIndication.OPCODE:
                    return CyBleEvtCbfcConnectionIndication.Parse(buffer);
                case CyBleEvtCbfcConnectionConfirmation.OPCODE:
                    return CyBleEvtCbfcConnectionConfirmation.Parse(buffer);
                case CyBleEvtCbfcDisconnectIndication.OPCODE:
                    return CyBleEvtCbfcDisconnectIndication.Parse(buffer);
                case CyBleEvtCbfcDisconnectConfirmation.OPCODE:
                    return CyBleEvtCbfcDisconnectConfirmation.Parse(buffer);
                case CyBleEvtCbfcDataReceivedNotification.OPCODE:
                    return CyBleEvtCbfcDataReceivedNotification.Parse(buffer);
                case CyBleEvtCbfcRxCreditIndication.OPCODE:
                    return CyBleEvtCbfcRxCreditIndication.Parse(buffer);
                case CyBleEvtCbfcTxCreditIndication.OPCODE:
                    return CyBleEvtCbfcTxCreditIndication.Parse(buffer);

                // GATT Client Management Event Packets
                case CyBleEvtDiscoverAllPrimaryServicesResultProgress.OPCODE:
                    // Discovery progress events are parsed one by one like any other; grouping
                    // them into one answer happens later in ExtractResponsePacketsForCommand.
                    return CyBleEvtDiscoverAllPrimaryServicesResultProgress.Parse(buffer);
                case CyBleEvtDiscoverPrimaryServicesByUUIDResultProgress.OPCODE:
                    return CyBleEvtDiscoverPrimaryServicesByUUIDResultProgress.Parse(buffer);
                case CyBleEvtFindIncludedServicesResultProgress.OPCODE:
                    return CyBleEvtFindIncludedServicesResultProgress.Parse(buffer);
                case CyBleEvtDiscoverAllCharacteristicsResultProgress.OPCODE:
                    return CyBleEvtDiscoverAllCharacteristicsResultProgress.Parse(buffer);
                case CyBleEvtDiscoverCharacteristicsByUUIDResultProgress.OPCODE:
                    return CyBleEvtDiscoverCharacteristicsByUUIDResultProgress.Parse(buffer);
                case CyBleEvtDiscoverAllCharacteristicDescriptorsResultProgress.OPCODE:
                    return CyBleEvtDiscoverAllCharacteristicDescriptorsResultProgress.Parse(buffer);
                case CyBleEvtReadCharacteristicValueRsp.OPCODE:
                    return CyBleEvtReadCharacteristicValueRsp.Parse(buffer);
                case CyBleEvtReadUsingCharacteristicUUIDRsp.OPCODE:
                    return CyBleEvtReadUsingCharacteristicUUIDRsp.Parse(buffer);
                case CyBleEvtReadLongCharacteristicValueRsp.OPCODE:
                    return CyBleEvtReadLongCharacteristicValueRsp.Parse(buffer);
                case CyBleEvtReadMultipleCharacteristicsValueRsp.OPCODE:
                    return CyBleEvtReadMultipleCharacteristicsValueRsp.Parse(buffer);
                case CyBleEvtReadCharacteristicDescriptorRsp.OPCODE:
                    return CyBleEvtReadCharacteristicDescriptorRsp.Parse(buffer);
                case CyBleEvtReadLongCharacteristicDescriptorRsp.OPCODE:
                    return CyBleEvtReadLongCharacteristicDescriptorRsp.Parse(buffer);
                case CyBleEvtCharacteristicValueNotification.OPCODE:
                    return CyBleEvtCharacteristicValueNotification.Parse(buffer);
                case CyBleEvtCharacteristicValueIndication.OPCODE:
                    return CyBleEvtCharacteristicValueIndication.Parse(buffer);
                case CyBleEvtGattErrorNotification.OPCODE:
                    return CyBleEvtGattErrorNotification.Parse(buffer);
                case CyBleEvtExchangeGattMtuSizeRsp.OPCODE:
                    return CyBleEvtExchangeGattMtuSizeRsp.Parse(buffer);
                case CyBleEvtGattStopNotification.OPCODE:
                    return CyBleEvtGattStopNotification.Parse(buffer);
                case CyBleEvtGattTimeoutNotification.OPCODE:
                    return CyBleEvtGattTimeoutNotification.Parse(buffer);

                // GAP Central and Peripheral Event Packets
                case CyBleEvtGetDeviceIoCapabilitiesRsp.OPCODE:
                    return CyBleEvtGetDeviceIoCapabilitiesRsp.Parse(buffer);
                case CyBleEvtGetLocalBDAddrRsp.OPCODE:
                    return CyBleEvtGetLocalBDAddrRsp.Parse(buffer);
                case CyBleEvtGetPeerBDAddrRsp.OPCODE:
                    return CyBleEvtGetPeerBDAddrRsp.Parse(buffer);
                case CyBleEvtGetPeerDeviceHandleRsp.OPCODE:
                    return CyBleEvtGetPeerDeviceHandleRsp.Parse(buffer);
                case CyBleEvtCurrentConnectionParametersNotification.OPCODE:
                    return CyBleEvtCurrentConnectionParametersNotification.Parse(buffer);
                case CyBleEvtGetConnectionParametersRsp.OPCODE:
                    return CyBleEvtGetConnectionParametersRsp.Parse(buffer);
                case CyBleEvtGetScanParametersRsp.OPCODE:
                    return CyBleEvtGetScanParametersRsp.Parse(buffer);
                case CyBleEvtGetLocalDeviceSecurityRsp.OPCODE:
                    return CyBleEvtGetLocalDeviceSecurityRsp.Parse(buffer);
                case CyBleEvtGetPeerDeviceSecurityRsp.OPCODE:
                    return CyBleEvtGetPeerDeviceSecurityRsp.Parse(buffer);
                case CyBleEvtGetWhiteListRsp.OPCODE:
                    return CyBleEvtGetWhiteListRsp.Parse(buffer);
                case CyBleEvtScanProgressResult.OPCODE:
                    // ProcessResponse recognises scan results by this type, not by op code, when
                    // gathering the answer to a scan command.
                    return CyBleEvtScanProgressResult.Parse(buffer);
                // Both op codes share one break, so these packets come back from the
                // unknown-packet parser rather than from their own types.
                case CyBleEvtConnectedResult.OPCODE:
                case CyBleEvtScanStopped.OPCODE:
                    // older events, not supported
                    break;
                case CyBleEvtPasskeyEntryRequest.OPCODE:
                    return CyBleEvtPasskeyEntryRequest.Parse(buffer);
                case CyBleEvtPasskeyDisplayRequest.OPCODE:
                    return CyBleEvtPasskeyDisplayRequest.Parse(buffer);
                case CyBleEvtEstablishConnectionRsp.OPCODE:
                    return CyBleEvtEstablishConnectionRsp.Parse(buffer);
                case CyBleEvtConnectionTerminatedNotification.OPCODE:
                    return CyBleEvtConnectionTerminatedNotification.Parse(buffer);
                case CyBleEvtScanStoppedNotification.OPCODE:
                    return CyBleEvtScanStoppedNotification.Parse(buffer);
                case CyBleEvtPairingRequestReceivedNotificaion.OPCODE:
                    return CyBleEvtPairingRequestReceivedNotificaion.Parse(buffer);
                case CyBleEvtAuthenticationErrorNotificaion.OPCODE:
                    return CyBleEvtAuthenticationErrorNotificaion.Parse(buffer);
                case CyBleEvtConnectionCancelledNotification.OPCODE:
                    return CyBleEvtConnectionCancelledNotification.Parse(buffer);
                case CyBleEvtGetBondedDeviceListRsp.OPCODE:
                    return CyBleEvtGetBondedDeviceListRsp.Parse(buffer);
                case CyBleEvtUpdateConnectionParametersNotification.OPCODE:
                    return CyBleEvtUpdateConnectionParametersNotification.Parse(buffer);
                case CyBleEvtGetPeerDeviceSecurityKeysRsp.OPCODE:
                    return CyBleEvtGetPeerDeviceSecurityKeysRsp.Parse(buffer);
                case CyBleEvtInternalScanStopInProgressNotification.OPCODE:
                    return CyBleEvtInternalScanStopInProgressNotification.Parse(buffer);
            }

            // Reached for every op code without its own parser, including those that break out
            // above.
            return CyUnknownBleEventPacket.ParseUnknownPacket(buffer);
        }

        /// <summary>
        /// Picks, by the command's op code, how its answer is gathered from eventPackets, and
        /// returns the events taken. Taken events are removed from eventPackets, which the caller
        /// owns. There are three kinds of result: a list with events, an empty list when nothing
        /// can be taken yet or the command takes no events, and null when the op code has no rule.
        /// </summary>
        public static IList<CyBleEventPacket> ExtractResponsePacketsForCommand(IList<CyBleEventPacket> eventPackets, CyBleCommandPacket cmdPacket)
        {
            switch (cmdPacket.OpCode)
            {
                // GAP Management Event Packets 
                case 64512:
                    // This is the usual form: one expected response event plus the
                    // command-complete event. With both flags false, at most one response event is
                    // taken, and nothing at all until the command-complete is in the list.
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, CyBleEvtGetDeviceIdRsp.OPCODE);
                case 64513:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, CyBleEvtGetSupportedToolVersionRsp.OPCODE);
                case 64514:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, CyBleEvtGetFirmwareVersionRsp.OPCODE);
                case 64515:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, CyBleEvtGetSupportedGapRolesRsp.OPCODE);
                case 64516:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, CyBleEvtGetCurrentGapRoleRsp.OPCODE);
                case 64517:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, CyBleEvtGetSupportedGattRolesRsp.OPCODE);
                case 64518:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, CyBleEvtGetCurrentGattRoleRsp.OPCODE);
                case 64519:
                    // An empty op code array means no response event is wanted. Only this
                    // command's command-complete event is taken, and it comes back alone in the
                    // list.
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, new ushort[] { });
                case 64520:
                    // These two op codes return a new empty list on every call, without reading or
                    // changing eventPackets.
                    return new List<CyBleEventPacket>();
                case 64521:
                    return new List<CyBleEventPacket>();
                case 64522:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, CyBleEvtGetDeviceDescriptionRsp.OPCODE);
                case 64523:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, CyBleEvtGetHardwareVersionRsp.OPCODE);
                case 64524:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, CyBleEvtGetBleStackVersionRsp.OPCODE);
                case 64525:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, new ushort[] { });

                // CoC Management Command Packets
                case 64768:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, new ushort[] { });
                case 64769:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, new ushort[] { });
                case 64770:
                    // Among the CoC commands listed, only this one and the disconnect case below
                    // wait for a response event as well as the command-complete.
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, CyBleEvtCbfcConnectionConfirmation.OPCODE);
                case 64771:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, new ushort[] { });
                case 64772:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, new ushort[] { });
                case 64773:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, new ushort[] { });
                case 64774:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, CyBleEvtCbfcDisconnectConfirmation.OPCODE);

                // GATT Client Management Event Packets
                case 65024:
                    // Handled without a command-complete: every result event of this kind that is
                    // in the list right now is taken. An answer can therefore arrive spread over
                    // several calls, and an empty list only means that none arrived since the last
                    // call.
                    return ProcessNoCmdCompleteResponse(eventPackets, cmdPacket.OpCode, CyBleEvtDiscoverAllPrimaryServicesResultProgress.OPCODE); // We don't have a command complete event
                case 65025:
                    return ProcessNoCmdCompleteResponse(eventPackets, cmdPacket.OpCode, CyBleEvtDiscoverPrimaryServicesByUUIDResultProgress.OPCODE); // We don't have a command complete event
                case 65026:
                    // multiple is true, so every matching result event that comes before this
                    // command's command-complete, in list order, is taken along with it.
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, true, CyBleEvtFindIncludedServicesResultProgress.OPCODE);
                case 65027:
                    return ProcessNoCmdCompleteResponse(eventPackets, cmdPacket.OpCode, CyBleEvtDiscoverAllCharacteristicsResultProgress.OPCODE); // We don't have a command complete event
                case 65028:
                    return ProcessNoCmdCompleteResponse(eventPackets, cmdPacket.OpCode, CyBleEvtDiscoverCharacteristicsByUUIDResultProgress.OPCODE); // We don't have a command complete event
                case 65029:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, true, CyBleEvtDiscoverAllCharacteristicDescriptorsResultProgress.OPCODE);
                case 65030:
                    // A read expects one response event; a second read response already in the
                    // list before the command-complete stays there for a later call.
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, CyBleEvtReadCharacteristicValueRsp.OPCODE);
                case 65031:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, CyBleEvtReadUsingCharacteristicUUIDRsp.OPCODE);
                case 65032:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, CyBleEvtReadLongCharacteristicValueRsp.OPCODE);
                case 65033:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, CyBleEvtReadMultipleCharacteristicsValueRsp.OPCODE);
                case 65034:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, new ushort[] { }); // Return immediately, just wait for the CmdComplete
                case 65035:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, new ushort[] { }); // Return immediately, just wait for the CmdComplete
                case 65036:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, new ushort[] { }); // Return immediately, just wait for the CmdComplete
                case 65037:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, new ushort[] { }); // Return immediately, just wait for the CmdComplete
                case 65038:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, CyBleEvtReadCharacteristicDescriptorRsp.OPCODE);
                case 65039:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, CyBleEvtReadLongCharacteristicDescriptorRsp.OPCODE);
                case 65040:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, new ushort[] { }); // Return immediately, just wait for the CmdComplete
                case 65041:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, new ushort[] { }); // Return immediately, just wait for the CmdComplete
                case 65042:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, CyBleEvtExchangeGattMtuSizeRsp.OPCODE);
                case 65043:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, new ushort[] { });


                // GAP Central and Peripheral Event Packets
                case 65152:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, new ushort[] { }); // Return immediately, no event to wait for
                case 65153:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, CyBleEvtGetDeviceIoCapabilitiesRsp.OPCODE);
                case 65154:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, CyBleEvtGetLocalBDAddrRsp.OPCODE);
                case 65155:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, new ushort[] { }); // Return immediately, no event to wait for
                case 65156:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, CyBleEvtGetPeerBDAddrRsp.OPCODE);
                case 65157:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, CyBleEvtGetPeerDeviceHandleRsp.OPCODE);
                case 65160:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, CyBleEvtGetConnectionParametersRsp.OPCODE);
                case 65161:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, new ushort[] { }); // Return immediately, no event to wait for
                case 65162:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, CyBleEvtGetScanParametersRsp.OPCODE);
                case 65163:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, new ushort[] { }); // Return immediately, no event to wait for
                case 65164:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, CyBleEvtGetLocalDeviceSecurityRsp.OPCODE);
                case 65165:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, new ushort[] { }); // Return immediately, no event to wait for
                case 65166:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, CyBleEvtGetPeerDeviceSecurityRsp.OPCODE);
                case 65167:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, CyBleEvtGetWhiteListRsp.OPCODE);
                case 65168:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, new ushort[] { }); // Return immediately, no event to wait for
                case 65169:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, new ushort[] { }); // Return immediately, no event to wait for
                case 65170:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, new ushort[] { }); // Return immediately, no event to wait for
                case 65171:
                    // This is the only scan case. isScan is true and no event op codes are passed,
                    // so every CyBleEvtScanProgressResult in the list is taken, along with this
                    // command's command-complete if it is present. The results are returned even
                    // before the command-complete arrives.
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, true, false);
                case 65172:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, new ushort[] { }); // Return immediately, no event to wait for
                case 65175:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, CyBleEvtEstablishConnectionRsp.OPCODE);
                case 65176:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, new ushort[] { }); // Return immediately, no event to wait for
                case 65177:
                    // Two response event types are accepted and multiple is true, so any mix of
                    // passkey entry and passkey display requests ahead of the command-complete is
                    // taken.
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, true, CyBleEvtPasskeyEntryRequest.OPCODE, CyBleEvtPasskeyDisplayRequest.OPCODE);
                case 65178:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, new ushort[] { }); // Return immediately, no event to wait for
                case 65179:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, new ushort[] { }); // Return immediately, no event to wait for
                case 65180:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, new ushort[] { }); // Return immediately, no event to wait for
                case 65181:
                    // Cancelling waits for the cancelled notification as its response event, not
                    // only for the command-complete.
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, CyBleEvtConnectionCancelledNotification.OPCODE);
                case 65182:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, CyBleEvtGetBondedDeviceListRsp.OPCODE);
                case 65183:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, new ushort[] { }); // Return immediately, no event to wait for
                case 65184:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, CyBleEvtGetPeerDeviceSecurityKeysRsp.OPCODE);
            }

            // Op codes with no case, such as the numbers skipped between the listed ones, get null
            // rather than an empty list, so callers must test for null before using the result.
            return null;
        }

        /// <summary>
        /// Takes from the list the events that answer the command: its expected events (only the
        /// first unless multiple; for a scan every scan result) and its command-complete event. The
        /// list is left as it was, and an empty list returned, until that command-complete event
        /// has arrived (a scan's results are taken as they come).
        /// </summary>
        static IList<CyBleEventPacket> ProcessResponse(IList<CyBleEventPacket> responses, ushort cmdOpCode, bool isScan, bool multiple, params ushort[] evtOpCodes)
        {
            // Collects candidates in list order; it is returned with content only when the
            // command-complete is found or isScan is set.
            List<CyBleEventPacket> answer = new List<CyBleEventPacket>();
            // Set by the first command-complete for cmdOpCode. Outside a scan, every event after
            // that one in the list is then ignored.
            bool complete = false;
            foreach (CyBleEventPacket packet in responses)
            {
                CyBleEvtCmdComplete cmdComplete = packet as CyBleEvtCmdComplete;
                // Matching uses CommandOpCode, the op code of the command being reported on, not
                // the packet's own OpCode. A second command-complete for the same command is left
                // in the list for a later call.
                if (cmdComplete != null && cmdComplete.CommandOpCode == cmdOpCode && !complete)
                {
                    answer.Add(packet);
                    complete = true;
                }
                else if (isScan ? packet is CyBleEvtScanProgressResult
                    : (!complete && Array.IndexOf(evtOpCodes, packet.OpCode) >= 0 && (multiple || answer.Count == 0)))
                {
                    // In scan mode any scan result is taken, even after the command-complete.
                    // Otherwise an event is taken only before the command-complete, only if its op
                    // code is in evtOpCodes, and, unless multiple is set, only while answer is
                    // empty. For example, a list [R1, R2, C] with R1 and R2 expected and multiple
                    // false gives [R1, C], and R2 stays in the list.
                    answer.Add(packet);
                }
            }
            // Without its command-complete nothing is taken, so a partial answer is never split
            // off: the caller sees an empty list and the events stay in responses for the next
            // call. A scan keeps its results either way.
            if (!complete && !isScan)
            {
                answer.Clear();
            }
            // Removal runs after the loop above because changing a List<T> while a foreach
            // enumerates it throws InvalidOperationException. Remove drops the first element equal
            // to each taken packet.
            foreach (CyBleEventPacket packet in answer)
            {
                responses.Remove(packet);
            }
            // An empty result can mean the command-complete has not arrived yet or, in scan mode,
            // that neither results nor a command-complete were present.
            return answer;
        }

        /// <summary>
        /// For commands that have no command-complete event: takes every event of the given op codes
        /// from the list.
        /// </summary>
        static IList<CyBleEventPacket> ProcessNoCmdCompleteResponse(IList<CyBleEventPacket> responses, ushort cmdOpCode, params ushort[] evtOpCodes)
        {
            List<CyBleEventPacket> answer = new List<CyBleEventPacket>();
            foreach (CyBleEventPacket packet in responses)
            {
                // Every match is taken, whatever its position or count; there is no waiting for a
                // completing event.
                if (Array.IndexOf(evtOpCodes, packet.OpCode) >= 0)
                {
                    answer.Add(packet);
                }
            }
            // Uses the same deferred removal as ProcessResponse; the result is whatever matched,
            // possibly nothing.
            foreach (CyBleEventPacket packet in answer)
            {
                responses.Remove(packet);
            }
            return answer;
        }

        /// <summary>
        /// Gives display text for the five listed I/O capability values. Any other value falls back
        /// to ToString, which gives the member name or, for an undefined value, its number.
        /// </summary>
        public static string GetPrettyNameForEnum(CyDeviceIoCapabilities capabilities)
        {
            switch (capabilities)
            {
                case CyDeviceIoCapabilities.DISPLAY_ONLY:
                    return "Display Only";
                case CyDeviceIoCapabilities.DISPLAY_YES_NO:
                    return "Display Yes/No";
                case CyDeviceIoCapabilities.KEYBOARD_ONLY:
                    return "Keyboard Only";
                case CyDeviceIoCapabilities.NO_INPUT_NO_OUTPUT:
                    return "No Input/Output";
                case CyDeviceIoCapabilities.KEYBOARD_DISPLAY:
                    return "Keyboard Display";
                default:
                    return capabilities.ToString();
            }
        }

        /// <summary>
        /// Gives display text for the five listed security levels; other values fall back to
        /// ToString, as in the I/O capability version.
        /// </summary>
        public static string GetPrettyNameForEnum(CyLocalDeviceSecurityLevel security)
        {
            switch (security)
            {
                case CyLocalDeviceSecurityLevel.NO_SECURITY:
                    return "No Security";
                case CyLocalDeviceSecurityLevel.UNAUTHENTICATED_WITH_ENCRYPTION:
                    return "Unauthenticated with Encryption";
                case CyLocalDeviceSecurityLevel.AUTHENTICATED_WITH_ENCRYPTION:
                    return "Authenticated with Encryption";
                case CyLocalDeviceSecurityLevel.UNAUTHENTICATED_WITH_DATA_SIGNING:
                    return "Unauthenticated with data signing";
                case CyLocalDeviceSecurityLevel.AUTHENTICATED_WITH_DATA_SIGNING:
                    return "Authenticated with data signing";
                default:
                    return security.ToString();
            }
        }

        /// <summary>
        /// Only public and random address types have text; any other value uses ToString.
        /// </summary>
        public static string GetPrettyNameForEnum(CyBlePacketParamAddr.CyBleAutoBdAddrType addrType)
        {
            switch (addrType)
            {
                case CyBlePacketParamAddr.CyBleAutoBdAddrType.PUBLIC_ADDRESS:
                    return "Public Address";
                case CyBlePacketParamAddr.CyBleAutoBdAddrType.RANDOM_ADDRESS:
                    return "Random Address";
                default:
                    return addrType.ToString();
            }
        }

        /// <summary>
        /// Builds a user-facing sentence for a command status. UNKNOWN shares the default branch,
        /// so it and any unlisted value print their numeric value: a status of 99 gives "Unknown
        /// error code: 99".
        /// </summary>
        public static string GetMessageForErrorCode(CyBleEvtCmdStatus.StatusCode status)
        {
            switch (status)
            {
                case CyBleEvtCmdStatus.StatusCode.STATUS_OK:
                    return "Success.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_INVALID_PARAMETER:
                    return "Invalid parameter provided.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_INVALID_OPERATION:
                    return "Operation is not valid.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_INTERNAL_ERROR:
                    return "An internal error occured in the device.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_INSUFFICIENT_RESOURCES:
                    return "Insufficient resources to execute command.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_OOB_NOT_AVAILABLE:
                    return "OOB not available.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_NO_CONNECTION:
                    return "No connection available.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_NO_DEVICE_ENTITY:
                    return "No device entity.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_REPEATED_ATTEMTS:
                    return "Error processing repeated attempts.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_GAP_ROLE:
                    return "Error with GAP role.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_TX_POWER_READ:
                    return "Error reading TX power.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_BT_ON_NOT_COMPLETED:
                    return "BT on not completed.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_SEC_FAILED:
                    return "SEC failed.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_L2CAP_PSM_WRONG_ENCODING:
                    return "L2CAP PSM has the wrong encoding.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_L2CAP_PSM_ALREADY_REGISTERED:
                    return "L2CAP PSM already registered.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_L2CAP_PSM_NOT_REGISTERED:
                    return "L2CAP PSM not registered.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_L2CAP_CONNECTION_ENTITY_NOT_FOUND:
                    return "L2CAP connection entity was not found.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_L2CAP_CHANNEL_NOT_FOUND:
                    return "L2CAP channel not found.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_L2CAP_NOT_ENOUGH_CREDITS:
                    return "L2CAP not enough credits.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_L2CAP_PSM_NOT_IN_RANGE:
                    return "L2CAP PSM not in valid range.";
                case CyBleEvtCmdStatus.StatusCode.UNKNOWN:
                default:
                    return "Unknown error code: " + ((ushort)status);
            }
        }

        /// <summary>
        /// Uses the same scheme for L2CAP connection response codes: success, pending and three
        /// refusal reasons have text, and any other code prints its value cast to ushort.
        /// </summary>
        public static string GetMessageForErrorCode(CyBleL2capResponseCode status)
        {
            switch (status)
            {
                case CyBleL2capResponseCode.L2CAP_CONNECTION_SUCCESSFUL:
                    return "Success.";
                case CyBleL2capResponseCode.L2CAP_CONNECTION_PENDING:
                    return "L2CAP connection pending.";
                case CyBleL2capResponseCode.L2CAP_CONNECTION_REFUSED_PSM_UNSUPPORTED:
                    return "L2CAP connection refused; PSM unsupported.";
                case CyBleL2capResponseCode.L2CAP_CONNECTION_REFUSED_SECURITY_BLOCK:
                    return "L2CAP connection refused; security blocked.";
                case CyBleL2capResponseCode.L2CAP_CONNECTION_REFUSED_NO_RESOURCE:
                    return "L2CAP connection refused; no resource.";
                default:
                    return "Unknown error code: " + ((ushort)status);
            }
        }

        /// <summary>
        /// Each listed authentication code gets a sentence starting with "GAP authentication
        /// error:", apart from success. Unlisted codes print their value cast to byte.
        /// </summary>
        public static string GetMessageForErrorCode(CyBleEvtAuthenticationErrorNotificaion.CyBleGapAuthenticationErrorCode status)
        {
            switch (status)
            {
                case CyBleEvtAuthenticationErrorNotificaion.CyBleGapAuthenticationErrorCode.SUCCESS:
                    return "Success";
                case CyBleEvtAuthenticationErrorNotificaion.CyBleGapAuthenticationErrorCode.AUTH_ERROR_PASSKEY_ENTRY_FAILED:
                    return "GAP authentication error: Passkey entry failed.";
                case CyBleEvtAuthenticationErrorNotificaion.CyBleGapAuthenticationErrorCode.AUTH_ERROR_OOB_DATA_NOT_AVAILABLE:
                    return "GAP authentication error: OOB data not available.";
                case CyBleEvtAuthenticationErrorNotificaion.CyBleGapAuthenticationErrorCode.AUTH_ERROR_AUTHENTICATION_REQ_NOT_MET:
                    return "GAP authentication error: Authentication requirement not met.";
                case CyBleEvtAuthenticationErrorNotificaion.CyBleGapAuthenticationErrorCode.AUTH_ERROR_CONFIRM_VALUE_NOT_MATCH:
                    return "GAP authentication error: Confirm value did not match.";
                case CyBleEvtAuthenticationErrorNotificaion.CyBleGapAuthenticationErrorCode.AUTH_ERROR_PAIRING_NOT_SUPPORTED:
                    return "GAP authentication error: Pairing not supported.";
                case CyBleEvtAuthenticationErrorNotificaion.CyBleGapAuthenticationErrorCode.AUTH_ERROR_INSUFFICIENT_ENCRYPTION_KEY_SIZE:
                    return "GAP authentication error: Insufficient encryption key size.";
                case CyBleEvtAuthenticationErrorNotificaion.CyBleGapAuthenticationErrorCode.AUTH_ERROR_COMMAND_NOT_SUPPORTED:
                    return "GAP authentication error: Command not supported.";
                case CyBleEvtAuthenticationErrorNotificaion.CyBleGapAuthenticationErrorCode.AUTH_ERROR_UNSPECIFIED_REASON:
                    return "GAP authentication error: Unspecified error.";
                case CyBleEvtAuthenticationErrorNotificaion.CyBleGapAuthenticationErrorCode.AUTH_ERROR_REPEATED_ATTEMTS:
                    return "GAP authentication error: Repeated attempts.";
                case CyBleEvtAuthenticationErrorNotificaion.CyBleGapAuthenticationErrorCode.AUTH_ERROR_INVALID_PARAMETERS:
                    return "GAP authentication error: Invalid parameters specified.";
                case CyBleEvtAuthenticationErrorNotificaion.CyBleGapAuthenticationErrorCode.AUTH_ERROR_AUTHENTICATION_TIMEOUT:
                    return "GAP authentication error: Timeout.";
                case CyBleEvtAuthenticationErrorNotificaion.CyBleGapAuthenticationErrorCode.AUTH_ERROR_LINK_DISCONNECTED:
                    return "GAP authentication error: Link disconnected.";
                default:
                    return "Unknown error code: " + ((byte)status);
            }
        }

        /// <summary>
        /// GATT error codes get the "GATT error:" prefix, apart from success. Unlisted codes print
        /// their value cast to byte, as in the authentication version above.
        /// </summary>
        public static string GetMessageForErrorCode(CyBleEvtGattErrorNotification.CyBleGattErrorCode status)
        {
            switch (status)
            {
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.SUCCESS:
                    return "Success.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_INVALID_HANDLE:
                    return "GATT error: Invalid handle.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_READ_NOT_PERMITTED:
                    return "GATT error: Read not permitted.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_WRITE_NOT_PERMITTED:
                    return "GATT error: Write not permitted.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_INVALID_PDU:
                    return "GATT error: Invalid PDU.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_INSUFFICIENT_AUTHENTICATION:
                    return "GATT error: Insufficient authentication.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_REQUEST_NOT_SUPPORTED:
                    return "GATT error: Request not supported.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_INVALID_OFFSET:
                    return "GATT error: Invalid offset.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_INSUFFICIENT_AUTHORIZATION:
                    return "GATT error: Insufficient authorization.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_PREPARE_WRITE_QUEUE_FULL:
                    return "GATT error: Write queue full.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_ATTRIBUTE_NOT_FOUND:
                    return "GATT error: Attribute not found.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_ATTRIBUTE_NOT_LONG:
                    return "GATT error: Attribute not long.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_INSUFFICIENT_ENC_KEY_SIZE:
                    return "GATT error: Insufficient encryption key size.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_INVALID_ATTRIBUTE_LEN:
                    return "GATT error: Invalid attribute length.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_UNLIKELY_ERROR:
                    return "GATT error: Unlikely error.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_INSUFFICIENT_ENCRYPTION:
                    return "GATT error: Insufficient encryption.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_UNSUPPORTED_GROUP_TYPE:
                    return "GATT error: Unsupported group type.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_INSUFFICIENT_RESOURCE:
                    return "GATT error: Insufficient resources.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_CCD_IMPROPERLY_CONFIGURED:
                    return "GATT error: CCD improperly configured.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_PROCEDURE_ALREADY_IN_PROGRESS:
                    return "GATT error: Procedure already in progress.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_OUT_OF_RANGE:
                    return "GATT error: Out of range.";
                default:
                    return "Unknown error code: " + ((byte)status);
            }
        }
    }
}
