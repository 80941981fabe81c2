using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>
    /// The debug configuration resource of a design: whether the design is locked against
    /// programming and debugging.
    /// </summary>
    public interface ICyDebugConfigurationQuery
    {
        CyErr GetIsDesignLocked(out bool isLocked);
    }
}
