using NorleNo.Common.Debugger.Extensions.Debugger;

namespace NorleNo.Common.Debugger.ARM
{
    /// <summary>
    /// An ARM device's hardware description with the registers used to control its core.
    /// </summary>
    public interface ICyArmHardware : ICyDeviceHardware
    {
        ICyDebugControlRegister DebugControlRegister { get; }

        ICyDebugXferSizeRegister DebugTransferSizeRegister { get; }
    }
}
