using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// Holds the word geometry shared by single sections and whole collections; total bits are
    /// NumWords times BitsPerWord.
    /// </summary>
    public class CyConfigBitsBase
    {
        protected CyConfigBitsBase(ConfigBitsWordSize wordSize, int numWords)
        {
            WordSize = wordSize;
            NumWords = numWords;
        }

        /// <summary>
        /// Returns the number of words
        /// </summary>
        public int NumWords { get; protected set; }


        /// <summary>
        /// Returns the word size.
        /// </summary>
        public ConfigBitsWordSize WordSize { get; protected set; }

        /// <summary>
        /// Returns the number of bits including all sections.
        /// </summary>
        public int NumBits { get { return NumWords * BitsPerWord; } }


        /// <summary>
        /// Returns the number of bits in a single word.
        /// </summary>
        public int BitsPerWord
        {
            get 
            {
                switch (WordSize)
                {
                    case ConfigBitsWordSize.BYTE:
                        return 8;
                    case ConfigBitsWordSize.SHORT:
                        return 16;
                    case ConfigBitsWordSize.INT:
                        return 32;
                    default:
                        // Any word size other than BYTE, SHORT or INT is rejected, so NumBits
                        // throws for such a value too.
                        throw new IndexOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Returns the number of bytes in a word
        /// </summary>
        public int BytesPerWord
        {
            get 
            {
                switch (WordSize)
                {
                    case ConfigBitsWordSize.BYTE:
                        return 1;
                    case ConfigBitsWordSize.SHORT:
                        return 2;
                    case ConfigBitsWordSize.INT:
                        return 4;
                    default:
                        // Kept in step with BitsPerWord: bytes are always bits divided by eight.
                        throw new IndexOutOfRangeException();
                }
            }
        }
    }

    /// <summary>
    /// This class represents a contiguous region of configuration bits for a particular
    /// subarea of the design.
    /// </summary>
    [DebuggerDisplay("Name={Name}")]
    public class CyConfigBitsSection: CyConfigBitsBase
    {
        #region Types

        public enum InitType
        {
            OPTIMIZED,      // largest available width
            ORDERED,        // 32 bit wide words, most significant first
            POST,           // byte wide words, ordered
            CUSTOM,         // no optimization
            FORCE8BIT,      // make 8-bit output values
            FORCE8BITPOST,  // make 8-bit output values in post states
            INLINE16,       // make 16-bit output values
            INLINE32,       // make 32-bit output values
            FORCEINLINE16,  // force 16-bit output values
            FORCEINLINE32,  // force 32-bit output values
            INLINE32POST,   // 32-bit words stored in Post variables
        }
        #endregion

        #region Fields

        protected CyBitSet m_bits;

        #endregion

        #region Construction

        public CyConfigBitsSection(string name, CyBlockElement startElement, CyDevSections section, ConfigBitsWordSize wordSize, int numWords)
            : this(name, startElement, section, wordSize, numWords, null)
        {
        }

        public CyConfigBitsSection(string name, CyBlockElement startElement, CyDevSections section, ConfigBitsWordSize wordSize, int numWords, CyCarrier car1)
            : this(name, startElement, 0, section, wordSize, numWords, car1)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="startElement">The start element of these config bits.</param>
        /// <param name="section">The section for these config bits.</param>
        /// <param name="wordSize">The word size in bits of this section</param>
        /// <param name="numWords">The number of words in this section</param>
        /// <param name="car1">The 1st carrier that signalled the creation of this section.</param>
        public CyConfigBitsSection(string name, CyBlockElement startElement, uint offset, CyDevSections section, ConfigBitsWordSize wordSize, int numWords, CyCarrier car1)
            : base(wordSize, numWords)
        {
            StartElement = startElement;
            Offset = offset;
            Section = section;
            Carrier1 = car1;
            Name = name;
            // The bit set is sized to the whole section, for example 4 SHORT words give 64 bits.
            m_bits = new CyBitSet(NumBits);

            // If num bits is > 0, then make sure the fist element is cleared.  Needed to make clear() work at bit 0
            m_bits.ClearAt(NumBits - 1); 
        }
        #endregion

        #region Properties

        /// <summary>
        /// Returns the name of this config bit section
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Returns the 1st carrier that caused this config bit section to be created
        /// </summary>
        public CyCarrier Carrier1 { get; private set; }


        /// <summary>
        /// Returns the start CyBlockElement for these config bits.
        /// </summary>
        public CyBlockElement StartElement { get; private set; }

        /// <summary>
        /// Returns the section associated with this config bits
        /// </summary>
        public CyDevSections Section { get; private set; }


        /// <summary>
        /// A byte offset from the StartElement address (using a C macro "offset")
        /// </summary>
        public uint Offset { get; private set; }


        /// <summary>
        /// Return the C address including optionally adding the byte offset.
        /// </summary>
        public string AddressWithOffset
        {
            get
            {
                if (Offset > 0)
                    return String.Format("{0} + 0x{1:X8}u", StartElement.DefineAddress, Offset);
                else
                    return StartElement.DefineAddress;
            }
        }

        /// <summary>
        /// This is the position that the corresponding CyDesingDeviceInfo::StaticConfigBitInfo entry 
        /// will put these configuration bits.
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// Gets and sets the initialization type
        /// </summary>
        public InitType InitializationType { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Sets a single bit in the bits to a particular value.
        /// </summary>
        /// <param name="wordix">The word index to use to compute the global bit.</param>
        /// <param name="bit">The bit in the specified word index.</param>
        /// <param name="val">The bit value.</param>
        public void SetBit(int wordix, int bit, bool val)
        {
            // Word and bit are flattened to one global index, for example word 2, bit 3 in a BYTE
            // section gives bit 19.
            m_bits.SetAt(wordix * BitsPerWord + bit, val);
        }

        /// <summary>
        /// Returns the value of the global bit.
        /// </summary>
        /// <param name="bit">The global bit.</param>
        /// <returns>True if bit is set.</returns>
        public bool GetBit(int bit)
        {
            return m_bits.GetAt(bit);
        }


        /// <summary>
        /// Returns a particular configuration word's value.
        /// </summary>
        /// <param name="wordix">The config byte word.</param>
        /// <param name="bit">The bit within the word.</param>
        /// <returns></returns>
        public bool GetBit(int wordix, int bit)
        {
            // bit is not checked against BitsPerWord, so a value past the word reads into the next
            // word.
            return m_bits.GetAt(wordix * BitsPerWord + bit);
        }


        /// <summary>
        /// Returns the word starting at wordix of a certain word length. Note, a word
        /// length may not exceed the WordSize because ths method cannot, at this
        /// time, concatinate words together to make a large word.
        /// </summary>
        /// <param name="wordix"></param>
        /// <param name="valSize"></param>
        /// <returns></returns>
        public UInt16 GetShortWord(int wordix, ConfigBitsWordSize valSize)
        {
            // When valSize is wider than the section word, the read spans several words; end is 8
            // shifted by the enum value, assuming the enum ordinals 0, 1, 2 stand for 8, 16 and 32
            // bits.
            var start = wordix * BitsPerWord;
            var end = start + BitsPerWord;
            if (valSize > WordSize)
                end = start + (8 << (int)valSize);

            // Only the low 16 bits are kept in the result.
            UInt16 val = 0;
            for (int ix = start, ixx = 0; ix < end; ix++, ixx++)
                if (m_bits.GetAt(ix))
                   val = (UInt16)((UInt16)val | (1 << ixx));
            return val;
        }

        /// <summary>
        /// Returns the 32-bit word starting at wordix.
        /// </summary>
        /// <param name="wordix"></param>
        /// <returns></returns>
        public int GetIntWord(int wordix) 
        {
            // Always reads 32 bits from wordix times 32, whatever the section word size is.
            var start = wordix * 32;
            var end = start + 32;

            int val = 0;
            for (int ix = start, ixx = 0; ix < end; ix++, ixx++)
                if (m_bits.GetAt(ix))
                    val = (int)(val | (1 << ixx));
            return val;
        }

        /// <summary>
        /// Returns the word starting at wordix.
        /// </summary>
        /// <param name="wordix"></param>
        /// <returns></returns>
        public uint GetWord(int wordix)
        {
            // Bit 0 of the word becomes the least significant bit of the result.
            var start = wordix * BitsPerWord;
            var end = start + BitsPerWord;
            uint val = 0;
            for (int ix = start, ixx=0; ix < end; ix++, ixx++)
                if (m_bits.GetAt(ix))
                    val |= (uint)(1 << ixx);
            return val;
        }


        /// <summary>
        /// Sets a word.  A word must be set consecutively starting at word 0.
        /// </summary>
        /// <param name="wordix"></param>
        /// <returns></returns>
        public void SetWord(int wordix, uint val)
        {
            // Every bit of the word is overwritten, so bits of val above the word width are
            // dropped.
            var start = wordix * BitsPerWord;
            var end = start + BitsPerWord;
            for (int ix = start, ixx = 0; ix < end; ix++, ixx++)
                m_bits.SetAt(ix, (val & (1 << ixx)) != 0);
        }


        /// <summary>
        /// Sets a word.  A word must be set consecutively starting at word 0.  The valSize describes how many bits to store in the next word.
        /// </summary>
        /// <param name="wordix"></param>
        /// <returns></returns>
        public void SetWords(int wordix, uint val, ConfigBitsWordSize valSize)
        {
            var start = wordix * BitsPerWord;
            var end = start + BitsPerWord;
            // A wider valSize writes past this word into the following words, the same as in
            // GetShortWord.
            if (valSize > WordSize)
                end = start + (8 << (int)valSize);
            for (int ix = start, ixx = 0; ix < end; ix++, ixx++)
                m_bits.SetAt(ix, (val & (1 << ixx)) != 0);
        }

        /// <summary>
        /// Returns the next word at startIx that has a value that is non-zero.
        /// </summary>
        /// <param name="startIx"></param>
        /// <returns>The non-zero word.</returns>
        public int NextNonZeroWord(int startIx)
        {
            // A negative start is clamped to zero; -1 is returned when no later word is non-zero.
            if (startIx < 0)
                startIx = 0;
            while (startIx < NumWords)
            {
                if (GetWord(startIx) != 0)
                    return startIx;
                startIx++;
            }
            return -1;
        }

        /// <summary>
        /// This method dumps the contents of these entire config bits to the strings writer passed in using a start address
        /// </summary>
        /// <param name="strm">The output TextWriter</param>
        /// <param name="baseaddr">The base configuration bit address, this value would be find-section base + the index into fs of the configuration bit word</param>
        public void Print(TextWriter strm, int baseaddr)
        {
            // show the section name
            string sno = Name;
            if (string.IsNullOrEmpty(sno))
                sno = "*unnamed section*";
            // The header shows the byte offset only when it is non-zero, the same as
            // AddressWithOffset.
            if (Offset > 0)
                strm.WriteLine("# {0} + 0x{1:X8} (count={2})", sno, Offset, NumWords);
            else
                strm.WriteLine("# {0} (count={1})", sno, NumWords);

            // output the words
            var bpw = BytesPerWord;
            // n counts the bytes printed on the current line, which is wrapped after at least 16
            // bytes.
            var n = 0;
            for (int ix = 0; ix < NumWords; ix++)
            {
                var word = GetWord(ix);

                // 16 bytes per line
                if (n == 0)
                    strm.Write("{0:x8}:", baseaddr);

                // output the bytes for this word
                for (int ixx = 0; ixx < bpw; ixx++)
                {
                    // Bytes are printed least significant first within each word.
                    strm.Write(" {0:x2}", (word) & 0xFF);
                    word >>= 8;
                    n++;
                }

                // output a new line is necessary
                if (n >= 16)
                {
                    strm.WriteLine();
                    n = 0;
                }
                // The printed address goes up by one per word, not per byte.
                baseaddr++;
            }

            // if we didn't just output a linefeed, then do so now.
            if (n > 0)
                strm.WriteLine();
        }

        #endregion
    }

    /// <summary>
    /// This class represents a contiguous region of configuration bits.
    /// </summary>
    public class CyConfigBits: CyConfigBitsBase, IEnumerable<CyConfigBitsSection>
    {
        #region Fields

        /// <summary>
        /// Sections keep their append order; Print and address lookups go through them in that
        /// order.
        /// </summary>
        protected CyVector<CyConfigBitsSection> Sections { get; set; }
        #endregion

        #region Construction

        /// <summary>
        /// Constructor
        /// </summary>
        public CyConfigBits()
            :base(ConfigBitsWordSize.BYTE, 0)
        {
            Sections = new CyVector<CyConfigBitsSection>();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public CyConfigBits(CyConfigBitsSection sec) : this()
        {
            Append(sec);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Append a configuration bit section to this collection.
        /// </summary>
        /// <param name="sec"></param>
        public void Append(CyConfigBitsSection sec)
        {
            if (sec == null)
                return;
            // The first section appended sets the word size; later sections are not checked
            // against it.
            if (Sections.Count == 0)
                WordSize = sec.WordSize;
            // NumWords is the running sum of the section sizes, and Remove subtracts from it
            // again.
            NumWords += sec.NumWords;
            Sections.Add(sec);
        }

        /// <summary>
        /// Append a config bit sections to this
        /// </summary>
        /// <param name="sections"></param>
        public void Append(CyConfigBits sections)
        {
            foreach (var sec in sections)
                Append(sec);
        }


        /// <summary>
        /// Remove the specified config bit section
        /// </summary>
        /// <param name="sec"></param>
        public void Remove(CyConfigBitsSection sec)
        {
            if (sec == null)
                return;
            // NumWords is reduced even when sec is not in the collection.
            NumWords -= sec.NumWords;
            Sections.Remove(sec);
        }

        /// <summary>
        /// Remove the contents of the specified sections
        /// </summary>
        public void Remove(CyConfigBits sections)
        {
            // A collection passed to itself would be changed while being enumerated.
            foreach (var sec in sections)
                Remove(sec);
        }

        /// <summary>
        /// Return the config bit section at index ix
        /// </summary>
        /// <param name="ix"></param>
        /// <returns></returns>
        public CyConfigBitsSection GetSectionAt(int ix)
        {
            return Sections[ix];
        }


        /// <summary>
        /// Return the config bit section with the specified name
        /// </summary>
        /// <param name="secName"></param>
        /// <returns></returns>
        public CyConfigBitsSection GetSectionByName(string secName)
        {
            // Returns the first section with that name, or null if there is none.
            foreach (var itm in Sections)
                if (itm.Name == secName)
                    return itm;
            return null;
        }



        /// <summary>
        /// Returns the word at a specified address.  Returns 0 if the address is not specified by any contained section.
        /// </summary>
        /// <param name="addr"></param>
        /// <returns></returns>
        public uint GetWord(uint addr)
        {
            // The first section whose address range holds addr wins. The range length uses this
            // collection's BytesPerWord, for example start 0x100, 4 SHORT words covers 0x100 to
            // 0x107.
            foreach (var sec in Sections)
                if (addr >= sec.StartElement.Address && addr < sec.StartElement.Address + BytesPerWord * sec.NumWords)
                    return sec.GetWord((int)((addr - sec.StartElement.Address) / BytesPerWord));
            return 0;
        }

        /// <summary>
        /// Sets a single bit of the word at a specified address.
        /// </summary>
        /// <param name="addr"></param>
        /// <param name="bit"></param>
        /// <param name="val"></param>
        public void SetBit(uint addr, int bit, bool val)
        {
            foreach (var sec in Sections)
                if (addr >= sec.StartElement.Address && addr < sec.StartElement.Address + BytesPerWord * sec.NumWords)
                {
                    // An address that falls in no section is silently ignored.
                    sec.SetBit((int)((addr - sec.StartElement.Address) / BytesPerWord), bit, val);
                    break;
                }
        }

        /// <summary>
        /// Sets the word at a specified address.
        /// </summary>
        /// <param name="addr"></param>
        /// <returns></returns>
        public void SetWord(uint addr, uint val)
        {
            foreach (var sec in Sections)
                if (addr >= sec.StartElement.Address && addr < sec.StartElement.Address + BytesPerWord * sec.NumWords)
                {
                    sec.SetWord((int)((addr - sec.StartElement.Address) / BytesPerWord), val);
                    break;
                }
        }

        /// <summary>
        /// This method dumps the contents of these entire config bits to the strings writer passed in using a start address
        /// </summary>
        /// <param name="strm">The output TextWriter</param>
        /// <param name="baseaddr">The base configuration bit address, this value would be find-section base + the index into fs of the configuration bit word</param>
        public void Print(TextWriter strm, int baseaddr)
        {
            foreach(var cbs in Sections)
            {
                cbs.Print(strm, baseaddr);
                // Each section starts printing where the one before it ended, counted in words.
                baseaddr += cbs.NumWords;
            }
        }


        /// <summary>
        /// This method dumps the contents of these entire config bits to the strings writer passed in using a start address
        /// </summary>
        /// <param name="strm">The output TextWriter</param>
        public void Print(TextWriter strm)
        {
            Print(strm, 0);
        }


        #endregion

        #region IEnumerable<CyConfigBitsSection> Members

        /// <summary>
        /// Returns an enumerator of the CyConfigBitsSection's in this collection.
        /// </summary>
        /// <returns></returns>
        public IEnumerator<CyConfigBitsSection> GetEnumerator()
        {
            return Sections.GetEnumerator();
        }

        /// <summary>
        /// Non-generic enumeration goes to the same Sections list.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            System.Collections.IEnumerable r = Sections;
            return r.GetEnumerator();
        }

        /// <summary>
        /// Returns the number of sections in this collection
        /// </summary>
        public int Count
        {
            get
            {
                return Sections.Count;
            }
        }

        /// <summary>
        /// Returns the CyConfigBitsSection's at the specified index.
        /// </summary>
        public CyConfigBitsSection this[int ix]
        {
            get
            {
                return Sections[ix];
            }
        }
        #endregion
    }

}
