/*
 * Immutable per-silicon-revision record: the hardware version bytes matched by revision lookups,
 * its JTAG version and a supported flag.
 */
namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    internal class CyDcRevInfo
    {
        public readonly byte[] HwVersions;
        public readonly byte JtagVersion;
        public readonly bool Supported;

        internal CyDcRevInfo(byte[] hwVersions, byte jtagVersion, bool supported)
        {
            HwVersions = hwVersions;
            JtagVersion = jtagVersion;
            Supported = supported;
        }
    }
}
