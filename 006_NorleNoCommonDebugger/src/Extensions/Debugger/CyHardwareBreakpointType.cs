namespace NorleNo.Common.Debugger.Extensions.Debugger
{
    /// <summary>
    /// Kind of breakpoint placed in a target: an instruction comparator, a software breakpoint,
    /// or a data watchpoint on read, write or either access.
    /// </summary>
    public enum CyHardwareBreakpointType
    {
        Instruction,
        Software,
        Read,
        Write,
        Access,
    }
}
