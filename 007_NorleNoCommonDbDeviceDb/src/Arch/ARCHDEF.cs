/*
 * Defines four fixed component definitions: an equation component, a digital buffer, an analog
 * buffer and a buffer with an enable input. Each one registers itself with the design's definition
 * manager under its RAW_NAME through the CyCompDef base constructor, then declares its ports in a
 * fixed order. The readonly port fields give callers direct access to those ports without a name
 * lookup.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    [DebuggerDisplay("Name={Name}")]
    [Guid("69241EDC-E81D-49e0-A0DA-C89DE1CD7A0C")]
    [CyTypeMapper]
    [CySerializable(Version=1)]
    public class CyCompDefEqn : CyCompDef
    {
        /// <summary>
        /// CyCompEqn looks up its definition by this exact string, so the two must stay the same.
        /// </summary>
        public const string RAW_NAME = "EqnComp";
        public readonly CyPortDef x;
        public readonly CyPortDef y;

        /// <summary>
        /// Archive path: declares no ports, so x and y are not assigned by this constructor.
        /// </summary>
        protected CyCompDefEqn( CyArchiver ar ) : base( ar ) {}

        public
        CyCompDefEqn( DralaLix design )
            : base(design, RAW_NAME)
        {
            // Input x has no fixed width. Its width is named by the manager's implicit-width name,
            // and ClearAllowSetSignal is then applied to it.
            x = AddPortDef( "x", CyDirection.IN, (string)design.CompDefMgr.ImplicitWidth, CySignalType.DIGITAL );
            x.ClearAllowSetSignal();
            y = AddPortDef( "y", CyDirection.OUT, CySignalType.DIGITAL );
        }
    }

    //
    //  CyCompDefBuf
    //
    [CySerializable(Version=1)]
    [DebuggerDisplay("Name={Name}")]
    [Guid("F5848147-8853-4aca-8915-584955F2B40F")]
    [CyTypeMapper]
    public class CyCompDefBuf : CyCompDef
    {
        public const string RAW_NAME = "cy_buf";
        public readonly CyPortDef x;
        public readonly CyPortDef y;

        protected CyCompDefBuf( CyArchiver ar ) : base( ar ) {}

        public
        CyCompDefBuf( DralaLix design ) : base(design, RAW_NAME)
        {
            // x is a digital input and y is a digital output. There is no width name and the fixed
            // width is 0.
            x = AddPortDef( "x", CyDirection.IN, CySignalType.DIGITAL );
            y = AddPortDef( "y", CyDirection.OUT, CySignalType.DIGITAL );
        }
    }

    //
    //  CyCompDefABufInternal
    //
    [CySerializable(Version=1)]
    [DebuggerDisplay("Name={Name}")]
    [Guid("973CFC4A-34AC-4989-B451-2B4F10AAD0ED")]
    [CyTypeMapper]
    public class CyCompDefABufInternal : CyCompDef
    {
        public const string RAW_NAME = "cy_abuf";
        public readonly CyPortDef x;
        public readonly CyPortDef y;

        protected CyCompDefABufInternal( CyArchiver ar ) : base( ar ) {}

        public
        CyCompDefABufInternal( DralaLix design ) : base(design, RAW_NAME)
        {
            // Same shape as the digital buffer, but both ports carry analog signals.
            x = AddPortDef( "x", CyDirection.IN, CySignalType.ANALOG );
            y = AddPortDef( "y", CyDirection.OUT, CySignalType.ANALOG );
        }
    }

    //
    //  CyCompDefBufoe
    //
    [CySerializable(Version=1)]
    [DebuggerDisplay("Name={Name}")]
    [Guid("A85FC65F-2552-476f-9CA5-AB559D3F7AAA")]
    [CyTypeMapper]
    public class CyCompDefBufoe : CyCompDef
    {
        public const string RAW_NAME = "cy_bufoe";
        public readonly CyPortDef x;
        public readonly CyPortDef oe;
        public readonly CyPortDef y;
        public readonly CyPortDef yfb;

        protected CyCompDefBufoe( CyArchiver ar ) : base( ar ) {}

        public
        CyCompDefBufoe( DralaLix design ) : base(design, RAW_NAME)
        {
            // x and oe are inputs. y is bidirectional, and yfb is a separate output.
            x = AddPortDef( "x", CyDirection.IN, CySignalType.DIGITAL );
            oe = AddPortDef( "oe", CyDirection.IN, CySignalType.DIGITAL );
            y = AddPortDef( "y", CyDirection.INOUT, CySignalType.DIGITAL );
            yfb = AddPortDef( "yfb", CyDirection.OUT, CySignalType.DIGITAL );
        }
    }
}
