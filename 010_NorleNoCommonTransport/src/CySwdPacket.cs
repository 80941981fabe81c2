/*
 * Models one SWD transaction: a header byte built from an AP/DP flag, a read flag and a two-bit
 * register address; a data byte array with a computed parity flag; and the acknowledge bits
 * returned by the target. CreateRead and CreateWrite wrap the main constructor, while the
 * byte-array constructor marks a packet Malformed and leaves it without a header. Error turns Ack
 * into a CyErr, and CheckError scans a sequence of packets for the first failure.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// A packet which holds a single SWD transaction.
    /// </summary>
    /// <remarks>
    /// See http://www.arm.com/files/downloads/swd.pdf for a protocol overview and 
    /// http://ebook.pldworld.com/_eBook/-Core_Processors-ARM/ARM-Cortex-M3/Fundamentals/Debug/Technical/Reference/CortexM3_DebugAccessI_R2_0/SWD%20White%20Paper.pdf
    /// for more details.
    /// </remarks>
    public class CySwdPacket
    {
        #region Constants

        /// <summary>
        /// Register addresses meant for the two-bit addr field of CySwdHeader.
        /// </summary>
        public const byte APACC_DATA_REG = 0x03;
        public const byte APACC_ADDR_REG = 0x01;
        public const byte DPACC_SWDID_REG = 0x00;

        /// <summary>
        /// Number of bytes in a data packet
        /// </summary>
        public const int SWD_DATA_SIZE = 4;            /* Size of data packet */

        /// <summary>
        /// Acknowledge bits; Error tests them under the combined mask ACK_MASK | ACK_PERR (0x0F).
        /// </summary>
        public const byte ACK_OK   = 0x01;
        public const byte ACK_WAIT = 0x02;
        public const byte ACK_FAULT= 0x04;
        public const byte ACK_PERR = 0x08;
        public const byte ACK_MASK = 0x07;
        public const byte ACK_NONE = 0x00;

        #endregion

        #region Variables

        /// <summary>
        /// Null only for packets built by the byte-array constructor, which also sets Malformed.
        /// </summary>
        public CySwdHeader Header;
        public readonly bool Malformed;
        public readonly bool Parity;
        /// <summary>
        /// CreateRead passes the caller's offset and length here; CreateWrite passes 0 and 0.
        /// </summary>
        public readonly uint FirstValidByte;
        public readonly uint ValidBytes;

        private byte _ack;
        private byte[] _data;

        #endregion

        #region Attributes

        public byte Ack        { get { return _ack; } set { _ack = value; } }
        public CyErr Error
        {
            get
            {

                // Only bit 0 may be set among the low four bits for success, so Ack 0x03 reports
                // "OK|WAIT" rather than OK. Bits above 0x08 are ignored.
                if ((Ack & (ACK_MASK | ACK_PERR)) == ACK_OK)
                {
                    return CyErr.Ok;
                }
                string e = "";
                // No low acknowledge bit set, for example Ack 0x00 or 0x10, counts as NACK.
                if ((Ack & (ACK_MASK | ACK_PERR)) == ACK_NONE)
                {
                    e = "NACK";
                }
                else
                {
                    if ((Ack & ACK_OK) != 0) 
                    {
                        e += "OK|";
                    }
                    if ((Ack & ACK_WAIT) != 0) 
                    {
                        e += "WAIT|";
                    }
                    if ((Ack & ACK_FAULT) != 0) 
                    {
                        e += "FAULT|";
                    }
                    if ((Ack & ACK_PERR) != 0) 
                    {
                        e += "PERR|";
                    }
                }
                // Drops the trailing separator so that Ack 0x06 reads "WAIT|FAULT".
                return new CyErr("SWD error {0}", e.TrimEnd('|'));
            }
        }
        public byte[] Data        { get { return _data; } set { _data = value; } }
        #endregion

        #region Constructor, Destructor & Cloning

        public CySwdPacket(bool apndp, bool read, byte addr, byte[] data, uint firstValidByte, uint validBytes)
        {
            Header = new CySwdHeader(apndp, read, addr);
            Data = data;
            Parity = false;
            FirstValidByte = firstValidByte;
            ValidBytes = validBytes;
            Malformed = false;

            // XOR-ing all bytes keeps the parity of the total count of set bits, and each pass of
            // the loop below clears the lowest set bit and flips Parity. Data {0x03, 0x01} folds
            // to 0x02, giving one pass and Parity true. The data argument must not be null.
            byte val = 0;

            for(int i = 0; i < data.Length; i++ )
            {
                var b = data[i];
                val ^= b;
            }

            while ( val > 0 )
            {
                this.Parity = !this.Parity;
                val &= (byte)(val - 1);
            }

        }

        public static CySwdPacket CreateRead(bool apndp, byte regAddr, byte[] data, uint offsetInPkt, uint lengthInPkt)
        {
            return new CySwdPacket(apndp, true, regAddr, data, offsetInPkt, lengthInPkt);
        }

        public static CySwdPacket CreateWrite(bool apndp, byte regAddr, byte[] data)
        {
            return new CySwdPacket(apndp, false, regAddr, data, 0, 0);
        }

        /// <summary>
        /// Leaves Parity false and Ack 0, so Error on such a packet reports NACK.
        /// </summary>
        public CySwdPacket(byte[] data)
        {
            Header = null;
            Data = data;
            Malformed = true;
        }

        #endregion

        #region Overrides

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            if (Header != null)
            {
                // Prints the raw header byte in hex, then its decoded AP/DP, r/w and address form.
                sb.AppendFormat("Header=0x{0:X2} ({1}) Data={{", this.Header.Data, Header);
            }
            else
            {
                sb.Append("Header=none (malformed) Data={");
            }
            if (Data != null)
            {
                for (var i = 0; i < Data.Length; i++)
                {
                    if (i != 0)
                    {
                        sb.Append(", ");
                    }
                    sb.AppendFormat("0x{0:X2}", Data[i]);
                }
            }
            sb.Append('}');
            return sb.ToString();
        }
        #endregion

        /// <summary>
        /// Returns the first non-OK error and stops there; an empty sequence returns CyErr.Ok.
        /// </summary>
        public static CyErr CheckError(IEnumerable<CySwdPacket> packets)
        {
            foreach (var packet in packets)
            {
                var err = packet.Error;
                if (err.IsNotOk)
                {
                    return err;
                }
            }
            return CyErr.Ok;
        }

        #region CySwdHeader
        /// <summary>
        /// A SWD packet header.
        /// </summary>
        public sealed class CySwdHeader
        {
            #region Constants

            // Constants used for parsing packet data.
            private const int APNDP = 1;
            /// <summary>
            /// Bit positions inside the header byte: APNDP is bit 1, RNW bit 2, ADDR bits 3–4 and
            /// PARITY bit 5. Bits 0 and 7 come from BASE_HEADER.
            /// </summary>
            private const int RNW = 2;
            private const int ADDR = 3;
            private const int PARITY = 5;

            /// <summary>
            /// Start bit & park bit values for a command header byte.
            /// </summary>
            /// <remarks>
            /// Start:=1 + Park=1 = b10000001
            /// </remarks>
            private const byte BASE_HEADER = 0x81;

            #endregion

            #region Variables

            byte _data;

            #endregion

            #region Attributes

            public bool Apndp { get { return ((this.Data >> APNDP) & 1) != 0; } }

            public bool Read
            {
                get { return ((this.Data >> RNW) & 1) != 0; }
            }

            public byte Addr
            {
                // Keeps only the two address bits, 3 and 4.
                get { return (byte)((this.Data >> ADDR) & 0x03); }
            }

            public byte Data { get { return _data; } private set { _data = value; } }
            #endregion

            #region Constructor, Destructor & Cloning

            public CySwdHeader(bool apndp, bool read, byte addr)
            {
                // The parity bit is the XOR of the APNDP bit, the RnW bit and the two address
                // bits. An addr of 1 or 2 has exactly one bit set, so only those contribute a 1.
                // For example, AP, read and addr 1 give 1^1^1 = 1, so the header byte is
                // 0x81|0x02|0x04|0x08|0x20 = 0xAF. Only addr 0 to 3 fit the two address bits; a
                // larger value spills into bit 5 and above.
                uint par = (uint)((apndp ? 1 : 0) ^ (read ? 1 : 0) ^ ((addr > 0 && addr < 3) ? 1 : 0));

                this.Data = BASE_HEADER;
                this.Data |= (byte)(apndp ? (1 << APNDP) : 0);
                this.Data |= (byte)(read ? (1 << RNW) : 0);
                this.Data |= (byte)(addr << ADDR);
                this.Data |= (byte)(par != 0 ? (1 << (int)PARITY) : 0);
            }
            #endregion

            #region Overrides
            public override string ToString()
            {
                // Shows the decoded fields, for example "AP r 1" for header 0xAF.
                return string.Format("{0} {1} {2}", Apndp ? "AP" : "DP", Read ? "r" : "w", Addr);
            }
            #endregion
        }
        #endregion

    }
}
