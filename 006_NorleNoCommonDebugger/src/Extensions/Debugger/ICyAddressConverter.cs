using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.Extensions.Debugger
{
    /// <summary>
    /// Turns the addresses of the debugger back end (gdb) and of the hardware into debug addresses.
    /// </summary>
    public interface ICyAddressConverter
    {
        CyErr CreateAddressFromBackend(uint beAddress, out CyDebugAddress address);

        CyErr CreateAddressFromBackend(string beAddress, out CyDebugAddress address);

        CyErr CreateAddressFromHardware(uint hwAddress, out CyDebugAddress address);
    }
}
