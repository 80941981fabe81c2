namespace NorleNo.Common.Debugger.ARM
{
    /// <summary>
    /// A 32-bit debug port (DP) or access port (AP) register, held as its four bytes, least
    /// significant first.
    /// </summary>
    public interface ICyDebugInterfaceRegister
    {
        /// <summary>True for an AP register, false for a DP register.</summary>
        bool APnDP { get; }

        /// <summary>The register's address bits 2..3.</summary>
        byte Address { get; }

        byte[] Value { get; }

        void Reset();

        bool ParseValue(byte[] value);
    }
}
