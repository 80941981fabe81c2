// Stand-in: the enums and delegates of the probe library PP_Accessor that part 009 uses.
namespace PP_Accessor
{
    /// <summary>
    /// Protocol bits; a port's protocols are a mask of them (no [Flags]: Mono names aliased flag values oddly).
    /// </summary>
    public enum CyTransferProtocol
    {
        NONE = 0,
        UNKNOWN = NONE,
        I2C = 0x01,
        JTAG = 0x02,
        SPI = 0x04,
        SWD = 0x08,
        SWV = 0x10,
        DAPLinkMODE = 0x20,
        CY_PP_TRANSFER_PROTOCOL_I2C = I2C,
        CY_PP_TRANSFER_PROTOCOL_JTAG = JTAG,
        // The names the caller's CyAutoDbgProtocol may give for I2C and SPI.
        PROTOCOL_I2C = I2C,
        PROTOCOL_SPI = SPI,
    }

    public enum CyProgrammingStatus
    {
        CY_PROG_STATUS_SUCCESS = 0,
        CY_PROG_STATUS_STARTED = 1,
        CY_PROG_STATUS_PREPARING = 2,
        CY_PROG_STATUS_LOADING = 3,
        CY_PROG_STATUS_PARSING = 4,
        CY_PROG_STATUS_PROGRAMMING = 5,
        CY_PROG_STATUS_VERIFYING = 6,
        CY_PROG_STATUS_PROTECTING = 7,
        CY_PROG_STATUS_ERROR_EXTERNAL = 8,
    }

    public enum CyAcquireTarget
    {
        NONE,
        PRIVONO3_TEST,
        PRIVONO3_DEBUG,
        PRIVONO5_ES2,
    }

    public delegate void DelegateProgrammingStatusChanged(CyProgrammingStatus status, string message);

    public delegate void DelegateControlChanged(string portType, CyTransferProtocol protocol);
}
