using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Static helpers shared by the transport layer: channel acquisition, channel and target
    /// matching, and packing and unpacking of SWD, JTAG and I2C traffic.
    /// </summary>
    public static class BrinoVexUtils
    {
        /// <summary>
        /// Bit count of a byte.
        /// </summary>
        public const int BYTE_SIZE = 8;

        /// <summary>
        /// Bit count of a nibble.
        /// </summary>
        public const int NIBBLE_SIZE = 4;

        public static readonly object TransportLock = new object();

        /// <summary>
        /// Acquires the transport channels.
        /// </summary>
        /// <returns>True if any channels were acquired.</returns>
        public static bool AcquireChannels()
        {
            // Every channel of every channel manager is tried, and a failure on one channel does
            // not stop the loop, so the result is true if at least one channel was acquired.
            BrinoVexMgr mgr = BrinoVexPlugin.GetAppPlugin().TransportManager;
            bool retval = false;

            foreach (ICyChannelMgr channelManager in mgr.ChannelManagers)
            {
                foreach (IBrinoVexChannel channel in channelManager.Channels)
                {
                    CyErr err = channel.AcquireChannel();
                    if (err.IsOk)
                    {
                        retval = true;
                        // Properties are applied only after a successful acquire, so channels that
                        // failed keep whatever settings they had.
                        channel.ApplyAllProperties();
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Unacquires the channels.
        /// </summary>
        /// <param name="exclude">The excluded.</param>
        public static void UnAcquireChannels(IBrinoVexChannel exclude)
        {
            BrinoVexMgr mgr = BrinoVexPlugin.GetAppPlugin().TransportManager;
            foreach (ICyChannelMgr channelManager in mgr.ChannelManagers)
            {
                foreach (IBrinoVexChannel channel in channelManager.Channels)
                {
                    // This is a reference comparison, so only the exact instance passed in is
                    // skipped; an equivalent but distinct channel object is still unacquired. A
                    // null exclude releases every channel.
                    if (channel != exclude)
                    {
                        channel.UnacquireChannel();
                    }
                }
            }
        }

        /// <summary>
        /// Updates the channel lists.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="currentList">The current list.</param>
        /// <param name="updatedList">The updated list.</param>
        /// <param name="removedList">The removed list.</param>
        /// <returns></returns>
        public static bool UpdateChannelLists(IBrinoVexChannel channel, 
            ICollection<IBrinoVexChannel> currentList, ICollection<IBrinoVexChannel> updatedList, ICollection<IBrinoVexChannel> removedList)
        {
            // The existing channel object is kept when an equivalent one is found, so callers
            // holding references to it stay valid. The caller is expected to have filled
            // removedList with the current channels beforehand, so that whatever is left there has
            // disappeared.
            bool notFound = true;
            foreach (IBrinoVexChannel cc in currentList)
            {
                if (AreChannelsEquivalent(channel, cc))
                {
                    updatedList.Add(cc);
                    removedList.Remove(cc);
                    notFound = false;
                    break;
                }
            }

            if (notFound == true)
            {
                updatedList.Add(channel);
            }

            // Returns true when the channel is new, meaning no equivalent channel was found in
            // currentList.
            return notFound;
        }

        /// <summary>
        /// Determines whether [is channels equivalent] [the specified channel1].
        /// </summary>
        /// <param name="channel1">The channel1.</param>
        /// <param name="channel2">The channel2.</param>
        /// <returns></returns>
        public static bool AreChannelsEquivalent(IBrinoVexChannel channel1, IBrinoVexChannel channel2)
        {
            // Matching is one-directional. Every target of channel1 must have a SiliconID
            // somewhere in channel2, but channel2 may hold extra targets, so A equivalent to B
            // does not imply B equivalent to A.
            bool isEquivalent = channel1.Name == channel2.Name;

            if (isEquivalent == true)
            {
                foreach (IBrinoVexTarget channel1Target in channel1.Targets)
                {
                    bool foundTarget = false;
                    foreach (IBrinoVexTarget channel2Target in channel2.Targets)
                    {
                        if (channel1Target.SiliconID == channel2Target.SiliconID)
                        {
                            foundTarget = true;
                            break;
                        }
                    }

                    if (foundTarget == false)
                    {
                        isEquivalent = false;
                        break;
                    }
                }
            }

            return isEquivalent;
        }

        /// <summary>
        /// Ares the targets equivalent.
        /// </summary>
        /// <param name="target1">The target1.</param>
        /// <param name="target2">The target2.</param>
        /// <returns></returns>
        public static bool AreTargetsEquivalent(IBrinoVexTarget target1, IBrinoVexTarget target2)
        {
            // Two targets match when their channels match and they sit at the same position in
            // their channel's target list. If a target is missing from its own list, its index
            // ends up equal to the list count.
            bool retVal = AreChannelsEquivalent(target1.Channel, target2.Channel);
            if (retVal == true)
            {
                int index1 = 0;
                int index2 = 0;

                foreach (IBrinoVexTarget oldTarget in target1.Channel.Targets)
                {
                    if (target1 == oldTarget)
                    {
                        break;
                    }

                    ++index1;
                }

                foreach (IBrinoVexTarget newTarget in target2.Channel.Targets)
                {
                    if (target2 == newTarget)
                    {
                        break;
                    }

                    ++index2;
                }

                retVal = (index1 == index2);
            }

            return retVal;
        }

        #region "Jtag"

        /// <summary>
        /// Determines whether the specified character is a hexadecimal digit.
        /// </summary>
        /// <param name="val">The characterto check.</param>
        /// <returns>True if the character is hex.</returns>
        public static bool IsHexDigit(char val)
        {
            return (('0' <= val) && (val <= '9') ||
                   ('a' <= val) && (val <= 'f') ||
                   ('A' <= val) && (val <= 'F'));
        }
        #endregion

        #region "Swd"

        /// <summary>
        /// Converts the list of SWD packets into a byte string.
        /// </summary>
        /// <param name="packets">The SWD packets.</param>
        /// <param name = "dataOffsets">The index locations for the results.</param>
        /// <returns>The output byte stream.</returns>
        public static byte[] ConvertToByteStream(IEnumerable<CySwdPacket> packets, out LinkedList<int> dataOffsets)
        {
            byte[] result = new byte[0];
            dataOffsets = new LinkedList<int>();

            foreach (CySwdPacket packet in packets)
            {
                byte[] data = GenerateSwdStream(packet);
                // This stores the length of each packet's outgoing chunk, not an offset: 1 for a
                // read and 5 for a write. ExtractSwdResultData depends on that.
                dataOffsets.AddLast(data.Length);

                // The array is resized on every packet, so building the stream costs quadratic
                // time in the number of packets.
                System.Array.Resize(ref result, result.Length + data.Length);
                System.Array.Copy(data, 0, result, result.Length - data.Length, data.Length);
            }

            return result;
        }

        /// <summary>
        /// Extracts the result data from the byte stream.
        /// </summary>
        /// <param name="packets">The SWD packets.</param>
        /// <param name="result">The result byte stream.</param>
        /// <param name = "dataOffsets">The index locations for the results.</param>
        public static void ExtractSwdResultData(IEnumerable<CySwdPacket>  packets, byte[] result, 
            LinkedList<int> dataOffsets)
        {
            int idx = 0;

            foreach (CySwdPacket packet in packets)
            {
                if (packet.Header.Read)
                {
                    GetSwdPacketData(packet, result, idx);
                }
                else
                {
                    packet.Ack = result[idx];
                }

                // Each result slot is 6 minus the sent length. A read sent 1 byte and gets back 5
                // (4 data bytes plus the ACK); a write sent 5 bytes and gets back 1 (the ACK). The
                // offsets list is consumed as it goes, so it can only be used once and must have
                // one entry per packet, in the same order.
                idx += 6 - dataOffsets.First.Value;
                dataOffsets.RemoveFirst();
            }
        }

        /// <summary>
        /// Generates the SWD byte stream for a packet.
        /// </summary>
        /// <param name="packet">The SWD packet.</param>
        /// <returns></returns>
        static byte[] GenerateSwdStream(CySwdPacket packet)
        {
            byte[] result;
            
            if (packet.Header.Read)
            {
                result = new byte[1];

            }
            else
            {
                // A write packet is the header byte followed by a 4-byte data word. packet.Data
                // must hold at most 4 bytes, otherwise Array.Copy throws.
                result = new byte[5];
                System.Array.Copy(packet.Data, 0, result, 1, packet.Data.Length);
            }

            result[0] = packet.Header.Data;
            return result;
        }

        /// <summary>
        /// Gets the SWD packet data.
        /// </summary>
        /// <param name="packet">The packet.</param>
        /// <param name="output">The output.</param>
        /// <param name="index">The index.</param>
        static void GetSwdPacketData(CySwdPacket packet, byte[] output, int index)
        {
            // The result layout for a read is 4 data bytes followed by the ACK byte at index+4.
            packet.Data = new byte[4];
            System.Array.Copy(output, index, packet.Data, 0, 4);
            packet.Ack = output[index + 4];
        }
        #endregion

        #region "Jtag"
        /// <summary>
        /// Converts the list of JTAG packets into a byte string.
        /// </summary>
        /// <param name="packets">The JTAG packets.</param>
        /// <param name="jtagChain">The in chain.</param>
        /// <param name="index">The index of the primary device.</param>
        /// <param name="dataOffsets">Hold the number of devices before and after the device.</param>
        /// <returns>The number of cycles that need to be pulled off the stream.</returns>
        public static byte[] ConvertToByteStream(IEnumerable<CyJtagPacket> packets, IEnumerable<ICyJtagTarget> jtagChain, 
            int index, out LinkedList<CyPair<int, int>> dataOffsets)
        {
            byte[] result = new byte[0];
            dataOffsets = new LinkedList<CyPair<int, int>>();
            
            CyJtagState currState = CyJtagState.UNKNOWN;
            
            foreach (CyJtagPacket packet in packets)
            {
                int advanceBitCount;
                byte[] bits = CyJtagStateMachine.GenerateJtagData(jtagChain, index, packet, ref currState, out advanceBitCount);
                int byteCount = bits.Length;
                // Each entry records the advance bit count, which is the bit offset of this
                // device's data within its chunk, and the chunk's byte count. Both are read back
                // in order by ExtractJtagResultData.
                dataOffsets.AddLast(new CyPair<int, int>(advanceBitCount, byteCount));
                
                System.Array.Resize(ref result, result.Length + byteCount);
                System.Array.Copy(bits, 0, result, result.Length - byteCount, bits.Length);
            }

            return result;
        }

        /// <summary>
        /// Extracts the JTAG result data.
        /// </summary>
        /// <param name="packets">The packets.</param>
        /// <param name="result">The result.</param>
        /// <param name="dataOffsets">Hold the number of devices before and after the device.</param>
        /// <returns></returns>
        public static CyErr ExtractJtagResultData(IEnumerable<CyJtagPacket> packets, byte[] result,
            LinkedList<CyPair<int, int>> dataOffsets)
        {
            int cycleIndex = 0;
            CyPair<int, int> childDevices;

            foreach (CyJtagPacket packet in packets)
            {
                childDevices = dataOffsets.First.Value;
                dataOffsets.RemoveFirst();

                if (packet.PerformRead == true)
                {
                    packet.Result = new bool[packet.Data.Length];

                    int resultIdx = 0;
                    int cycleIdx = cycleIndex + childDevices.First;
                    while (resultIdx < packet.Result.Length)
                    {
                        // Bits are read least significant bit first within each byte. For example,
                        // cycleIdx 11 is byte 1, mask 1<<3.
                        packet.Result[resultIdx] = ((result[cycleIdx/BYTE_SIZE] & (1 << (cycleIdx%BYTE_SIZE))) > 0);

                        resultIdx++;
                        cycleIdx++;
                    }
                }

                // The cycle index advances by the chunk's byte count times NIBBLE_SIZE (4), so
                // each returned byte is treated as carrying 4 cycles. This must match how
                // GenerateJtagData sizes its output.
                cycleIndex += childDevices.Second * NIBBLE_SIZE;
            }

            return CyErr.Ok;
        }
        #endregion

        #region "I2C"

        /// <summary>
        /// Converts the I2c packet into a byte stream to be sent to the transport device.
        /// </summary>
        /// <param name="packet">The packet to convert.</param>
        /// <param name="restartLoc">Restart loc.</param>
        /// <returns>The resulting byte stream.</returns>
        public static byte[] ConvertToByteStream(CyI2cPacket packet, out int restartLoc)
        {
            restartLoc = 0;
            byte[] outPacket;

            if (packet.PostRestartPacketData.Length > 0)
            {
                // restartLoc is first the length of the pre-restart data, used as the copy point,
                // and is then reduced by one to give the index of the last pre-restart byte. For
                // example, with 3 bytes before the restart, the data is split at 3 and restartLoc
                // returned as 2.
                restartLoc = packet.PacketData.Length;
                outPacket = new byte[restartLoc + packet.PostRestartPacketData.Length];

                System.Array.Copy(packet.PacketData, outPacket, restartLoc);
                System.Array.Copy(packet.PostRestartPacketData, 0, outPacket, restartLoc,
                                 packet.PostRestartPacketData.Length);

                restartLoc = restartLoc - 1;
            }
            else
            {
                // With no restart, the packet's own array is returned rather than a copy.
                outPacket = packet.PacketData;
            }

            return outPacket;
        }

        /// <summary>
        /// Extracts the I2C result data.
        /// </summary>
        /// <param name="packet">The packet.</param>
        /// <param name="result">The result.</param>
        /// <param name = "restartLoc">Optional restart index.  If not zero, then 
        /// use the index to extract the result data.</param>
        /// <returns></returns>
        public static CyErr ExtractI2cResultData(CyI2cPacket packet, byte[] result, int restartLoc)
        {
            if (packet.Read)
            {
                // The first result byte is the address ACK, where 1 means acknowledged.
                packet.Ack = result[0] == 1;

                //7-bit address: read one ACK
                //10-bit address: read two ACKs
                int off = packet.Address > 0x7f ? 2 : 1;

                byte[] tmp;
                if (restartLoc == 0)
                {
                    // restartLoc 0 means no restart, and the read bytes follow the ACK bytes. A
                    // restart at index 0 cannot be told apart from no restart.
                    tmp = new byte[packet.PacketData.Length - off];
                    System.Array.Copy(result, off, tmp, 0, tmp.Length);
                }
                else
                {
                    tmp = new byte[packet.PostRestartPacketData.Length - off];
                    // With a restart, the read bytes are taken from the end of the result, leaving
                    // out its final byte.
                    System.Array.Copy(result, result.Length - tmp.Length - 1, tmp, 0, tmp.Length);
                }

                result = tmp;
            }
            else
            {
                packet.Ack = true;
                // For a write, the ACK holds only if every returned byte except the last equals 1.
                for (int i = 0; i < packet.PacketData.Length - 1; ++i)
                {
                    packet.Ack &= (result[i] == 1);
                }
            }

            packet.Result = result;
            return CyErr.Ok;
        }

        #endregion
    }
}
