namespace NorleNo.Common.Debugger.ARM
{
    /// <summary>
    /// The core's memory-mapped debug control register, which halts, steps and resumes it.
    /// </summary>
    public interface ICyDebugControlRegister
    {
        /// <summary>The register's memory address.</summary>
        uint Address { get; }

        /// <summary>The bytes to write, least significant first.</summary>
        byte[] Value { get; }

        bool Enable { get; set; }

        /// <summary>Requests a halt; after ParseValue, tells whether the core is halted.</summary>
        bool Halt { get; set; }

        bool Step { get; set; }

        bool ParseValue(byte[] value);
    }
}
