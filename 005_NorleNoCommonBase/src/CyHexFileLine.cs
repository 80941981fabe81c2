using System;
using System.Text;
using System.IO;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// This class holds the Intel Hex File format and can convert into 
    /// byte arrays or process a hex file.
    /// </summary>
    public class CyHexFileLine
    {
        #region Constants

        /// <summary>
        /// Value the byte sum is subtracted from to form the checksum.
        /// </summary>
        private const ushort CHECKSUM_INVERTER = 0x100;

        private const char LINE_IDENT = ':';
        private const int LENGTH_LOC = 1;
        private const int OFFSET_LOC = 3;
        private const int TYPE_LOC = 7;
        private const int DATA_LOC = 9;

        private const int EOF_LEN = 0;
        private const int START_SEG_LEN = 4;
        private const int START_LIN_LEN = 4;
        private const int EXTEND_SEG_LEN = 2;
        private const int EXTEND_LIN_LEN = 2;

        #endregion

        #region Public Members

        /// <summary>
        /// HEX file line
        /// </summary>
        private string line;
        public string Line { get => line; private set => line = value; }

        /// <summary>
        /// Hex file byte length
        /// </summary>
        public readonly byte Length;

        /// <summary>
        /// Address associated with this line
        /// </summary>
        public readonly UInt32 Address;

        /// <summary>
        /// Hex file data
        /// </summary>
        public readonly byte[] Data;

        /// <summary>
        /// Hex file line type
        /// </summary>
        public readonly CyHexRecordType Type;

        /// <summary>
        /// Line checksum
        /// </summary>
        byte checksum;
        public byte Checksum { get => checksum; private set => checksum = value; }
        
        /// <summary>
        /// If this hex file line is valid
        /// </summary>
        public readonly bool IsValid;

        /// <summary>
        /// Line offset used in EXTENDED_SEGMENT_ADDRESS,
        /// EXTENDED_LINEAR_ADDRESS, START_SEGMENT_ADDRESS,
        /// START_LINEAR_ADDRESS.
        /// </summary>
        private readonly ushort Offset;

        #endregion

        #region Private Members

        private static bool IsHexDigit(char val)
        {
            return (('0' <= val && val <= '9') ||
                ('a' <= val && val <= 'f') ||
                ('A' <= val && val <= 'F'));
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor to parse line into HexFileLine representation.
        /// Sets the IsValid variable if line was properly loaded.
        /// </summary>
        /// <param name="line">Line from hex file.</param>
        /// <param name="baseAddr">The current offset in memory</param>
        public CyHexFileLine(string line, uint baseAddr)
        {
            Line = line;
            // ':' plus at least ten characters is required before any fields are read; every
            // character after the colon must be a hex digit.
            IsValid = line.Length > 10 && line[0] == LINE_IDENT;

            for (int i = 1; i < line.Length; i++)
            {
                IsValid &= IsHexDigit(line[i]);
            }

            if (IsValid)
            {
                // Field positions follow the record layout ":LLAAAATT...CC", two characters per
                // byte.
                Length = Byte.Parse(line.Substring(LENGTH_LOC, 2),
                    System.Globalization.NumberStyles.HexNumber);
                Offset = UInt16.Parse(line.Substring(OFFSET_LOC, 4),
                    System.Globalization.NumberStyles.HexNumber);
                // Address is the caller's running base plus the 16-bit offset; the uint sum wraps
                // on overflow.
                Address = baseAddr + Offset;
                Type = (CyHexRecordType)Byte.Parse(line.Substring(TYPE_LOC, 2),
                    System.Globalization.NumberStyles.HexNumber);
                Checksum = Byte.Parse(line.Substring(line.Length - 2, 2),
                    System.Globalization.NumberStyles.HexNumber);

                byte hexSum = Length;
                hexSum += (byte)Type;
                hexSum += (byte)(Offset & 0x00FF);
                hexSum += (byte)((Offset >> 8) & 0x00FF);

                Data = new byte[Length];
                // Data is read by the declared length but stops at the end of the line, so a line
                // shorter than it declares fails the length check below.
                for (int i = 0, j = DATA_LOC; i < Length && j + 2 <= line.Length; i++, j += 2)
                {
                    Data[i] = Byte.Parse(line.Substring(j, 2),
                        System.Globalization.NumberStyles.HexNumber);
                    hexSum += Data[i];
                }

                // Byte sum plus checksum must be zero mod 256, e.g. bytes summing to 0x3C give
                // checksum 0xC4.
                hexSum = (byte)(CHECKSUM_INVERTER - hexSum);

                // Assigned rather than combined, so the record type, the exact line length (11
                // fixed characters plus two per data byte) and the checksum decide validity here.
                IsValid = ValidTypeData(Type, Data);
                IsValid &= line.Length == Data.Length * 2 + 11;
                IsValid &= hexSum == Checksum;
            }
        }

        /// <summary>
        /// Builds a record from fields and regenerates the text line; data longer than 255 bytes is
        /// truncated in Length by the byte cast.
        /// </summary>
        public CyHexFileLine(uint baseAddr, ushort offset, CyHexRecordType type, byte[] data)
        {
            Length = (byte)data.Length;
            Offset = offset;
            Address = baseAddr + Offset;
            Type = type;
            Data = new byte[data.Length];
            // Data is copied so later changes to the caller's array do not alter this record.
            Array.Copy(data, Data, data.Length);
            IsValid = ValidTypeData(type, data);
            RecalculateLineInfo();
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Overriden to print hex file line.
        /// </summary>
        /// <returns>Hex file line.</returns>
        public override string ToString()
        {
            return Line;
        }

        /// <summary>
        /// Sanity check the data based on the type of record.
        /// </summary>
        /// <returns>If the type matches what the data should be.</returns>
        private static bool ValidTypeData(CyHexRecordType type, byte[] data)
        {
            // Address and start records need fixed payload sizes; unknown record types are never
            // valid.
            switch (type)
            {
                case CyHexRecordType.DATA:
                    return (data.Length > 0);
                case CyHexRecordType.END_OF_FILE:
                    return (data.Length == 0);
                case CyHexRecordType.EXTENDED_SEGMENT_ADDRESS:
                    return (data.Length == 2);
                case CyHexRecordType.START_SEGMENT_ADDRESS:
                    return (data.Length == 4);
                case CyHexRecordType.EXTENDED_LINEAR_ADDRESS:
                    return (data.Length == 2);
                case CyHexRecordType.START_LINEAR_ADDRESS:
                    return (data.Length == 4);
                default:
                    return false;
            }
        }

        public void RecalculateLineInfo()
        {
            System.Text.StringBuilder tmpSb = new StringBuilder();
            // Same checksum rule as the parsing constructor: two's complement of the byte sum of
            // length, offset, type and data.
            this.Checksum = this.Length;
            this.Checksum += (byte)Type;
            this.Checksum += (byte)(Offset & 0x00FF);
            this.Checksum += (byte)((Offset >> 8) & 0x00FF);
            tmpSb.Append(LINE_IDENT);
            tmpSb.Append(((Byte)Data.Length).ToString("X").PadLeft(2, '0'));
            tmpSb.Append(Offset.ToString("X").PadLeft(4, '0'));
            // Formatting the enum with "X" gives its numeric value in hex.
            tmpSb.Append(Type.ToString("X").PadLeft(2, '0'));

            for (int i = 0; i < Data.Length; i++)
            {
                tmpSb.Append(Data[i].ToString("X").PadLeft(2, '0'));
                this.Checksum += Data[i];
            }

            this.Checksum = (byte)(CHECKSUM_INVERTER - Checksum);

            tmpSb.Append(Checksum.ToString("X").PadLeft(2, '0'));
            this.Line = tmpSb.ToString();
        }
    }
        #endregion
}
