using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Transport;


namespace NorleNo.Common.Debugger.ARM
{
    /// <summary>
    /// Represents a CoreSight component, a programmed ROM table, and its entries.
    /// </summary>
    public class CoreSightComponent
    {
        /// <summary>
        /// The base address of this component.
        /// </summary>
        public UInt32 Base
        {
            get;
            private set;
        }

        //The following are the properties set by the debugger in a CoreSight component:

        /// <summary>
        /// Peripheral ID.  Uniquely identify the master and type of component.  See PID* for more details.
        /// </summary>
        public ulong PID
        {
            get;
            private set;
        }

        /// <summary>
        /// Component ID.  Identify the component as conforming to the ARM CoreSight specification.  See CID* for
        /// more details.
        /// </summary>
        public UInt32 CID
        {
            get;
            private set;
        }

        private IList<CoreSightComponent> m_subComponents;

        /// <summary>
        /// The subcomponents of this component, if this is a ROM table.
        /// </summary>
        public IList<CoreSightComponent> SubComponents
        {
            get
            {
                return m_subComponents;
            }
        }

        private CoreSightComponent(UInt32 baseAddress, ulong pid, uint cid, IList<CoreSightComponent> subComponents)
        {
            Base = baseAddress;
            this.PID = pid;
            this.CID = cid;

            m_subComponents = subComponents;
        }


        /// <summary>
        /// Component ID value that marks a ROM table; Read walks into sub-entries only for this
        /// value.
        /// </summary>
        private const UInt32 CID_ROM_TABLE = 0xB105100D;

        //CID properties and functions

        /// <summary>
        /// 0x0 in CoreSight specification
        /// </summary>
        public Byte CID0
        {
            get
            {
                return (byte)this.CID;
            }
        }

        /// <summary>
        /// 0x10 in CoreSight specification
        /// </summary>
        public Byte CID1
        {
            get
            {
                return (byte)(this.CID >> 8);
            }
        }

        /// <summary>
        /// 0x20 in CoreSight specification
        /// </summary>
        public Byte CID2
        {
            get
            {
                return (byte)(this.CID >> 16);
            }
        }

        /// <summary>
        /// 0x30 in CoreSight specification
        /// </summary>
        public Byte CID3
        {
            get
            {
                return (byte)(this.CID >> 24);
            }
        }

        /// <summary>
        /// 0x1 0000 = ROM table in CID1 
        /// 0x1001 = design IP component
        /// 0x1 1001 = process IP component
        /// </summary>
        public CoreSightComponentClass Class
        {
            get
            {
                // Bits 15:12 of the CID, which is the upper nibble of CID1.
                return (CoreSightComponentClass)((this.CID >> 12) & 0xf);
            }
        }

        //PID properties and functions

        /// <summary>
        /// 12-bit part number.
        /// 
        /// PART_NO[3:0] = 0x0 in CoreSight specification.
        /// PART_NO[7:4] = 0x1 in CoreSight specification.
        /// PART_NO[11:8] = 0x2 in CoreSight specification.
        /// </summary>
        public UInt16 PartNumber
        {
            get
            {
                return (ushort)(PID & 0x0FFFul);
            }
        }

        /// <summary>
        /// 7-bit ID code consisting of LSB of JEP106 continuation code and MSB of JEP106 identity code (lower nibble). 
        /// 
        /// JEP106ID[3:0] = Identity code (4 LSBs of byte 2) in CoreSight specification.
        /// JEP106ID[6:4] = Identity code (3 LSBs of byte 4) in CoreSight specification.
        /// </summary>
        public byte IDCode
        {
            get
            {
                return (byte)((PID >> 12) & 0x7Ful);
            }
        }

        /// <summary>
        /// True if IDCode and JEP106Cont are valid.
        /// 
        /// JEPUSE in CoreSight specification
        /// </summary>
        public Boolean IsJEP106
        {
            get
            {
                // Bit 19 is JEPUSE. The shift also keeps every bit above it, so any nonzero higher
                // PID bit makes this true as well.
                return (0 != (PID >> 19));
            }
        }

        /// <summary>
        /// 4-bit component chip revision number.
        /// 
        /// REVISION in CoreSight specification.
        /// </summary>
        public byte Revision
        {
            get
            {
                return (byte)((PID >> 20) & 0x0Ful);
            }
        }

        /// <summary>
        /// 4-bit customer’s modification number.
        /// 
        /// CMOD in CoreSight specification.
        /// </summary>
        public byte CMOD
        {
            get
            {
                return (byte)((PID >> 24) & 0x0Ful);
            }
        }

        /// <summary>
        /// 4-bit customer’s revision number that contains changes to chip architecture, such as revision of architectural access layer (AAL) or programmer model.
        /// 
        /// REVAND in CoreSight specification.
        /// </summary>
        public byte REVAND
        {
            get
            {
                return (byte)((PID >> 28) & 0x0Ful);
            }
        }

        /// <summary>
        /// 4-bit JEP continuation code.
        /// JEP106CC[3:0] = Continuation code (3 MSBs of byte 4) in CoreSight specification.
        /// </summary>
        public byte JEP106Cont
        {
            get
            {
                return (byte)((PID >> 32) & 0x0Ful);
            }
        }

        private int Log2Size
        {
            get
            {
                return (int)((PID >> 36) & 0x0Ful);
            }
        }

        /// <summary>
        /// 0x0 = only one 4kB block used
        /// 0x1 = 2 blocks
        /// 0x2 = 4 blocks ...
        /// </summary>
        public int NumBlocks
        {
            get
            {
                // Log2Size is 4 bits, so this ranges from 1 to 32768 blocks.
                return 1 << Log2Size;
            }
        }

        /// <summary>
        /// Start address of the component, taking its size in 4kB blocks into account.
        /// </summary>
        public UInt64 StartAddress
        {
            get
            {
                // The base register is in the last 4 kB block. For example, Base 0xE00FF000 with 2
                // blocks gives 0xE00FE000. Throws OverflowException when the size is larger than
                // Base + 4 kB.
                return checked(this.Base + 0x1000ul - 0x1000ul * ((ulong)NumBlocks));
            }
        }


        //Other PID fields:

        /// <summary>
        /// 
        /// PART_NO[7:0] in CoreSight specification.
        /// </summary>
        public byte PID0
        {
            get
            {
                return (byte)PID;
            }
        }

        /// <summary>
        /// 
        /// PART_NO[11:8] and JEP106 identity code [3:0] in CoreSight specification.
        /// </summary>
        public byte PID1
        {
            get
            {
                return (byte)(PID >> 8);
            }
        }

        /// <summary>
        /// 
        /// JEP106 identity code [6:4], JEPUSE and REVISION in CoreSight specification.
        /// </summary>
        public byte PID2
        {
            get
            {
                return (byte)(PID >> 16);
            }
        }

        /// <summary>
        /// 
        /// CMOD and REVAND in CoreSight specification.
        /// </summary>
        public byte PID3
        {
            get
            {
                return (byte)(PID >> 24);
            }
        }

        /// <summary>
        /// 
        /// JEP106 continuation code and LOG2_SIZE in CoreSight specification.
        /// </summary>
        public byte PID4
        {
            get
            {
                return (byte)(PID >> 32);
            }
        }

        /// <summary>
        /// Reserved
        /// </summary>
        public byte PID5
        {
            get
            {
                return (byte)(PID >> 40);
            }
        }

        /// <summary>
        /// Reserved
        /// </summary>
        public byte PID6
        {
            get
            {
                return (byte)(PID >> 48);
            }
        }

        /// <summary>
        /// Reserved
        /// </summary>
        public byte PID7
        {
            get
            {
                return (byte)(PID >> 56);
            }
        }

        public const byte JEP106_CONT_CYPRESS = 0x0;
        public const byte JEP106_CYPRESS = 0x34;

        public const byte JEP106_CONT_ARM = 0x4;
        public const byte JEP106_ARM = 0x0;

        public const byte JEP106_CONT_SPANSION = 0x5;
        public const byte JEP106_SPANSION = 0x67;

        public const byte JEP106_CONT_FUJITSU = 0x0;
        public const byte JEP106_FUJITSU = 0x4;

        /// <summary>
        /// Finds the base address of an AHB-AP.  Only supported with AHB-APs.
        /// </summary>
        public static CyRsltOrErr<uint> FindBase(ICySupportedTarget target)
        {
            byte[] junkData = new byte[] { };
            CyErr err;
            UInt32 baseAddr = 0;

            IBrinoVexChannel channel = target.Channel;
            if (channel.IsTransportActive<ICyJtagChannel>())
            {
                CyJtagPacket[] jtagPackets = 
                {
                  CyArmInstrBuilder.IR_DPACC,
                  CyArmInstrBuilder.CreateCustomJtagWritePacket(2, CyDebugUtil.GetBytes(0xF0)),
                  CyArmInstrBuilder.IR_APACC,
                  CyArmInstrBuilder.CreateCustomJtagReadPacket(2),
                  CyArmInstrBuilder.CreateCustomJtagReadPacket(2),
                  CyArmInstrBuilder.IR_DPACC,
                  CyArmInstrBuilder.CreateCustomJtagWritePacket(2, CyDebugUtil.GetBytes(0))
                };

                err = ((ICyJtagChannel)channel).SendPacket((ICyJtagTarget)target, jtagPackets);

                byte[] resultData = junkData;
                if (err.IsOk)
                {
                    err = CyArmInstrBuilder.GetData(err, jtagPackets, out resultData);
                }

                if (err.IsOk)
                {
                    byte[] dataBytes = new byte[4];
                    // Bytes 4..7 hold the second AP read, the one with the valid base address.
                    Array.Copy(resultData, 4, dataBytes, 0, 4);
                    baseAddr = CyDebugUtil.CreateNumber(dataBytes);
                }
            }
            else if (channel.IsTransportActive<ICySwdChannel>())
            {
                CySwdPacket[] packets =
                { 
                    new CySwdPacket(false, false, 2, CyDebugUtil.GetBytes(0xF0), 0, 0),
                    new CySwdPacket(true, true, 2, junkData, 0, 0),
                    new CySwdPacket(true, true, 2, junkData, 0, 4),
                    new CySwdPacket(false, false, 2, CyDebugUtil.GetBytes(0), 0, 0),
                };

                err = ((ICySwdChannel)channel).SendPacket((ICySwdTarget)target, packets);
                if (err.IsOk)
                {
                    err = CySwdPacket.CheckError(packets);
                }

                byte[] resultData = junkData;
                if (err.IsOk)
                {
                    err = CyArmInstrBuilder.GetData(err, packets, out resultData);
                }

                if (err.IsOk)
                {
                    baseAddr = CyDebugUtil.CreateNumber(resultData);
                }
            }
            else
            {
                err = new CyErr("Channel must be JTAG or SWD");
            }

            if (err.IsOk)
            {
                //bit 0 of the base address register indicates whether the base address register is present
                if (((baseAddr & 0x01) == 0) || (baseAddr == 0xFFFFFFFF))
                {
                    err = new CyErr("AP base address not present");
                }
            }

            if (err.IsNotOk)
            {
                return new CyRsltOrErr<UInt32>(err);
            }

            return new CyRsltOrErr<UInt32>(baseAddr);
        }

        /// <summary>
        /// Reads in a Component from the base address.  Supports going into a ROM table.
        /// Defaults to AHB-AP memory space.
        /// </summary>
        /// <param name="baseAddress">Base address of a Component or Programmed ROM table</param>
        /// <param name="target">Target CPU</param>
        /// <param name="maxDepth">Optional.  Allows setting a maximum depth to prevent long reads for invalid ROMs.
        /// For example, this would be set to 2 to read in subtables of subtables, but no further. Default is 3.</param>
        /// <returns>A CoreSight Component</returns>
        public static CyRsltOrErr<CoreSightComponent> Read(UInt32 baseAddress, ICySupportedTarget target, int maxDepth = 3)
        {
            // Components are aligned to 4 kB, so the low bits of the entry or base are dropped.
            baseAddress &= 0xFFFFF000;

            //Read in the PID and CID
            UInt32 addr = baseAddress + 0xFD0;

            // Twelve ID registers, one per word starting at offset 0xFD0; only the low byte of
            // each word counts.
            byte[] IDBytes = new byte[12];
            byte[] bytes;

            //PID4 .. PID7, PID0 .. PID3, CID0 .. CID3

            for (int i = 0; i < 12; i++)
            {
                CyErr err = target.ReadMem(addr, 4, out bytes, 0);
                if (err.IsNotOk)
                {
                    return new CyRsltOrErr<CoreSightComponent>(err);
                }

                IDBytes[i] = bytes[0];
                addr += 0x4;
            }

            //IDBytes = 8-bit bytes/uint8_t type values
        
            if (!BitConverter.IsLittleEndian)
            {
                // Each group of four bytes is reversed on a big-endian host so ToUInt32 still
                // reads them least significant first.
                Array.Reverse(IDBytes, 0, 4);
                Array.Reverse(IDBytes, 4, 4);
                Array.Reverse(IDBytes, 8, 4);
            }

            // Reads start at PID4, so the first four bytes form the upper 32 bits of the PID.
            UInt64 pid = (UInt64)BitConverter.ToUInt32(IDBytes, 0) << 32 | BitConverter.ToUInt32(IDBytes, 4);
            UInt32 cid = BitConverter.ToUInt32(IDBytes, 8);

            List<CoreSightComponent> subComponents = new List<CoreSightComponent>();

            // maxDepth reaching 0 stops recursion; the component is then returned with no
            // sub-components.
            if (cid == CID_ROM_TABLE && maxDepth > 0)
            {
                //Read the ROM Table
                var subTableRaw = new List<UInt32>();
                UInt64 possibleTableRaw;
                // Stops before the last 16 bytes of the 4 kB block, where the ID registers begin;
                // a zero entry ends the table earlier.
                for (possibleTableRaw = 0; possibleTableRaw < 0x1000 - 0x10; possibleTableRaw += 4)
                {
                    //Read the next entry
                    CyErr err = target.ReadMem(baseAddress + (UInt32)possibleTableRaw, 4, out bytes, 0);
                    if (err.IsNotOk)
                    {
                        return new CyRsltOrErr<CoreSightComponent>(err);
                    }


                    UInt32 entry = BitConverter.ToUInt32(bytes, 0);

                    if (entry == 0)
                    {
                        //The next entry is empty -> table is strictly over
                        break;
                    }
                    else if ((entry & 0x02) != 0x2)
                    {
                        //Indicates that the format is an 8-bit format.
                        //8-bit format is not supported
                        return new CyRsltOrErr<CoreSightComponent>(new CyErr("8-bit ROM table format not supported"));
                    }
                    else if ((entry & 0x01) == 0)
                    {
                        //Entry present bit is clear -> no component here, skip it
                        continue;
                    }

                    subTableRaw.Add(entry);
                }

                //Read each sub-table
                foreach (var i in subTableRaw)
                {
                    //Compute the new address as a signed negative offset from the bottom
                    UInt32 subTableAddr = baseAddress + (i & 0xFFFFF000);

                    // Any failure in a sub-table stops the whole walk and returns that error.
                    var table = Read(subTableAddr, target, maxDepth - 1);
                    if (table.IsNotOk)
                    {
                        return table;
                    }

                    subComponents.Add(table.Value);
                }
            }

            // Returns a read-only list; for non-ROM components it is empty, never null.
            return new CyRsltOrErr<CoreSightComponent>(new CoreSightComponent(baseAddress, pid, cid, subComponents.AsReadOnly()));
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("CoreSight component 0x{0:X8} (size={1}*4kB)", Base, NumBlocks).AppendLine();
            sb.AppendFormat("PID=0x{0:X16} CID=0x{1:X8} Class={2}", PID, CID, Class).AppendLine();
            sb.AppendFormat("JEP106={0:X2} CONT={1:X} PART={2:X3} REV={3:X} CMOD={4:X} REVAND={5:X}",
                IDCode, JEP106Cont, PartNumber, Revision, CMOD, REVAND).AppendLine();

            if (CID == CID_ROM_TABLE)
            {
                foreach (CoreSightComponent c in SubComponents)
                {
                    sb.AppendFormat("ROM table entry: 0x{0:X8}", c.Base).AppendLine();
                }
            }

            return sb.ToString();
        }

    }




}
