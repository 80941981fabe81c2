/*
 * Defines the component definition with the raw name cy_dsrffe. Its design constructor creates six
 * digital port definitions through the base class's AddPortDef: five inputs and one output. It
 * keeps each one in a readonly field. The archiver constructor assigns none of these fields, so
 * they stay null there.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    [CySerializable(Version = 1)]
    [DebuggerDisplay("Name={Name}")]
    [CyTypeMapper]
    [Guid("42276007-9695-43df-B37C-93D7ACD5F50C")] // from VerilogLibrary.Symbols\cy_dsrffe.vt
    public class CyCompDefDsrffe : CyCompDef
    {
        #region Raw Names

        /// <summary>
        /// Passed with the design to the base constructor when a new definition is built.
        /// </summary>
        public const string RAW_NAME = "cy_dsrffe";

        #endregion

        #region Ports Defs

        public readonly CyPortDef d = null;
        public readonly CyPortDef s = null;
        public readonly CyPortDef r = null;
        public readonly CyPortDef e = null;
        public readonly CyPortDef clk = null;
        public readonly CyPortDef q = null;
        #endregion

        #region Construction

        protected CyCompDefDsrffe(CyArchiver ar):base(ar)
        {
        }

        public CyCompDefDsrffe(DralaLix design)
            : base(design, RAW_NAME)
        {
            // Readonly fields can only be assigned in a constructor, so each port is added here in
            // the order d, s, r, e, clk, q.
            d = AddPortDef("d", CyDirection.IN, CySignalType.DIGITAL);
            s = AddPortDef("s", CyDirection.IN, CySignalType.DIGITAL);
            r = AddPortDef("r", CyDirection.IN, CySignalType.DIGITAL);
            e = AddPortDef("e", CyDirection.IN, CySignalType.DIGITAL);
            clk = AddPortDef("clk", CyDirection.IN, CySignalType.DIGITAL);
            q = AddPortDef("q", CyDirection.OUT, CySignalType.DIGITAL);
        }
        #endregion
    }
}
