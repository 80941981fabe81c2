namespace NorleNo.Common.Debugger.GDB
{
    /// <summary>
    /// The programs of a GNU toolchain that the GDB back end runs, and the debug server.
    /// </summary>
    public enum CyGdbDebuggerExe
    {
        ADD2LINE,
        AR,
        CPPFILT,
        GDB,
        NM,
        OBJCOPY,
        OBJDUMP,
        RANLIB,
        READELF,
        RUN,
        SIZE,
        STRINGS,
        STRIP,
        GDB_SERVER,
    }
}
