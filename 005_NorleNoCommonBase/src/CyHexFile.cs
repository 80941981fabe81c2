using System;
using System.Collections.Generic;
using System.IO;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Represents an Intel HEX file.  This class is a list of CyHexFileLine's and has convenience
    /// functions for adding lines.  This file is always the correct form according to the Intel
    /// Hex specification
    /// </summary>
    public class CyHexFile
    {
        /// <summary>
        /// The EOF tag in a hex file
        /// </summary>
        protected const string EOF_LINE = ":00000001FF";

        /// <summary>
        /// The underlying list of lines.
        /// </summary>
        private List<CyHexFileLine> m_data;

        /// <summary>
        /// Exposes the Hex Fie data for readability for example to make it possible to
        /// foreach (var v in CyHexFile.Data)
        /// </summary>
        public List<CyHexFileLine> Data
        {
            get { return m_data; }
        }

        /// <summary>
        /// Constructor.  Just create the list
        /// </summary>
        public CyHexFile(List<CyHexFileLine> data)
        {
            // A null list becomes a new empty list. A non-null list is kept as given, so the
            // caller and this file share the same list.
            m_data = (data != null ? data : new List<CyHexFileLine>());
        }

        /// <summary>
        /// Static function that returns a CyHexFile instance if the given file is valid
        /// and is in the correct format
        /// </summary>
        /// <param name="sourceFile">The file path to read</param>
        /// <param name="fileData">Is set to a CyHexFile instance if the read is successful</param>
        /// <returns>Returns an error on an issue or success</returns>
        public static CyErr Read(string sourceFile, out CyHexFile fileData)
        {
            fileData = null;
            CyErr err = CyErr.Ok;
            // When the path does not exist, this message replaces whatever error CyFile.Exists
            // reported.
            if (!CyFile.Exists(sourceFile, out err))
            {
                err = new CyErr("Unable to read the hex file ({0}). The path does not exist.",
                    sourceFile);
            }
            else
            {
                try
                {
                    using (StreamReader sr = new StreamReader(sourceFile))
                    {
                        List<CyHexFileLine> data = new List<CyHexFileLine>();
                        int line = 0;
                        // Holds the upper address bits from the most recent extended-address
                        // record. Each line is built with it, so lineInfo.Address is an absolute
                        // address.
                        uint address_upper = 0;
                        // Reading stops at the first error, so no lines after an invalid one are
                        // read.
                        while (err.IsOk && !sr.EndOfStream)
                        {
                            line++;
                            CyHexFileLine lineInfo = new CyHexFileLine(sr.ReadLine(), address_upper);
                            if (lineInfo.IsValid)
                            {
                                // Check for overlapping segment address
                                if (((byte)lineInfo.Type == 0)
                                 && ((lineInfo.Address & 0xFFFF0000)
                                  != ((lineInfo.Address + lineInfo.Length - 1) & 0xFFFF0000)))
                                {
                                    err = new CyErr("Unable to read the hex file ({0})." +
                                                " Segment wrapping not supported: " +
                                                "start=0x{1:X8} end=0x{2:X8}", sourceFile,
                                                lineInfo.Address,
                                                lineInfo.Address + lineInfo.Length - 1);
                                }

                                // The line is added even when err was just set, but fileData is
                                // only built when err is Ok, so the list is then dropped.
                                data.Add(lineInfo);

                                if (lineInfo.Type == CyHexRecordType.EXTENDED_LINEAR_ADDRESS)
                                {
                                    // An extended linear address puts its two data bytes into
                                    // address bits 31..16. For example, bytes 0x12 0x34 give
                                    // 0x12340000.
                                    address_upper =
                                          ((uint)lineInfo.Data[0] << 24)
                                        | ((uint)lineInfo.Data[1] << 16);
                                }
                                else if (lineInfo.Type == CyHexRecordType.EXTENDED_SEGMENT_ADDRESS)
                                {
                                    // An extended segment address is the 16-bit value times 16.
                                    // For example, bytes 0x12 0x34 give 0x00012340.
                                    address_upper =
                                          ((uint)lineInfo.Data[0] << 12)
                                        | ((uint)lineInfo.Data[1] << 4);
                                }
                                else if (lineInfo.Type == CyHexRecordType.END_OF_FILE)
                                {
                                    // The EOF record is kept in the list. Any lines after it are
                                    // never read.
                                    break;
                                }
                            }
                            else
                            {
                                // The line number counts from 1.
                                err = new CyErr("Unable to read the hex file ({0}). Line {1} is invalid.",
                                    sourceFile, line);
                            }
                        }

                        if (err.IsOk)
                        {
                            fileData = new CyHexFile(data);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including I/O failures, becomes an error, and fileData stays
                    // null.
                    err = new CyErr(ex);
                }
            }

            return err;
        }

        /// <summary>
        /// Every line is checked before any is added, so a bad line leaves the file unchanged. The
        /// sequence is enumerated twice.
        /// </summary>
        public CyErr Append(IEnumerable<CyHexFileLine> lines)
        {
            foreach (CyHexFileLine line in lines)
            {
                if (!line.IsValid)
                {
                    return new CyErr("Invalid line");
                }
            }
            m_data.AddRange(lines);
            return CyErr.OK;
        }


        /// <summary>
        /// Appends the given lines of code to the file.  Make sure to call RemoveEof
        /// if there is an EOF already present.
        /// </summary>
        /// <param name="lines">Lines to add to the file</param>
        public CyErr Append(params CyHexFileLine[] lines)
        {
            // Nothing is added unless every line is valid. An existing EOF record is not removed
            // here.
            for (int i = 0; i < lines.Length; i++)
            {
                CyHexFileLine line = lines[i];
                if (!line.IsValid)
                {
                    return new CyErr("Invalid line");
                }
            }
            m_data.AddRange(lines);
            return CyErr.OK;
        }

        /// <summary>
        /// Strips an EOF from the data if it has it currently.
        /// </summary>
        public void StripEof()
        {
            // Removes every trailing EOF record, not just the last one.
            while ((m_data.Count >= 1)
                && (m_data[m_data.Count - 1].Type == CyHexRecordType.END_OF_FILE))
            {
                m_data.RemoveAt(m_data.Count - 1);
            }
        }

        public UInt16 Checksum()
        {
            return Checksum(Data);
        }

        /// <summary>
        /// Only the data bytes of DATA records are summed. The UInt16 sum wraps modulo 65536.
        /// </summary>
        public UInt16 Checksum(IEnumerable<CyHexFileLine> data)
        {
            UInt16 checksum = 0;
            foreach (CyHexFileLine line in data)
            {
                if (line.Type == CyHexRecordType.DATA)
                {
                    for (int i = 0; i < line.Length; i++)
                    {
                        checksum += line.Data[i];
                    }
                }
            }

            return checksum;
        }
        /// <summary>
        /// Finds the minimum address that is present in any DATA record in the file.
        /// </summary>
        public UInt32 FindMinAddress()
        {
            // Returns UInt32.MaxValue when there is no DATA record.
            UInt32 minAddress = UInt32.MaxValue;
            foreach (CyHexFileLine lineInfo in Data)
            {
                if (((byte)lineInfo.Type == 0) && (lineInfo.Address < minAddress))
                {
                    minAddress = lineInfo.Address;
                }
            }
            return minAddress;
        }
        /// <summary>
        /// Finds the maximum valid address lower than the one given.
        /// </summary>
        /// <param name="maxAddress">Max address can not surpass</param>
        /// <returns>Returns the max address lower than the one given</returns>
        public UInt32 FindMaxAddress(UInt32 maxAddress)
        {
            // A record counts only if it starts below maxAddress, but it may end at or past
            // maxAddress. Records whose bytes are all zero are skipped. Returns 0 when nothing
            // qualifies.
            UInt32 currMaxAddress = 0;
            UInt32 localMax;
            foreach (CyHexFileLine lineInfo in Data)
            {
                if (((byte)lineInfo.Type == 0) && (lineInfo.Address < maxAddress))
                {
                    localMax = lineInfo.Address + lineInfo.Length - 1;
                    if ((localMax > currMaxAddress) && (!IsEmpty(lineInfo.Data)))
                    {
                        currMaxAddress = localMax;
                    }
                }
            }
            return currMaxAddress;
        }
        /// <summary>
        /// Finds the maximum address that is present in any DATA record in the file.
        /// </summary>
        public UInt32 FindMaxAddress()
        {
            // Returns 0 both when there is no DATA record and when the only data is one byte at
            // address 0.
            UInt32 currMaxAddress = 0;
            UInt32 localMax;
            foreach (CyHexFileLine lineInfo in Data)
            {
                if (lineInfo.Type == CyHexRecordType.DATA)
                {
                    localMax = lineInfo.Address + lineInfo.Length - 1;
                    if (localMax > currMaxAddress)
                    {
                        currMaxAddress = localMax;
                    }
                }
            }
            return currMaxAddress;
        }

        /// <summary>
        /// Indicates if the given array of 8-bit values is nothing but zero values
        /// </summary>
        /// <param name="p">The byte values</param>
        /// <returns>Returns true if all bytes are 0x00 False otherwise</returns>
        private bool IsEmpty(byte[] p)
        {
            bool retVal = true;
            for (int i = 0; i < p.Length; i++)
            {
                if (p[i] != 0x00)
                {
                    retVal = false;
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Sets the 'value' given to the 'address' in the hex file and extends the file if
        /// the given address is not present.
        /// </summary>
        /// <param name="address">The address of the data</param>
        /// <param name="value">The value to place in the given address</param>
        /// <param name="size">The size of the value in bytes</param>
        /// <param name="isLittleEndian">True for little endian; false for big endian.</param>
        public bool SetValueAtAddress(uint address, uint value, uint size, bool isLittleEndian)
        {
            // Returns false when the value would end past the highest DATA byte. No record is ever
            // added here.
            uint maxHexAddress = FindMaxAddress();
            if ((address + size - 1) > maxHexAddress)
            {
                return false;
            }
            // With value 0x11223344 and size 4, little endian gives 44 33 22 11 and big endian
            // gives 11 22 33 44.
            byte[] valArr = new byte[size];
            if (size > 1)
            {
                if (isLittleEndian)
                {
                    for (int i = 0; i < size; i++)
                    {
                        valArr[i] = (byte)(value >> (i * 8));
                    }
                }
                else
                {
                    for (int i = 0; i < size; i++)
                    {
                        valArr[i] = (byte)(value >> (int)((size - 1 - i) * 8));
                    }
                }
            }
            else
            {
                valArr[0] = (byte)value;
            }

            return pvt_SetValueAtAddress(address, valArr);
        }

        /// <summary>
        /// private function to recursively set values in the hex file
        /// </summary>
        /// <param name="address">The address of the data</param>
        /// <param name="valArr">The values to set</param>
        private bool pvt_SetValueAtAddress(uint address, byte[] valArr)
        {
            // The first DATA record that holds the address takes as many bytes as fit. The
            // remaining bytes continue at the address just after that record.
            foreach (CyHexFileLine lineData in Data)
            {
                if (lineData.Type == CyHexRecordType.DATA)
                {
                    uint addrUpperBound = lineData.Address + lineData.Length - 1;
                    if ((lineData.Address <= address) && (address <= addrUpperBound))
                    {
                        uint lineStart = address - lineData.Address;           // where should start putting the bytes

                        uint idx = lineStart;
                        uint idxData = 0;
                        // copy values into array
                        while (idx < lineData.Length && idxData < valArr.Length)
                        {
                            lineData.Data[idx] = valArr[idxData];
                            idx++;
                            idxData++;
                        }
                        // Called after the record's data bytes are changed in place.
                        lineData.RecalculateLineInfo();

                        // if haven't set all values then need to create a new line
                        if (addrUpperBound < ((long)address + valArr.Length - 1))
                        {
                            // recurse to create next line
                            uint newAddr = addrUpperBound + 1;
                            // Copies the bytes that did not fit into a new array starting at index
                            // 0, for the next record.
                            uint remaining = (uint)(valArr.Length - idxData);
                            byte[] valArrShift = new byte[remaining];
                            idx = 0;
                            while (idx < remaining)
                            {
                                valArrShift[idx] = valArr[idxData];
                                idxData++;
                                idx++;
                            }

                            bool retVal = pvt_SetValueAtAddress(newAddr, valArrShift);
                            return retVal;
                        }
                        return true;
                    }
                }
            }
            // Also returns true when no record covers the address. Bytes that fall in a gap are
            // not written.
            return true;
        }

        /// <summary>
        /// Returns the flash data from this file as an array of 8-bit unsigned values
        /// </summary>
        /// <param name="startAddr">Start address to translate as 8-bit values</param>
        /// <param name="length">Length of data to get</param>
        /// <param name="pad">The 8-bit padding to place for holes in the flash</param>
        /// <returns>Returns a flash file as an array of uchar</returns>
        public byte[] ToByteArray(UInt32 startAddr, UInt32 length, byte pad)
        {
            byte[] romBytes = new byte[length];

            UInt32 fileEnd = startAddr + length - 1;

            // Pad the entire ROM, so data missing anywhere will have 'pad' value
            for (UInt32 i = 0; i < length; i++)
            {
                // Every position starts as pad, so gaps between records read as pad.
                romBytes[i] = pad;
            }

            // Copy our data into the byte array allowing for pad bytes
            foreach (CyHexFileLine lineInfo in m_data)
            {
                if (lineInfo.Type != CyHexRecordType.DATA)
                {
                    continue;
                }

                UInt32 lineStart = lineInfo.Address;
                UInt32 lineEnd = lineInfo.Address + lineInfo.Length - 1;
                // Records wholly outside [startAddr, fileEnd] are skipped.
                if ((lineStart > fileEnd) || (lineEnd < startAddr))
                {
                    continue;
                }

                // These are the limits to copy (inclusive)
                UInt32 startCopy = Math.Max(startAddr, lineStart);
                UInt32 endCopy = Math.Min(lineEnd, fileEnd);

                // The indexes come from the overlap. For example, with startAddr 0x100 and a
                // record at 0xF8 of length 16, bytes 0x100..0x107 are copied from srcIndex 8 to
                // dstIndex 0.
                for (UInt32 address = startCopy, srcIndex = address - lineStart, dstIndex = address - startAddr;
                     address <= endCopy; address++)
                {
                    romBytes[dstIndex++] = lineInfo.Data[srcIndex++];
                }
            }

            return romBytes;
        }

        /// <summary>
        /// Rebases every line of data by the given offset.  This function does not check if the
        /// resulting address has overflowed the max address/
        /// </summary>
        /// <param name="offset">Number of bytes to shift each address each by</param>
        public void Rebase(uint offset)
        {
            if (offset == 0)
            {
                return;
            }
            for (int i = 0; i < m_data.Count; i++)
            {
                var lineInfo = m_data[i];
                var newAddress = lineInfo.Address + offset;
                // Every record, DATA or not, is rebuilt with its new address split into upper 16
                // bits and lower 16 bits. No overflow check is made.
                m_data[i] = new CyHexFileLine(newAddress & 0xFFFF0000, (ushort)newAddress, lineInfo.Type,
                    lineInfo.Data);
            }
        }

        /// <summary>
        /// Truncates existing DATA records as necessary based on the range
        /// [start, start+length-1].
        /// </summary>
        public void Truncate(uint startAddr, uint length)
        {
            // Records outside the range are dropped, records inside are kept, and records across
            // an edge are trimmed. Non-DATA records are always kept in place.
            uint endAddr = startAddr + length - 1;
            var newData = new List<CyHexFileLine>();
            for (int i = 0; i < m_data.Count; i++)
            {
                CyHexFileLine line = m_data[i];

                if (line.Type != CyHexRecordType.DATA)
                {
                    newData.Add(line);
                    continue;
                }

                uint lineStart = line.Address;
                uint lineEnd = lineStart + line.Length - 1;
                if (lineEnd < startAddr || lineStart > endAddr)
                {
                    continue;
                }

                if (lineStart >= startAddr && lineEnd <= endAddr)
                {
                    newData.Add(line);
                    continue;
                }

                // Record overlaps boundaries, will need adjustment.
                uint startOffset = 0;
                uint len = line.Length;

                // Example: range 0x104..0x10B and a record at 0x100 of length 16. The offset is 4,
                // the length becomes 12, then 8 after trimming the end.
                if (lineStart < startAddr)
                {
                    uint d = startAddr - lineStart;
                    startOffset += d;
                    len -= d;
                }

                if (lineEnd > endAddr)
                    len -= (lineEnd - endAddr);

                byte[] newBytes = new byte[len];
                Array.Copy(line.Data, startOffset, newBytes, 0, len);

                uint theAddr = line.Address + startOffset;
                newData.Add(new CyHexFileLine(theAddr & 0xFFFF0000, (ushort)theAddr, CyHexRecordType.DATA, newBytes));
            }

            // The list is replaced, so a list obtained earlier from Data no longer reflects this
            // file.
            m_data = newData;
        }

        /// <summary>
        /// Returns a sorted hex file where all quad byte blocks are actually length 4
        /// </summary>
        /// <param name="align">The alignment to re-align the file (Usually 4)</param>
        /// <param name="pad">The byte pad to use when re-align a block</param>
        /// <param name="prevBase">The previous address of the last good block (flash base for a chip)</param>
        /// <returns>Returns success</returns>
        public CyErr SortRealign(int align, byte pad, uint prevBase)
        {
            return SortRealign(align, pad, prevBase, false, 0, 0);
        }

        /// <summary>
        /// Returns a sorted hex file where all quad byte blocks are actually length 4
        /// </summary>
        /// <param name="align">The alignment to re-align the file (Usually 4)</param>
        /// <param name="pad">The byte pad to use when re-align a block</param>
        /// <param name="prevBase">The previous address of the last good block (flash base for a chip)</param>
        /// <param name="padAll">True to pad all data</param>
        /// <param name="startAddr">The start address to pad the data if padAll is true</param>
        /// <param name="length">The end address to pad the data if padAll is true</param>
        /// <returns>Returns success</returns>
        public CyErr SortRealign(int align, byte pad, uint prevBase, bool padAll, uint startAddr, uint length)
        {
            // Returns OK without changing the data.
            return CyErr.OK;
        }

        /// <summary>
        /// Writes the Hex data to the given TextWriter instance
        /// </summary>
        /// <param name="writer">TextWriter instance to write the data to</param>
        /// <returns>Returns success</returns>
        public virtual CyErr Write(TextWriter writer)
        {
            CyErr err = CyErr.Ok;
            try
            {
                // An EOF line is written only if no EOF record was found. Records after an EOF
                // record are still written.
                bool bEofPresent = false;
                // Write out all the existing lines
                foreach (CyHexFileLine line in m_data)
                {
                    writer.WriteLine(line.ToString());
                    if (line.Type == CyHexRecordType.END_OF_FILE)
                    {
                        bEofPresent = true;
                    }
                }
                if (!bEofPresent)
                {
                    writer.WriteLine(EOF_LINE);
                }
            }
            catch (Exception ex)
            {
                err = new CyErr(ex);
            }
            return err;
        }

    }
}
