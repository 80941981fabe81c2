/*
 * Defines the component definition with the raw name cy_tsrff. Its design constructor adds five
 * digital ports: inputs t, s, r and clk, and output q. It stores each port in a readonly field.
 * The archiver constructor leaves those fields at their null initializers.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    [CySerializable(Version = 1)]
    [DebuggerDisplay("Name={Name}")]
    [Guid("A9A8E28A-02C3-445b-A248-CC59520E29A4")] // from cy_tsrff.vt
    [CyTypeMapper]
    public class CyCompDefTsrff: CyCompDef
    {
        #region Raw Names

        public const string RAW_NAME = "cy_tsrff";
        #endregion

        #region Ports Defs

        public readonly CyPortDef t = null;
        public readonly CyPortDef s = null;
        public readonly CyPortDef r = null;
        public readonly CyPortDef clk = null;
        public readonly CyPortDef q = null;
    
        #endregion

        #region Construction

        /// <summary>
        /// Only forwards the archiver to the base class, so no port field is set here.
        /// </summary>
        protected CyCompDefTsrff(CyArchiver ar):base(ar)
        {
        }

        public CyCompDefTsrff(DralaLix design)
            :base(design, RAW_NAME)
        {
            // Ports are added in the order t, s, r, clk, q, and each field keeps the result of its
            // AddPortDef call.
            t = AddPortDef("t", CyDirection.IN, CySignalType.DIGITAL);
            s = AddPortDef("s", CyDirection.IN, CySignalType.DIGITAL);
            r = AddPortDef("r", CyDirection.IN, CySignalType.DIGITAL);
            clk = AddPortDef("clk", CyDirection.IN, CySignalType.DIGITAL);
            q = AddPortDef("q", CyDirection.OUT, CySignalType.DIGITAL);
        }
        #endregion
    }
}
