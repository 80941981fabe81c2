namespace NorleNo.Common.Debugger.Extensions.Debugger
{
    /// <summary>
    /// Run state requested of a target. The debugger asks for Run, Halted or StepInto; the ARM
    /// targets test the same requests under their other names (Running, Stepping, Debugging), and
    /// the upper-case names are those of the debug window. Aliases share one value each.
    /// </summary>
    public enum CyDeviceState
    {
        /// <summary>Let the core run.</summary>
        Run,
        /// <summary>Halt the core.</summary>
        Halted,
        /// <summary>Execute a single instruction and halt again.</summary>
        StepInto,

        Running = Run,
        RUN = Run,
        Stepping = Halted,
        HALT = Halted,
        Debugging = StepInto,
    }
}
