/*
 * Declares the shared vocabulary of the device database architecture layer. It names register
 * sections and gives enums for optimization, direction, polarity, signal type and word size, plus
 * a status code for text reads and writes and two ownership interfaces. ICyEspressoIO pairs a
 * write to a TextWriter with a read from a TextReader, and each reports a CyEspStatus.
 * ICyWireOwner reaches owned wires by a track index plus an offset within that track, while
 * ICyJackOwner reaches jacks by a single index and also maps ports to jacks. Several enums define
 * aliases that share one numeric value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
#region Constants / Enums / Interfaces
    public enum CyDevSections
    {
        HSIOM,
        IO,
        SmartIO,
        PRTDSI,
        UWRK,
        UCFG,
        /// <summary>
        /// UDBDSI is pinned to 5, the value UCFG already gets by counting from HSIOM = 0, so the
        /// two compare equal; ANAIF then continues at 6.
        /// </summary>
        UDBDSI = 5,
        ANAIF,
        FASTCLK,
        SLOWCLK,
        CLKDIST,
        BOOST,
        PWRSYS,
        PM,

        INTC,
        PICU,
        MFGCFG,
        RESET,

        SPC,

        CACHE,
        I2C,
        DEC,
        TMR,
        EMIF,
        USB,
        PHUB,
        EE,
        CAN,
        DFB,
        SWV,
        IDMUX,

        CRAM,
        IRAM,
        SFR,

        TC,

        DOC, // Design Object Collection

        P3BA,

        ECC,
        FLSHID,
        FLS,
        EXTMEM,
        SRAM,
    };


    #region CyOptimizeGoal
    [Guid("99E6B110-70F6-4b94-A190-90E2E6E45F65"), CyTypeMapper]
    public enum CyOptimizeGoal
    {
        SPEED = 0,
        AREA = 1
    };

    #endregion

    #region CyOptimizeLevel
    [Guid("F290AE4E-2EA2-4719-BD7E-EBF300AD2373"), CyTypeMapper]
    public enum CyOptimizeLevel
    {
        LEVEL_0 = 0,
        LEVEL_1 = 1,
        LEVEL_2 = 2
    };
    #endregion

    #region CyDirection
    [Guid("95A13AD2-4444-4f91-8D3A-703447DA92E1"), CyTypeMapper]
    public enum CyDirection
    {
        IN = 0, 
        OUT = 1,
        INOUT = 2,

        BUFFER = 3,
        /// <summary>
        /// MASK and BUFFER are both 3, so a stored 3 cannot tell them apart and ToString returns
        /// only one of the two names.
        /// </summary>
        MASK = 3,

    };
    #endregion

    #region CyEnableType
    [Guid("44AD1A92-D4B4-46c9-B155-4E5722875466"), CyTypeMapper]
    public enum CyEnableType
    {
        UNDEFINED = 0,
        LEVEL = 1,
        RISING_EDGE = 2
    };
    #endregion

    #region CyAxis
    [Guid("09B21277-9918-4855-BFB5-9CCE65EDF68F"), CyTypeMapper]
    public enum CyAxis
    {
        UNSPECIFIED = 0,
        HORIZONTAL  = 1,
        VERTICAL    = 2
    };
    #endregion

    #region CyPolarity
    [Guid("144ED548-E522-4cf9-8D34-5CEA0895AC8C"), CyTypeMapper]
    public enum CyPolarity
    {
        NEGATIVE = 0,
        POSITIVE = 1,

        /// <summary>
        /// FALSE and TRUE share values with NEGATIVE and POSITIVE, so a test against either name of
        /// a pair gives the same result.
        /// </summary>
        FALSE = 0,
        TRUE = 1
    };
    #endregion

    #region CyDisabled
    [Guid("DC5BCDE8-8081-4a8c-84D0-44C2F26582D1"), CyTypeMapper]
    public enum CyDisabled
    {
        NOWAY = 0,
        FORSURE = 1,

        /// <summary>
        /// OWNER is -1, outside the 0/1 pair, so a CyDisabled value cannot be turned into a bool
        /// without handling this case first.
        /// </summary>
        OWNER = -1
    };
    #endregion

    #region CySignalType
    [Guid("3287C08A-5DA2-4c0f-90EE-89F1B89E3450"), CyTypeMapper]
    public enum CySignalType
    {
        UNDEFINED = 0,
        DIGITAL   = 1,
        ANALOG    = 2,
        EITHER    = 3
    };
    #endregion

    #region ConfigBitsWordSize
    [Guid("C7F913C3-63EF-47d4-B7AD-0BFD4C172F07"), CyTypeMapper]
    public enum ConfigBitsWordSize
    {
        BYTE  = 0,
        SHORT = 1,
        INT   = 2
    };
    #endregion

    /// <summary>
    /// SUCCESS is the first member and so equals 0, the default value of a CyEspStatus field.
    /// </summary>
    public enum CyEspStatus
    {
        SUCCESS,
        WRITE_FAILED,
        READ_FAILED
    }
    #endregion Constants / Enums / Interfaces


#region Interfaces

    #region ICyEspressoIO Interface
    //----------------------------------------------
    // ICyEspressoIO Interface
    //
    // Just an abstraction... derived types have the
    // responsibility of actually "doing" something
    // with the TextWriters and TextReaders.
    //----------------------------------------------
    public interface ICyEspressoIO
    {
        CyEspStatus WriteToEspresso(TextWriter tw);
        CyEspStatus ReadFromEspresso(TextReader tr);
    }
    #endregion ICyEspressoIO Interface

    #region ICyControlFileLog Interface
    public interface ICyControlFileLog
    {
        CyErr LogError(CyErr err);

        CyErr LogWarning(CyErr err);
    }
    #endregion

    #region ICyWireOwner Interface
    // ICyWireOwner

    [Guid("10214370-B34C-422e-9A83-652DE3A4AEF6"), CyTypeMapper]
    public interface ICyWireOwner :
        System.Collections.Generic.IEnumerable<CyWire>
    {
        /// <summary>
        /// A wire is placed on a track by index. GetOwnedWireAt and GetOwnedWireName take that same
        /// track index plus an offset within the track.
        /// </summary>
        int AddOwnedWire(CyWire wire, int trackIdx);
        int OwnedWireCount { get; }
        System.Collections.Generic.ICollection<CyWire> GetTrackAt(int trackIdx);
        CyWire GetOwnedWireAt(int trackIdx, int trackOffset);
        string GetOwnedWireName(int trackIdx, int trackOffset);
        int OwnedTrackStart { get; }
        int OwnedTrackEnd { get; }
    }
    #endregion

    #region PortDefClockFlags enum
	//******************************************
	// PortDefClockFlags Enumeration
    //
    // Flags defining global clocks should be
    //       required, optional, or disallowed.
	//******************************************
    [Flags]
    public enum PortDefClockFlags : int
    {
        CanHaveGlobal          =  1,
        CanHaveNonGlobal       =  2,
        IsAnalogClock          =  4,
        CanBeInverted          =  8,
        CanHaveSystemClock     = 16,
        /// <summary>
        /// This is 1 | 16 = 17. HasFlag with it is true only when both bits are set, whereas (value
        /// &amp; CanHaveGlobalOrSystemClock) != 0 is true if either bit is set.
        /// </summary>
        CanHaveGlobalOrSystemClock = CanHaveGlobal | CanHaveSystemClock
    }
    #endregion

    #region ICyJackOwner Interface
    // ICyJackOwner
    [Guid("D63860F1-8F65-4f2e-A4EF-0C3E86F3EA48"), CyTypeMapper]
    public interface ICyJackOwner :
        System.Collections.Generic.IEnumerable<CyJack>
    {
        //--------------------------------------------------------------
        #region Owner Management

        void AddOwnedJack(CyJack jack, int jackIdx);
        void RemoveOwnedJack(int jackIdx);

        int OwnedJackCount { get; }
        CyJack GetOwnedJackAt(int jackIdx);
        CyAxis GetOwnedJackSide(int jackIdx);
        string GetOwnedJackName(int jackIdx);
        CySignal GetOwnedJackSignal(int jackIdx);

        /// <summary>
        /// The singular lookup returns one CyJack for a port, while GetOwnedJacksForPort returns a
        /// collection, so one port may map to several jacks.
        /// </summary>
        CyJack GetOwnedJackForPort(CyPort port);
        System.Collections.Generic.ICollection<CyJack> GetOwnedJacksForPort(CyPort port);

        CyBox JackOwnerAsBox { get; }

        void SetOwnedJackSignal(int jackIdx, CySignal cySignal);

        bool IsDisabled { get; }

        #endregion
        //--------------------------------------------------------------
    }
    #endregion
#endregion // Interfaces
}
