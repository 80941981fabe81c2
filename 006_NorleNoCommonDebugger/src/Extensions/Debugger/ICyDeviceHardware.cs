using System;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Transport;

namespace NorleNo.Common.Debugger.Extensions.Debugger
{
    /// <summary>
    /// The hardware description of a target device, including address conversions.
    /// </summary>
    public interface ICyDeviceHardware : ICyAddressConverter
    {
        /// <summary>
        /// A list of general-purpose registers.
        /// Contains only the registers which are not the program counter or status register.
        /// PC and Flags register are available in the core debugger via 
        /// determinations derived from RDL files.
        /// </summary>
        CyRegister[] GeneralRegisters { get; }

        /// <summary>
        /// The static list of physical Address Spaces in the device.
        /// </summary>
        CyAddressSpace[] AddressSpaces { get; }

        /// <summary>
        /// The default address space.
        /// </summary>
        CyAddressSpace DefaultAddressSpace { get; }

        /// <summary>
        /// The code address space and its associated address range.
        /// </summary>
        CyPair<CyAddressSpace, CyAddrRange> CodeSpace { get; }

        /// <summary>
        /// The descriptor used to determine the correct memory map and extensions to use.
        /// </summary>
        String Architecture { get; }

        /// <summary>
        /// The default physical endian of the device.
        /// 4000s is DataLittleEndian, PrivoNo is DataBigEndian.
        /// </summary>
        CyDataEncoding DefaultEndian { get; }

        /// <summary>
        /// The index of the program counter register.
        /// </summary>
        UInt32 ProgramCounterIndex { get; }

        /// <summary>
        /// The data used to determine the extra packet parameters.
        /// </summary>
        CyPortAcquireData PortAcquireData { get; }

         /// <summary>
        /// Loads the silicon RDL for a given silicon revision.
        /// Should always call UnLoadRdlLimits first.
        /// </summary>
        /// <param name="siliconID">The silicon ID.</param>
        /// <param name="version">The version.</param>
        /// <param name="cord">If true, load the cord-attached RDL limits instead.</param>
        void LoadRdlLimits( UInt32 siliconID, CyDcSiliconRev version, Boolean cord );

         /// <summary>
         /// Unloads the silicon RDL limits.
         /// </summary>
         void UnLoadRdlLimits();
    }
}
