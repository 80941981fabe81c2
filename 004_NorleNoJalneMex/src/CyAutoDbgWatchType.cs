namespace NorleNo.JalneMex
{
    /// <summary>
    /// BOTH is another name for Access (read or write). The CY_AUTO_DBG_WATCH_TYPE_ names are
    /// other names for Read, Write and Access.
    /// </summary>
    public enum CyAutoDbgWatchType
    {
        Read,
        Write,
        Access,
        BOTH = Access,
        CY_AUTO_DBG_WATCH_TYPE_READ = Read,
        CY_AUTO_DBG_WATCH_TYPE_WRITE = Write,
        CY_AUTO_DBG_WATCH_TYPE_ACCESS = Access
    }
}
