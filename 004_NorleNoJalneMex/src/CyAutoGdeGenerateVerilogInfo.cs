/*
 * Carries a target architecture, family and part number, readable across application domains; a
 * null or empty architecture marks the settings as generic.
 */
using System;

namespace NorleNo.JalneMex
{
    [Serializable]
    public class CyAutoGdeGenerateVerilogInfo : MarshalByRefObject
    {
        public readonly string Architecture;
        public readonly string Family;
        public readonly string PartNumber;
        /// <summary>
        /// Every constructor chains to the three-argument one, which always overwrites this initial
        /// true.
        /// </summary>
        public readonly bool IsGeneric = true;

        public CyAutoGdeGenerateVerilogInfo(string arch, string family, string partNumber)
        {
            IsGeneric = String.IsNullOrEmpty(arch);
            Architecture = arch;
            Family = family;
            PartNumber = partNumber;
        }

        public CyAutoGdeGenerateVerilogInfo(string arch, string family) : this(arch, family, null) { }
        public CyAutoGdeGenerateVerilogInfo(string arch) : this(arch, null, null)
        {
            IsGeneric = String.IsNullOrEmpty(arch);
            Architecture = arch;
        }

        public CyAutoGdeGenerateVerilogInfo() : this(null, null, null) { }

        /// <summary>
        /// A null lease keeps a remoted instance alive indefinitely instead of expiring after the
        /// default lease time.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }
    }
}
